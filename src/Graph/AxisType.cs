namespace Graph
{
    // Which axis of the graph a field edits
    public enum AxisType
    {
        /// <summary>
        /// Members are numbered 0 and 1, so reordering them changes those numbers.
        /// </summary>
        X_AXIS,
        Y_AXIS
    }
}
