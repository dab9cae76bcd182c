/*
 * Draws a straight ruler of evenly spaced tick marks and number labels into a document.
 * BuildGridLines computes every tick and label position from a rectangle and formats them into one
 * markup string. BuildGridPath wraps that string with the rectangle and a group id, and the
 * constructor appends the bare tick markup to the document's transform target. The ruler runs
 * along X when the rectangle is wider than tall, and along Y otherwise. TickCount reports a fixed
 * 1000 and Refresh does nothing, so the drawing does not change after construction.
 */
using System;
using System.Drawing;
using App.Controls;
using Acoustics.Charting;
using App.Text;
using Controls;

namespace App.Experiments
{
    class GridAxis : ScaleBase
    {
        /// <summary>
        /// Reads the transform target's bounds once and appends coarse ticks (not detailed, 5
        /// subdivisions, 0 to 100) sized to them, so later changes to those bounds do not resize
        /// the ruler.
        /// </summary>
        public GridAxis(SvgDocument document)
        {
            Drawing = document;
            RectangleF bounds = document.registry.transformTarget.GetBounds2();
            document.registry.transformTarget.AddChildFromXml(BuildGridLines(bounds, false, 5, 100), -1);
        }

        /// <summary>
        /// When groupId is null or empty, a random 20-letter id from RandomLetters is used. The jwd
        /// template receives the rectangle's X, Y, Width and Height, then the tick markup, then the
        /// id, in that order.
        /// </summary>
        public static string BuildGridPath(RectangleF bounds, string groupId = "", bool detailed = false, int subdivisions = 5, int maxPosition = 100)
        {
            if (string.IsNullOrEmpty(groupId))
            {
                groupId = ScaleBase.RandomLetters(20);
            }
            string gridLines = BuildGridLines(bounds, detailed, subdivisions, maxPosition);

            return string.Format(StringTable.jwd(), bounds.X, bounds.Y, bounds.Width, bounds.Height, gridLines, groupId);
        }

