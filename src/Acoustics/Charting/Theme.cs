/*
 * Holds the application's shared colors, font sizes and font factories as static state that
 * ControlFactory reads. The static constructor parses most colors from StringTable hex strings,
 * derives darker and lighter shades with ControlPaint, and points many further names at those same
 * colors, so several fields hold identical values. Each font method returns a new Font built from
 * FontFamilyName and one size field.
 */
using App.Text;
using System.Drawing;
using System.Windows.Forms;

namespace Acoustics.Charting
{
    static class Theme
    {
        /// <summary>
        /// These hex constants are not read by the constructor, which takes its colors from
        /// StringTable.
        /// </summary>
        public const string BlueHex = "#0478B2";
        public const string LightBlueHex = "#58A8D1";
        public const string VioletHex = "#C93AFD";
        public const string LavenderHex = "#DC9AF7";
        public const string MistHex = "#EDE4E6";
        public const string WhiteHex = "#FFFFFF";
        public const string NavyHex = "#2b2e50";
        public static Color DarkPrimaryColor;
        public static Color PrimaryColor;
        public static Color AccentColor;
        public static Color HighlightColor;
        public static Color SecondaryColor;
        public static Color TertiaryColor;
        public static Color QuaternaryColor;
        public static Color WarmColor;
        public static Color CoralColor;
        public static Color RoseColor;
        public static Color PeachColor;
        public static Color TextColor;
        public static Color BackgroundColor;
        public static Color AmberColor;
        public static Color BorderColor;
        public static Color DarkBorderColor;
        public static Color SurfaceColor;
        public static Color LightSurfaceColor;
        public static Color Accent2Color;

        public static Color CanvasColor;
        public static Color GlareColor;

        public static Color CanvasAltColor;
        public static Color DarkCanvasColor;
        public static Color TextAltColor;

        public static Color ShadowCanvasColor;
        public static Color PanelColor;

        public static Color LightCanvasColor;
        public static Color PureWhiteColor;
        public static Color InkColor;
        public static Color MarkColor;
        public static Color BrandColor;
        public static Color EmphasisColor;
        public static Color LogoColor;
        public static Color ForegroundColor;

        public static Color[] Palette;

        /// <summary>
        /// Magenta is assigned by a field initializer, so it is already set when the static
        /// constructor runs.
        /// </summary>
        public static Color FlagColor = Color.Magenta;
        /// <summary>
        /// Wraps the index around the five-entry Palette; for example, i = 7 gives 7 % 5 = 2, which
        /// is WarmColor. A negative i gives a negative remainder and throws
        /// IndexOutOfRangeException.
        /// </summary>
        public static Color PaletteColor(int i)
        {
            int n = Palette.Length;
            return Palette[i % n];
        }
        public static string FontFamilyName;
        /// <summary>
        /// These sizes are mutable statics; a change affects only fonts created afterward, not Font
        /// objects already handed out.
        /// </summary>
        public static int FontSizeTiny = 6;
        public static int FontSizeSmall = 8;
        public static int FontSizeBody = 10;
        public static int FontSizeNormal = 12;
        public static int FontSizeMedium = 14;
        public static int FontSizeLarge = 18;
        public static int FontSizeXLarge = 24;
        public static int FontSizeHuge = 30;
        public static int FontSizeDisplay = 40;

        public static int LayoutWidth = 800;
        public static int LayoutHeight = 600;
        

