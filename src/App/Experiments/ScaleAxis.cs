/*
 * Draws a vertical scale in an SVG document, labelled 1000 at the top down to 0 at the bottom, and
 * shows a level rising from the bottom to CurrentValue. The constructor measures three tick-length
 * templates and the scale rectangle. It then appends ticks and labels from BuildScale and a frame
 * from BuildFrame. Refresh turns StepIndex into a y position measured from the bottom and writes
 * it, with the remaining height, into element properties. PickRandomReading picks targets on grids
 * of 50, 10 or 5.
 */
using App.Controls;
using Acoustics.Charting;
using App.Text;
using Controls;
using System;
using System.Linq;
using System.Windows.Forms;

namespace App.Experiments
{
    class ScaleAxis : ScaleBase
    {
        private System.Drawing.RectangleF scaleRect;

        private float[] tickLengths;

        private System.Drawing.RectangleF areaRect;

        // 限制的最大秒数
        private int maxTens;

        // 最大长度
        private float maxLength;

        /// <summary>
        /// Value between adjacent ticks in the labels, so tick i reads (100 - i) * 10.
        /// </summary>
        private int labelStep;

        public ScaleAxis(
            SvgDocument __xamlTable) : base()
        {
            this.maxTens = 10;
            this.maxLength = 1000;
            this.labelStep = 10;
            this.Precision = 0.02F;
            this.Drawing = __xamlTable;

            var temp1 = __xamlTable.registry.GetElement(StringTable.GetString1362());
            var temp2 = __xamlTable.registry.GetElement(StringTable.GetString1363());
            var temp3 = __xamlTable.registry.GetElement(StringTable.GetString1364());
            // Tick lengths for plain ticks, every fifth tick and every tenth tick.
            this.tickLengths = new float[] { temp1.GetBounds2().Width, temp2.GetBounds2().Width, temp3.GetBounds2().Width };

            this.scaleRect = __xamlTable.registry.GetElement(StringTable.GetString1417()).GetBounds2();
            this.StepSize = 1.0F;
            // 101 lines bound 100 intervals, one for each ten units.
            int howManyVertical = System.Convert.ToInt32(this.maxTens * 10) + 1;
            // Sets the distance per unit, so a height of 500 gives 0.5 per step.
            this.StepAngle = this.scaleRect.Height / this.maxLength;

            __xamlTable.registry.GetElement(StringTable.GetString1480()).AddChildFromXml(this.BuildScale(howManyVertical, this.labelStep), -1);
            // 正式开始
            var theRect = __xamlTable.registry.transformTarget.GetBounds2();
            this.areaRect = theRect;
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

        /// <summary>
        /// Lays howManyVertical ticks down from the top at height / (howManyVertical - 1) spacing,
        /// with negative lengths, and labels every tenth tick.
        /// </summary>
        private string BuildScale(int howManyVertical, int hm)
        {
            float x = this.scaleRect.X;
            float y = this.scaleRect.Y;
            float uwidth = this.scaleRect.Height / (howManyVertical - 1);

            var result = StringTable.GetString0();
            var fontResult = StringTable.GetString0();

            var font = new System.Drawing.Font(Theme.FontFamilyName, (float)Theme.FontSizeNormal, System.Drawing.FontStyle.Regular);
            var size = new System.Drawing.Bitmap(2, 2);
            var g = System.Drawing.Graphics.FromImage(size);

            for (int i = 0; i < howManyVertical; i++)
            {
                // Numbers run in reverse, so i = 0 reads 1000 and i = 100 reads 0.
                float fontTime = (howManyVertical - i - 1) * hm;
                float currentY = i * uwidth + y;
                float lineY = -tickLengths[0];
                if (i % 10 == 0)
                {
                    lineY = -tickLengths[2];
                    float temp = x + lineY;
                    // Only the top label gets the string-table suffix.
                    string suffix = i == 0 ? (StringTable.GetString1420()) : StringTable.GetString0();
                    var labelString = fontTime.ToString() ?? StringTable.GetString0();
                    // The anchor is measured from the number alone; the suffix is added afterwards
                    // and is not included in the measurement.
                    var pr = ScaleBase.GetTopCenterAnchor(labelString, temp, currentY, font, g);
                    fontResult = fontResult + string.Format(
                        StringTable.GetString1409(),
                        new object[]
                        {
                            fontTime.ToString() + suffix,
                        ScaleBase.DefaultUnit,
                        pr.X,
                        pr.Y,
                        Theme.FontFamilyName,
                        Theme.FontSizeNormal,
                        });
                }
                else if (i % 5 == 0)
                {
                    lineY = -tickLengths[1];
                }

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
            // Y 10, height 500, StepAngle 0.5 and StepIndex 400 give tX = 510 - 200 = 310, so the
            // level sits 200 above the bottom.
            var tX = scaleRect.Y + scaleRect.Height - StepIndex * this.StepAngle;
            var fillHeight = areaRect.Height - tX;

            this.Drawing.registry.GetElement(StringTable.GetString1378()).Attributes.SetProperty(
                StringTable.GetString162(), StringTable.GetString1425(), true);


            var info = this.Drawing.registry.GetElement(StringTable.GetString303());
            info.Attributes.SetProperty(StringTable.GetString150(), fillHeight.ToString() ?? StringTable.GetString0(), true);
            info.Attributes.SetProperty(StringTable.GetString304(), tX.ToString() ?? StringTable.GetString0(), true);
        }

        public override int TickCount()
        {
            // 1000 steps of one unit each.
            return System.Convert.ToInt32(this.maxLength);
        }

        //（1）若type==高，则至1~1000的整数，以50为步长。如果type==中，则为1~100的整数，以10的倍数为步长。如果type==低，则1~100的整数，以5的倍数为步长。
        //（2）如果type==高，则为1~1000，以50为倍数长；如果type==中，则以10为倍数长，如果type==低，则以5为倍数长。（20200628修正成这样）
        public override float PickRandomReading(int type = 1, int length = 3)
        {
            // 做一个计算的值，以该值为最终值
            var n = ScaleBase.random.Next(0, this.TickCount());

            // 这个题目可接受的最大速度
            var xuLimit = this.StepSize * this.TickCount() + this.StartValue;

            // 以档位中的哪一个做最后求出的n
            var xu = this.StepSize * n + this.StartValue;

            if (type == 1)
            {
                // Type 1 rounds down to a multiple of 50, so 737 becomes 700.
                xu = (int)Math.Floor(xu / 50.0F) * 50;
            }
            else if (type == 2)
            {
                xu = (int)Math.Floor(xu / 10.0F) * 10;
                // After rounding to tens, multiples of 50 are moved up by 10, so type 2 never
                // lands on a multiple of 50: 153 becomes 160, while 237 becomes 230.
                if (xu % 50 == 0)
                {
                    xu = xu + 10;
                }
            }
            else if (type == 3)
            {
                xu = (int)Math.Floor(xu / 5.0F) * 5;
                // Multiples of 10 are moved up by 5, so type 3 always gives an odd multiple of 5:
                // both 153 and 157 become 155.
                if (xu % 10 == 0)
                {
                    xu = xu + 5;
                }
            }

            // Caps the result at 1000 + StartValue.
            xu = Math.Min(xu, xuLimit);

            return xu;
        }
    }
}
