/*
 * Gradient stop: it is not rendered itself and instead supplies its stop color to a gradient,
 * optionally with an alpha taken from the painted element's properties.
 */
using Controls;
using System;
using System.Drawing;
using System.Xml.Linq;
using System.Drawing.Drawing2D;

namespace App.Controls
{
    /// <summary>
    /// Gradient stop of the diagram
    /// 画图片段 渐变停止
    /// </summary>
    class Stop:SvgElement
    {
        public Stop(ElementRegistry registry, XElement xElement, SvgElement parent, int num)
            : base(registry, xElement, parent, num)
        {
            RenderEnabled = false;
        }

        public Color GetColor(SvgProperties properties = null)
        {
            Color colorTmp = Attributes.GetStopColor();
            if (properties != null)
            {
                // Opacities are scaled to 0–255 alpha, e.g. 0.5 gives 128 because Convert rounds
                // 127.5 half to even; the fill opacity is used whenever it gives a value of 0 or
                // more, and the element opacity only when it does not.
                int awalpha = Convert.ToInt32(properties.FillOpacity * 255);
                int awsalpha = Convert.ToInt32(properties.Opacity * 255);
                if (awalpha >= 0)
                {
                    //The fill opacity of the painted element applies to the gradient
                    colorTmp = Color.FromArgb(awalpha, colorTmp);
                }
                else if (awsalpha >= 0)
                {
                    //Otherwise the element opacity applies
                    colorTmp = Color.FromArgb(awsalpha, colorTmp);
                }
            }

            return colorTmp;
        }        

        public override GraphicsPath BuildPath()
        {
            return new GraphicsPath();
        }
    }
}
