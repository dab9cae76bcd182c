/*
 * Builds a semicircular dial marked from 0 to 180 around the jvj element and positions the whole
 * drawing on request. The constructor aligns that element's bottom centre to a point half the root
 * width across, then draws the marks from its transformed bounds through BuildArcPath. It also
 * sets plotRect to the area below the dial's baseline. RotateDial later moves, scales and rotates
 * the root element relative to origin; Refresh does nothing.
 */
using System;
using System.Drawing;
using App.Controls;
using Acoustics.Charting;
using App.Text;
using Controls;

namespace Experiments
{
    partial class ArcDialScale : ScaleBase
    {
        public PointF Origin()
        {
            return origin;
        }

        #region 构造参数

        public ArcDialScale(SvgDocument vz)
        {
            Drawing = vz;
            SvgElement by = vz.GetElementById(StringTable.jvj());
            RectangleF bc = vz.GetRootElement().GetBounds2();
            StepSize = 1;
            StepAngle = 1;
            var clc = by.GetBounds2();
            // After the element is aligned here and its bounds are re-read, the arc centre
            // computed in BuildArcPath, the bottom middle of those bounds, coincides with origin.
            origin = new PointF(bc.Width / 2, clc.Bottom);
            by.AlignTo(origin, ContentAlignment.BottomCenter, false);
            clc = by.GetTransformedPath().GetBounds();
            vz.registry.transformTarget.AddChildFromXml(BuildArcPath(clc), -1);

            // Spans the full root width from the dial's baseline down; its height is the root
            // height minus that baseline.
            plotRect = new RectangleF(bc.X, clc.Bottom, bc.Width, bc.Height - clc.Bottom);
            UnitLabel = StringTable.jky();
            this.SetLabelsScale(0.2f);
        }

