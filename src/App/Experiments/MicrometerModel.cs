/*
 * Models a micrometer. The constructor measures the sleeve and thimble elements and adds a fixed
 * sleeve scale. Each Refresh slides the thimble by the current step and rebuilds its turning
 * scale. One step is 0.01 of a sleeve millimetre, so the default 25 take 2500 steps, and 50 steps
 * make one thimble turn.
 */
using System;
using System.Drawing;
using Acoustics.Charting;
using App.Controls;
using App.Text;
using Controls;

namespace App.Experiments {
    class MicrometerModel : ScaleBase {
        private const string SleeveKey = "sleeve";
        private const string SleeveTicksKey = "sleeve_ticks";
        private const string ThimbleKey = "thimble";
        private const string ThimbleTicksKey = "thimble_ticks";
        private int maxMillimeters;
        private int thimbleDivisions;
        private float millimeterWidth;
        private float divisionHeight;
        private RectangleF sleeveRect;
        private RectangleF thimbleRect;

        public MicrometerModel(SvgDocument drawing, int maxMillimeters = 25) {
            Drawing = drawing;
            Precision = 0.01f;
            this.maxMillimeters = maxMillimeters;
            thimbleDivisions = 50;
            StepSize = 0.01f;
            sleeveRect = drawing.GetElementById(SleeveKey).GetBounds2();
            thimbleRect = drawing.GetElementById(ThimbleKey).GetBounds2();
            millimeterWidth = sleeveRect.Width / maxMillimeters;
            // The thimble height is cut into 12 division spaces, room for the 11 ticks
            // BuildThimble draws.
            divisionHeight = thimbleRect.Height / 12;
            // Pixels per step: one millimetre's width × 0.01.
            StepAngle = millimeterWidth * StepSize;
            drawing.GetElementById(SleeveTicksKey).AddChildFromXml(BuildSleeve(), -1);
            UnitLabel = StringTable.GetString1445();
        }

        private string BuildSleeve() {
            string ticks = StringTable.GetString0();
            string labels = StringTable.GetString0();
            // i counts half-millimetres. Even i are whole millimetres drawn with a negative
            // length: full height every 5 and half height otherwise, labelled 0, 5, 10 and so on.
            // Odd i are drawn half height with a positive length, on the other side of the sleeve
            // line.
            for (int i = 0; i <= maxMillimeters * 2; i++) {
                float x = sleeveRect.X + i * millimeterWidth / 2;
                if (i % 2 == 0) {
                    ticks += string.Format(StringTable.GetString1446(), x, sleeveRect.Y, -sleeveRect.Height / (i % 10 == 0 ? 1 : 2));
                    if (i % 10 == 0) {
                        labels += string.Format(StringTable.GetString1409(), i / 2, DefaultUnit, x - Theme.FontSizeSmall / 3, sleeveRect.Y - sleeveRect.Height - 2, Theme.FontFamilyName, Theme.FontSizeSmall);
                    }
                } else {
                    ticks += string.Format(StringTable.GetString1446(), x, sleeveRect.Y, sleeveRect.Height / 2);
                }
            }
            return string.Format(StringTable.GetString1393(), ticks, DefaultUnit, DefaultScale, labels);
        }

        private string BuildThimble(float left, float division) {
            string ticks = StringTable.GetString0();
            string labels = StringTable.GetString0();
            // division is a whole number 0–49 here, so the window runs from five marks below it to
            // five above, eleven in all.
            int first = (int)Math.Ceiling(division) - 5;
            for (int n = first; n <= first + 10; n++) {
                // Mark division sits on the sleeve line; each higher mark is placed divisionHeight
                // further above it.
                float y = sleeveRect.Y - (n - division) * divisionHeight;
                // Wraps into 0–49 even for negative n: division 2 gives n = −3, which shows mark
                // 47.
                int mark = (n % thimbleDivisions + thimbleDivisions) % thimbleDivisions;
                // Every fifth mark is drawn longer and labelled.
                float length = mark % 5 == 0 ? thimbleRect.Width / 4 : thimbleRect.Width / 8;
                ticks += string.Format(StringTable.GetString1422(), left, y, length);
                if (mark % 5 == 0) {
                    labels += string.Format(StringTable.GetString1409(), mark, DefaultUnit, left + length + 3, y + Theme.FontSizeSmall / 2, Theme.FontFamilyName, Theme.FontSizeSmall);
                }
            }
            return string.Format(StringTable.GetString1393(), ticks, DefaultUnit, DefaultScale, labels);
        }

        public override int TickCount() {
            return Convert.ToInt32(maxMillimeters / StepSize);
        }

        public override void Refresh(int width, int height) {
            // For StepIndex 137 the thimble edge moves 1.37 millimetres along the sleeve, and the
            // window shows marks 32 to 42 with 37 on the line and labels on 35 and 40.
            float left = sleeveRect.X + StepIndex * StepAngle;
            Drawing.GetElementById(ThimbleKey).Attributes.SetProperty(StringTable.GetString247(), left.ToString(), true);
            SvgElement group = Drawing.GetElementById(ThimbleTicksKey);
            // Old ticks are unregistered first so each refresh replaces the thimble scale instead
            // of stacking another.
            group.UnregisterChildren();
            group.AddChildFromXml(BuildThimble(left, StepIndex % thimbleDivisions), -1);
        }
    }
}
