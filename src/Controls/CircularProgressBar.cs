/*
 * A WinForms control that paints a progress indicator, either as a ring or as a thermometer-style
 * bar, and then draws the control's Text centered over it. Setting Value, resizing, or changing
 * Text calls Invalidate. The other property setters only store their field, so those changes show
 * at the next repaint. OnPaint turns on antialiasing, picks one renderer by Shape, and calls
 * RenderText last so the text lands on top. Both renderers map Value into the Minimum..Maximum
 * span as a fraction, draw the background track with StartColor and draw the filled part with
 * EndColor.
 */
using App.Text;
using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;

namespace Controls
{
    public class CircularProgressBar : Control
    {
        /// <summary>
        /// Maximum and Minimum bound the span that Value is mapped over. Both renderers divide by
        /// Maximum - Minimum.
        /// </summary>
        public int Maximum
        {
            get { return maximum; }
            set { maximum = value; }
        }
        public int Minimum
        {
            get { return minimum; }
            set { minimum = value; }
        }
        /// <summary>
        /// Value is not clamped, so a value outside Minimum..Maximum gives a fraction below 0 or
        /// above 1 in the renderers.
        /// </summary>
        public int Value
        {
            get { return currentValue; }
            set { currentValue = value; Invalidate(); }
        }
        public LineCap StartCap
        {
            get { return startCap; }
            set { startCap = value; }
        }
        public LineCap EndCap
        {
            get { return endCap; }
            set { endCap = value; }
        }
        public Color StartColor
        {
            get { return startColor; }
            set { startColor = value; }
        }
        public Color EndColor
        {
            get { return endColor; }
            set { endColor = value; }
        }
        /// <summary>
        /// Defaults to 0. Both renderers subtract 2 * thickness from the track size to get the size
        /// of the inner filled part.
        /// </summary>
        public int Thickness
        {
            get { return thickness; }
            set { thickness = value; }
        }
        /// <summary>
        /// This is the width of the StartColor outline drawn around the text. A value of 0 makes
        /// RenderText fall back to plain TextRenderer drawing.
        /// </summary>
        public int OutlineWidth
        {
            get { return outlineWidth; }
            set { outlineWidth = value; }
        }
        /// <summary>
        /// Hides Control.Padding with a single int margin that the renderers apply on every side.
        /// The base Padding property is left untouched.
        /// </summary>
        public new int Padding
        {
            get { return padding; }
            set { padding = value; }
        }
        /// <summary>
        /// IsVertical and IsHorizontal are always opposites, and a square control counts as
        /// horizontal.
        /// </summary>
        public bool IsVertical
        {
            get { return Height > Width; }
        }
        public bool IsHorizontal
        {
            get { return Height <= Width; }
        }
        /// <summary>
        /// Only the ring renderer reads this. It caps the outer pen width and sets the extra margin
        /// kept for anchor caps.
        /// </summary>
        public int Radius
        {
            get { return radius; }
            set { radius = value; }
        }
        public int PointerWidth
        {
            get { return pointerWidth; }
            set { pointerWidth = value; }
        }
        public ProgressBarShape Shape
        {
            get { return shape; }
            set { shape = value; }
        }
        public bool ShowPointer
        {
            get { return showPointer; }
            set { showPointer = value; }
        }

        private int maximum = 100;
        private int minimum;
        private int currentValue;
        private LineCap startCap = LineCap.RoundAnchor;
        private LineCap endCap = LineCap.Round;
        /// <summary>
        /// Both default colors are parsed as HTML color strings taken from StringTable when the
        /// control is constructed.
        /// </summary>
        private Color startColor = ColorTranslator.FromHtml(StringTable.GetString27());
        private Color endColor = ColorTranslator.FromHtml(StringTable.GetString103());
        private int padding = 1;
        private int thickness;
        private int outlineWidth = 2;
        private int radius = 20;
        private int pointerWidth = 5;
        /// <summary>
        /// Defaults to THERMOMETER because that is the enum's first member.
        /// </summary>
        private ProgressBarShape shape;
        private bool showPointer = true;

