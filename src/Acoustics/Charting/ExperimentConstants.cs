/*
 * Collects the fixed values used by the experiments: physical values, symbol and label strings,
 * colours, tolerances, and lookup tables of material properties. Most members are compile-time
 * constants, some built by joining other constants. The static methods each return a new
 * dictionary of named values, scaled or shifted when the unit text contains a given StringTable
 * substring. GetConstants picks one of those tables by ConstantGroup, and the unit argument passes
 * straight through to the table method.
 */
using System.Collections.Generic;
using App.Text;


namespace Acoustics.Charting
{
    /// <summary>
    /// All strings and numbers here are const, so C# inlines them into the code that uses them.
    /// Code in other assemblies must be recompiled to see a changed value.
    /// </summary>
    internal static class ExperimentConstants
    {
        #region Experiment Constants

        /// <summary>
        /// These five keys are plain strings, so comparisons against them are ordinal unless the
        /// caller chooses otherwise.
        /// </summary>
        public const string LabKey = "Lab";
        public const string GraphKey = "Graph";
        public const string ReadingsKey = "Readings";
        public const string QuestionsKey = "Questions";
        public const string ResultKey = "Result";

        /// <summary>
        /// The expression folds to 0.5 at compile time.
        /// </summary>
        public const float HalfFactor = 500.0f / 1000.0f;
        public const float ResistivityValueA = 4.9e-7f;
        public const float ResistivityValueB = 1.075e-7f;

        public const float HundredValue = 100;
        public const float PointFourValue = 0.4f;
        public const float ResistivityValueC = 1.1e-6f;
        public const float ResistivityValueD = 1.075e-7f;
        public const float TwoPointFiveValue = 2.5f;
        public const float WaterSpecificHeat = 4184;

        public const float SteelSpecificHeat = 420;
        public const float IceLatentHeat = 188;

        public const float GasConstantValue = 8.314463f;
        public const float AirRefractiveValue = 0.51f;

        #endregion


        #region Question Constants

        public const string GramUnit = "g";
        public const float TenValue = 10;
        public const string AccelerationUnit = "m/s²";
        public const string AccelerationDueToGravityLabel = "Acceleration Due To Gravity";

        /// <summary>
        /// GravityCode and ShearModulusSymbol are both G, so code that compares strings cannot tell
        /// them apart. The same holds for AccelerationSymbol and AngularAccelSymbol (a),
        /// AmountSymbol and RefractiveIndexSymbol (n), and JouleUnit and HeatUnit (J).
        /// </summary>
        public const string GravityCode = "G";
        public const float FiftyValue = 50;
        public const string CentimetreUnit = "cm";
        public const string CenterOfGravityLabel = "Center of Gravity";

        public const string PressureSymbol = "p";
        public const string ShearModulusSymbol = "G";
        public const string JouleUnit = "J";

        /// <summary>
        /// Same text as JouleUnit.
        /// </summary>
        public const string HeatUnit = "J";

        public const string MagneticFieldSymbol = "B";
        public const string InductanceSymbol = "L";
        /// <summary>
        /// Written as a literal, while later inverse labels are built from their symbol constants;
        /// either way the result is an ordinary string.
        /// </summary>
        public const string InverseInductanceLabel = "1/L";
        public const string LengthOneSymbol = "L1";
        public const string LengthTwoSymbol = "L2";
        public const string LengthSquaredLabel = "L²";
        public const string TimeOneSymbol = "t1";
        public const string TimeTwoSymbol = "t2";
        public const string TimeSymbol = "t";
        public const string PeriodSymbol = "T";
        public const string SqrtPeriodLabel = "√T";
        public const string PeriodSquaredLabel = "T²";
        public const string PeriodSquaredHeightLabel = "T²h";
        public const string TimeSquaredLabel = "t²";
        /// <summary>
        /// Same text as AngularAccelSymbol below.
        /// </summary>
        public const string AccelerationSymbol = "a";
        public const string SquareSuffix = "²";
        public const string AmountSymbol = "n";
        public const string WidthSymbol = "w";
        public const string WeightSymbol = "W";
        public const string LengthOneLowerSymbol = "l1";
        public const string LengthTwoLowerSymbol = "l2";
        public const string LengthSymbol = "l";

