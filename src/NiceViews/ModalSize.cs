namespace NiceViews
{
    /// <summary>
    /// Width or height of a ModalDialog as a share of the screen's working area (CUSTOM: a size in pixels)
    /// </summary>
    public enum ModalSize
    {
        TINY,
        /// <summary>
        /// ScaleBySize gives 300 for SMALL out of 1000, a 30% share.
        /// </summary>
        SMALL,
        MEDIUM,
        LARGE,
        FULL,
        CUSTOM
    }
}