        public enum ProgressBarShape { THERMOMETER, RING }

        /// <summary>
        /// True when the start cap is one of the four anchor caps. GDI+ draws those caps wider than
        /// the line, so the renderers reserve extra room at that end.
        /// </summary>
        private bool HaveRingEndPoint()
        {
            return startCap.Equals(LineCap.ArrowAnchor) || startCap.Equals(LineCap.DiamondAnchor) || startCap.Equals(LineCap.RoundAnchor) || startCap.Equals(LineCap.SquareAnchor);
        }

        /// <summary>
        /// Same test as HaveRingEndPoint, but applied to the end cap.
        /// </summary>
        private bool HaveThermoEndPoint()
        {
            return endCap.Equals(LineCap.ArrowAnchor) || endCap.Equals(LineCap.DiamondAnchor) || endCap.Equals(LineCap.RoundAnchor) || endCap.Equals(LineCap.SquareAnchor);
        }

        protected override void OnSizeChanged(EventArgs e)
        {
            base.OnSizeChanged(e);
            Invalidate();
        }

        protected override void OnTextChanged(EventArgs e)
        {
            base.OnTextChanged(e);
            Invalidate();
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);
            e.Graphics.SmoothingMode = SmoothingMode.AntiAlias;
            e.Graphics.InterpolationMode = InterpolationMode.HighQualityBicubic;
            // Exactly one shape is drawn per paint: THERMOMETER selects the bar, and any other
            // value falls through to the ring.
            if (shape.Equals(ProgressBarShape.THERMOMETER)) { RenderThermometerProgressBar(e.Graphics, ClientRectangle); } else { RenderRingProgressBar(e.Graphics, ClientRectangle); }
            RenderText(e.Graphics, ClientRectangle);
        }

        /// <summary>
        /// Draws a full StartColor circle as the track, then an EndColor arc over it. Example:
        /// 100x80 control, padding 1, radius 20, thickness 0, anchor start cap. pieceCap = 10, v =
        /// 78, h = 58, d = 58, t = 20, center (50, 40). The outer rectangle starts at (31, 21) with
        /// size 38, so a 20-wide pen on that 38-wide circle reaches d/2 = 29 from the center. With
        /// Value 25 in 0..100, rt = 90.
        /// </summary>
        private void RenderRingProgressBar(Graphics g, Rectangle rec)
        {
            float pieceCap = 0;
            if (HaveRingEndPoint() || HaveThermoEndPoint())
            {
                // radius / 2 is integer division, so radius 21 also gives 10. This margin is
                // reserved whenever either cap is an anchor cap.
                pieceCap = radius / 2 - 2 * thickness;
            }
            float v = rec.Width - 2 * padding - 2 * pieceCap;
            float h = rec.Height - 2 * padding - 2 * pieceCap;
            float d = Math.Min(v, h);
            float diameter2 = d - 2 * thickness;
            float bigRadius = d / 2;
            float radius2 = diameter2 / 2;
            float t = Math.Min(radius, bigRadius);
            float t2 = t - 2 * thickness;
            float vx = rec.Width / 2f;
            float hy = rec.Height / 2f;
            float rt = 360f * (currentValue - minimum) / (maximum - minimum);
            PointF ptFo = new PointF((vx - bigRadius + t / 2), (hy - bigRadius + t / 2));
            PointF ptTo = new PointF((vx - radius2 + t2 / 2), (hy - radius2 + t2 / 2));
            SizeF szFo = new SizeF((d - t), (d - t));
            SizeF szTo = new SizeF((diameter2 - t2), (diameter2 - t2));
            RectangleF rectOuter = new RectangleF(ptFo, szFo);
            RectangleF rectInner = new RectangleF(ptTo, szTo);
            Pen pnOut = new Pen(new SolidBrush(startColor), t);
            pnOut.SetLineCap(startCap, endCap, DashCap.Round);
            Pen pnInn = new Pen(new SolidBrush(endColor), t2);
            pnInn.SetLineCap(startCap, endCap, DashCap.Round);
            g.DrawArc(pnOut, rectOuter, 0, 360);
            // In GDI+, -90 degrees is twelve o'clock and positive sweeps run clockwise, so the
            // fill grows clockwise from the top.
            g.DrawArc(pnInn, rectInner, -90, rt);
            if (showPointer)
            {
                // sin and cos are swapped relative to the usual form so the angle is measured
                // clockwise from twelve o'clock, matching the arc. At rt = 90 the pointer ends at
                // (vx + radius2, hy), which is three o'clock.
                float cx = vx + radius2 * (float)Math.Sin((rt / 180) * Math.PI);
                float cy = hy - radius2 * (float)Math.Cos((rt / 180) * Math.PI);
                g.DrawLine(new Pen(new SolidBrush(endColor), (float)pointerWidth), vx, hy, cx, cy);
            }
            pnOut.Dispose();
            pnInn.Dispose();
        }