        public const string EnergySymbol = "E";
        /// <summary>
        /// Same text as AmountSymbol.
        /// </summary>
        public const string RefractiveIndexSymbol = "n";
        public const string CurrentSymbol = "I";
        /// <summary>
        /// Folds to log(I). Changing CurrentSymbol also changes this label and InverseCurrentLabel,
        /// which folds to 1/I.
        /// </summary>
        public const string LogCurrentLabel = "log(" + CurrentSymbol + ")";
        public const string LogVoltageLabel = "log(V)";
        public const string CurrentOneSymbol = "I1";
        public const string CurrentTwoSymbol = "I2";
        public const string InverseCurrentLabel = "1/" + CurrentSymbol;
        public const string InverseVoltageLabel = "1/V";
        public const string InverseResistanceLabel = "1/R";
        public const string ImpedanceSymbol = "Z";
        public const string AreaSymbol = "A";
        public const string AreaOneSymbol = "A1";
        public const string AreaTwoSymbol = "A2";
        public const string MassSymbol = "m";
        public const string ElongationSymbol = "e";
        public const string DisplacementSymbol = "x";
        /// <summary>
        /// Built from DisplacementSymbol: x0, x1, x2, and 1/x for the inverse label below.
        /// </summary>
        public const string InitialDisplacementSymbol = DisplacementSymbol + "0";
        public const string DisplacementOneSymbol = DisplacementSymbol + "1";
        public const string DisplacementTwoSymbol = DisplacementSymbol + "2";
        public const string InverseDisplacementLabel = "1/" + DisplacementSymbol;
        public const string SpringConstantSymbol = "k";
        public const string KelvinSymbol = "K";
        public const string BoltzmannSymbol = "Kb";
        public const string DiameterSymbol = "d";
        public const string DistanceSymbol = "D";
        /// <summary>
        /// Folds to d².
        /// </summary>
        public const string DiameterSquaredLabel = "d" + SquareSuffix;
        public const string AngularAccelSymbol = "a";
        /// <summary>
        /// Folds to a0.
        /// </summary>
        public const string InitialAccelSymbol = AngularAccelSymbol + "0";

        public const string EyeLabel = "eye";
        public const string ImageDistanceSymbol = "i";
        public const string InitialMassSymbol = "m0";
        public const string MassOneSymbol = "m1";
        public const string MassTwoSymbol = "m2";
        public const string PressureOneSymbol = "p1";
        public const string PressureTwoSymbol = "p2";

        public const string ForceSymbol = "F";
        public const string MolarMassSymbol = "M";
        public const string SaturationMagnetizationSymbol = "Ms";

        public const string GasConstantSymbol = "R";
        public const string ResistanceOneSymbol = "R1";
        public const string ResistanceTwoSymbol = "R2";
        public const string ResistanceASymbol = "Ra";
        public const string ResistanceBSymbol = "Rb";
        public const string ResistanceZeroSymbol = "R0";

        public const string RadiusSymbol = "r";

        public const string HeightSymbol = "h";
        /// <summary>
        /// Folds to h².
        /// </summary>
        public const string HeightSquaredLabel = "h" + SquareSuffix;
        public const string HeightOneSymbol = "h1";
        public const string HeightTwoSymbol = "h2";

        public const string YSymbol = "y";
        public const string YASymbol = "ya";
        public const string XASymbol = "xa";
        public const string YBSymbol = "yb";
        public const string XBSymbol = "xb";
        public const string ZSymbol = "z";
        /// <summary>
        /// Folds to 1/z.
        /// </summary>
        public const string InverseZLabel = "1/" + ZSymbol;
        public const string InverseYLabel = "1/y";

        public const string BOSymbol = "BO";
        public const string AOSymbol = "AO";

