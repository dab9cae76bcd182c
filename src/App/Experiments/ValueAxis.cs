/*
 * Builds two vertical tick columns at the x positions of horizontalRect and verticalRect in an SVG
 * document, plus a horizontal line between them that slides vertically to mark CurrentValue. The
 * constructor draws that line, records its rest position, creates an empty label group and calls
 * ApplyOptions. ApplyOptions reads optional settings, derives the step size and spacing, and
 * rebuilds both columns through BuildAxis. Refresh moves the line by StepIndex steps. ApplyOptions
 * can run again later to rescale, because it empties the label group before adding new labels.
 */
using App.Controls;
using Acoustics.Charting;
using App.Text;
using Controls;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;

namespace App.Experiments
{
    class ValueAxis : ScaleBase
    {
        /// <summary>
        /// Multiplier for the labels on the verticalRect column, where tick i reads i * scale *
        /// 0.001 * lineValue.
        /// </summary>
        private float scale;
        private int segmentDivisions;
        /// <summary>
        /// Number of labelled intervals on each column; it is fixed at 50.
        /// </summary>
        private int segmentCount;
        /// <summary>
        /// Value of one interval on the horizontalRect column; when it reaches kiloThreshold or
        /// more, those labels are divided by 1000.
        /// </summary>
        private float lineValue;
        private int kiloThreshold;

        private System.Drawing.RectangleF horizontalRect;
        private System.Drawing.RectangleF verticalRect;
        private System.Drawing.RectangleF mainLineBounds;

        private System.Drawing.PointF cursorOrigin;
        
        /// <summary>
        /// Lengths for plain ticks and labelled ticks, measured again on every ApplyOptions call.
        /// </summary>
        private float[] tickLengths;

        /// <summary>
        /// Random id of the group element that holds every label, so that group can be found and
        /// emptied.
        /// </summary>
        private string labelGroupId;

        /// <summary>
        /// Original unit text, kept so it can be restored when lineValue drops below kiloThreshold.
        /// </summary>
        private string horizontalUnitText;

        /// <summary>
        /// The setter only stores the value; the columns pick it up on the next ApplyOptions call.
        /// </summary>
        public float Scale
        {
            get { return this.scale; }
            set { this.scale = value; }
        }

        public ValueAxis(
            SvgDocument document,
            float segmentValue = 10.0F,
            int divisionsPerSegment = 10
            ) : base()
        {
            this.scale = 10.0F;
            this.segmentDivisions = 10;
            this.segmentCount = 50;
            this.lineValue = 10.0F;
            this.kiloThreshold = 100;
            this.labelGroupId = StringTable.GetString0();
            this.Precision = 0.02F;
            this.Drawing = document;
            this.lineValue = segmentValue;
            this.segmentDivisions = divisionsPerSegment;

            var mainLine = document.registry.GetElement(StringTable.GetString1458());
            this.horizontalRect = document.registry.GetElement(StringTable.GetString1459()).GetBounds2();
            this.verticalRect = document.registry.GetElement(StringTable.GetString1460()).GetBounds2();
            this.mainLineBounds = mainLine.GetBounds2();

            var xStart = this.horizontalRect.X;
            var yStart = this.mainLineBounds.Y + this.mainLineBounds.Height / 2;
            var xEnd = this.verticalRect.X;
            var yEnd = yStart;
            // A segment from horizontalRect.X to verticalRect.X, at the vertical middle of
            // mainLine, is appended into mainLine, and its bounds are read again afterwards.
            mainLine.AddChildFromXml(string.Format(StringTable.GetString1461(), new object[] { xStart, yStart, xEnd, yEnd }), -1);

            this.mainLineBounds = mainLine.GetBounds2();
            // Rest point of the line: midway between the two columns and level with the top of
            // horizontalRect. Refresh offsets from this point.
            this.cursorOrigin = new System.Drawing.PointF(xStart + (xEnd - xStart) / 2, this.horizontalRect.Y);

            mainLine.Attributes.Transform = null;
            mainLine.AlignTo(cursorOrigin, System.Drawing.ContentAlignment.MiddleCenter, true);

            // Twenty random letters name the label group created from the template.
            this.labelGroupId = ScaleBase.RandomLetters(20);
            document.registry.transformTarget.AddChildFromXml(string.Format(StringTable.GetString1412(), this.labelGroupId), -1);
            // An empty dictionary builds the columns from the constructor's arguments.
            this.ApplyOptions(new System.Collections.Generic.Dictionary<string, object>());
        }