        public static string BuildArcPath(RectangleF clc)
        {
            float roCenterX = clc.X;
            float roCenterY = clc.Y;
            float Width = clc.Width;
            float Height = clc.Height;

            // The centre is the bottom middle of clc, and the outer radius dth is half its width.
            // daw (2.75/4 of dth) and dx (1/6 of dth) are the radii of two inner arcs. Mark
            // lengths are dg = Height/7 every 10, 3/5 of dg every 5 and 2/5 of dg otherwise. For a
            // 400 by 210 box: radius 200, inner arcs 137.5 and about 33.3, marks 30, 18 and 12.
            float x = roCenterX + Width / 2;
            float y = roCenterY + Height;
            float dth = Width / 2;
            float daw = dth * 2.75f / 4;
            float dx = dth / 6;
            float dg = Height / 7;
            float dy = dg * 3 / 5;
            float dj = dg * 2 / 5;

            string t = StringTable.GetString0();
            string t2 = StringTable.GetString0();
            Font sb = new Font(Theme.FontFamilyName, Theme.FontSizeBody, FontStyle.Regular, GraphicsUnit.Pixel);
            Bitmap vk = new Bitmap(2, 2);
            Graphics qn = Graphics.FromImage(vk);
            int ro = 180;
            for (int i = 0, j = ro + 1; i < j; i++)//每一度
            {
                float dk = dj;
                if (i % 10 == 0) dk = dg;
                else if (i % 5 == 0) dk = dy;

                // Because X uses x − cos and Y uses y − sin, 0 lies at the left end, 90 at the top
                // and 180 at the right end.
                float a = i * (float)Math.PI / 180;

                float bo = x - (float)Math.Cos(a) * dth;
                float bp = y - (float)Math.Sin(a) * dth;

                float cm = x - (float)Math.Cos(a) * (dth - dk);
                float cn = y - (float)Math.Sin(a) * (dth - dk);

                float bw = x - (float)Math.Cos(a) * daw;
                float bx = y - (float)Math.Sin(a) * daw;

                float bq = x - (float)Math.Cos(a) * dx;
                float br = y - (float)Math.Sin(a) * dx;

                float e = x - (float)Math.Cos(a) * (dth - dg - dj * 3 / 5);
                float f = y - (float)Math.Sin(a) * (dth - dg - dj * 3 / 5);
                float g = x - (float)Math.Cos(a) * (daw + dj * 3 / 5);
                float h = y - (float)Math.Sin(a) * (daw + dj * 3 / 5);

                t += string.Format(StringTable.jvk(), bo, bp, cm, cn);
                // Every 10 also draws a radial line from daw inward to dx, which ends on the
                // baseline at 0, 90 and 180. It places two labels: i just inside the long marks,
                // and 180 − i just outside the daw arc.
                if (i % 10 == 0)
                {
                    t += string.Format(StringTable.jvk(), bw, bx, bq, (ro / 2 == i || i == 0 || i == ro) ? y : br);

                    string ds = i.ToString() ?? StringTable.GetString0();
                    PointF dw = ScaleBase.GetMiddleCenterAnchor(ds, e, f, sb, qn);
                    // −90 plus the angle in degrees keeps the label at 90 upright and turns those
                    // at 0 and 180 a quarter turn, each aligned with its radius.
                    float angle = -90 + a * 180 / (float)Math.PI;
                    string rotate = string.Format(StringTable.jvl(), angle, e, f);
                    t2 += string.Format(StringTable.jvm(), ds, ScaleBase.DefaultUnit, dw.X, dw.Y, Theme.FontFamilyName, Theme.FontSizeBody, rotate);

                    string di = (180 - i).ToString() ?? StringTable.GetString0();
                    PointF innerPos = ScaleBase.GetMiddleCenterAnchor(di, g, h, sb, qn);
                    float dke = -90 + a * 180 / (float)Math.PI;
                    string dl = string.Format(StringTable.jvl(), dke, g, h);
                    t2 += string.Format(StringTable.jvm(), di, ScaleBase.DefaultUnit, innerPos.X, innerPos.Y, Theme.FontFamilyName, Theme.FontSizeBody, dl);
                }
            }

            //圆弧
            t += string.Format(StringTable.jvn(), x - dx, y, dx, dx, 0, 0, 1, x + dx, y);
            t += string.Format(StringTable.jvn(), x - daw, y, daw, daw, 0, 0, 1, x + daw, y);

            qn.Dispose();
            vk.Dispose();
            return string.Format(StringTable.jvo(), t, ScaleBase.DefaultUnit, ScaleBase.DefaultScale, t2);
        }
        #endregion

        /// <summary>
        /// 180 units with minor marks every 1 and major every 10, matching what BuildArcPath draws.
        /// </summary>
        public override int TickCount() { return 180; }
        public override int MinorTickCount() { return 1; }
        public override int MajorTickCount() { return 10; }

        public override void Refresh(int width, int height)
        {
        }

        /// <summary>
        /// The constructor passes 0.2, which is written as the GetString146 attribute of both the
        /// jvj and jvp elements.
        /// </summary>
        public void SetLabelsScale(float ia)
        {
            Drawing.registry.GetElement(StringTable.jvj()).SetAttribute(StringTable.GetString146(), ia, true);
            Drawing.registry.GetElement(StringTable.jvp()).SetAttribute(StringTable.GetString146(), ia, true);
        }

        /// <summary>
        /// The root transform is cleared first, so each call positions from scratch rather than
        /// adding to the last one. origin is then moved onto ig, and scaling and rotation around ig
        /// happen only for values other than 1 and 0.
        /// </summary>
        public void RotateDial(PointF ig, float ik = 1, float ii = 0)
        {
            SvgElement ij = Drawing.GetRootElement();
            ij.Attributes.Transform = null;
            ij.SetPosition(origin, ig);
            if (ik != 1)
            {
                ij.ScaleAround(ik, ik, ig);
            }
            if (ii != 0)
            {
                ij.Rotate(ii, ig, true);
            }
        }
    }
}
