/*
 * Draws a vertical scale of marks and labels and resizes an indicator element as the current step
 * changes. The constructor hides two template marks to measure their widths and records the label
 * anchor and the plot bounds. It then appends a frame and tick markup built by BuildFrame and
 * BuildTicks. Refresh and GetLabelBounds both turn StepIndex into a height through StepAngle.
 * PickRandomReading returns readings on grids of 50, 10 or 5.
 */
using System;
using System.Drawing;
using App.Controls;
using Acoustics.Charting;
using App.Text;
using Controls;

namespace App.Experiments
{
    partial class StepAxis : ScaleBase
    {
        public StepAxis(SvgDocument document)
        {
            // With 12 divisions BuildTicks lays out 13 rows, and labelStep 50 is the value gap per
            // row, so row i from the top stands for (12 − i) × 50.
            divisions = 12;
            maxHeight = 600;
            labelStep = 50;
            Precision = 0.01f;
            Drawing = document;
            SvgElement shortTick = document.registry.GetElement(StringTable.jwk());
            SvgElement longTick = document.registry.GetElement(StringTable.jwl());
            shortTick.SetVisibility(false);
            longTick.SetVisibility(false);
            // Index 0 holds the short mark width and index 1 the long one; BuildTicks picks
            // between them by row parity.
            labelWidths = new float[2] {
                shortTick.GetBounds2().Width,
                longTick.GetBounds2().Width
            };
            labelOrigin = document.registry.GetElement(StringTable.jwm()).GetBounds2();
            RectangleF bounds = document.registry.transformTarget.GetBounds2();
            plotArea = bounds;
            StepSize = 1;
            int ro = Convert.ToInt32(divisions) + 1;
            // Plot units per reading unit; a plot 300 high with maxHeight 600 gives 0.5.
            StepAngle = plotArea.Height / maxHeight;
            document.registry.transformTarget.AddChildFromXml(BuildFrame(bounds.X, bounds.Y, bounds.Width, bounds.Height), -1);
            document.registry.transformTarget.AddChildFromXml(BuildTicks(ro, labelStep), -1);
            UnitLabel = StringTable.jwn();
        }

        string BuildFrame(float x, float y, float width, float height)
        {
            return
                string.Format(StringTable.jwo(),
                x, y, width, height);
        }

        string BuildTicks(int iw, int ol)
        {
            float ix = labelOrigin.X;
            float iy = 0;
            // Row spacing is the plot height split into iw − 1 gaps, for example 300 / 12 = 25.
            // Only rows 2 through iw − 3 are drawn, so the two rows at each end get no mark.
            float bqv = plotArea.Height / (iw - 1);
            string bqw = StringTable.GetString0();
            string bqx = StringTable.GetString0();
            Font bqy = new Font(Theme.FontFamilyName, Theme.FontSizeBody, FontStyle.Regular);
            Bitmap vk = new Bitmap(2, 2);
            Graphics qn = Graphics.FromImage(vk);
            for (int i = 2, j = iw - 2; i < j; i++)
            {
                float k = (iw - i - 1) * ol;
                float bqz = i * bqv + iy;
                float rp = labelWidths[0];
                // Even rows get the long mark and a label placed just past its right end; odd rows
                // get only the short mark. With 13 rows the labels are 500, 400, 300, 200 and 100,
                // at rows 2, 4, 6, 8 and 10.
                if (i % 2 == 0)
                {
                    rp = labelWidths[1];
                    float rr = ix + rp;
                    string ru = i == 0 ? StringTable.jwp() : StringTable.GetString0();
                    PointF rv = ScaleBase.GetMiddleLeftAnchor(k.ToString() ?? StringTable.GetString0(), rr, bqz, bqy, qn);

                    bqx += string.Format(StringTable.jwq(), k.ToString() + ru, ScaleBase.DefaultUnit, rv.X, rv.Y, Theme.FontFamilyName, Theme.FontSizeBody);
                }
                else
                {
                    rp = labelWidths[0];
                }

                bqw += string.Format(StringTable.jwr(), ix, bqz, rp);
            }

            qn.Dispose();
            vk.Dispose();

            // The two Y values are two rows below the top and two rows above the bottom, which are
            // the first and last rows that BuildTicks marks.
            string roRotateTranslate = string.Format(StringTable.jws(), labelOrigin.X, bqv * 2, labelOrigin.X, plotArea.Height - bqv * 2);

            return string.Format(StringTable.jwt(), bqw, ScaleBase.DefaultUnit, ScaleBase.DefaultScale, bqx, roRotateTranslate);
        }

        public override int TickCount()
        {
            return Convert.ToInt32(maxHeight);
        }
        public override void Refresh(int fy, int fz)
        {
            // Measured down from the plot top: StepIndex 200 with StepAngle 0.5 on a 300-high plot
            // gives a top of 200 and a height of 101.
            float liquidTop = plotArea.Height - StepIndex * StepAngle;
            float liquidHeight = plotArea.Height - liquidTop + 1;
            Drawing.registry.GetElement(StringTable.juz()).Attributes.SetProperty(StringTable.GetString162(), StringTable.jwu(), true);
            SvgElement level = Drawing.registry.GetElement(StringTable.GetString303());
            level.Attributes.SetProperty(StringTable.GetString150(), liquidHeight.ToString() ?? StringTable.GetString0(), true);
            level.Attributes.SetProperty(StringTable.GetString304(), liquidTop.ToString() ?? StringTable.GetString0(), true);
        }


        public void SetTitle(string t)
        {
            Drawing.registry.GetElement(StringTable.juz()).SetAttribute(StringTable.GetString117(), t, false);
        }


        public void SetValue(float opacity)
        {
            Drawing.registry.GetElement(StringTable.juz()).SetAttribute(StringTable.GetString146(), opacity, false);
        }


        /// <summary>
        /// Uses the same top and height as Refresh, but takes X and width from the juz element's
        /// transformed path bounds.
        /// </summary>
        public RectangleF GetLabelBounds()
        {
            float liquidTop = plotArea.Height - StepIndex * StepAngle;
            float liquidHeight = plotArea.Height - liquidTop + 1;
            RectangleF liquidBounds = Drawing.registry.GetElement(StringTable.juz()).GetTransformedPath().GetBounds();

            return new RectangleF(liquidBounds.X, liquidTop, liquidBounds.Width, liquidHeight);
        }

        /// <summary>
        /// Mode 1 floors to a multiple of 50. Mode 2 floors to a multiple of 10 and pushes
        /// multiples of 50 up by 10. Mode 3 floors to a multiple of 5 and pushes multiples of 10 up
        /// by 5. For example, 237 gives 200, 230 and 235. Other modes keep the stepped value, and
        /// the cap at StepSize·TickCount() + StartValue applies to every mode.
        /// </summary>
        public override float PickRandomReading(int mode = 1, int digits = 3)
        {
            int step = ScaleBase.random.Next(0, TickCount());
            float maxReading = StepSize * TickCount() + StartValue;
            float reading = StepSize * step + StartValue;
            if (mode == 1)
            {
                reading = (int)Math.Floor(reading / 50) * 50;
            }
            else if (mode == 2)
            {
                reading = (int)Math.Floor(reading / 10) * 10;
                if (reading % 50 == 0)
                {
                    reading += 10;
                }
            }
            else if (mode == 3)
            {
                reading = (int)Math.Floor(reading / 5) * 5;
                if (reading % 10 == 0)
                {
                    reading += 5;
                }
            }
            reading = Math.Min(reading, maxReading);
            return reading;
        }
    }
}
