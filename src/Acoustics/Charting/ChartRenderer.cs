using App.Text;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Text;

namespace Acoustics.Charting
{
    /// <summary>
    /// Horizontal bar charts of percentage shares (the report's score and time images)
    /// </summary>
    internal static class ChartRenderer
    {
        /// <summary>
        /// One bar per entry (value in percent, written as "value%"), then a bar for the total.
        /// </summary>
        public static Image DrawBarChart(Dictionary<string, float> values, float total, int barHeight, int width, int spacing, string textColor)
        {
            // Each entry's value is paired with its display text. Keys stay unique because the
            // source is a dictionary.
            Dictionary<string, KeyValuePair<string, float>> shares = new Dictionary<string, KeyValuePair<string, float>>();
            foreach (KeyValuePair<string, float> value in values)
            {
                shares[value.Key] = new KeyValuePair<string, float>(value.Value + StringTable.GetString180(), value.Value);
            }
            return DrawBarChart(shares, total, StringTable.GetString0(), barHeight, width, spacing, textColor);
        }

        /// <summary>
        /// One bar per entry: its name on the left, a bar as long as its percentage, its text on the right;
        /// then a bar for the total percentage named by label, left out when the total is negative (not known).
        /// </summary>
        public static Image DrawBarChart(Dictionary<string, KeyValuePair<string, float>> shares, float total, string label, int barHeight, int width, int spacing, string textColor)
        {
            // The total row is counted only when total is zero or more, matching the check before
            // it is drawn.
            int rows = shares.Count + (total >= 0 ? 1 : 0);
            // Math.Max keeps the height at least 1 pixel, since Bitmap rejects a zero height (no
            // rows and spacing 0). Example: 3 entries plus a total, barHeight 20 and spacing 5
            // give 4 × 25 + 5 = 105.
            Bitmap image = new Bitmap(width, Math.Max(1, rows * (barHeight + spacing) + spacing));
            Graphics g = Graphics.FromImage(image);
            g.SmoothingMode = SmoothingMode.HighQuality;
            g.TextRenderingHint = TextRenderingHint.AntiAliasGridFit;
            Color color = ColorTranslator.FromHtml(textColor);
            Font font = Theme.BodyFont(false);
            int top = spacing, index = 0;
            foreach (KeyValuePair<string, KeyValuePair<string, float>> share in shares)
            {
                // Colors follow enumeration order, so the i-th entry always gets palette color i.
                DrawBar(g, font, color, Theme.PaletteColor(index), share.Key, share.Value.Key, share.Value.Value, top, barHeight, width, spacing);
                top += barHeight + spacing;
                index++;
            }
            if (total >= 0)
            {
                Font bold = new Font(font, FontStyle.Bold);
                DrawBar(g, bold, color, Theme.PrimaryColor, label, total + StringTable.GetString180(), total, top, barHeight, width, spacing);
                bold.Dispose();
            }
            // Both fonts and the Graphics are disposed before returning; the caller receives only
            // the bitmap to own.
            font.Dispose();
            g.Dispose();
            return image;
        }

        // A row: name (first 30 % of the width), track with the bar filled to percent/100, text (last 20 %)
        private static void DrawBar(Graphics g, Font font, Color textColor, Color barColor, string name, string text, float percent, int top, int barHeight, int width, int spacing)
        {
            // Example: width 400 and spacing 10 give a name column of 120 and a text column of 80.
            // The track starts at 130 and is 400 − 120 − 80 − 30 = 170 wide, and 50 % fills 85 of
            // it.
            float nameWidth = width * 0.3f, textWidth = width * 0.2f;
            float trackLeft = spacing + nameWidth, trackWidth = width - nameWidth - textWidth - 3 * spacing;
            // Clamping keeps the bar inside its track: 150 fills it fully and a negative value
            // fills nothing.
            float fill = trackWidth * Math.Min(100, Math.Max(0, percent)) / 100;
            StringFormat format = new StringFormat(StringFormatFlags.NoWrap) { LineAlignment = StringAlignment.Center, Trimming = StringTrimming.EllipsisCharacter };
            // The empty track is the text color at alpha 48 of 255.
            SolidBrush textBrush = new SolidBrush(textColor), trackBrush = new SolidBrush(Color.FromArgb(48, textColor)), barBrush = new SolidBrush(barColor);
            g.DrawString(name, font, textBrush, new RectangleF(spacing, top, nameWidth, barHeight), format);
            g.FillRectangle(trackBrush, trackLeft, top, trackWidth, barHeight);
            g.FillRectangle(barBrush, trackLeft, top, fill, barHeight);
            // The same format is reused for the right column, so the far alignment must be set
            // only after the name has been drawn.
            format.Alignment = StringAlignment.Far;
            g.DrawString(text, font, textBrush, new RectangleF(width - spacing - textWidth, top, textWidth, barHeight), format);
            format.Dispose();
            textBrush.Dispose();
            trackBrush.Dispose();
            barBrush.Dispose();
        }
    }
}
