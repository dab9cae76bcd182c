/*
 * Renders two circular tick dials into an SVG document and turns one hand on each to show
 * CurrentValue. The constructor measures the template elements once (dial bounds, hand sizes and
 * tick lengths), builds each dial's ticks and labels with BuildDial and appends them to the
 * drawing. Refresh later resets and re-rotates both hands using only the fields the constructor
 * stored, so construction must finish before any Refresh. minuteLine makes one full turn every
 * minutesPerTurn units of CurrentValue, and hourLine one turn every hoursPerTurn * 60 units.
 * PickRandomReading produces target values for three difficulty types.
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
    class ClockDial : ScaleBase
    {
        /// <summary>
        /// Tick count of the dial built on hourDialRect and the divisor for the hourLine angle; 30
        /// means hourLine turns once every 1800 units of CurrentValue.
        /// </summary>
        private int hoursPerTurn;

        /// <summary>
        /// Tick count of the dial built on minuteDialRect and the number of units per full turn of
        /// minuteLine; it is also the divisor behind StepAngle.
        /// </summary>
        private int minutesPerTurn;

        private System.Drawing.RectangleF hourDialRect;

        private System.Drawing.RectangleF minuteDialRect;

        /// <summary>
        /// Point inside a hand's own bounds that SetPosition places onto the dial centre: half the
        /// hand's width across, and 85 percent of its height down for minuteLine (80 percent for
        /// hourPivot).
        /// </summary>
        private System.Drawing.PointF minutePivot;

        private System.Drawing.PointF hourPivot;

        private System.Drawing.PointF hourCenter;

        private System.Drawing.PointF minuteCenter;

        /// <summary>
        /// Widths of two template elements, used as the length of long ticks; short ticks get 65
        /// percent of this in BuildDial.
        /// </summary>
        private float hourTickLength;

        private float minuteTickLength;

        public ClockDial(
            SvgDocument __xamlTable) : base()
        {
            this.hoursPerTurn = 30;
            this.minutesPerTurn = 60;
            this.Precision = 0.02F;
            this.Drawing = __xamlTable;

            var hour2 = __xamlTable.registry.GetElement(StringTable.GetString1468());
            var minute2 = __xamlTable.registry.GetElement(StringTable.GetString1469());

            this.hourDialRect = hour2.GetBounds2();
            this.minuteDialRect = minute2.GetBounds2();

            var hour = __xamlTable.registry.GetElement(StringTable.GetString1470());
            var minute = __xamlTable.registry.GetElement(StringTable.GetString1471());
            var hourLine = __xamlTable.registry.GetElement(StringTable.GetString1472());
            var minuteLine = __xamlTable.registry.GetElement(StringTable.GetString1473());

            hour.GetBounds2();
            minute.GetBounds2();

            // Each dial centre is the rectangle origin plus half its size, so bounds (100, 50,
            // 200, 200) give (200, 150).
            this.hourCenter = new System.Drawing.PointF(this.hourDialRect.X + this.hourDialRect.Width / 2, this.hourDialRect.Y + this.hourDialRect.Height / 2);
            this.minuteCenter = new System.Drawing.PointF(this.minuteDialRect.X + this.minuteDialRect.Width / 2, this.minuteDialRect.Y + this.minuteDialRect.Height / 2);

            var uh = hourLine.GetBounds2();
            var um = minuteLine.GetBounds2();

            this.hourPivot = new System.Drawing.PointF(uh.Width / 2, uh.Height * 0.8F);
            this.minutePivot = new System.Drawing.PointF(um.Width / 2, um.Height * 0.85F);

            hour.AlignTo(this.hourCenter, System.Drawing.ContentAlignment.MiddleCenter, true);
            minute.AlignTo(this.minuteCenter, System.Drawing.ContentAlignment.MiddleCenter, true);

            var xhourLine = __xamlTable.registry.GetElement(StringTable.GetString1474());
            var xminuteLine = __xamlTable.registry.GetElement(StringTable.GetString1475());

            this.hourTickLength = xhourLine.GetBounds2().Width;
            this.minuteTickLength = xminuteLine.GetBounds2().Width;

            this.StepSize = 0.1F;
            // With 60 units per turn, one 0.1 step equals 0.1 / 60 of a turn.
            this.StepAngle = this.StepSize / minutesPerTurn;

            var hourLabel = __xamlTable.registry.GetElement(StringTable.GetString1476());
            // Both dials go under the same parent element; every fifth tick is long and labelled,
            // and the minuteDialRect dial uses the larger font.
            hourLabel.AddChildFromXml(this.BuildDial(this.minuteDialRect, this.minutesPerTurn, this.minuteTickLength, 5, Theme.FontSizeLarge), -1);
            hourLabel.AddChildFromXml(this.BuildDial(this.hourDialRect, this.hoursPerTurn, this.hourTickLength, 5, Theme.FontSizeNormal), -1);

            UnitLabel = StringTable.GetString44();
        }


        /// <summary>
        /// Builds markup for num ticks spaced evenly around the circle inscribed in theRect, and
        /// returns the tick lines and text labels wrapped in one template together with the default
        /// unit and scale.
        /// </summary>
        private string BuildDial(System.Drawing.RectangleF theRect, int num /*60*/, float height, int bigSide, int font)
        {
            float centerX = theRect.X + theRect.Width / 2;
            float centerY = theRect.Y + theRect.Height / 2;
            float width = height * 0.65F;

            // Each tick starts on the radius yongheR, half the rectangle width, and runs inward by
            // its length.
            float yongheR = theRect.Width / 2;
            var result = StringTable.GetString0();
            var fontRes = StringTable.GetString0();

            var font2 = new System.Drawing.Font(Theme.FontFamilyName, (float)font, System.Drawing.FontStyle.Regular);
            var s = new System.Drawing.Bitmap(2, 2);
            var g = System.Drawing.Graphics.FromImage(s);

            for (int i = 0; i < num; i++)
            {
                // Tick 0 sits at the top and is labelled num, so that position reads 60 (or 30)
                // instead of 0.
                int theIndex = i == 0 ? num : i;

                float theWidth = width;
                if (i % bigSide == 0)
                {
                    theWidth = height;
                }
                // Angles run clockwise from the top because x adds r*sin and y subtracts r*cos in
                // a y-down space; for num 60 and i 15 the angle is pi/2, which gives xStart =
                // centerX + r and yStart = centerY.
                double degInRad = 2.0 * Math.PI * i / num;
                float xStart = System.Convert.ToSingle(centerX + yongheR * Math.Sin(degInRad));
                float xEnd = System.Convert.ToSingle(centerX + (yongheR - theWidth) * Math.Sin(degInRad));

                float yStart = System.Convert.ToSingle(centerY - yongheR * Math.Cos(degInRad));
                float yEnd = System.Convert.ToSingle(centerY - (yongheR - theWidth) * Math.Cos(degInRad));

                // The label anchor lies a further font units inward along the same radius, past
                // the inner end of the tick, so the text stays clear of it.
                float xEnd2 = System.Convert.ToSingle(xEnd - font * Math.Sin(degInRad));
                float yEnd2 = System.Convert.ToSingle(yEnd + font * Math.Cos(degInRad));

                result = result + string.Format(
                   StringTable.GetString1389(),
                   new object[]
                   {
                        xStart,
                        yStart,
                        xEnd,
                        yEnd,
                   });

                if (i % bigSide == 0)
                {
                    var labelString = theIndex.ToString() ?? StringTable.GetString0();
                    // The 2x2 bitmap only supplies a Graphics for measuring the label, so that the
                    // middle of the text lands on the anchor.
                    var pr = ScaleBase.GetMiddleCenterAnchor(labelString, xEnd2, yEnd2, font2, g);
                    fontRes += string.Format(
                        StringTable.GetString1409(),
                        new object[]
                        {
                            theIndex.ToString() + "",
                            ScaleBase.DefaultUnit,
                            pr.X,
                            pr.Y,
                            Theme.FontFamilyName,
                            font,
                        });
                }
            }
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

        public int GetHours()
        {
            return System.Convert.ToInt32(this.CurrentValue / 60);
        }

        public float GetMinutes()
        {
            // This is what remains of CurrentValue after subtracting GetHours() * 60; for 75 it is
            // 75 - 60 = 15.
            return this.CurrentValue - GetHours() * 60;
        }

        public override void Refresh(int width, int height)
        {
            this.Drawing.GetRootElement().ResetComputedStyles();

            var s = this.GetMinutes(); // 多少秒
            var m = this.CurrentValue / 60; // 多少分

            // For CurrentValue 75, s is 15, so minuteLine turns 90 degrees; m is 1.25, so hourLine
            // turns 360 * 1.25 / 30 = 15 degrees.
            var minuteAngle = (360 * s / this.minutesPerTurn);

            var hourAngle = (360 * m / this.hoursPerTurn);

            this.Drawing.registry.GetElement(StringTable.GetString1470());
            this.Drawing.registry.GetElement(StringTable.GetString1471());
            var hourLine = this.Drawing.registry.GetElement(StringTable.GetString1472());
            var minuteLine = this.Drawing.registry.GetElement(StringTable.GetString1473());
            // Clearing each transform first makes SetPosition and Rotate start from the
            // untransformed hand, not from the pose left by the previous refresh.
            hourLine.Attributes.Transform = null;
            minuteLine.Attributes.Transform = null;

            // Each pivot point is placed on its dial centre and the rotation is about that same
            // centre, so the hand spins around its pivot.
            hourLine.SetPosition(this.hourPivot, this.hourCenter);
            minuteLine.SetPosition(this.minutePivot, this.minuteCenter);

            hourLine.Rotate(hourAngle, this.hourCenter, true);
            minuteLine.Rotate(minuteAngle, this.minuteCenter, true);
        }

        public override int TickCount()
        {
            // 30 * 60 / 0.1 gives 18000 steps of 0.1 units, which is one full turn of hourLine.
            return System.Convert.ToInt32(this.hoursPerTurn * 60 / this.StepSize); //一刻度0.1分钟
        }

        //（1）若type==高，则至0.5~60.5S。如果type==中，则至1~30的整数。如果type==低，则至1.X基本是整数，也就是0~30min之间；
        //（2）若type==高，则至0.1~599.9s。如果type==中，则至0，60，120，180，240，300，360，420，480，540，600s。如果type==低，则至0，60，120，180，240，300，360；
        //（3）同（2）
        public override float PickRandomReading(int type = 1, int length = 3)
        {
            // 做一个计算的值，以该值为最终值
            var n = ScaleBase.random.Next(0, this.TickCount());

            // 这个题目可接受的最大速度
            var xuLimit = this.StepSize * this.TickCount() + this.StartValue;

            // 以档位中的哪一个做最后求出的n
            var xu = this.StepSize * n + this.StartValue;

            if (type == 1) // 0.5~60.5S
            {
                // Type 1 ignores n and picks a multiple of 0.5 from 0 to 59.5, which stays within
                // one turn of minuteLine.
                xu = ScaleBase.random.Next(0, 120) * 0.5F;
            }
            else if (type == 2) // 1~30
            {
                // The upper bound of Next is exclusive, so this yields whole multiples of 60 from
                // 60 to 1740.
                xu = ScaleBase.random.Next(1, 30) * 60;
            }
            else if (type == 3) // 随机第二分钟
            {
                // Adds a multiple of 60 from 60 to 1620 to a tenth-step fraction from 0 to 59.9.
                xu = ScaleBase.random.Next(1, 28) * 60 + ScaleBase.random.Next(0, 600) * 0.1F;
            }

            // Any other type keeps StepSize * n + StartValue; every result is capped at 1800 +
            // StartValue, the full span of TickCount steps.
            xu = Math.Min(xu, xuLimit);

            return xu;
        }
    }
}
