/*
 * Mutable drawing parameters (pixel bounds, origin offset, per-axis scale, fonts and text colour)
 * held in one instance that ZoomPanControl shares with its axes and passes to every diagram item.
 * The control rewrites bounds, scale, fonts and colour at the start of each DrawChart, so values
 * set from outside last only until the next draw.
 */
using App.Text;
using Controls;
using App.Controls;
using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Linq;
using System.Windows.Forms;
namespace Acoustics.Charting
{
    /// <summary>
    /// 绘图视图参数
    /// </summary>
    internal class ViewState
    {
        private RectangleF bounds;
        private PointF offset;
        private PointF scale;
        /// <summary>
        /// Both fonts start identical; DrawChart replaces them with the control's Font and its
        /// title font.
        /// </summary>
        private Font labelFont = new Font(StringTable.GetString114(), 12, FontStyle.Bold);
        private Font axisFont = new Font(StringTable.GetString114(), 12, FontStyle.Bold);
        public RectangleF GetBounds()
        {
            return this.bounds;
        }
        public void SetBounds(RectangleF value)
        {
            this.bounds = value;
        }
        public PointF GetOffset()
        {
            return this.offset;
        }
        public void SetOffset(PointF value)
        {
            this.offset = value;
        }
        public PointF GetScale()
        {
            return this.scale;
        }

        public void SetScale(PointF value)
        {
            this.scale = value;
        }
        private Color textColor = Color.White;
        public Color GetTextColor()
        {
            return this.textColor;
        }

        public void SetTextColor(Color value)
        {
            this.textColor = value;
        }

        public Font GetLabelFont()
        {
            return this.labelFont;
        }
        public void SetLabelFont(Font value)
        {
            this.labelFont = value;
        }

        public Font GetAxisFont()
        {
            return this.axisFont;
        }

        public void SetAxisFont(Font value)
        {
            this.axisFont = value;
        }

        public ViewState(RectangleF rect, PointF origin, PointF lineRatio)
        {
            this.bounds = rect;
            this.offset = origin;
            this.scale = lineRatio;
        }

        public bool ContainsPoint(PointF p)
        {
            // RectangleF.Contains includes the left and top edges but excludes the right and
            // bottom ones.
            bool flag = this.bounds.Contains(p);
            return flag;
        }

        public bool ContainsScaledPoint(PointF p)
        {
            // Multiplies by scale without adding the offset before testing; p = (3, 4) with scale
            // (10, 20) tests (30, 80).
            var p2 = new PointF(p.X * this.scale.X, p.Y * this.scale.Y);
            bool flag = this.bounds.Contains(p2);
            return flag;
        }

        public SolidBrush CreateTextBrush()
        {
            // Each call creates a new brush; the caller must dispose it, as DrawChart does.
            return new SolidBrush(this.textColor);
        }
    }

}