        /// <summary>
        /// The order of assignments matters. Derived colors such as DarkPrimaryColor,
        /// DarkBorderColor, LightSurfaceColor and the canvas shades are computed from colors parsed
        /// earlier in this body, and reordering would make them derive from Color.Empty. An
        /// unparsable table string makes ColorTranslator.FromHtml throw, which fails the type
        /// initializer and every later use of Theme.
        /// </summary>
        static Theme()
        {
            FontFamilyName = StringTable.GetString282();
            PrimaryColor = ColorTranslator.FromHtml(StringTable.GetString290());
            AccentColor = ColorTranslator.FromHtml(StringTable.GetString506());
            HighlightColor = ColorTranslator.FromHtml(StringTable.GetString283());
            SecondaryColor = ColorTranslator.FromHtml(StringTable.GetString554());
            TertiaryColor = ColorTranslator.FromHtml(StringTable.GetString555());
            QuaternaryColor = ColorTranslator.FromHtml(StringTable.GetString287());
            WarmColor = ColorTranslator.FromHtml(StringTable.GetString15());
            CoralColor = ColorTranslator.FromHtml(StringTable.GetString556());
            AmberColor = ColorTranslator.FromHtml(StringTable.GetString557());
            RoseColor = ColorTranslator.FromHtml(StringTable.GetString13());
            PeachColor = ColorTranslator.FromHtml(StringTable.GetString558());
            TextColor = ColorTranslator.FromHtml(StringTable.GetString292());
            BackgroundColor = ColorTranslator.FromHtml(StringTable.GetString559());
            DarkPrimaryColor = ControlPaint.Dark(PrimaryColor);
            BorderColor = ColorTranslator.FromHtml(StringTable.GetString560());
            DarkBorderColor = ControlPaint.Dark(BorderColor, 0.2f);
            SurfaceColor = ColorTranslator.FromHtml(StringTable.GetString298());
            LightSurfaceColor = ControlPaint.Light(SurfaceColor);
            Accent2Color = ColorTranslator.FromHtml(StringTable.GetString305());

            // From here on, most fields are aliases of colors set above, so changing for example
            // BackgroundColor later does not update CanvasColor, PanelColor or EmphasisColor.
            CanvasColor = BackgroundColor;
            GlareColor = Color.White;
            DarkCanvasColor = ControlPaint.Dark(CanvasColor);
            CanvasAltColor = CanvasColor;
            TextAltColor = TextColor;
            ShadowCanvasColor = DarkCanvasColor;
            PanelColor = CanvasColor;
            LightCanvasColor = ControlPaint.Light(CanvasColor, 0.2f);
            PureWhiteColor = Color.White;
            InkColor = TextColor;
            MarkColor = HighlightColor;
            BrandColor = PrimaryColor;
            EmphasisColor = BackgroundColor;
            LogoColor = PrimaryColor;
            ForegroundColor = TextColor;
            // Palette is built after Rose, Amber and Warm are parsed, so it holds their final
            // values.
            Palette = new Color[] { RoseColor, AmberColor, WarmColor, Color.Yellow, Color.Purple };

        }
        /// <summary>
        /// Uses FontSizeTiny, despite the name. This and every sibling method allocate a new Font
        /// that the caller owns and should dispose when it is no longer used.
        /// </summary>
        public static Font RegularFont(bool isBold = false)
        {
            var style = isBold ? FontStyle.Bold : FontStyle.Regular;
            return new Font(FontFamilyName, FontSizeTiny, style);
        }
        public static Font SmallFont(bool isBold = false)
        {
            var style = isBold ? FontStyle.Bold : FontStyle.Regular;
            return new Font(FontFamilyName, FontSizeSmall, style);
        }
        public static Font BodyFont(bool isBold = false)
        {
            var style = isBold ? FontStyle.Bold : FontStyle.Regular;
            return new Font(FontFamilyName, FontSizeBody, style);
        }
        public static Font NormalFont(bool isBold = false)
        {
            var style = isBold ? FontStyle.Bold : FontStyle.Regular;
            return new Font(FontFamilyName, FontSizeNormal, style);
        }
        public static Font MediumFont(bool isBold = false)
        {
            var style = isBold ? FontStyle.Bold : FontStyle.Regular;
            return new Font(FontFamilyName, FontSizeMedium, style);
        }
        public static Font LargeFont(bool isBold = false)
        {
            var style = isBold ? FontStyle.Bold : FontStyle.Regular;
            return new Font(FontFamilyName, FontSizeLarge, style);
        }
        public static Font XLargeFont(bool isBold = false)
        {
            var style = isBold ? FontStyle.Bold : FontStyle.Regular;
            return new Font(FontFamilyName, FontSizeXLarge, style);
        }
        public static Font HugeFont(bool isBold = false)
        {
            var style = isBold ? FontStyle.Bold : FontStyle.Regular;
            return new Font(FontFamilyName, FontSizeHuge, style);
        }
        public static Font DisplayFont(bool isBold = false)
        {
            var style = isBold ? FontStyle.Bold : FontStyle.Regular;
            return new Font(FontFamilyName, FontSizeDisplay, style);
        }
        /// <summary>
        /// Takes an arbitrary point size; CreateRoundButton passes its fontSize argument here.
        /// </summary>
        public static Font SizedFont(int size, bool isBold = false)
        {
            var style = isBold ? FontStyle.Bold : FontStyle.Regular;
            return new Font(FontFamilyName, size, style);
        }
    }
}