        public const string SpecificHeatSymbol = "c";
        public const string HeatCapacitySymbol = "C";
        /// <summary>
        /// Fold to c1 and c2.
        /// </summary>
        public const string SpecificHeatOneSymbol = SpecificHeatSymbol + "1";
        public const string SpecificHeatTwoSymbol = SpecificHeatSymbol + "2";

        public const string DiameterOneSymbol = "d1";
        public const string DiameterTwoSymbol = "d2";
        public const string DiameterThreeSymbol = "d3";
        public const string ToleranceLabel = "tol";

        public const string LiquidLabel = "Liquid";
        public const string ContainerLabel = "Container";
        public const string DensitySymbol = "ρ";
        /// <summary>
        /// Fold to ρ1, ρ2 and ρm.
        /// </summary>
        public const string DensityOneSymbol = DensitySymbol + "1";
        public const string DensityTwoSymbol = DensitySymbol + "2";
        public const string MeanDensitySymbol = DensitySymbol + "m";

        public const string VelocitySymbol = "v";
        /// <summary>
        /// Fold to v1 and v2.
        /// </summary>
        public const string VelocityOneSymbol = VelocitySymbol + "1";
        public const string VelocityTwoSymbol = VelocitySymbol + "2";
        public const string VolumeSymbol = "V";
        public const string PotentialEnergySymbol = "U";
        public const string ObjectDistanceSymbol = "u";
        /// <summary>
        /// Folds to uv, the two symbols joined with no operator between them.
        /// </summary>
        public const string ObjectImageProductLabel = ObjectDistanceSymbol + VelocitySymbol;
        public const string InverseObjectDistanceLabel = "1/" + ObjectDistanceSymbol;
        /// <summary>
        /// Built from VelocitySymbol, so it reads 1/v. Changing VelocitySymbol changes this label
        /// and ObjectImageProductLabel too.
        /// </summary>
        public const string InverseImageDistanceLabel = "1/" + VelocitySymbol;
        /// <summary>
        /// Folds to u+v.
        /// </summary>
        public const string ObjectPlusImageLabel = ObjectDistanceSymbol + "+" + VelocitySymbol;
        public const string FocalLengthSymbol = "f";
        /// <summary>
        /// Fold to 1/f and f².
        /// </summary>
        public const string InverseFocalLengthLabel = "1/" + FocalLengthSymbol;
        public const string FocalLengthSquaredLabel = FocalLengthSymbol + SquareSuffix;

        /// <summary>
        /// Folds to 1/m.
        /// </summary>
        public const string InverseMassLabel = "1/" + MassSymbol;

        public const string PowerSymbol = "P";
        public const string ChargeSymbol = "q";
        /// <summary>
        /// Fold to q1 and q2.
        /// </summary>
        public const string ChargeOneSymbol = ChargeSymbol + "1";
        public const string ChargeTwoSymbol = ChargeSymbol + "2";
        public const string HeatSymbol = "Q";

        public const string WireLabel = "Wire";
        public const string AngleSymbol = "θ";
        /// <summary>
        /// Fold to θ0, θ1, θ2 and θm.
        /// </summary>
        public const string InitialAngleSymbol = AngleSymbol + "0";
        public const string AngleOneSymbol = AngleSymbol + "1";
        public const string AngleTwoSymbol = AngleSymbol + "2";
        public const string MaxAngleSymbol = AngleSymbol + "m";

        public const string DegreeSymbol = "°";

        public const string StaticFrictionSymbol = "μs";
        public const string KineticFrictionSymbol = "μk";

        public const string SineLabel = "sin";
        /// <summary>
        /// Folds to sin θ, with one space between the name and the symbol. The cosine and tangent
        /// labels follow the same pattern.
        /// </summary>
        public const string SineAngleLabel = SineLabel + " " + AngleSymbol;

        public const string CosineLabel = "cos";
        public const string CosineAngleLabel = CosineLabel + " " + AngleSymbol;

        public const string TangentLabel = "tan";
        public const string TangentAngleLabel = TangentLabel + " " + AngleSymbol;
        public const string AlphaSymbol = "α";

        #endregion


        #region Other Constants

