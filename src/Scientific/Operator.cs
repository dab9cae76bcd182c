namespace Scientific
{
    /**
     * Operator of a term or factor
     * */
    public enum Operator {
        /// <summary>
        /// Plus is 0, so a default Operator adds.
        /// </summary>
        Plus,
        Minus,
        Times,
        Divide
    }
}
