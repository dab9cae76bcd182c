/*
 * Builds ready-styled text and combo-box fields: each factory method creates the field, then
 * ApplyDefaults sets its label text, size, margin, shared fonts and three border colors.
 */
using App.Controls;
using App.Text;
using System.Drawing;
using System.Windows.Forms;

namespace Controls
{
    internal class ControlFactory
    {
        /// <summary>
        /// Fonts and colors are created once and shared by every field; the font family name and
        /// the HTML color strings come from StringTable.
        /// </summary>
        private static Font labelFont = 
            new Font(StringTable.GetString282(), 10f, FontStyle.Regular);

        private static Font inputFont =
            new Font(StringTable.GetString282(), 14f, FontStyle.Regular);

        private static Color focusColor = ColorTranslator.FromHtml(StringTable.GetString283());

        private static Color errorColor = ColorTranslator.FromHtml(StringTable.GetString15());

        private static Color idleColor = ColorTranslator.FromHtml(StringTable.GetString284());

        /// <summary>
        /// With the default height of 80 and helper text shown, BaseInputControl's row height is
        /// 10. The label font styles the frame's label and helper text, while the larger input font
        /// goes to the inner control.
        /// </summary>
        private static void ApplyDefaults(
          BaseInputControl control,
          string text,
          int width = 260,
          int height = 80,
          int margin = 4)
        {
            control.Text = text;
            control.Width = width;
            control.Height = height;
            control.Font = labelFont;
            control.Margin = new Padding(margin);
            control.IdleColor(idleColor);
            control.FocusColor(focusColor);
            control.ErrorColor(errorColor);
            control.InnerControl().Font = inputFont;
        }

        public static TextField CreateTextField(
          string text,
          int width = 260,
          int height = 80,
          int margin = 4)
        {
            var inputControl = new TextField();
            ApplyDefaults(inputControl, text, width, height, margin);
            return inputControl;
        }

        public static ComboBoxField CreateComboBoxField(
          string text,
          int width = 260,
          int height = 80,
          int margin = 4)
        {
            var comboBoxControl = new ComboBoxField();
            ApplyDefaults(comboBoxControl, text, width, height, margin);
            comboBoxControl.InnerControl();
            return comboBoxControl;
        }
    }
}