        /// <summary>
        /// Each recognised key overrides one setting; missing keys keep their current values, and
        /// every call rebuilds both columns.
        /// </summary>
        public override void ApplyOptions(Dictionary<string, object> options)
        {
            if (options.ContainsKey(StringTable.GetString217()))
            {
                this.lineValue = System.Convert.ToSingle(options[StringTable.GetString217()]);
            }

            if (options.ContainsKey(StringTable.GetString1429()))
            {
                this.segmentDivisions = System.Convert.ToInt32(options[StringTable.GetString1429()]);
            }

            if (options.ContainsKey(StringTable.GetString1124()))
            {
                this.scale = System.Convert.ToSingle(options[StringTable.GetString1124()]);
            }

            this.Drawing.registry.transformTarget.ResetComputedStyles();
            this.tickLengths = new float[] { this.Drawing.registry.GetElement(StringTable.GetString1462()).GetBounds2().Width, this.Drawing.registry.GetElement(StringTable.GetString1463()).GetBounds2().Width };
            this.Drawing.registry.GetElement(StringTable.GetString1464());

            // A height of 500 with 50 intervals and 10 divisions gives 1 per step; with lineValue
            // 10, StepSize is 1.
            this.StepAngle = this.horizontalRect.Height / this.segmentCount / this.segmentDivisions;
            this.StepSize = this.lineValue * 1.0F / this.segmentDivisions;

            int labelInterval = 2;

            var horizontalUnit = (Text2)this.Drawing.registry.GetElement(StringTable.GetString1465());
            horizontalUnit.Attributes.FontFamily = Theme.FontFamilyName;
            horizontalUnit.Attributes.FontSize = Theme.FontSizeXLarge;
            // The first text is captured only once, so later calls cannot overwrite it with the
            // replacement unit.
            if (this.horizontalUnitText == null)
            {
                this.horizontalUnitText = horizontalUnit.Text;
            }

            var verticalUnit = (Text2)this.Drawing.registry.GetElement(StringTable.GetString1466());
            verticalUnit.Attributes.FontFamily = Theme.FontFamilyName;
            verticalUnit.Attributes.FontSize = Theme.FontSizeXLarge;

            int unitDivisor = 1;

            // lineValue 200 is at least 100, so the divisor becomes 1000 and each interval reads
            // 0.2.
            if (this.lineValue >= this.kiloThreshold)
            {
                unitDivisor = 1000;
                horizontalUnit.Text = StringTable.GetString691();
            }
            else
            {
                horizontalUnit.Text = this.horizontalUnitText;
            }

            var label = this.Drawing.registry.GetElement(this.labelGroupId);
            // Old labels are removed before new ones are added, so repeated calls do not stack
            // copies.
            label.UnregisterChildren();
            var h = BuildAxis(this.horizontalRect, labelInterval, true, this.lineValue / unitDivisor);

            // With scale 10 and lineValue 200, the record is 2, so the labelled ticks 0, 2 and 4
            // read 0, 4 and 8.
            var v = BuildAxis(this.verticalRect, labelInterval, false, this.scale * 0.001F * this.lineValue);//levelToSpeedConvert

            label.AddChildFromXml(h, -1);
            label.AddChildFromXml(v, -1);

            UnitLabel = StringTable.GetString194();
        }

