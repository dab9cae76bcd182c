/*
 * Frames a borderless, centered TextBox and draws a suffix label in a light gray box at the right
 * of the input row, shrinking the text box by that box's width on every paint.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using App.Text;
using Controls;

namespace App.Controls{
    internal class SuffixTextField : BaseInputControl{
        private int minimumSuffixWidth = 64;
        private string suffixText = StringTable.GetString0();

        public SuffixTextField(){
            var textBox = new TextBox();
            textBox.BorderStyle = BorderStyle.None;
            textBox.TextAlign = HorizontalAlignment.Center;
            inputControl = textBox;
            InitializeFrame();
        }

        public TextBox InnerTextBox(){
            return inputControl as TextBox;
        }

        public string SuffixText(){
            return suffixText;
        }

        public void SuffixText(string value){
            suffixText = value;
        }

        protected override void LayoutInnerControl(Graphics graphics, int x, int y, int width){
            Brush brush = new SolidBrush(Color.LightGray);
            var sizeF = ImageExtensions.MeasureStringSize(suffixText, inputControl.Font, 0, 0);
            // The suffix box is never narrower than minimumSuffixWidth: a label measuring 40
            // pixels still gets 64, so with width 240 the text box keeps 176.
            var width1 = Math.Max(Convert.ToInt32(sizeF.Width), minimumSuffixWidth);
            var rect = new Rectangle(x + width - width1, y, width1, inputControl.ClientSize.Height);
            // The gray box is filled even when the suffix is empty, so the reserved space is
            // always shown; the label text is drawn only when there is some.
            graphics.FillRectangle(brush, rect);
            if (!string.IsNullOrEmpty(suffixText))
                TextRenderer.DrawText(graphics, suffixText, inputControl.Font, rect,
                                      Color.Black, Color.Transparent,
                                      TextFormatFlags.HorizontalCenter | TextFormatFlags.VerticalCenter);
            inputControl.Left = x;
            inputControl.Top = y;
            inputControl.Width = width - width1;
            brush.Dispose();
        }
    }
}