        /// <summary>
        /// Six-digit hex colour strings in #RRGGBB form.
        /// </summary>
        public const string LightBackgroundColour = "#FFFFF3";
        public const string OliveColour = "#808000";

        public const float SteelDensity = 8050;
        public const float ThousandValue = 1000;
        public const float CopperSpecificHeat = 400;
        public const float OilDensity = 810;

        /// <summary>
        /// Fold to 0.01, 0.005, 0.005 and 0.001.
        /// </summary>
        public const float SmallToleranceA = 10.0f / 1000.0f;
        public const float SmallToleranceB = 5.0f / 1000.0f;
        public const float SmallToleranceC = 5.0f / 1000.0f;
        public const float SmallToleranceD = 1.0f / 1000.0f;
        /// <summary>
        /// Fold to 0.35 and 0.2.
        /// </summary>
        public const float LowFractionValue = 350.0f / 1000.0f;
        public const float SmallFractionValue = 200.0f / 1000.0f;

        #endregion


        #region Predefined Constants

        /// <summary>
        /// Returns a new dictionary on each call, so callers may change it without affecting later
        /// calls. The indexer-style initializer means that if two keys resolved to the same text,
        /// the later value would silently win instead of throwing.
        /// </summary>
        public static Dictionary<string, float> GravityConstants(string unit = "")
        {
            return new Dictionary<string, float>
            {
                [StringTable.GetString665()] = 9.8f, [StringTable.GetString666()] = 1.62f, [StringTable.GetString667()] = 3.7f, [StringTable.GetString668()] = 8.87f, [StringTable.GetString669()] = 3.71f,
                [StringTable.GetString670()] = 24.8f, [StringTable.GetString671()] = 10.44f, [StringTable.GetString672()] = 8.87f, [StringTable.GetString673()] = 11.15f, [StringTable.GetString674()] = 0.62f,
                [StringTable.GetString675()] = 274
            };
        }

        /// <summary>
        /// Every value is multiplied by 1000 when the unit text contains the StringTable substring,
        /// otherwise by 1. The Contains check is case-sensitive here because the unit is not
        /// lowercased. Example: 0.81 becomes 810 and 13.55 becomes 13550.
        /// </summary>
        public static Dictionary<string, float> LiquidDensities(string unit = "g/cm³")
        {
            float factor = unit.Contains(StringTable.GetString676()) ? 1000 : 1;
            return new Dictionary<string, float>
            {
                [StringTable.GetString677()] = 1 * factor, [StringTable.GetString678()] = 0.81f * factor, [StringTable.GetString679()] = 0.85f * factor, [StringTable.GetString680()] = 0.68f * factor, [StringTable.GetString681()] = 0.79f * factor, [StringTable.GetString682()] = 0.85f * factor,
                [StringTable.GetString667()] = 13.55f * factor, [StringTable.GetString683()] = 1.2f * factor, [StringTable.GetString684()] = 1.83f * factor, [StringTable.GetString685()] = 1.22f * factor, [StringTable.GetString686()] = 1.05f * factor,
                [StringTable.GetString687()] = 0.876f * factor, [StringTable.GetString688()] = 1.26f * factor, [StringTable.GetString689()] = 1.49f * factor, [StringTable.GetString690()] = 2.17f * factor
            };
        }

        /// <summary>
        /// Holds fewer keys than LiquidDensities, even though it uses the same StringTable keys. A
        /// liquid name taken from the density table can therefore be missing here, and indexing
        /// with it throws KeyNotFoundException. Example: 4.2 scales to 4200.
        /// </summary>
        public static Dictionary<string, float> LiquidSpecificHeats(string unit = "J/kgK")
        {
            float factor = unit.Contains(StringTable.GetString691()) ? 1000 : 1;
            return new Dictionary<string, float>
            {
                [StringTable.GetString677()] = 4.2f * factor, [StringTable.GetString678()] = 2.01f * factor, [StringTable.GetString679()] = 1.75f * factor, [StringTable.GetString680()] = 2.22f * factor, [StringTable.GetString681()] = 2.46f * factor, [StringTable.GetString682()] = 1.72f * factor,
                [StringTable.GetString667()] = 0.14f * factor, [StringTable.GetString683()] = 4.04f * factor, [StringTable.GetString684()] = 1.34f * factor
            };
        }

