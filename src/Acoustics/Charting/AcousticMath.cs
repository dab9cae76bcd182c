/*
 * Static numeric helpers with no shared state: speed of sound from a Celsius temperature, a
 * circle's area from its diameter, rounding whose decimal places depend on magnitude, and two
 * comparisons with a relative tolerance.
 */
using System;
using System.Drawing.Drawing2D;
using System.Linq;
namespace Acoustics.Charting
{
    internal class AcousticMath
    {
        public static float SpeedOfSound(float t)
        {
            // Adds 273.15 to turn Celsius into kelvin; at 20 °C that gives 293.15, and 20.05 ×
            // √293.15 ≈ 343.3.
            float v = t + 273.15f;
            return Convert.ToSingle(20.05 * Math.Sqrt(v));
        }

        public static float CrossSectionArea(float d)
        {
            // πd²/4, then divided by 1,000,000, so a diameter in millimetres yields square metres:
            // d = 10 gives 78.54 → 7.854e-5.
            return Convert.ToSingle(Math.PI * d * d / 4 / 1000000);
        }

        public static float RoundSignificant(double v)
        {
            double abs = Math.Abs((double)v);
            // Larger magnitudes keep fewer decimals: 123.456 → 123.5, 1.23456 → 1.235; values of
            // 0.0001 or less are returned unrounded.
            if (abs >= 100)
            {
                return Convert.ToSingle(Math.Round((double)v, 1));
            }
            else if (abs >= 10)
            {
                return Convert.ToSingle(Math.Round((double)v, 2));
            }
            else if (abs >= 1)
            {
                return Convert.ToSingle(Math.Round((double)v, 3));
            }
            else if (abs >= 0.01)
            {
                return Convert.ToSingle(Math.Round((double)v, 4));
            }
            else if (abs > 0.0001)
            {
                return Convert.ToSingle(Math.Round((double)v, 5));
            }
            return Convert.ToSingle(v);
        }

        public static bool IsApproximatelyEqual(double m, double n, double epsilon = 0.05)
        {
            if (m == 0 && n == 0)
            {
                return true;
            }
            // Tolerance is relative to m and falls back to n only when m is zero; m = 100, n = 104
            // gives a limit of 5 ≥ 4, so true.
            double max = Math.Abs(epsilon * m);
            if (max == 0)
            {
                max = Math.Abs(epsilon * n);
            }
            double difference = Math.Abs(m - n);
            return difference <= max;
        }

        public static float ApproximationScore(double m, double n, double epsilon = 0.1)
        {
            if (m == 0 && n == 0)
            {
                return 1;
            }
            double max = Math.Abs(epsilon * m);
            if (max == 0)
            {
                max = Math.Abs(epsilon * n);
            }
            double difference = Math.Abs(m - n);
            // Within tolerance the result is 0.5 plus the remaining fraction, capped at 1: m =
            // 100, n = 108 gives (10 − 8) / 10 = 0.2 → 0.7; at or beyond the tolerance it is 0.
            double score = (max - difference) / max;
            if (score <= 0) return 0;
            return Math.Min(1, 0.5f + (float)score);
        }
    }
}
