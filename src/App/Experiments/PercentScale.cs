/*
 * Builds a vertical percentage scale inside an SVG drawing and drives a fill element along it. The
 * constructor reads the bounds of existing elements, derives the pixel spacing per hundredth, then
 * appends generated tick, label and frame markup to the drawing. Refresh later positions and sizes
 * the fill from the inherited StepIndex and StepAngle, so it relies on the rectangles and spacing
 * the constructor sets.
 */
using App.Controls;
using Acoustics.Charting;
using App.Text;
using Controls;
using System;
using System.Windows.Forms;

namespace App.Experiments
{
    class PercentScale : ScaleBase
    {
        private System.Drawing.RectangleF scaleRect;

        /// <summary>
        /// Three tick lengths taken from template element widths: index 0 for ordinary ticks, 1 for
        /// every fifth, 2 for every tenth.
        /// </summary>
        private float[] tickLengths;

        private System.Drawing.RectangleF areaRect;

        /// <summary>
        /// Upper end of the scale as a fraction; 0.97 yields 97 steps of 0.01.
        /// </summary>
        private float maxRatio;

        public PercentScale(
            SvgDocument __xamlTable) : base()
        {
            this.maxRatio = 0.97F;
            this.Drawing = __xamlTable;
            this.scaleRect = __xamlTable.registry.GetElement(StringTable.GetString1417()).GetBounds2();

            this.tickLengths = new float[3];
            this.tickLengths[0] = __xamlTable.registry.GetElement(StringTable.GetString1462()).GetBounds2().Width;
            this.tickLengths[1] = __xamlTable.registry.GetElement(StringTable.GetString1463()).GetBounds2().Width;
            this.tickLengths[2] = __xamlTable.registry.GetElement(StringTable.GetString1481()).GetBounds2().Width;

            this.StepSize = 0.01F;
            // Convert.ToInt32 rounds, so a float product just under 97 still gives 97 intervals.
            int howManyVertical = System.Convert.ToInt32(this.maxRatio * 100);
            // Example: a scale height of 194 over 97 intervals gives StepAngle 2 pixels per
            // hundredth.
            this.StepAngle = this.scaleRect.Height / howManyVertical;

            // 正式开始
            var theRect = __xamlTable.registry.transformTarget.GetBounds2();
            // Stored before BuildScale runs, because BuildScale uses its width to place the
            // heading label.
            this.areaRect = theRect;
            // One more tick than intervals so both ends, 0 and 0.97, are drawn: 98 ticks.
            __xamlTable.registry.GetElement(StringTable.GetString1480()).AddChildFromXml(this.BuildScale(howManyVertical + 1), -1);
            __xamlTable.registry.transformTarget.AddChildFromXml(this.BuildFrame(theRect.X, theRect.Y, theRect.Width, theRect.Height), -1);

            UnitLabel = StringTable.GetString1418();
        }

        private string BuildFrame(float x, float y, float width, float height)
        {
            return string.Format(
                StringTable.GetString1419(),
                new object[]
                {
                    x,
                    y,
                    width,
                    height
                });
        }

        private string BuildScale(int howManyVertical)
        {
            float x = this.scaleRect.X;
            float y = this.scaleRect.Y;
            float uwidth = this.StepAngle;

            var result = StringTable.GetString0();
            var fontResult = StringTable.GetString0();

            // The heading label sits a quarter of the area width right of the scale and ten steps
            // above its top.
            fontResult = fontResult + string.Format(
                StringTable.GetString1409(),
                new object[]
                {
                       StringTable.GetString1482(),
                        ScaleBase.DefaultUnit,
                        x + this.areaRect.Width / 4,
                        y - uwidth * 10,
                        Theme.FontFamilyName,
                        Theme.FontSizeNormal,
                });

            var font = new System.Drawing.Font(Theme.FontFamilyName, (float)Theme.FontSizeNormal, System.Drawing.FontStyle.Regular);
            // The bitmap only supplies a Graphics for measuring label text; both are disposed
            // after the loop.
            var size = new System.Drawing.Bitmap(2, 2);
            var g = System.Drawing.Graphics.FromImage(size);

            for (int i = 0; i < howManyVertical; i++)
            {
                // Example: i = 30 gives the label value 0.3.
                float fontTime = i * 1.0F / 100;
                // Ticks advance downward from the scale top as i grows.
                float currentY = i * uwidth + y;
                float lineY = tickLengths[0];
                // The tenth test comes before the fifth so multiples of ten, including i = 0, get
                // the longest tick and a label.
                if (i % 10 == 0)
                {
                    lineY = tickLengths[2];
                    float temp = x + lineY;
                    var labelString = fontTime.ToString() ?? StringTable.GetString0();
                    var pr = ScaleBase.GetTopCenterAnchor(labelString, temp, currentY, font, g);
                    fontResult = fontResult + string.Format(
                        StringTable.GetString1409(),
                        new object[]
                        {
                            labelString,
                        ScaleBase.DefaultUnit,
                        pr.X,
                        pr.Y,
                        Theme.FontFamilyName,
                        Theme.FontSizeNormal,
                        });
                }
                else if (i % 5 == 0)
                {
                    lineY = tickLengths[1];
                }

                // Every tick, labelled or not, is appended here at the scale's left edge with the
                // length chosen above.
                result = result + string.Format(
                    StringTable.GetString1422(),
                    new object[]
                    {
                        x,
                        currentY,
                        lineY
                    });
            }

            g.Dispose();
            size.Dispose();

            return string.Format(
                StringTable.GetString1393(),
                new object[]
                {
                    result,
                    ScaleBase.DefaultUnit,
                    ScaleBase.DefaultScale,
                    fontResult
                });
        }

        public override void Refresh(int width, int height)
        {
            // Example: scale top 10, StepIndex 50 and StepAngle 2 give tX 110; with an area height
            // of 300 the fill height is 190.
            var tX = this.scaleRect.Y + StepIndex * this.StepAngle;
            var fillHeight = this.areaRect.Height - tX;

            this.Drawing.registry.GetElement(StringTable.GetString1378()).Attributes.SetProperty(
                StringTable.GetString162(), StringTable.GetString1425(), true);


            var info = this.Drawing.registry.GetElement(StringTable.GetString303());
            info.Attributes.SetProperty(StringTable.GetString150(), fillHeight.ToString() ?? StringTable.GetString0(), true);
            info.Attributes.SetProperty(StringTable.GetString304(), tX.ToString() ?? StringTable.GetString0(), true);
        }

        public override int TickCount()
        {
            // Same count the constructor uses for the tick spacing, so both stay consistent with
            // maxRatio.
            return System.Convert.ToInt32(100 * this.maxRatio);
        }
    }
}