        /// <summary>
        /// The unit check adds an offset rather than a scale factor. Example: 78.37 becomes 351.52
        /// when the substring is present, and 100 becomes 373.15.
        /// </summary>
        public static Dictionary<string, float> LiquidBoilingPoints(string unit = "°C")
        {
            float factor = unit.Contains(StringTable.GetString676()) ? 273.15f : 0;
            return new Dictionary<string, float>
            {
                [StringTable.GetString677()] = 100 + factor, [StringTable.GetString678()] = 200 + factor, [StringTable.GetString679()] = 300 + factor, [StringTable.GetString680()] = 125 + factor, [StringTable.GetString681()] = 78.37f + factor, [StringTable.GetString682()] = 154 + factor,
                [StringTable.GetString667()] = 356.7f + factor, [StringTable.GetString683()] = 108.6f + factor, [StringTable.GetString684()] = 337 + factor, [StringTable.GetString685()] = 101 + factor, [StringTable.GetString686()] = 117.9f + factor,
                [StringTable.GetString687()] = 80.1f + factor, [StringTable.GetString688()] = 46.2f + factor, [StringTable.GetString689()] = 61.2f + factor, [StringTable.GetString690()] = 133 + factor
            };
        }

        /// <summary>
        /// The factor is reversed compared with the other tables: it is 1 when the substring is
        /// present and 1000 otherwise. Example: with the default unit, 0.51 becomes 510 if that
        /// unit lacks the substring.
        /// </summary>
        public static Dictionary<string, float> LiquidBoilingConstants(string unit = "°Ckg/mol")
        {
            float factor = unit.Contains(StringTable.GetString691()) ? 1 : 1000;
            return new Dictionary<string, float>
            {
                [StringTable.GetString677()] = 0.51f * factor, [StringTable.GetString681()] = 1.22f * factor, [StringTable.GetString685()] = 2.4f * factor, [StringTable.GetString686()] = 3.07f * factor, [StringTable.GetString687()] = 2.65f * factor,
                [StringTable.GetString688()] = 2.34f * factor, [StringTable.GetString689()] = 3.88f * factor, [StringTable.GetString690()] = 6.43f * factor
            };
        }

        /// <summary>
        /// The unit is lowercased before the check, so the match ignores the case of the caller's
        /// text. LiquidDensities does not lowercase.
        /// </summary>
        public static Dictionary<string, float> SolidDensities(string unit = "g/cm³")
        {
            float factor = unit.ToLower().Contains(StringTable.GetString676()) ? 1000 : 1;
            return new Dictionary<string, float>
            {
                [StringTable.GetString692()] = 8.05f * factor, [StringTable.GetString693()] = 8.73f * factor, [StringTable.GetString694()] = 7.874f * factor, [StringTable.GetString695()] = 8.96f * factor, [StringTable.GetString696()] = 7.133f * factor,
                [StringTable.GetString697()] = 2.7f * factor, [StringTable.GetString698()] = 8.9f * factor, [StringTable.GetString699()] = 19.3f * factor, [StringTable.GetString700()] = 10.49f * factor, [StringTable.GetString701()] = 8.8f * factor, [StringTable.GetString702()] = 8.55f * factor
            };
        }

        /// <summary>
        /// Scales by 1000 when the lowercased unit contains the StringTable substring. Example:
        /// 0.385 becomes 385.
        /// </summary>
        public static Dictionary<string, float> SolidSpecificHeats(string unit = "g/cm³")
        {
            float factor = unit.ToLower().Contains(StringTable.GetString691()) ? 1000 : 1;
            return new Dictionary<string, float>
            {
                [StringTable.GetString692()] = 0.42f * factor, [StringTable.GetString693()] = 0.38f * factor, [StringTable.GetString694()] = 0.444f * factor, [StringTable.GetString695()] = 0.385f * factor, [StringTable.GetString696()] = 0.39f * factor,
                [StringTable.GetString697()] = 0.9f * factor, [StringTable.GetString698()] = 0.42f * factor, [StringTable.GetString699()] = 0.129f * factor, [StringTable.GetString700()] = 0.24f * factor, [StringTable.GetString701()] = 0.39f * factor, [StringTable.GetString702()] = 0.406f * factor
            };
        }