        /// <summary>
        /// The track is a thick line of width d1 (half the usable cross size), and the fill is a
        /// thinner line of width d2 drawn over it. When the fill is still shorter than a
        /// RoundAnchor start cap, the code instead fills a chord of that cap's circle. Horizontal
        /// bars grow left to right; vertical bars grow from the bottom up.
        /// </summary>
        private void RenderThermometerProgressBar(Graphics g, Rectangle rec)
        {
            int w = rec.Width - 2 * padding;
            int h = rec.Height - 2 * padding;
            float d1 = 0; float d2 = 0;
            float x1 = 0; float x2 = 0;
            float y1 = 0; float y2 = 0;
            float level = 0; float limit = 0; float arc = 0;
            float angle = 0; float kappa = 0;
            RectangleF rectInner = new RectangleF();
            if (IsHorizontal)
            {
                // h is an int, so h / 2 truncates. Example: height 40, padding 1 gives h = 38 and
                // d1 = 19.
                d1 = h / 2; d2 = d1 - 2 * thickness;
                // An anchor start cap needs a full d1 of inset, while other caps need d1 / 2.
                // Example: with a RoundAnchor start, x1 = 1 + 19 = 20.
                if (HaveRingEndPoint()) { x1 = padding + d1; } else { x1 = padding + d1 / 2; }
                if (HaveThermoEndPoint()) { x2 = rec.Width - padding - d1; }
                else if (endCap == LineCap.Flat) { x2 = rec.Width - padding; }
                else { x2 = rec.Width - padding - d1 / 2; }
                y1 = rec.Height / 2;
                y2 = y1;
                limit = x1 + d2;
                // level is the pixel x where the fill ends, not a fraction. Example: width 200,
                // Round end cap, so x2 = 200 - 1 - 9.5 = 189.5. With Value 50 of 0..100, level =
                // 20 + 169.5 * 0.5 = 104.75.
                level = x1 + (x2 - x1) * (currentValue - minimum) / (maximum - minimum);
                arc = padding + 2 * thickness + 2 * (level - x1);
                rectInner = new RectangleF(padding + 2 * thickness, padding + 2 * thickness, 2 * d2, 2 * d2);
                // The chord of the anchor circle (center (x1, y1), radius d2) sits at x = arc. The
                // sweep is symmetric around 180 degrees, the circle's left side. Example: level
                // 25, thickness 0 gives arc = 11 and acos(9/19) of about 61.7 degrees, so angle is
                // about 118.3 and kappa about 123.4.
                float t = (float)(Math.Acos((x1 - arc) / d2) / Math.PI * 180);
                angle = (180 - t); kappa = 2 * t;
            }
            else
            {
                d1 = w / 2; d2 = d1 - 2 * thickness;
                if (HaveRingEndPoint()) { y1 = rec.Height - padding - d1; } else { y1 = rec.Height - padding - d1 / 2; }
                if (HaveThermoEndPoint()) { y2 = padding + d1; }
                else if (endCap == LineCap.Flat) { y2 = padding; }
                else { y2 = padding + d1 / 2; }
                x1 = rec.Width / 2;
                x2 = x1;
                limit = y1 - d2;
                // Here y1 is the bottom and y2 the top, so level falls as Value rises.
                level = y1 + (y2 - y1) * (currentValue - minimum) / (maximum - minimum);
                arc = y1 + d2 + 2 * (level - y1);
                rectInner = new RectangleF(padding + 2 * thickness, y1 - d2, 2 * d2, 2 * d2);
                float t = (float)(Math.Acos((arc - y1) / d2) / Math.PI * 180);
                // The sweep is centered on 90 degrees, which in GDI+ is straight down. The chord
                // therefore grows upward from the bottom of the start cap.
                angle = 90 - t; kappa = 2 * t;
            }
            Pen pnOut = new Pen(new SolidBrush(startColor), d1);
            pnOut.SetLineCap(startCap, endCap, DashCap.Round);
            Pen pnInn = new Pen(new SolidBrush(endColor), d2);
            pnInn.SetLineCap(startCap, endCap, DashCap.Round);
            g.DrawLine(pnOut, x1, y1, x2, y2);
            if (level > 0)
            {
                // limit marks where the fill leaves the round start cap: x1 + d2 when horizontal,
                // y1 - d2 when vertical. Before that point, a line with its own RoundAnchor cap
                // would be wider than the filled length, so a closed arc chord is filled instead.
                if (startCap == LineCap.RoundAnchor && (IsHorizontal && level < limit || IsVertical && level > limit))
                {
                    GraphicsPath path = new GraphicsPath();
                    path.AddArc(rectInner, angle, kappa);
                    path.CloseFigure();
                    g.FillPath(new SolidBrush(endColor), path);
                }
                else
                {
                    if (IsHorizontal) { g.DrawLine(pnInn, x1, y1, level, y2); }
                    else { g.DrawLine(pnInn, x1, y1, x2, level); }
                }
            }
            pnOut.Dispose();
            pnInn.Dispose();
        }

