namespace Experiment {
    // Shape of a graph line (stored by name in the line's JSON)
    public enum LineShape {
        /// <summary>
        /// Stored by name, so renaming a member breaks saved line JSON.
        /// </summary>
        LINEAR,
        QUADRATIC
    }
}
