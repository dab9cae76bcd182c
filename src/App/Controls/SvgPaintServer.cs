/*
 * Base for paint servers that ResolvePaint looks up by id: each one is marked as a definition with
 * rendering turned off, builds a Brush from an element's bounds and the root's bounds, and has an
 * empty path.
 */
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Xml.Linq;
using Controls;

namespace App.Controls
{
  /// <summary>
  /// 填充图像
  /// </summary>
  internal abstract class SvgPaintServer : SvgElement
  {
    public SvgPaintServer(ElementRegistry registry, XElement element, SvgElement parent, int depth) : base(registry, element, parent, depth)
    {
      IsDefinition = true;
      RenderEnabled = false;
    }

    public abstract Brush CreateBrush(RectangleF bounds, RectangleF rootBounds, SvgProperties properties = null);

    public override GraphicsPath BuildPath()
    {
      return new GraphicsPath();
    }
  }

}
