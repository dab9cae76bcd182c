/*
 * Draws the horizontal axis of the chart view held in the base-class target: vertical grid and
 * step lines, a horizontal origin line, signed tick labels, a unit label and an optional title.
 * Both paint methods start at the GetOffset point and move outward left and right at once, one
 * step per loop pass, until both sides are past the bounds. ApplyScale turns an AxisScale into
 * extent, stepSize and a new x offset, and GetScale rebuilds an AxisScale from them. GetPosition
 * maps a pixel x through the same offset.
 */
using System;
using System.Drawing;
using App.Text;
using Acoustics.Charting;
using Controls;

namespace Experiments
{
    internal class HorizontalAxis : AxisRenderer
    {
        public HorizontalAxis(ViewState d界面) : base(d界面)
        {
        }

        /// <summary>
        /// Index 0 is never drawn by the loops. The only line at the offset itself is the
        /// horizontal origin line at its Y; the vertical line through its X is drawn by
        /// VerticalAxis.
        /// </summary>
        protected override void PaintGrid(Graphics g)
        {
            ViewState d界面 = this.target;

            PointF f起始 = d界面.GetOffset();
            RectangleF fr = d界面.GetBounds();

            PointF f左 = new PointF(fr.X, f起始.Y), f右 = new PointF(fr.Right, f起始.Y);

            Pen p实 = this.CreateMajorPen(), p虚 = this.CreateGridPen(), p = this.CreateMinorPen();

            Boolean b = true; int i间刻 = 0;
            if (this.showGrid)
            {
                float fg = this.GetDivisionSpacing(); b = true; i间刻 = 0;
                while (b)
                {
                    i间刻++;
                    // Skips every index that is a multiple of divisions. With divisions 5, grid
                    // lines are drawn at indices 1 to 4, 6 to 9 and so on.
                    if (i间刻 % this.divisions != 0)
                    {
                        float f位移 = i间刻 * fg;
                        PointF rightTop = new PointF(f起始.X + f位移, fr.Y), rightBottom = new PointF(f起始.X + f位移, fr.Bottom),
                            leftTop = new PointF(f起始.X - f位移, fr.Y), leftBottom = new PointF(f起始.X - f位移, fr.Bottom);

                        // Contains tests only the top point, and RectangleF.Contains excludes the
                        // right edge, so a line lying exactly on fr.Right is not drawn.
                        if (fr.Contains(rightTop))
                        {
                            g.DrawLine(p虚, rightTop, rightBottom);
                        }
                        if (fr.Contains(leftTop))
                        {
                            g.DrawLine(p虚, leftTop, leftBottom);
                        }
                    }
                    // The test runs after drawing, so each side goes one step past the edge, and
                    // Contains filters out that step. The loop ends only when both sides are out,
                    // so it needs a positive spacing.
                    b = f起始.X + i间刻 * fg <= fr.Right || f起始.X - i间刻 * fg >= fr.X;
                }
            }

            // The second pass draws with pen p at extent spacing, whether or not showGrid is set.
            i间刻 = 0; b = true;
            while (b)
            {
                i间刻++;
                float f位移 = i间刻 * this.extent;
                //上下两方
                PointF rightTop = new PointF(f起始.X + f位移, fr.Y), rightBottom = new PointF(f起始.X + f位移, fr.Bottom),
                leftTop = new PointF(f起始.X - f位移, fr.Y), leftBottom = new PointF(f起始.X - f位移, fr.Bottom);
                if (fr.Contains(rightTop))
                {
                    g.DrawLine(p, rightTop, rightBottom);
                }
                if (fr.Contains(leftTop))
                {
                    g.DrawLine(p, leftTop, leftBottom);
                }
                b = rightTop.X <= fr.Right || leftTop.X >= fr.X;
            }
            //---原点
            if (fr.Contains(f左))
            {
                g.DrawLine(p实, f左, f右);
            }
            p.Dispose(); p虚.Dispose(); p实.Dispose();
        }

