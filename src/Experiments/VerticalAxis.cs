/*
 * Draws the vertical axis of the chart view held in the base-class target, mirroring
 * HorizontalAxis on y: horizontal grid and step lines moving up and down from the offset Y, a
 * vertical origin line at the offset X, labels left of the origin, and a title rotated by -90
 * degrees. Pixel y grows downward, so GetPosition uses offset Y minus y. ApplyScale places the
 * offset relative to the bounds bottom, and GetScale reverses that calculation.
 */
using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using App.Text;
using Acoustics.Charting;
using Controls;

namespace Experiments
{
    internal class VerticalAxis : AxisRenderer
    {
        public VerticalAxis(ViewState d界面) : base(d界面)
        {
        }

        /// <summary>
        /// Index 0 is never drawn by the loops; the vertical line through the offset X is drawn as
        /// the origin line instead.
        /// </summary>
        protected override void PaintGrid(Graphics g)
        {
            ViewState d界面 = this.target;
            PointF f起始 = d界面.GetOffset();
            RectangleF fr = d界面.GetBounds();
            PointF f左 = new PointF(f起始.X, fr.Y), f右 = new PointF(f起始.X, fr.Bottom);
            Pen p实 = this.CreateMajorPen(), p虚 = this.CreateGridPen(), p = this.CreateMinorPen();

            Boolean b = true; int i间刻 = 0;
            if (this.showGrid)
            {
                float f每分格数值 = this.GetDivisionSpacing(); b = true; i间刻 = 0;

                while (b)
                {
                    i间刻++;
                    float f位移 = i间刻 * f每分格数值;
                    // Multiples of divisions are skipped. With divisions 4, grid lines fall at
                    // indices 1 to 3, 5 to 7 and so on.
                    if (i间刻 % this.divisions != 0)
                    {
                        PointF upperStart = new PointF(fr.X, f起始.Y - f位移), upperEnd = new PointF(fr.Right, f起始.Y - f位移),
                            lowerStart = new PointF(fr.X, f起始.Y + f位移), lowerEnd = new PointF(fr.Right, f起始.Y + f位移);

                        if (fr.Contains(upperStart))
                        {
                            g.DrawLine(p虚, upperStart, upperEnd);
                        }
                        if (fr.Contains(lowerStart))
                        {
                            g.DrawLine(p虚, lowerStart, lowerEnd);
                        }
                    }
                    // Checked after drawing, so each side goes one step past the bounds, and
                    // Contains filters out that step. The loop needs a positive spacing to end.
                    b = f起始.Y - f位移 >= fr.Y || f起始.Y + f位移 <= fr.Bottom;
                }
            }
            // The second pass draws with pen p at extent spacing, whether or not showGrid is set.
            i间刻 = 0; b = true;
            while (b)
            {
                i间刻++;
                float f需求 = i间刻 * this.extent;

                PointF upperStart = new PointF(fr.X, f起始.Y - f需求), upperEnd = new PointF(fr.Right, f起始.Y - f需求),
                    lowerStart = new PointF(fr.X, f起始.Y + f需求), lowerEnd = new PointF(fr.Right, f起始.Y + f需求);
                if (fr.Contains(upperStart))
                {
                    g.DrawLine(p, upperStart, upperEnd);
                }
                if (fr.Contains(lowerStart))
                {
                    g.DrawLine(p, lowerStart, lowerEnd);
                }
                // RectangleF.Contains excludes the bottom edge, so a line exactly on fr.Bottom is
                // skipped.
                b = upperStart.Y >= fr.Y || lowerStart.Y <= fr.Bottom;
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

            PointF f左 = new PointF(f起始.X, fr.Y);
            // Holds the last label's position, with the width of the widest label so far. The
            // title placement below uses its Width and Right.
            RectangleF fr上 = new RectangleF(f左, new SizeF(0, 0));
            SolidBrush brush = d界面.CreateTextBrush();
            Boolean b = true; int f = 0;
            while (b)
            {
                f++;
                float f需求 = f * this.extent;
                PointF fu = new PointF(fr.X, f起始.Y - f需求),
                    fd = new PointF(fr.X, f起始.Y + f需求);

                if (fr.Contains(fu))
                {
                    // Labels above the origin get +f and labels below get -f, since values grow
                    // upward.
                    string s = this.FormatTickLabel(f);
                    SizeF all = ImageExtensions.MeasureStringSize(s, d界面.GetLabelFont(), 2, 0);
                    // Right-aligns the label majorWidth + 2 pixels left of the origin and centers
                    // it on the tick. It is then kept within fr.X and fr.Right - width -
                    // majorWidth.
                    PointF fq = new PointF(f左.X - all.Width - this.majorWidth - 2, fu.Y - all.Height / 2);
                    fq = new PointF(Math.Min(fq.X, fr.Right - all.Width - this.majorWidth), fq.Y);
                    fq = new PointF(Math.Max(fq.X, fr.X), fq.Y);
                    // Keeps the widest width: labels 20 and then 30 wide leave 30.
                    fr上 = new RectangleF(fq, new SizeF(Math.Max(all.Width, fr上.Width), all.Height));
                    g.DrawString(s, d界面.GetLabelFont(), brush, fq);
                }
                if (fr.Contains(fd))
                {
                    string s = this.FormatTickLabel(-f);
                    SizeF all = ImageExtensions.MeasureStringSize(s, d界面.GetLabelFont(), 2, 0);
                    PointF fq = new PointF(f左.X - all.Width - this.majorWidth - 2, fd.Y - all.Height / 2);
                    fq = new PointF(Math.Min(fq.X, fr.Right - all.Width - this.majorWidth), fq.Y);
                    fq = new PointF(Math.Max(fq.X, fr.X), fq.Y);
                    fr上 = new RectangleF(fq, new SizeF(Math.Max(all.Width, fr上.Width), all.Height));
                    g.DrawString(s, d界面.GetLabelFont(), brush, fq);
                }

                b = fu.Y >= fr.Y ||  fd.Y <= fr.Bottom;
            }

            if (!string.IsNullOrEmpty(this.title))
            {
                SizeF all2 = ImageExtensions.MeasureStringSize(this.title, d界面.GetAxisFont(), 0, 0);
                // fx is the title's center: left of the widest label by half a text height, and 20
                // pixels plus half the text length below the top.
                PointF fx = new PointF(f左.X - fr上.Width - all2.Height * 0.5f, fr.Y + all2.Width / 2 + 20);
                if ((fx.X - all2.Height / 2) < fr.X)//---尽左
                {
                    // If the rotated title would cross the left edge, it moves to the right of
                    // both the origin and the last label.
                    float fR = Math.Max(f左.X, fr上.Right) + all2.Height * 0.5f;
                    fx = new PointF(fR, fx.Y);
                }
                else if ((fx.X + all2.Height / 2) > fr.Right)//---尽右不满足
                {
                    fx = new PointF(fr.Right - all2.Height * 1.5f, fx.Y);//---不加20这里紧靠
                }
                // fq is the top-left corner of the unrotated text centered on fx. RotateAt(-90,
                // fx) turns it about that center so it reads bottom to top.
                PointF fq = new PointF(fx.X - all2.Width / 2, fx.Y - all2.Height / 2);
                Matrix dnm = new Matrix();
                dnm.RotateAt(-90, fx);
                Matrix dng = g.Transform.Clone();
                // Replaces the current transform instead of combining with it, then restores the
                // saved copy afterwards.
                g.Transform = dnm;
                g.DrawString(this.title, d界面.GetAxisFont(), brush, fq);
                g.Transform = dng;
                dnm.Dispose();
            }

            brush.Dispose();
        }

        public override float GetPosition(float fx)
        {
            ViewState d界面 = this.target;
            PointF f起始 = d界面.GetOffset();
            // Returns (offset Y - fx) / GetStepCount(). With bottom 400, GetStepCount() 10 and Min
            // -2, the offset Y is 380, so fx 400 gives -2.
            float f底 = f起始.Y - fx, f每单位累计 = this.GetStepCount();
            return f底 / f每单位累计;
        }
        public override void ApplyScale(AxisScale 数列)
        {
            this.title = 数列.Label;
            // Pixels per tick: a height of 400 with CountTicksExact() 8 gives an extent of 50.
            this.extent = this.target.GetBounds().Height / 数列.CountTicksExact();
            this.stepSize = 数列.Step;

            // Puts the offset so the bounds bottom maps to Min: 400 + 10 * (-2) = 380.
            float f新Y移 = this.target.GetBounds().Bottom + this.GetStepCount() * 数列.Min;

            this.target.SetOffset(new PointF(this.target.GetOffset().X, f新Y移));
        }
        public override AxisScale GetScale()
        {
            AxisScale cpThis = new AxisScale(StringTable.GetString0(), -2, 8, 1)
            {
                Label = this.title
            };

            // Reverses ApplyScale: (380 - 400) / 10 = -2.
            float f首 = (this.target.GetOffset().Y - this.target.GetBounds().Bottom) / this.GetStepCount();
            cpThis.Min = (float)Math.Round(f首, 4, MidpointRounding.AwayFromZero);

            // Max is the unrounded Min plus the visible tick count times stepSize: 400 / 50 * 1 +
            // (-2) = 6.
            float f尾 = this.target.GetBounds().Height / this.extent * this.stepSize + f首;
            cpThis.Max = (float)Math.Round(f尾, 4, MidpointRounding.AwayFromZero);
            cpThis.Step = (float)Math.Round(this.stepSize, 5);
            return cpThis;
        }
    }
}
