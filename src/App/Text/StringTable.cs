namespace App.Text
{
    /// <summary>
    /// The program's strings: file names, SVG ids and tags, JSON keys, formats, colours and UI texts.
    /// Every value is worked out from its uses; members are grouped by the area that uses them.
    /// </summary>
    public static class StringTable
    {
        // ---- Helpers and controls (text, time, colours, theme, input fields) ----

        // ---- SVG engine (tags, attributes, CSS keys) ----

        // ---- Local database ----

        // ---- Virtual instruments ----

        // ---- Experiment model (readings, tables, graphs, fits, questions) ----

        // ---- Experiments ----
    }
}
