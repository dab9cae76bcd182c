/*
 * Checks the chart's mapping between pixels and values on a 600x400 control whose axes
 * AxisScale.CreateScale picks from the first and last readings. It also checks the colour a
 * plotted point leaves at its pixel, and that zooming in keeps the value under the centre while
 * zooming out restores the range.
 */
using Experiments;

namespace ScienceVirtualLab.Tests
{
    public class ChartTests
    {
        // A 600x400 chart (as the report draws it) on the tidy axes picked for these readings.
        private static ZoomPanControl ChartOf(float[] xs, float[] ys)
        {
            // Only the first and last elements set each axis range, so the arrays must start and
            // end at their extremes; the values between are ignored.
            ZoomPanControl chart = ControlFactory.CreateChart(0, 0, 600, 400);
            chart.GetHorizontalAxis().ApplyScale(AxisScale.CreateScale(xs[0], xs[xs.Length - 1]));
            chart.GetVerticalAxis().ApplyScale(AxisScale.CreateScale(ys[0], ys[ys.Length - 1]));
            return chart;
        }

        [Fact]
        public void ChartMapsPixelsToValuesAndDrawsValuesAtTheirPixels()
        {
            // From 1..5 the x scale widens to -1..6 with step 1, and from 2.1..9.8 the y scale
            // widens to -2..12 with step 2.
            ZoomPanControl chart = ChartOf(new[] { 1f, 2f, 3f, 4f, 5f }, new[] { 2.1f, 3.9f, 6.2f, 8.1f, 9.8f });
            AxisScale x = chart.GetHorizontalAxis().GetScale(), y = chart.GetVerticalAxis().GetScale();
            Assert.Equal(new[] { -1f, 6f, 1f }, new[] { x.Min, x.Max, x.Step });
            Assert.Equal(new[] { -2f, 12f, 2f }, new[] { y.Min, y.Max, y.Step });
            // Pixel y grows downward, so (0, 400) is the bottom-left corner (-1, -2) and (600, 0)
            // is the top-right corner (6, 12).
            PointF bottomLeft = chart.ToDataPoint(new PointF(0, 400)), topRight = chart.ToDataPoint(new PointF(600, 0));
            Assert.Equal(-1, bottomLeft.X, 3);
            Assert.Equal(-2, bottomLeft.Y, 3);
            Assert.Equal(6, topRight.X, 3);
            Assert.Equal(12, topRight.Y, 3);

            // A point series in palette colour 0, the colour checked at its pixel below.
            PointSeries points = GraphToolbar.BuildStyle(GraphPlotType.POINT, 0);
            points.AddPoint(3f, 6.2f);
            chart.GetElements().Add(points);
            Bitmap image = (Bitmap)chart.CaptureImage();
            // (3, 6.2) lies 4/7 across and 8.2/14 up: at pixel (342.9, 165.7)
            Assert.Equal(Theme.PaletteColor(0).ToArgb(), image.GetPixel(342, 165).ToArgb());
        }

        [Fact]
        public void ZoomKeepsTheCentreValueAndZoomOutRestoresTheRange()
        {
            // 0..50 gives -10..60 with step 10, the range ZoomOut must restore; zooming in narrows
            // the step to 4 while the value at pixel (300, 200) stays put.
            ZoomPanControl chart = ChartOf(new[] { 0f, 50f }, new[] { 0f, 50f });
            PointF centre = chart.ToDataPoint(new PointF(300, 200));
            chart.ZoomIn();
            Assert.Equal(4f, chart.GetHorizontalAxis().GetScale().Step);
            Assert.Equal(centre.X, chart.ToDataPoint(new PointF(300, 200)).X, 3);
            Assert.Equal(centre.Y, chart.ToDataPoint(new PointF(300, 200)).Y, 3);
            chart.ZoomOut();
            AxisScale x = chart.GetHorizontalAxis().GetScale();
            Assert.Equal(new[] { -10f, 60f, 10f }, new[] { x.Min, x.Max, x.Step });
        }
    }
}
