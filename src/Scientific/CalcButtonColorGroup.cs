namespace Scientific
{
    /**
     * Colour group of a calculator key
     * */
    public enum CalcButtonColorGroup {
        /// <summary>
        /// None is 0, so a key with no colour group set is None.
        /// </summary>
        None,
        Close,
        Shift,
        Clear,
        Dark,
        Light,
        VeryLight
    }
}
