/*
 * Frames a borderless, centered TextBox and, on each paint, draws an optional preview image in a
 * strip reserved at the right of the input row, narrowing the text box to make room for it.
 */
using System.Drawing;
using System.Windows.Forms;
using Controls;

namespace App.Controls{
    internal class ImageTextField : BaseInputControl
    {
        private int iconSize = 32;
        private Image previewImage;

        public ImageTextField(){
            var textBox = new TextBox();
            textBox.BorderStyle = BorderStyle.None;
            textBox.TextAlign = HorizontalAlignment.Center;
            inputControl = textBox;
            InitializeFrame();
        }

        public Image PreviewImage()
        {
            return previewImage;
        }

        public void PreviewImage(Image value)
        {
            previewImage = value;
        }

        /// <summary>
        /// Example: with x 10 and width 240, the icon strip starts at 218 and the text box spans 10
        /// to 216, leaving a 2-pixel gap.
        /// </summary>
        protected override void LayoutInnerControl(Graphics graphics, int x, int y, int width){
            var size = iconSize;
            var imageRect = new Rectangle(x + width - size, y, size, inputControl.ClientSize.Height);
            if (previewImage != null){
                // A resized copy is made on every paint and disposed right after drawing; only the
                // location of imageRect is passed to DrawImage.
                var image = ImageExtensions.ResizeImage(previewImage, new Size(iconSize, iconSize), true);
                graphics.DrawImage(image, imageRect.Location);
                image.Dispose();
            }

            inputControl.Left = x;
            inputControl.Top = y;
            inputControl.Width = width - size - 2;
        }
    }
}
