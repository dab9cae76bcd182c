/*
 * Describes one axis range as a label, minimum, maximum and step; the setters refuse values that
 * would break min ≤ max or a positive step. CountTicks and CountTicksExact turn the range into a
 * step count clamped to 1 through MaxSteps. CreateScale picks a rounded step and a padded range
 * from raw data bounds. ToJson and FromJson round-trip the four values through a dictionary whose
 * keys come from StringTable.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using App.Text;
using Newtonsoft.Json;

namespace Acoustics.Charting
{
    class AxisScale
    {
        private const string LabelKey = "label";
        private const string MinKey = "min";
        private const string MaxKey = "max";
        private const string StepKey = "step";

        public const int MaxSteps = 100;

        private string label = StringTable.GetString0();

        public string Label
        {
            get { return label; }
            set { label = value; }
        }

        private float min = -2;

        public float Min
        {
            get { return min; }
            // A value above the current max is silently ignored, so when moving a range upward,
            // set Max before Min.
            set
            {
                if (value > max)
                {
                    return;
                }
                min = value;
            }
        }

        private float max = 8;

        public float Max
        {
            get { return max; }
            set
            {
                if (value < min)
                {
                    return;
                }
                max = value;
            }
        }

        private float step = 1;

        public float Step
        {
            get { return step; }
            set
            {
                // Zero and negative steps are ignored, which keeps the divisions in the tick
                // counts positive.
                if (value <= 0)
                {
                    return;
                }
                step = value;
            }
        }

        /// <summary>
        /// The constructor writes the fields directly, so none of the setter checks apply to these
        /// arguments.
        /// </summary>
        public AxisScale(
            string label = "",
            float min = -2,
            float max = 8,
            float step = 1
            )
        {
            this.label = label;
            this.min = min;
            this.max = max;
            this.step = step;
        }

        /// <summary>
        /// Floors the number of whole steps, then clamps it: the defaults -2..8 with step 1 give
        /// 10, and a range of 10 with step 3 gives 3.
        /// </summary>
        public int CountTicks()
        {
            return Math.Min(Math.Max(1, Convert.ToInt32(Math.Floor((max - min) / step))), MaxSteps);
        }
        /// <summary>
        /// Same clamp without flooring, so a range of 10 with step 3 gives about 3.33.
        /// </summary>
        public float CountTicksExact()
        {
            return Math.Min(Math.Max(1, (max - min) / step), MaxSteps);
        }
        /// <summary>
        /// Min and max go straight to the fields because the property setters could reject them
        /// against this scale's old bounds.
        /// </summary>
        public void CopyFrom(AxisScale other)
        {
            this.Label = other.Label;
            this.min = other.Min;
            this.max = other.Max;
            this.step = other.Step;
        }

        public AxisScale Clone()
        {
            return new AxisScale(
                this.label,
                this.min,
                this.max,
                this.step
                );
        }

        public override string ToString()
        {
            return string.Format(StringTable.itd(), min, step, max);
        }

        /// <summary>
        /// Example: from 0, to 100 and tickCount 10 give a unit of 100 / 6 ≈ 16.67, with exponent 1
        /// and fraction 1.67, so the step becomes 20. Start is -20 and end is 120, which gives a
        /// scale of -20 to 120 with step 20.
        /// </summary>
        public static AxisScale CreateScale(float from, float to, int tickCount = 10, bool includeZero = true)
        {
            float unit = (to - from) / (tickCount * 0.6f);
            // Equal bounds give a zero unit, whose logarithm is undefined, so a default scale of
            // -2..8 with step 1 is returned instead.
            if (unit == 0)
            {
                return new AxisScale(StringTable.GetString0(), -2, 8, 1);
            }
            double exponent = Math.Floor(Math.Log10(unit));
            double fraction = unit / Math.Pow(10, exponent);
            // The fraction is rounded up to the next of 1, 2, 4, 5 or 10, times the power of ten.
            if (fraction > 5)
            {
                unit = Convert.ToSingle(10 * Math.Pow(10, exponent));
            }
            else if (fraction > 4)
            {
                unit = Convert.ToSingle(5 * Math.Pow(10, exponent));
            }
            else if (fraction > 2)
            {
                unit = Convert.ToSingle(4 * Math.Pow(10, exponent));
            }
            else if (fraction > 1)
            {
                unit = Convert.ToSingle(2 * Math.Pow(10, exponent));
            }
            else
            {
                unit = Convert.ToSingle(1 * Math.Pow(10, exponent));
            }

            float start = from - unit;

            // A non-negative padded start is lowered by up to two more units to reach zero. A
            // start of 4 with unit 2 ends at 0 and a start of 2 ends at -2, while a start of 48 is
            // put back to 48.
            if (includeZero && start >= 0)
            {
                float p0 = start;

                for (int i = 0; i < 2; i++)
                {
                    start = start - unit;

                    if (start < 0)
                    {
                        break;
                    }
                }

                if (start > 0)
                {
                    start = p0;
                }
            }

            float end = to + unit;
            start = (float)Math.Floor(start / unit) * unit;
            end = (float)Math.Round(end / unit) * unit;

            return new AxisScale(
                StringTable.GetString0(),
                start,
                end,
                unit
            );
        }

        public string ToJson()
        {
            Dictionary<string, object> values = new Dictionary<string, object>();
            values[StringTable.ite()] = this.label;
            values[StringTable.GetString111()] = this.min;
            values[StringTable.itf()] = this.max;
            values[StringTable.itg()] = this.step;

            return JsonConvert.SerializeObject(values);
        }

        /// <summary>
        /// A missing key throws. Json.NET returns numbers as double or long, and Convert.ToSingle
        /// accepts both; the values skip the setter checks.
        /// </summary>
        public void FromJson(string json)
        {
            Dictionary<string, object> values = JsonConvert.DeserializeObject<Dictionary<string, object>>(json);
            this.label = values[StringTable.ite()].ToString();
            this.min = Convert.ToSingle(values[StringTable.GetString111()]);
            this.max = Convert.ToSingle(values[StringTable.itf()]);
            this.step = Convert.ToSingle(values[StringTable.itg()]);
        }
    }
}
