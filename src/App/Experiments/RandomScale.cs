/*
 * A meter scale, by default starting at -50 in steps of 10, whose random readings are rounded more
 * finely as the level rises.
 */
using System;
using App.Controls;
using App.Text;
using Controls;

namespace App.Experiments {
    class RandomScale : MeterScaleBase {
        public RandomScale(SvgDocument drawing, int majorTicks = 10, int minorTicks = 5, int decimals = 1, float stepSize = 10f, float startValue = -50f)
            : base(drawing, StringTable.GetString1725(), majorTicks, minorTicks, decimals, stepSize, startValue) {
            CurrentValue = 0f;
            UnitLabel = StringTable.GetString1726();
        }

        public override float PickRandomReading(int level = 1, int mode = 3) {
            int tick = ScaleBase.random.Next(0, TickCount());
            float max = StepSize * TickCount() + StartValue;
            float value = StepSize * tick + StartValue;
            // Level 1 floors to tens, level 2 floors to even numbers and moves multiples of ten up
            // by 2, and level 3 truncates to an integer. With the defaults, tick 3 gives -20,
            // which level 2 turns into -18; the result is capped at the top of the scale.
            if (level == 1) {
                value = (int)Math.Floor(value / 10f) * 10f;
            } else if (level == 2) {
                value = (float)Math.Floor(value / 2f) * 2f;
                if (value % 10f == 0f) {
                    value += 2f;
                }
            } else if (level == 3) {
                value = (int)value;
            }
            value = Math.Min(value, max);
            return value;
        }
    }
}
