namespace Experiment
{
    /// <summary>
    /// Group of predefined constants a categorical variable takes its values from (stored by name in JSON)
    /// </summary>
    public enum ConstantGroup
    {
        /// <summary>
        /// Members are stored by name, so renaming one breaks saved files.
        /// </summary>
        None,
        Gravity,
        LiquidDensity,
        LiquidBoilingPoint,
        LiquidBoilingConstant,
        LiquidSpecificHeatCapacity,
        SolidDensity,
        SolidSpecificHeatCapacity,
        RefractiveIndex,
        Resistivity,
        SaltMolarMass
    }
}