        /// <summary>
        /// Lays segmentCount + 1 ticks down from theRect.Y, one interval apart, and labels every
        /// minuteSplitCount-th tick with i * record.
        /// </summary>
        private string BuildAxis(System.Drawing.RectangleF theRect, int minuteSplitCount, bool isHorizontal, float record)
        {
            int howManyVertical = this.segmentCount + 1;
            float x = theRect.X;
            float y = theRect.Y;
            // One interval is StepAngle * segmentDivisions, which is height / 50.
            float uwidth = this.StepAngle * segmentDivisions;

            float abstractX = x;

            var result = StringTable.GetString0();
            var fontResult = StringTable.GetString0();
            // Horizontal-column ticks take negative lengths and right-anchored labels, so they
            // face away from the vertical column, whose labels are left-anchored.
            int sign = isHorizontal ? -1 : 1;

            var font = new System.Drawing.Font(Theme.FontFamilyName, (float)Theme.FontSizeNormal, System.Drawing.FontStyle.Regular);
            var size = new System.Drawing.Bitmap(2, 2);
            var g = System.Drawing.Graphics.FromImage(size);

            for (int i = 0; i < howManyVertical; i++)
            {
                float lineH = sign * this.tickLengths[0];
                // Rounding to two places removes float noise, so 3 * 0.1 prints as 0.3.
                float labelValue = System.Convert.ToSingle(Math.Round(i * record, 2));
                float currentY = y + uwidth * i;

                if (i % minuteSplitCount == 0)
                {
                    lineH = sign * this.tickLengths[1];
                    // The label sits 1.2 long-tick lengths from the column.
                    float temp = abstractX + lineH * 1.2F;
                    var labelString = labelValue.ToString() ?? StringTable.GetString0();
                    System.Drawing.PointF point = new System.Drawing.PointF();
                    if (isHorizontal)
                    {
                        point = ScaleBase.GetMiddleRightAnchor(labelString, temp, currentY, font, g);
                    }
                    else
                    {
                        point = ScaleBase.GetMiddleLeftAnchor(labelString, temp, currentY, font, g);
                    }
                    fontResult = fontResult + string.Format(
                        StringTable.GetString1409(),
                        new object[]
                        {
                            labelString,
                        ScaleBase.DefaultUnit,
                        point.X,
                        point.Y,
                        Theme.FontFamilyName,
                        Theme.FontSizeLarge,
                        });
                }

                result = result + string.Format(
                    StringTable.GetString1422(),
                    new object[]
                    {
                        abstractX,
                        currentY,
                        lineH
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
            float yOffset = StepIndex * this.StepAngle;
            var label = this.Drawing.registry.GetElement(StringTable.GetString1458());
            // The line moves StepIndex * StepAngle along y from cursorOrigin; StepIndex 120 at
            // StepAngle 1 places it 120 away.
            System.Drawing.PointF p = new System.Drawing.PointF(this.cursorOrigin.X, this.cursorOrigin.Y + yOffset);

            label.Attributes.Transform = null;
            label.AlignTo(p, System.Drawing.ContentAlignment.MiddleCenter, false);
        }

        // 说明这个velocity支持的最大秒数
        public override int TickCount()
        {
            // 50 intervals times the divisions, which is 500 by default.
            return Convert.ToInt32(segmentCount * segmentDivisions);
        }

        //（1）若type==高，则最多到1米每秒~100米每秒。如果type==中，则划线为1000的整数。如果type==低，则划线为100的整数
        //（2）若type==高，则最多到10米/0.1兆米每秒。若type==低，则最多到10米
        //（3）同（2）
        public override float PickRandomReading(int type = 1, int length = 3)
        {
            // 做一个计算的值，以该值为最终值
            var n = ScaleBase.random.Next(0, this.TickCount());

            // 这个题目可接受的最大速度
            var xuLimit = this.StepSize * this.TickCount() + this.StartValue;

            // 以档位中的哪一个做最后求出的n
            var xu = this.StepSize * n + this.StartValue;

            if (type == 1) // 则最多到1米每秒~100米每秒。如果type==中，则划线为1000的整数。如果type==低，则划线为100的整数
            {
                // Type 1 rounds down to a multiple of 10.
                xu = (int)Math.Floor(xu / 10.0F) * 10;
            }
            else if (type == 2) // 划线100
            {
                // Type 2 rounds down to a multiple of 5.
                xu = (int)Math.Floor(xu / 5.0F) * 5;
            }
            else if (type == 3)
            {
                // Type 3 only drops the fraction.
                xu = (int)xu; //  不需要规整了
            }

            // Caps the result at lineValue * 50 + StartValue, the top of the column.
            xu = Math.Min(xu, xuLimit);

            return xu;
        }
    }
}
