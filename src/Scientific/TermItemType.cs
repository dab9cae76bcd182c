namespace Scientific
{
    /**
     * Kind of a factor's value
     * */
    public enum TermItemType {
        /// <summary>
        /// Number is 0, so a default TermItemType is a plain number.
        /// </summary>
        Number,
        Function,
        Expression,
        Constant
    }
}