        protected override void PaintTicks(Graphics g)
        {
            ViewState d界面 = this.target;
            PointF f起始 = d界面.GetOffset();
            RectangleF fr = d界面.GetBounds();

            PointF f上 = new PointF(fr.X, f起始.Y);
            SolidBrush brush = d界面.CreateTextBrush();
            //---
            PointF lastLabelPoint = f上;
            Boolean b = true; int f = 0;
            while (b)
            {
                f++;
                float f位移 = f * this.extent;
                PointF rightTick = new PointF(f起始.X + f位移, fr.Y),
               leftTick = new PointF(f起始.X - f位移, fr.Y);

                if (fr.Contains(rightTick))
                {
                    // Labels get the signed step index: f on the right and -f on the left.
                    string s = this.FormatTickLabel(f);
                    SizeF all = ImageExtensions.MeasureStringSize(s, d界面.GetLabelFont(), 0, 0);
                    //---
                    PointF fq1 = new PointF(rightTick.X - all.Width / 2, f上.Y + this.majorWidth);
                    fq1 = new PointF(fq1.X, Math.Min(fq1.Y, fr.Bottom - all.Height));//---右下
                    fq1 = new PointF(fq1.X, Math.Max(fq1.Y, fr.Y));//---左上
                    lastLabelPoint = fq1;

                    g.DrawString(s, d界面.GetLabelFont(), brush, fq1);
                }
                if (fr.Contains(leftTick))
                {
                    string s = this.FormatTickLabel(-f);
                    SizeF all = ImageExtensions.MeasureStringSize(s, d界面.GetLabelFont(), 0, 0);

                    PointF fq1 = new PointF(leftTick.X - all.Width / 2, f上.Y + this.majorWidth);
                    fq1 = new PointF(fq1.X, Math.Min(fq1.Y, fr.Bottom - all.Height));//---右下
                    fq1 = new PointF(fq1.X, Math.Max(fq1.Y, fr.Y));//---左上
                    lastLabelPoint = fq1;

                    g.DrawString(s, d界面.GetLabelFont(), brush, fq1);
                }
                b = rightTick.X <= fr.Right || leftTick.X >= fr.X;
            }
            //---单位处理
            string s单位 = StringTable.GetString105();
            SizeF sizef = ImageExtensions.MeasureStringSize(s单位, d界面.GetLabelFont(), 0, 0);

            // Puts the unit text to the left of the offset, with its right edge majorWidth + 2
            // pixels before offset X. It is clamped only vertically.
            PointF fq = new PointF(f起始.X - sizef.Width - this.majorWidth - 2, f起始.Y + this.majorWidth);
            fq = new PointF(fq.X, Math.Min(fq.Y, fr.Bottom - sizef.Height));//---右下
            fq = new PointF(fq.X, Math.Max(fq.Y, fr.Y));//---左上
            g.DrawString(s单位, d界面.GetLabelFont(), brush, fq);

            //---信息处理
            if (!string.IsNullOrEmpty(this.title))
            {
                SizeF all = ImageExtensions.MeasureStringSize(this.title, d界面.GetAxisFont(), 0, 0);
                // The title starts right-aligned 20 pixels from the right edge, one text height
                // below the origin line.
                PointF fq2 = new PointF(fr.Right - all.Width - 20, f起始.Y + all.Height);

                if ((fq2.Y + all.Height) > fr.Bottom)//---上界始不满足可移
                {
                    // If the title would run past the bottom, it moves above both the origin line
                    // and the last tick label.
                    float fDown = Math.Min(f上.Y, lastLabelPoint.Y) - all.Height;//---实际的最下
                    fq2 = new PointF(fq2.X, fDown);
                }
                else if ((fq2.Y - all.Height) < fr.Y)//---超出界面可移
                {
                    fq2 = new PointF(fq2.X, fr.Y + all.Height);
                }
                g.DrawString(this.title, d界面.GetAxisFont(), brush, fq2);
            }
            //---
            brush.Dispose();
        }

        /// <summary>
        /// Returns (fx - offset X) / GetStepCount(). After ApplyScale with GetStepCount() 10 and
        /// Min -2, the offset X is 20, so fx 0 gives -2 and fx 20 gives 0.
        /// </summary>
        public override float GetPosition(float fx)
        {
            ViewState d界面 = this.target;
            PointF f起始 = d界面.GetOffset();
            float f底 = fx - f起始.X, f每单位累计 = this.GetStepCount();
            return f底 / f每单位累计;
        }
        public override void ApplyScale(AxisScale 数列)
        {
            this.title = 数列.Label;
            // Pixels per tick: a width of 600 with CountTicksExact() 12 gives an extent of 50.
            this.extent = this.target.GetBounds().Width / 数列.CountTicksExact();
            this.stepSize = 数列.Step;

            // Shifts the offset so that pixel x 0 maps to Min, keeping the current Y.
            float f新x移 = -this.GetStepCount() * 数列.Min;

            this.target.SetOffset(new PointF(f新x移, this.target.GetOffset().Y));
        }
        public override AxisScale GetScale()
        {
            // Of the constructed values, only Label, Step, Min and Max are replaced below.
            AxisScale cpThis = new AxisScale(StringTable.GetString0(), -2, 8, 1)
            {
                Label = this.title,
                Step = (float)Math.Round(this.stepSize, 5)
            };

            float ik = -this.target.GetOffset().X / this.GetStepCount();
            cpThis.Min = (float)Math.Round(ik, 4, MidpointRounding.AwayFromZero);
            // Max is the unrounded Min plus the visible tick count times stepSize: 600 / 50 * 1 +
            // (-2) = 10.
            float ik2 = this.target.GetBounds().Width / this.extent * this.stepSize + ik;
            cpThis.Max = (float)Math.Round(ik2, 4, MidpointRounding.AwayFromZero);
            return cpThis;
        }
    }
}
