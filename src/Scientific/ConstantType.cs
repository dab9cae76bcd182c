namespace Scientific
{
    /**
     * Named mathematical constants
     * */
    public enum ConstantType {
        /// <summary>
        /// PI is 0, so a default ConstantType is PI.
        /// </summary>
        PI,
        Euler
    }
}