        /// <param name="subdivisions">小分度数</param>
        /// <param name="maxPosition">最大位置</param>
        public static string BuildGridLines(RectangleF bounds, bool detailed = false, int subdivisions = 5, int maxPosition = 100)
        {
            // Places ticks for the values 0 through maxPosition across the long side of bounds.
            // For a 500 by 60 rectangle with maxPosition 100, the step is 500 / 100 = 5 units and
            // 101 ticks are drawn.
            float roCenterX = bounds.X;
            float roCenterY = bounds.Y;
            float Right = bounds.Right;
            float Bottom = bounds.Bottom;
            float Width = bounds.Width;
            float Height = bounds.Height;
            // True only when strictly wider than tall; a square rectangle takes the second branch
            // and steps along Y.
            bool status = Width > Height;

            string t = StringTable.GetString0();
            string t2 = StringTable.GetString0();
            // The font and the 2x2 bitmap's Graphics exist only to measure label text for
            // centring; the Graphics and the bitmap are disposed just before returning.
            Font font = new Font(Theme.FontFamilyName, Theme.FontSizeSmall, FontStyle.Regular);
            Bitmap bitmap = new Bitmap(2, 2);
            Graphics graphics = Graphics.FromImage(bitmap);

            // With ro2 at 0, roSc equals maxPosition and rr is maxPosition + 1, the tick count
            // including both ends.
            int ro = maxPosition;
            int ro2 = 0;
            int roSc = ro - ro2 * 2;

            int ro3 = ro2 + roSc;
            int rr = ro3 + 1;

            int minorDivisions = subdivisions;//小分度

            if (status)
            {
                // Tick lengths are fractions of the short side: Height/6 for plain ticks, Height/4
                // at multiples of 5 and Height/3 at multiples of 10. For Height 60 these are 10,
                // 15 and 20.
                float dp = Height / 6;
                float dt = Height * 1 / 4;
                float dy = Height * 1 / 3;
                float df = Width / ro;
                for (int i = 0; i < rr; i++)
                {
                    float dr = i * df + roCenterX;
                    float a1 = roCenterY;
                    float a2 = dr;
                    float dh = Bottom;
                    float dd = 0;
                    // The test for 10 comes first, so ticks at multiples of 10, which are also
                    // multiples of 5, get the longest length.
                    if (i % 10 == 0)
                    {
                        dd = dy;
                    }
                    else if (i % 5 == 0)
                    {
                        dd = dt;
                    }
                    else
                    {
                        dd = dp;
                    }
                    // Labels go on multiples of 10, or on every tick when detailed, but never on
                    // the first or last tick. Each label is centred on the tick's X at the
                    // rectangle's vertical middle.
                    if ((i % 10 == 0 || detailed) && i > 0 && i < rr - 1)
                    {
                        string ds = Convert.ToInt32(i).ToString() ?? StringTable.GetString0();//中心文本
                        PointF dw = ScaleBase.GetMiddleCenterAnchor(ds, dr, Height / 2 + roCenterY, font, graphics);
                        t2 += string.Format(StringTable.jwe(), ds, ScaleBase.DefaultUnit, dw.X, dw.Y, Theme.FontFamilyName, Theme.FontSizeTiny);
                    }

                    // Each tick gives jwf two groups at the same X: the top edge with length +dd
                    // and the bottom edge with length -dd.
                    t += string.Format(StringTable.jwf(), dr, a1, dd, a2, dh, -dd);
                    if (detailed)
                    {
                        // Minor marks are added only between a tick and the next, so the last tick
                        // gets none. With 5 subdivisions there are 4 marks, at 1/5 to 4/5 of df,
                        // each 0.6 of the plain tick length.
                        if (i < rr - 1)
                        {
                            for (var ri = 1; ri < minorDivisions; ri++)
                            {
                                float fo = dp * 0.6f;//内部分度
                                var newdr = dr + ri * df / minorDivisions;
                                t += string.Format(StringTable.jwf(), newdr, a1, fo, newdr, dh, -fo);
                            }
                        }

                    }
                }
            }
            else
            {
                // Mirrors the first branch with the axes swapped: lengths are Width/6, Width/5 and
                // Width/4 of the narrow side, and the step is Height/ro along Y starting from
                // bounds.Y.
                float dp = Width / 6;
                float dq = Width * 1 / 5;
                float dr = Width * 1 / 4;
                float dt = Height / ro;
                for (int i = 0; i < rr; i++)
                {
                    float a1 = roCenterX;
                    float dv = i * dt + roCenterY;
                    float a2 = Right;
                    float dx = dv;
                    float dh = 0;
                    if (i % 10 == 0)
                    {
                        dh = dr;
                    }
                    else if (i % 5 == 0)
                    {
                        dh = dq;
                    }
                    else
                    {
                        dh = dp;
                    }
                    if ((i % 10 == 0 || detailed) && i > 0 && i < rr - 1)
                    {
                        string ds = Convert.ToInt32(i).ToString() ?? StringTable.GetString0();//中心文本
                        // In this orientation labels are centred horizontally in the rectangle at
                        // the tick's Y.
                        PointF dw = ScaleBase.GetMiddleCenterAnchor(ds, roCenterX + Width / 2, dv, font, graphics);
                        t2 += string.Format(StringTable.jwe(), ds, ScaleBase.DefaultUnit, dw.X, dw.Y, Theme.FontFamilyName, Theme.FontSizeTiny);
                    }

                    // jwg receives the left edge with +dh and the right edge with -dh at the
                    // tick's Y.
                    t += string.Format(StringTable.jwg(), a1, dv, dh, a2, dx, -dh);
                    if (detailed)
                    {
                        if (i < rr - 1)
                        {
                            for (var ri = 1; ri < minorDivisions; ri++)
                            {
                                float fo = dp * 0.6f;//内部分度
                                var newdv = dv + ri * dt / minorDivisions;
                                t += string.Format(StringTable.jwg(), a1, newdv, fo, a2, newdv, -fo);
                            }
                        }
                    }
                }
            }

            graphics.Dispose();
            bitmap.Dispose();
            // Joins the tick markup, DefaultUnit, DefaultScale and the label markup through the
            // jvo template, the same template ArcDialScale.BuildArcPath uses for its result.
            return string.Format(StringTable.jvo(), t, ScaleBase.DefaultUnit, ScaleBase.DefaultScale, t2);
        }

        /// <summary>
        /// Fixed at 1000, independent of the maxPosition the ticks were built with.
        /// </summary>
        public override int TickCount()
        {
            return 1000;
        }

        public override void Refresh(int fy, int fz)
        {
        }
    }
}
