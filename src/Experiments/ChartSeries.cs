/*
 * Base for experiment pages that start hidden and leave drawing to one of two subclass renderers
 * chosen by IsLocked; it also offers a helper that places a text label at the centre of an SVG
 * element.
 */
using App.Text;
using Controls;
using Acoustics.Charting;
using App.Controls;
using App.Experiments;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;
namespace Experiments
{
    internal abstract class ChartSeries : ExperimentBase
    {
        protected abstract void RenderEmpty();
        protected abstract void RenderLocked();

        public ChartSeries(string preview) : base(preview)
        {
            this.IsHidden = true;
        }

        protected void Render()
        {
            // Exactly one renderer runs: RenderEmpty when unlocked and RenderLocked when locked.
            if (!IsLocked)
            {
                this.RenderEmpty();
                return;
            }
            this.RenderLocked();
        }

        protected static Text2 CreateCenterLabel(SvgElement lineFitting)
        {
            /* 显示值 */
            RectangleF rect = lineFitting.GetBounds2();
            PointF p = new PointF(rect.X + rect.Width / 2, rect.Y + rect.Height / 2);
            string format = string.Format(StringTable.GetCenterLabelFormat(), Theme.FontFamilyName, Theme.FontSizeNormal);
            // The child comes from an XML template filled with the theme's font family and normal
            // size; the cast throws InvalidCastException if the created child is not a Text2. Its
            // middle-centre is then aligned to the element's centre.
            Text2 text = (Text2)lineFitting.AddChildFromXml(format, -1);
            text.AlignTo(p, ContentAlignment.MiddleCenter, false);
            return text;
        }
    }
}
