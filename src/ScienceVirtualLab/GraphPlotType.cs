namespace ScienceVirtualLab
{
    // What a graph toolbar draws on the chart: data points, a 2-point line, a 3-point curve or a 2-point slope
    public enum GraphPlotType
    {
        /// <summary>
        /// POINT draws the readings themselves. It is also the default value, 0.
        /// </summary>
        POINT,
        LINE,
        QUADRATIC,
        SLOPE
    }
}