        /// <summary>
        /// Four fixed values, returned the same whatever the unit text.
        /// </summary>
        public static Dictionary<string, float> RefractiveIndices(string unit = "")
        {
            return new Dictionary<string, float>
            {
                [StringTable.GetString703()] = 1.46f, [StringTable.GetString704()] = 1.52f, [StringTable.GetString705()] = 1.54f, [StringTable.GetString706()] = 1.6f
            };
        }

        /// <summary>
        /// Values are returned as listed, with no scaling for any unit.
        /// </summary>
        public static Dictionary<string, float> Resistivities(string unit = "")
        {
            return new Dictionary<string, float>
            {
                [StringTable.GetString701()] = 4.9e-07f, [StringTable.GetString702()] = 4.82e-07f, [StringTable.GetString707()] = 1.0e-06f, [StringTable.GetString708()] = 5.6e-08f, [StringTable.GetString709()] = 1.06e-07f,
                [StringTable.GetString695()] = 1.68e-08f, [StringTable.GetString697()] = 2.65e-08f, [StringTable.GetString694()] = 9.71e-08f, [StringTable.GetString700()] = 1.591e-08f, [StringTable.GetString710()] = 0.0003f
            };
        }

        /// <summary>
        /// Scales down rather than up: 58.44 becomes 0.05844 when the lowercased unit contains the
        /// substring.
        /// </summary>
        public static Dictionary<string, float> SaltMolarMasses(string unit = "g/mol")
        {
            float factor = unit.ToLower().Contains(StringTable.GetString691()) ? 0.001f : 1.0f;
            return new Dictionary<string, float>
            {
                [StringTable.GetString711()] = 58.44f * factor, [StringTable.GetString712()] = 74.55f * factor, [StringTable.GetString713()] = 110.98f * factor, [StringTable.GetString714()] = 40 * factor, [StringTable.GetString715()] = 142.04f * factor,
                [StringTable.GetString716()] = 169.87f * factor, [StringTable.GetString717()] = 101.1f * factor
            };
        }

        /// <summary>
        /// Maps each ConstantGroup to its table method and passes the unit through unchanged. None
        /// and any value not listed both return a new empty dictionary instead of throwing.
        /// </summary>
        public static Dictionary<string, float> GetConstants(Experiment.ConstantGroup group, string unit)
        {
            switch (group)
            {
                case Experiment.ConstantGroup.None:
                    return new Dictionary<string, float>();
                case Experiment.ConstantGroup.Gravity:
                    return GravityConstants(unit);
                case Experiment.ConstantGroup.LiquidDensity:
                    return LiquidDensities(unit);
                case Experiment.ConstantGroup.LiquidBoilingPoint:
                    return LiquidBoilingPoints(unit);
                case Experiment.ConstantGroup.LiquidBoilingConstant:
                    return LiquidBoilingConstants(unit);
                case Experiment.ConstantGroup.LiquidSpecificHeatCapacity:
                    return LiquidSpecificHeats(unit);
                case Experiment.ConstantGroup.SolidDensity:
                    return SolidDensities(unit);
                case Experiment.ConstantGroup.SolidSpecificHeatCapacity:
                    return SolidSpecificHeats(unit);
                case Experiment.ConstantGroup.RefractiveIndex:
                    return RefractiveIndices(unit);
                case Experiment.ConstantGroup.Resistivity:
                    return Resistivities(unit);
                case Experiment.ConstantGroup.SaltMolarMass:
                    return SaltMolarMasses(unit);
                default:
                    return new Dictionary<string, float>();
            }
        }

        #endregion
    }
}
