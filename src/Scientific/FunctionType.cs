namespace Scientific
{
    /// <summary>   Powers, roots, logarithms and counts of the calculator's keys.   </summary>
    public enum FunctionType
    {
        /// <summary>
        /// Square is 0, so a default FunctionType is Square.
        /// </summary>
        Square,
        SquareRoot,
        CubeRoot,
        Power,
        Root,
        Reciprocal,
        Factorial,
        Combination,
        Ln,
        Log,
        Exp,
        TenPower
    }
}
