/*
 * Models a vertical °C scale between a start and a maximum value. Options set the range and tick
 * spacing; from these ApplyOptions derives the step size and pixels per step and rebuilds the tick
 * XML. Refresh raises the top of the level element from the scale bottom by the current step.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using Acoustics.Charting;
using App.Controls;
using App.Text;
using Controls;

namespace App.Experiments {
    class RectangularPrismModel : ScaleBase {
        private const string CelsiusUnit = "°C";
        private RectangleF scaleRect;
        private float maxValue;
        private float division;
        private int subdivision;

        public RectangularPrismModel(SvgDocument drawing, float maxValue = 100f, float startValue = 0f, float division = 10f, int subdivision = 10) {
            Drawing = drawing;
            Precision = 0.01f;
            this.maxValue = maxValue;
            StartValue = startValue;
            this.division = division;
            this.subdivision = subdivision;
            scaleRect = drawing.GetElementById(StringTable.GetString1417()).GetBounds2();
            UnitLabel = CelsiusUnit;
            // Called with no options so the defaults derive StepSize and StepAngle and build the
            // first scale; the constructor sets neither itself.
            ApplyOptions(new Dictionary<string, object>());
        }

        /// <summary>
        /// Keys missing from options keep their current values, so a call may change one setting
        /// alone.
        /// </summary>
        public override void ApplyOptions(Dictionary<string, object> options) {
            if (options.ContainsKey(MaxReadingKey)) {
                maxValue = Convert.ToSingle(options[MaxReadingKey]);
            }
            if (options.ContainsKey(DivisionKey)) {
                division = Convert.ToSingle(options[DivisionKey]);
            }
            if (options.ContainsKey(SubdivisionKey)) {
                subdivision = Convert.ToInt32(options[SubdivisionKey]);
            }
            if (options.ContainsKey(StartValueKey)) {
                StartValue = Convert.ToSingle(options[StartValueKey]);
            }
            // With defaults, StepSize = 10 / 10 = 1 and each step is height / 100 pixels.
            // subdivision must be non-zero, since BuildScale takes i % subdivision.
            StepSize = division / subdivision;
            StepAngle = scaleRect.Height / (maxValue - StartValue) * StepSize;
            SvgElement group = Drawing.GetElementById(StringTable.GetString1480());
            // Old ticks are unregistered so each call replaces the scale instead of adding a
            // second one.
            group.UnregisterChildren();
            group.AddChildFromXml(BuildScale(), -1);
        }

        private string BuildScale() {
            string ticks = StringTable.GetString0();
            string labels = StringTable.GetString0();
            int count = TickCount();
            for (int i = 0; i <= count; i++) {
                float y = scaleRect.Bottom - i * StepAngle;
                float length = scaleRect.Width / 4;
                // Every subdivision-th tick is longest and labelled StartValue + i × StepSize;
                // with an even subdivision, the halfway ticks get a middle length. For max 50,
                // start −10, division 5 and subdivision 5: 60 ticks, labels −10, −5 … 50, and no
                // middle ticks since 5 is odd.
                if (i % subdivision == 0) {
                    length = scaleRect.Width / 2;
                    labels += string.Format(StringTable.GetString1409(), StartValue + i * StepSize, DefaultUnit, scaleRect.Right + 4, y + Theme.FontSizeSmall / 2, Theme.FontFamilyName, Theme.FontSizeSmall);
                } else if (subdivision % 2 == 0 && i % (subdivision / 2) == 0) {
                    length = scaleRect.Width / 3;
                }
                // Ticks end at the scale's right edge and reach left by their length.
                ticks += string.Format(StringTable.GetString1422(), scaleRect.Right - length, y, length);
            }
            return string.Format(StringTable.GetString1393(), ticks, DefaultUnit, DefaultScale, labels);
        }

        public override int TickCount() {
            return Convert.ToInt32((maxValue - StartValue) / StepSize);
        }

        public override void Refresh(int width, int height) {
            float top = scaleRect.Bottom - StepIndex * StepAngle;
            SvgElement level = Drawing.GetElementById(StringTable.GetString303());
            // The bottom edge is read before the update and stays fixed; the level grows upward
            // from it as StepIndex rises.
            float bottom = level.Attributes.Y + level.Attributes.Height;
            level.Attributes.SetProperty(StringTable.GetString304(), top.ToString(), true);
            level.Attributes.SetProperty(StringTable.GetString150(), (bottom - top).ToString(), true);
        }
    }
}
