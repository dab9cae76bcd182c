/*
 * Turns an SVG test tube into a graduated volume scale. The constructor reads the scale rectangle,
 * inserts the generated tick and label markup, and fixes the pixels per step. Refresh then moves
 * the top of the level element to the current step index.
 */
using System;
using System.Drawing;
using Acoustics.Charting;
using App.Controls;
using App.Text;
using Controls;

namespace App.Experiments {
    class TestTubeModel : ScaleBase {
        private RectangleF scaleRect;
        private float maxVolume;

        public TestTubeModel(SvgDocument drawing) {
            Drawing = drawing;
            Precision = 0.02f;
            maxVolume = 20f;
            StepSize = 0.5f;
            scaleRect = drawing.GetElementById(StringTable.GetString1417()).GetBounds2();
            // Pixels per step come from the 20-unit height split into 0.5 steps: a 200-pixel scale
            // gives 200 / 20 × 0.5 = 5. This needs scaleRect, so it must follow the line above.
            StepAngle = scaleRect.Height / maxVolume * StepSize;
            drawing.GetElementById(StringTable.GetString1480()).AddChildFromXml(BuildScale(), -1);
            UnitLabel = StringTable.GetString1418();
        }

        private string BuildScale() {
            string ticks = StringTable.GetString0();
            string labels = StringTable.GetString0();
            int count = Convert.ToInt32(maxVolume);
            float spacing = scaleRect.Height / count;
            // Draws count + 1 ticks, from the bottom (i = 0) to the top (i = 20). Ticks 0, 5, 10,
            // 15 and 20 are half the width long and carry a number.
            for (int i = 0; i <= count; i++) {
                float y = scaleRect.Bottom - i * spacing;
                float length = scaleRect.Width / 3;
                if (i % 5 == 0) {
                    length = scaleRect.Width / 2;
                    labels += string.Format(StringTable.GetString1409(), i, DefaultUnit, scaleRect.X + length + 4, y + Theme.FontSizeSmall / 2, Theme.FontFamilyName, Theme.FontSizeSmall);
                }
                ticks += string.Format(StringTable.GetString1422(), scaleRect.X, y, length);
            }
            return string.Format(StringTable.GetString1393(), ticks, DefaultUnit, DefaultScale, labels);
        }

        public override int TickCount() {
            // With 20 units at 0.5 per step this is 40 steps.
            return Convert.ToInt32(maxVolume / StepSize);
        }

        public override void Refresh(int width, int height) {
            // The element's bottom is read before its attributes change and stays fixed; only the
            // top moves, so the fill rises as StepIndex grows.
            float top = scaleRect.Bottom - StepIndex * StepAngle;
            SvgElement level = Drawing.GetElementById(StringTable.GetString303());
            float bottom = level.Attributes.Y + level.Attributes.Height;
            level.Attributes.SetProperty(StringTable.GetString304(), top.ToString(), true);
            level.Attributes.SetProperty(StringTable.GetString150(), (bottom - top).ToString(), true);
        }
    }
}
