/*
 * Holds a colour as hue, saturation and luminosity, each stored as a fraction from 0 to 1, while
 * the public properties read and write on a 0–240 scale. Conversion to Color uses the implicit
 * operator, which applies the two-temp HSL-to-RGB method. Conversion from Color uses GDI+ GetHue,
 * GetSaturation and GetBrightness. The RGB constructors and SetFromRgb go through both operators
 * and then copy the three fractions back into the instance.
 */
using System.Drawing;
using App.Text;

namespace Controls
{
    class HslColor
    {
        private double hue = 1D;

        private double saturation = 1D;

        private double luminosity = 1D;

        private const double Scale = 240D;

        public double Hue
        {
            get
            {
                return this.hue * 240D;
            }
            set
            {
                // The value is divided by 240 and then clamped. Setting 300 stores 1, which reads
                // back as 240, and setting -10 stores 0.
                this.hue = this.Clamp(value / 240D);
            }
        }

        public double Saturation
        {
            get
            {
                return this.saturation * 240D;
            }
            set
            {
                this.saturation = this.Clamp(value / 240D);
            }
        }

        public double Luminosity
        {
            get
            {
                return this.luminosity * 240D;
            }
            set
            {
                this.luminosity = this.Clamp(value / 240D);
            }
        }

        private double Clamp(double value)
        {
            if (value < 0D)
            {
                value = 0D;
            }
            else
            {
                if (value > 1D)
                {
                    value = 1D;
                }
            }
            return value;
        }

        public override string ToString()
        {
            return string.Format(StringTable.GetString28(), this.Hue, this.Saturation, this.Luminosity);
        }

        public string ToRgbString()
        {
            // The implicit operator turns this instance into a Color so the byte R, G and B values
            // are available.
            Color color = this;
            return string.Format(StringTable.GetString29(), color.R, color.G, color.B);
        }

        public static implicit operator Color(HslColor hsl)
        {
            double red = 0D;
            double green = 0D;
            double blue = 0D;
            // A luminosity of zero leaves all three channels at 0, giving black whatever the hue
            // and saturation.
            if (hsl.luminosity != 0D)
            {
                if (hsl.saturation == 0D)
                {
                    double gray = hsl.luminosity;
                    blue = gray;
                    green = gray;
                    red = gray;
                }
                else
                {
                    double temp2 = HslColor.GetTemp2(hsl);
                    // temp2 is the highest channel value and temp1 = 2L - temp2 is the lowest. For
                    // L 0.5 and S 1, temp2 = 0.5+1-0.5 = 1 and temp1 = 0.
                    double temp1 = 2D * hsl.luminosity - temp2;
                    // Red is sampled a third of the hue circle ahead and blue a third behind, so
                    // all three channels come from one curve.
                    red = HslColor.HueToComponent(temp1, temp2, hsl.hue + 0.3333333333333333D);
                    green = HslColor.HueToComponent(temp1, temp2, hsl.hue);
                    blue = HslColor.HueToComponent(temp1, temp2, hsl.hue - 0.3333333333333333D);
                }
            }
            // The cast truncates, so a channel of 0.5 becomes 127.5 and then 127.
            return Color.FromArgb((int)(255D * red), (int)(255D * green), (int)(255D * blue));
        }

        private static double HueToComponent(double temp1, double temp2, double hueShift)
        {
            // The curve rises from temp1 to temp2 over the first sixth, holds temp2 until one
            // half, falls back by two thirds and stays at temp1 after that. With temp1 0, temp2 1
            // and hue 0, red uses 1/3 and gets 1, green uses 0 and gets 0, and blue's -1/3 wraps
            // to 2/3 and gets 0, which is pure red.
            hueShift = HslColor.WrapHue(hueShift);
            if (hueShift < 0.16666666666666666D)
            {
                return temp1 + (temp2 - temp1) * 6D * hueShift;
            }
            if (hueShift < 0.5D)
            {
                return temp2;
            }
            if (hueShift < 0.6666666666666666D)
            {
                return temp1 + (temp2 - temp1) * (0.6666666666666666D - hueShift) * 6D;
            }
            return temp1;
        }

        private static double WrapHue(double value)
        {
            // Only a single step of ±1 is applied. The callers pass hue ±1/3 with hue in 0..1, so
            // one step always brings the value back into 0..1.
            if (value < 0D)
            {
                value += 1D;
            }
            else
            {
                if (value > 1D)
                {
                    value -= 1D;
                }
            }
            return value;
        }

        private static double GetTemp2(HslColor hsl)
        {
            double result;
            if (hsl.luminosity < 0.5D)
            {
                result = hsl.luminosity * (1D + hsl.saturation);
            }
            else
            {
                result = hsl.luminosity + hsl.saturation - hsl.luminosity * hsl.saturation;
            }
            return result;
        }

        public static implicit operator HslColor(Color color)
        {
            return new HslColor
            {
                hue = (double)color.GetHue() / 360D,
                luminosity = (double)color.GetBrightness(),
                saturation = (double)color.GetSaturation()
            };
        }

        public HslColor()
        {
        }

        public HslColor(Color color)
        {
            this.SetFromRgb((int)color.R, (int)color.G, (int)color.B);
        }

        public HslColor(int red, int green, int blue)
        {
            this.SetFromRgb(red, green, blue);
        }

        public HslColor(double hue, double saturation, double luminosity)
        {
            this.Hue = hue;
            this.Saturation = saturation;
            this.Luminosity = luminosity;
        }

        public void SetFromRgb(int red, int green, int blue)
        {
            // Color.FromArgb throws ArgumentException for any component outside 0–255.
            HslColor converted = Color.FromArgb(red, green, blue);
            this.hue = converted.hue;
            this.saturation = converted.saturation;
            this.luminosity = converted.luminosity;
        }
    }
}
