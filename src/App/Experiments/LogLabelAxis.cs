/*
 * Shows a reading by setting attributes on three digit elements and two more elements, using
 * strings looked up in three integer-keyed tables that the constructor fills. On each Refresh,
 * UpdateLabels rounds CurrentValue to precision significant figures and splits it into leading
 * digits and a power of ten. Each digit, the power and majorStep are looked up and written to
 * elements found by id. TickCount and PickRandomReading derive their limits from range and
 * StepSize.
 */
using System;
using System.Collections.Generic;
using App.Controls;
using App.Text;
using Controls;

namespace App.Experiments
{
    partial class LogLabelAxis : ScaleBase
    {
        /// <summary>
        /// range is set to 1000 and then to maxValue, so by default TickCount is 10000 / 0.1 =
        /// 100000.
        /// </summary>
        public LogLabelAxis(SvgDocument document, float maxValue = 10000)
        {
            primaryLabels = new Dictionary<int, string>();
            secondaryLabels = new Dictionary<int, string>();
            tertiaryLabels = new Dictionary<int, string>();

            range = 1000;
            majorStep = 200;
            precision = 3;
            Drawing = document;
            StepSize = 0.1f;
            range = maxValue;
            StepAngle = 1;
            // Keys 0 to 9 cover every value a single digit character can take.
            primaryLabels[0] = StringTable.ixz();
            primaryLabels[1] = StringTable.jvt();
            primaryLabels[2] = StringTable.jrq();
            primaryLabels[3] = StringTable.jvu();
            primaryLabels[4] = StringTable.jvv();
            primaryLabels[5] = StringTable.jrx();
            primaryLabels[6] = StringTable.jrw();
            primaryLabels[7] = StringTable.jvw();
            primaryLabels[8] = StringTable.jvx();
            primaryLabels[9] = StringTable.izq();

            // Exponents -2 through 7 are the keys here; UpdateLabels raises anything below -2 to
            // -2 before looking up.
            secondaryLabels[-2] = StringTable.jvy();
            secondaryLabels[-1] = StringTable.jvz();
            secondaryLabels[0] = StringTable.ixz();
            secondaryLabels[1] = StringTable.jvt();
            secondaryLabels[2] = StringTable.jrq();
            secondaryLabels[3] = StringTable.jvu();
            secondaryLabels[4] = StringTable.jvv();
            secondaryLabels[5] = StringTable.jrx();
            secondaryLabels[6] = StringTable.jrw();
            secondaryLabels[7] = StringTable.jvw();

            // Only majorStep is ever used as a key into this table, and the constructor sets
            // majorStep to 200, which is one of these keys.
            tertiaryLabels[5] = StringTable.jvx();
            tertiaryLabels[10] = StringTable.jvw();
            tertiaryLabels[25] = StringTable.jrw();
            tertiaryLabels[50] = StringTable.jrx();
            tertiaryLabels[200] = StringTable.jrq();
            tertiaryLabels[500] = StringTable.jvz();
            tertiaryLabels[1000] = StringTable.jvy();
            UnitLabel = StringTable.jvq();
        }

        void UpdateLabels()
        {
            double rounded = RoundSignificant(CurrentValue, precision);
            int magnitude = rounded == 0 ? 0 : Convert.ToInt32(Math.Floor(Math.Log10(rounded)));
            // The integer text is left-padded with '0' to precision characters and then cut to its
            // first precision characters, so digits has exactly precision characters.
            string digits = Convert.ToInt32(rounded.ToString().Replace(StringTable.GetString51(), StringTable.GetString0())).ToString().PadLeft(precision, '0').Substring(0, precision);//先取整数，再左对齐的方法来进行裁剪操作
            int digitValue = Convert.ToInt32(digits);
            int digitMagnitude = digitValue == 0 ? 0 : Convert.ToInt32(Math.Floor(Math.Log10(digitValue)));
            // Chosen so that digits times 10^exponent gives rounded: for 4700 with digits 470, the
            // magnitudes are 3 and 2, so the exponent is 1.
            int exponent = magnitude - digitMagnitude;
            // Exponents below -2 are folded into the digits. For example, digits 470 with exponent
            // -3 becomes 470 × 10^-1 = 47, padded to "047", and the exponent becomes -2; both
            // represent 0.47.
            if (exponent < -2)
            {
                digits = Convert.ToInt32(Math.Round(digitValue * Math.Pow(10, exponent + 2))).ToString().PadLeft(precision, '0');
                exponent = -2;
            }
            // Reads the first three characters of digits, which needs precision of at least 3.
            // Band n is written to the element whose id is jwa() followed by n + 1.
            for (int band = 0; band < 3; band++)
            {
                int digit = Convert.ToInt32(((char)digits[band]).ToString());
                string color = primaryLabels[digit];
                Drawing.GetElementById(StringTable.jwa() + (band + 1)).SetAttribute(StringTable.GetString117(), color, true);
            }

            string multiplierColor = secondaryLabels[exponent];
            Drawing.GetElementById(StringTable.jwb()).SetAttribute(StringTable.GetString117(), multiplierColor, true);
            string toleranceColor = tertiaryLabels[majorStep];
            Drawing.GetElementById(StringTable.jwc()).SetAttribute(StringTable.GetString117(), toleranceColor, true);
        }

        /// <summary>
        /// scale is the power of ten just above |number|, so number/scale falls in [0.1, 1), and
        /// rounding that to digits decimals keeps digits significant figures. For example, 4736
        /// with 3 gives scale 10000, then 0.4736 becomes 0.474, giving 4740. Zero is returned early
        /// because Log10(0) is negative infinity.
        /// </summary>
        static double RoundSignificant(double number, int digits)
        {
            if (number == 0)
            {
                return 0;
            }
            double scale = Math.Pow(10, Math.Floor(Math.Log10(Math.Abs(number))) + 1);//保留几位有效数字
            return scale * Math.Round(number / scale, digits);
        }

        public override int TickCount()
        {
            return Convert.ToInt32(range / StepSize);
        }

        public override void Refresh(int fy, int fz)
        {
            UpdateLabels();
        }

        /// <summary>
        /// Modes 1 to 3 replace the stepped value: mode 1 gives an integer from 0 to 999, mode 2
        /// gives 0.001 to 0.999, and mode 3 gives a multiple of 1000 from 1000 to 999000. Other
        /// modes keep StartValue + StepSize·step. The result is capped at StepSize·TickCount() +
        /// StartValue, which is range plus StartValue.
        /// </summary>
        public override float PickRandomReading(int mode = 1, int digits = 3)
        {
            int step = ScaleBase.random.Next(0, TickCount());
            float maxReading = StepSize * TickCount() + StartValue;
            float reading = StepSize * step + StartValue;
            if (mode == 1)
            {
                reading = ScaleBase.random.Next(0, 1000);
            }
            else if (mode == 2)
            {
                reading = ScaleBase.random.Next(1, 1000) * 0.001f;
            }
            else if (mode == 3)
            {
                reading = ScaleBase.random.Next(1, 1000) * 1000;
            }

            reading = Math.Min(reading, maxReading);
            return reading;
        }
    }
}
