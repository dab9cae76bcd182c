/*
 * Builds a two-row sliding scale in an SVG document. The upper row is fixed and has a tick for
 * each tenth of a label unit up to maxSeconds. The lower row's spacing is set so that its
 * divisions span one fewer upper division. The constructor reads positions and tick heights from
 * template elements, derives both spacings, and then appends the rows built by BuildUpperScale and
 * BuildLowerScale. Refresh shifts the lower row sideways by StepIndex steps, TickCount limits how
 * far it may travel, and PickRandomReading draws target values at the precision each type asks
 * for.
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
    class LinearAxis : ScaleBase
    {
        /// <summary>
        /// The largest value labelled on the upper row; it comes from secondSeconds, which defaults
        /// to 65.
        /// </summary>
        private int maxSeconds;

        /// <summary>
        /// Factor applied to the tick index times the per-tick value to get a label; on the upper
        /// row this makes tick i read i.
        /// </summary>
        private int labelMultiplier;

        /// <summary>
        /// Lower-row value per tick, 0.1 / minuteSplitCount, which is 0.05 for the default split of
        /// 2.
        /// </summary>
        private float valuePerLowerTick;

        private float upperWidth;

        private float lowerWidth;

        /// <summary>
        /// Number of upper ticks between labels; half of it marks the medium ticks.
        /// </summary>
        private int upperTicksPerLabel;

        /// <summary>
        /// Number of lower ticks between labels; it also sets how many lower intervals exist (this
        /// value times labelMultiplier).
        /// </summary>
        private int lowerSplitCount;

        private float originX;

        private float upperY;

        private float lowerY;

        /// <summary>
        /// Three heights, short, medium and long, read from the template elements l1 to l3
        /// (lowerTickHeights uses l6 to l8).
        /// </summary>
        private float[] upperTickHeights;

        private float[] lowerTickHeights;

        public LinearAxis(
            SvgDocument __xamlTable,            // 界面上的控件
            int secondSeconds = 65,      // 显示的最大秒数
            int minuteSplitCount = 2     // 分钟之间要刻画的小线个数
            ) : base()
        {
            this.maxSeconds = 2;
            this.labelMultiplier = 10;
            this.valuePerLowerTick = 0.1F;
            this.upperTicksPerLabel = 10;
            this.lowerSplitCount = 5;
            // The arguments replace the defaults assigned just above; valuePerLowerTick is then
            // derived from the split.
            this.maxSeconds = secondSeconds;
            this.lowerSplitCount = minuteSplitCount;
            this.valuePerLowerTick = 0.1F / minuteSplitCount;

            this.Precision = 0.01F;
            this.Drawing = __xamlTable;

            // 数值计算
            var leftLine = __xamlTable.registry.GetElement(StringTable.GetString1448());
            // Each template element gets the same Display value from the string table before it is
            // measured; all positions and heights below come from these eight elements.
            leftLine.Attributes.Display = StringTable.GetString128();

            var rightLine = __xamlTable.registry.GetElement(StringTable.GetString1449());
            rightLine.Attributes.Display = StringTable.GetString128();

            var l1 = __xamlTable.registry.GetElement(StringTable.GetString1450());
            l1.Attributes.Display = StringTable.GetString128();

            var l2 = __xamlTable.registry.GetElement(StringTable.GetString1451());
            l2.Attributes.Display = StringTable.GetString128();

            var l3 = __xamlTable.registry.GetElement(StringTable.GetString1452());
            l3.Attributes.Display = StringTable.GetString128();

            var l6 = __xamlTable.registry.GetElement(StringTable.GetString1453());
            l6.Attributes.Display = StringTable.GetString128();

            var l7 = __xamlTable.registry.GetElement(StringTable.GetString1454());
            l7.Attributes.Display = StringTable.GetString128();

            var l8 = __xamlTable.registry.GetElement(StringTable.GetString1455());
            l8.Attributes.Display = StringTable.GetString128();

            this.upperWidth = leftLine.GetBounds2().Width;
            this.lowerWidth = rightLine.GetBounds2().Width;                                // 60秒整的长度（用像素表示的）

            // Both rows start at originX, taken from leftLine, so the zero marks line up at rest.
            this.originX = leftLine.GetBounds2().X;
            this.upperY = leftLine.GetBounds2().Y;
            // lowerY is the top of rightLine moved up half a unit.
            this.lowerY = rightLine.GetBounds2().Y - 0.5F;
            this.upperTickHeights = new float[]{l1.GetBounds2().Height, l2.GetBounds2().Height, l3.GetBounds2().Height};                      //秒标尺
            this.lowerTickHeights = new float[] { l6.GetBounds2().Height, l7.GetBounds2().Height, l8.GetBounds2().Height };    //分标尺

            // n lines bound n - 1 intervals, so the default split of 2 gives 21 lines.
            int visFontNumberCount = minuteSplitCount * this.labelMultiplier + 1;   //显示数字的线长个数
            // Convert.ToInt32 rounds the spacing to a whole number; a lowerWidth of 400 over 20
            // intervals gives 20.
            float labelWidthEachLine = System.Convert.ToInt32(this.lowerWidth / (visFontNumberCount - 1));       //显示内容的线之间的长度（用像素表示的）
            // The upper spacing stretches 20 lower intervals over 19 upper ones: 20 * 20 / 19 ≈
            // 21.05, so neighbouring marks drift apart by about 1.05, one twentieth of an upper
            // interval.
            float visMinuteWidth = labelWidthEachLine * (visFontNumberCount - 1) / (visFontNumberCount - 2);

            // One step moves the lower row by 21.05 / 10 / 2 ≈ 1.05, which equals that drift;
            // StepSize 0.05 is the value one step represents.
            this.StepAngle = visMinuteWidth / 10 / minuteSplitCount;
            this.StepSize = 0.1F / minuteSplitCount;

            var upperScale = this.BuildUpperScale(visMinuteWidth);
            // The two rows go under different elements; Refresh later translates only the element
            // holding the lower row.
            __xamlTable.registry.GetElement(StringTable.GetString1456()).AddChildFromXml(upperScale, -1);

            var lowerScale = this.BuildLowerScale(labelWidthEachLine);
            __xamlTable.registry.GetElement(StringTable.GetString1457()).AddChildFromXml(lowerScale, -1);

            UnitLabel = StringTable.GetString1445();
        }

        /// <summary>
        /// Draws lowerSplitCount * 10 + 1 ticks from originX at labelWidthEachLine spacing, using
        /// positive heights from lowerY, and labels every lowerSplitCount-th tick.
        /// </summary>
        private string BuildLowerScale(float labelWidthEachLine)            // pointer-原点
        {
            var visFontNumberCount = this.lowerSplitCount * this.labelMultiplier + 1;   //显示数字的线长个数
            var timeEachLine = this.valuePerLowerTick; //每个标尺的实际毫秒数

            var result = StringTable.GetString0();
            var fontRes = StringTable.GetString0();

            var font = new System.Drawing.Font(Theme.FontFamilyName, (float)Theme.FontSizeNormal, System.Drawing.FontStyle.Regular);
            var size = new System.Drawing.Bitmap(2, 2);
            var g = System.Drawing.Graphics.FromImage(size);

            for (int i = 0; i < visFontNumberCount; i++)
            {
                // With the default split, labelTime = 0.05 * i * 10 = 0.5i, so the labelled ticks
                // i = 0, 2, ..., 20 read 0 to 10.
                float labelTime = timeEachLine * i * this.labelMultiplier;
                float lineX = this.originX + i * labelWidthEachLine;
                float lineY = this.lowerY;
                var lineH = this.lowerTickHeights[2];
                // Labelled ticks are long; only with a split of 10 do the halfway ticks (every
                // fifth) get the medium height, and all other ticks are short.
                if (i % this.lowerSplitCount == 0)
                {
                    lineH = this.lowerTickHeights[2];
                    var labelString = System.Convert.ToInt32(labelTime).ToString() ?? StringTable.GetString0();
                    // The label's bottom centre sits at the far end of the tick, lineY + lineH.
                    var pr = ScaleBase.GetBottomCenterAnchor(labelString, lineX, lineY + lineH, font, g);
                    fontRes += string.Format(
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
                else if (this.lowerSplitCount == 10 && i % (this.lowerSplitCount / 2) == 0) // 如果是10个刻度每分钟，则需要更短的辅助尺
                {
                    lineH = this.lowerTickHeights[1];
                }
                else
                {
                    lineH = this.lowerTickHeights[0];
                }

                result = result + string.Format(
                    StringTable.GetString1446(),
                    new object[]
                    {
                        lineX,
                        lineY,
                        lineH,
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
                    fontRes
                });
        }

        /// <summary>
        /// Draws the fixed row at visWidthEachLine spacing with negative heights, so these ticks
        /// extend the opposite way from the lower ones, and labels every upperTicksPerLabel-th
        /// tick.
        /// </summary>
        private string BuildUpperScale(float visWidthEachLine)              // pointer-原点
        {

            // Allows 10 * maxSeconds + 1 candidate ticks (651 for 65), but the loop below usually
            // stops well before that.
            int visFontNumberCount = this.upperTicksPerLabel * this.maxSeconds + 1;   //显示数字的线长个数
            var timeEachLine = 1F / this.upperTicksPerLabel; //每个标尺的实际秒数

            var result = StringTable.GetString0();
            var fontRes = StringTable.GetString0();

            var font = new System.Drawing.Font(Theme.FontFamilyName, (float)Theme.FontSizeLarge, System.Drawing.FontStyle.Regular);
            var size = new System.Drawing.Bitmap(2, 2);
            var g = System.Drawing.Graphics.FromImage(size);

            for (int i = 0; i < visFontNumberCount; i++)
            {
                // Here labelTime equals i, because 0.1 * i * 10 = i.
                float labelTime = timeEachLine * i * this.labelMultiplier;
                // Stops at the first tick that lies past upperWidth or whose label would exceed
                // maxSeconds; with 21.05 spacing and an upperWidth of 600, tick 29 lands at 610
                // and ends the loop.
                if (i * visWidthEachLine > this.upperWidth || System.Convert.ToInt32(labelTime) > this.maxSeconds)
                {
                    break;
                }

                float lineX = this.originX + i * visWidthEachLine;
                float lineY = this.upperY;
                var lineH = this.upperTickHeights[2];
                // Ticks 0, 10, 20 and so on are long and labelled with i; ticks 5, 15 and so on
                // are medium; the rest are short.
                if (i % this.upperTicksPerLabel == 0)
                {
                    lineH = -this.upperTickHeights[2];
                    var labelString = System.Convert.ToInt32(labelTime).ToString() ?? StringTable.GetString0();
                    var pr = ScaleBase.GetTopCenterAnchor(labelString, lineX, lineY + lineH, font, g);
                    fontRes += string.Format(
                        StringTable.GetString1409(),
                        new object[]
                        {
                            labelString,
                            ScaleBase.DefaultUnit,
                            pr.X,
                            pr.Y,
                            Theme.FontFamilyName,
                            Theme.FontSizeLarge,
                        });
                }
                else if (i % (this.upperTicksPerLabel / 2) == 0)     // 长线
                {
                    lineH = -this.upperTickHeights[1];
                }
                else
                {
                    lineH = -this.upperTickHeights[0]; // 短线
                }

                result = result + string.Format(
                    StringTable.GetString1446(),
                    new object[]
                    {
                        lineX,
                        lineY,
                        lineH,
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
                    fontRes
                });
        }

        public override void Refresh(int width, int height)
        {
            // The offset is StepIndex steps of StepAngle along x, so a StepIndex of 0 leaves the
            // lower row at its built position.
            float yOffset = StepIndex * this.StepAngle;

            var ruler = this.Drawing.registry.GetElement(StringTable.GetString1457());

            var m = new System.Drawing.Drawing2D.Matrix();
            m.Translate(yOffset, 0);

            // The transform is replaced rather than combined, so each call places the row
            // absolutely.
            ruler.Attributes.Transform = m;
        }

        public override int TickCount()
        {
            // Travel is limited to (maxSeconds - 20) / maxSeconds of upperWidth, counted in steps;
            // a width of 600, maxSeconds 65 and StepAngle 1.05 give 600 * 45 / 65 / 1.05 ≈ 396.
            return System.Convert.ToInt32(this.upperWidth * (this.maxSeconds - 20) / this.maxSeconds / this.StepAngle); // 20 is const
        }

        public override int MinorTickCount()
        {
            return 1;
        }

        public override int MajorTickCount()
        {
            return 10;
        }

        public override float PickRandomReading(int type = 1, int length = 3)
        {
            var n = ScaleBase.random.Next(0, this.TickCount());
            var xuLimit = this.StepSize * this.TickCount() + this.StartValue;
            var xu = this.StepSize * n + this.StartValue;
            // Keeps only the whole-number part of a random position within the travel.
            xu = (int)Math.Floor(xu);
            if (type >= 2)
            {
                // Types 2 and above add one to eight tenths (Next excludes 9), and type 3 adds a
                // further 0.05, so 5 can become 5.35.
                xu = xu + ScaleBase.random.Next(1, 9) * 0.1F;
            }
            if (type > 2)
            {
                xu = xu + 0.05F;
            }
            // Caps the result at the end of the travel, StepSize * TickCount() + StartValue.
            xu = Math.Min(xu, xuLimit);

            return xu;
        }
    }
}
