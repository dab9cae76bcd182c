/*
 * Base for chart elements; ZoomPanControl calls Draw on each, which forwards to the subclass's
 * DrawElement with the shared ViewState.
 */
using App.Text;
using Controls;
using App.Controls;
using Experiments;
using System.Drawing;
using System.Windows.Forms;

namespace Acoustics.Charting
{
    internal abstract class DiagramItem
    {
        protected abstract void DrawElement(Graphics graphics, ViewState view);

        public void Draw(Graphics graphics, ViewState view)
        {
            DrawElement(graphics, view);
        }
    }
}
