/*
 * Holds a list of data points with styling, and draws them as round markers and an optional
 * connecting polyline or curve, converting data coordinates to screen coordinates with the view's
 * scale and offset. All constructors apply the same default styling and differ only in how the
 * point list is obtained; the Add methods and ClearPoints change that list between draws.
 */
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;
using Acoustics.Charting;

namespace Experiments
{
    internal class PointSeries : DiagramItem
    {
        /// <summary>
        /// The list constructor and the Points getter share this same instance, so edits made
        /// through either show up on the next draw.
        /// </summary>
        private List<PointF> points;
        private float markerSize;
        private float markerBorderWidth;
        private Color fillColor;
        private Color markerBorderColor;
        private Color lineColor;
        private float lineWidth;
        private bool showMarkers;
        private bool showLine;
        /// <summary>
        /// Unset here, so curve starts false, dashStyle starts at Solid (the enum's zero value) and
        /// dashPattern starts null.
        /// </summary>
        private bool curve;
        private DashStyle dashStyle;
        private float[] dashPattern;
        private LineCap capStyle;

        public List<PointF> Points
        {
            get { return points; }
        }
        public float MarkerSize
        {
            get { return markerSize; }
            set { markerSize = value; }
        }
        public float MarkerBorderWidth
        {
            get { return markerBorderWidth; }
            set { markerBorderWidth = value; }
        }
        public Color FillColor
        {
            get { return fillColor; }
            set { fillColor = value; }
        }
        public Color MarkerBorderColor
        {
            get { return markerBorderColor; }
            set { markerBorderColor = value; }
        }
        public Color LineColor
        {
            get { return lineColor; }
            set { lineColor = value; }
        }
        public float LineWidth
        {
            get { return lineWidth; }
            set { lineWidth = value; }
        }
        public bool ShowMarkers
        {
            get { return showMarkers; }
            set { showMarkers = value; }
        }
        public bool ShowLine
        {
            get { return showLine; }
            set { showLine = value; }
        }
        public bool Curve
        {
            get { return curve; }
            set { curve = value; }
        }
        public DashStyle DashStyle
        {
            get { return dashStyle; }
            set { dashStyle = value; }
        }
        public float[] DashPattern
        {
            get { return dashPattern; }
            set { dashPattern = value; }
        }
        public LineCap CapStyle
        {
            get { return capStyle; }
            set { capStyle = value; }
        }
        public PointSeries()
        {
            markerSize = 4f;
            markerBorderWidth = 2f;
            fillColor = Color.Blue;
            markerBorderColor = Color.Green;
            lineColor = Color.Blue;
            lineWidth = 2f;
            showMarkers = true;
            showLine = true;
            capStyle = LineCap.Round;
            points = new List<PointF>();
        }
        /// <summary>
        /// Stores the caller's list without copying it, so later changes on either side affect
        /// both.
        /// </summary>
        public PointSeries(List<PointF> pointList)
        {
            markerSize = 4f;
            markerBorderWidth = 2f;
            fillColor = Color.Blue;
            markerBorderColor = Color.Green;
            lineColor = Color.Blue;
            lineWidth = 2f;
            showMarkers = true;
            showLine = true;
            capStyle = LineCap.Round;
            points = pointList;
        }
        /// <summary>
        /// The count comes from xs: a shorter ys throws on indexing and extra ys entries are
        /// ignored.
        /// </summary>
        public PointSeries(float[] xs, float[] ys)
        {
            markerSize = 4f;
            markerBorderWidth = 2f;
            fillColor = Color.Blue;
            markerBorderColor = Color.Green;
            lineColor = Color.Blue;
            lineWidth = 2f;
            showMarkers = true;
            showLine = true;
            capStyle = LineCap.Round;
            int count = xs.Length;
            points = new List<PointF>();
            for (int i = 0; i < count; i++)
            {
                points.Add(new PointF(xs[i], ys[i]));
            }
        }
        public PointSeries(List<float> xs, List<float> ys)
        {
            markerSize = 4f;
            markerBorderWidth = 2f;
            fillColor = Color.Blue;
            markerBorderColor = Color.Green;
            lineColor = Color.Blue;
            lineWidth = 2f;
            showMarkers = true;
            showLine = true;
            capStyle = LineCap.Round;
            int count = xs.Count;
            points = new List<PointF>();
            for (int i = 0; i < count; i++)
            {
                points.Add(new PointF(xs[i], ys[i]));
            }
        }
        /// <summary>
        /// Uses each value's index as its x, giving points (0, ys[0]), (1, ys[1]), and so on.
        /// </summary>
        public PointSeries(List<float> ys)
        {
            markerSize = 4f;
            markerBorderWidth = 2f;
            fillColor = Color.Blue;
            markerBorderColor = Color.Green;
            lineColor = Color.Blue;
            lineWidth = 2f;
            showMarkers = true;
            showLine = true;
            capStyle = LineCap.Round;
            int count = ys.Count;
            points = new List<PointF>();
            for (int i = 0; i < count; i++)
            {
                points.Add(new PointF(i, ys[i]));
            }
        }
        public void AddPoint(float x, float y)
        {
            points.Add(new PointF(x, y));
        }
        public void AddPoint(PointF point)
        {
            points.Add(point);
        }
        public void AddPoints(List<PointF> pointList)
        {
            points.AddRange(pointList);
        }
        public void AddPoints(PointF[] pointArray)
        {
            points.AddRange(pointArray);
        }
        public List<float> XValues()
        {
            List<float> values = new List<float>();
            foreach (PointF point in points)
            {
                values.Add(point.X);
            }
            return values;
        }
        public List<float> YValues()
        {
            List<float> values = new List<float>();
            foreach (PointF point in points)
            {
                values.Add(point.Y);
            }
            return values;
        }
        protected override void DrawElement(Graphics graphics, ViewState view)
        {
            SolidBrush fillBrush = new SolidBrush(fillColor);
            SolidBrush borderBrush = new SolidBrush(markerBorderColor);
            Pen pen = new Pen(lineColor, lineWidth);
            pen.DashStyle = dashStyle;
            // A custom pattern is applied only when one is set; otherwise the pen keeps dashStyle
            // alone.
            if (dashPattern != null)
            {
                pen.DashPattern = dashPattern;
            }
            pen.StartCap = capStyle;
            pen.EndCap = capStyle;
            PointF[] screenPoints = new PointF[points.Count];
            int index = 0;
            foreach (PointF point in points)
            {
                float x = point.X;
                float y = point.Y;
                // Example: scale (10, 10), offset (50, 200) and point (2, 3) map to screen (70,
                // 170); y is subtracted because screen y grows downward.
                float screenX = x * view.GetScale().X + view.GetOffset().X;
                // 直角坐标系的y轴和屏幕坐标系是反的
                float screenY = view.GetOffset().Y - y * view.GetScale().Y;
                if (showMarkers)
                {
                    // The border colour fills a circle of diameter markerSize + markerBorderWidth
                    // (6 by default), then the fill colour covers a circle of diameter markerSize
                    // (4), leaving a ring 1 pixel wide.
                    RectangleF outer = new RectangleF(screenX - (markerSize + markerBorderWidth) / 2f, screenY - (markerSize + markerBorderWidth) / 2f, markerSize + markerBorderWidth, markerSize + markerBorderWidth);
                    graphics.FillEllipse(borderBrush, outer);
                    RectangleF inner = new RectangleF(screenX - markerSize / 2f, screenY - markerSize / 2f, markerSize, markerSize);
                    graphics.FillEllipse(fillBrush, inner);
                }
                screenPoints[index] = new PointF(screenX, screenY);
                index++;
            }
            // A line needs at least two points, and a curve at least three; with curve on and
            // exactly two points, no line is drawn.
            if (showLine && screenPoints.Length > 1)
            {
                if (curve)
                {
                    if (screenPoints.Length > 2)
                    {
                        graphics.DrawCurve(pen, screenPoints);
                    }
                }
                else
                {
                    graphics.DrawLines(pen, screenPoints);
                }
            }
            // The brushes and pen are created on every draw and disposed here.
            fillBrush.Dispose();
            borderBrush.Dispose();
            pen.Dispose();
        }
        public void ClearPoints()
        {
            // Replaces the list instead of clearing it, so a list passed in earlier or returned by
            // Points keeps its contents and is no longer drawn.
            points = new List<PointF>();
        }
    }
}