        private void RenderText(Graphics g, Rectangle rec)
        {
            // An empty Text draws nothing, so the bar alone stays visible.
            if (Text.Length == 0) { return; }
            FontFamily fontFamily = Font.FontFamily;
            FontStyle fontStyle = Font.Style;
            // GraphicsPath.AddString takes the em size in world units, so points are converted to
            // pixels. Example: 12 pt at 96 DPI gives 96 * 12 / 72 = 16.
            float emSize = g.DpiY * Font.Size / 72;
            StringFormat sf = new StringFormat();
            int width = outlineWidth; SizeF textSize = g.MeasureString(Text, Font);
            // Centers the measured text box in the client area. Only the outline path uses this
            // point; TextRenderer centers by itself through its flags.
            int x = (rec.Width - (int)textSize.Width) / 2;
            int y = (rec.Height - (int)textSize.Height) / 2;
            if (outlineWidth == 0)
            {
                TextRenderer.DrawText(g, Text, Font, rec, ForeColor, Color.Transparent, TextFormatFlags.HorizontalCenter | TextFormatFlags.VerticalCenter);
            }
            else
            {
                GraphicsPath graphicsPath = new GraphicsPath();
                graphicsPath.AddString(Text, fontFamily, (int)fontStyle, emSize, new Point(x, y), sf);
                Pen borderPen = new Pen(startColor, width);
                // The stroke is drawn before the fill, so the fill covers the inner half of the
                // outline and only the outer half stays visible.
                g.DrawPath(borderPen, graphicsPath);
                SolidBrush sb = new SolidBrush(ForeColor);
                g.FillPath(sb, graphicsPath);
                graphicsPath.Dispose();
                borderPen.Dispose();
                sb.Dispose();
            }
        }
    }
}
