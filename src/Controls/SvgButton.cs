/*
 * A clickable control that paints an SvgDocument and recolors it to match its state. Mouse events,
 * clicks and the color properties choose one current color. On each paint, that color is written
 * into an attribute of every element whose class matches FillSelector or StrokeSelector. When
 * IsCheckable is on, a click toggles IsChecked, and the checked color then wins over both the
 * hover and the base color.
 */
using App.Text;
using System;
using System.Drawing;
using System.Windows.Forms;

namespace Controls
{
    /// <summary>
    /// 可选中的 SVG 按钮
    /// </summary>
    class SvgButton : Control
    {
        private const string key111 =
            "<svg width=\"40\" height=\"40\" > <rect x=\"5\" y=\"5\" width=\"30\" height=\"30\" stroke=\"gray\" stroke-width=\"4\" /> </svg>";
        private SvgDocument htmls;
        private bool m_b_activeMode;
        private bool isPushed;

        /// <summary>
        /// SVG 内容
        /// </summary>
        public string SvgSource
        {
            // The new document is recolored on the next paint; setting it does not invalidate the
            // control.
            set => htmls = new SvgDocument(value);
        }

        /// <summary>
        /// 鼠标悬停时颜色
        /// </summary>
        public Color HoverColor
        {
            get => _colorBg_Default;
            set
            {
                _colorBg_Default = value;
                // __Refresh updates the chosen colors but does not invalidate, so a new color set
                // through these properties shows only on the next repaint.
                __Refresh();
            }
        }

        /// <summary>
        /// 鼠标离开时颜色
        /// </summary>
        public Color BaseColor
        {
            get => _colorBg_DefaultActive;
            set
            {
                _colorBg_DefaultActive = value;
                __Refresh();
            }
        }

        /// <summary>
        /// 选中状态颜色
        /// </summary>
        public Color CheckedColor
        {
            get => _colorBg_Clicked;
            set
            {
                _colorBg_Clicked = value;
                __Refresh();
            }
        }

        /// <summary>
        /// 填充色所作用的元素
        /// </summary>
        public string FillSelector
        {
            get => _htmlBg_Default;
            set => _htmlBg_Default = value;
        }

        /// <summary>
        /// 描边色所作用的元素
        /// </summary>
        public string StrokeSelector
        {
            get => _htmlFg_DefaultActive;
            set => _htmlFg_DefaultActive = value;
        }

        /// <summary>
        /// 设置是否可选中
        /// </summary>
        public bool IsCheckable
        {
            get => m_b_activeMode;
            set
            {
                m_b_activeMode = value;
                __Refresh();
            }
        }

        /// <summary>
        /// 是否选中
        /// </summary>
        public bool IsChecked
        {
            get => isPushed;
            set
            {
                isPushed = value;
                __Refresh();
            }
        }
        private Color _colorBg_Default = Color.White;     //鼠标悬停时颜色
        private Color _colorBg_DefaultActive = Color.Gray;     //鼠标离开时颜色
        private Color _colorBg_Clicked = Color.White; //选中后的颜色
        private string _htmlBg_Default = StringTable.GetString0();
        private string _htmlFg_DefaultActive = StringTable.GetString0();
        /// <summary>
        /// These are the colors actually painted. They start as black and white and are replaced by
        /// the first mouse event, click or property set.
        /// </summary>
        private Color _colorRealBgColor = Color.Black;
        private Color _colorRealFgColor = Color.White;
        public SvgButton()
        {
            htmls = new SvgDocument(StringTable.GetString116());
            Cursor = Cursors.Hand;
            // The control paints everything itself in OnPaint with double buffering and no
            // separate background erase, and ResizeRedraw repaints it when the size changes.
            SetStyle(ControlStyles.UserPaint //控件自己绘制
                | ControlStyles.ResizeRedraw // Redraw when resized
                | ControlStyles.AllPaintingInWmPaint
                | ControlStyles.OptimizedDoubleBuffer, true);
        }

        protected override void OnMouseEnter(EventArgs e)
        {
            base.OnMouseEnter(e);
            // The checked color takes precedence over hover only while the button is checkable.
            // Fill and stroke always receive the same color.
            if (this.m_b_activeMode && isPushed)
            {
                _colorRealBgColor = _colorBg_Clicked;
                _colorRealFgColor = _colorBg_Clicked;
            }
            else
            {
                _colorRealBgColor = _colorBg_Default;
                _colorRealFgColor = _colorBg_Default;
            }

            Invalidate();
        }

        protected override void OnMouseLeave(EventArgs e)
        {
            base.OnMouseLeave(e);
            if (this.m_b_activeMode && isPushed)
            {
                _colorRealBgColor = _colorBg_Clicked;
                _colorRealFgColor = _colorBg_Clicked;
            }
            else
            {
                // Leaving the control falls back to the BaseColor value, unless the button is
                // checkable and checked.
                _colorRealBgColor = _colorBg_DefaultActive;
                _colorRealFgColor = _colorBg_DefaultActive;
            }

            Invalidate();  //每次都要绘制
        }
        /// <summary>
        /// 刷新色块
        /// </summary>
        private void __Refresh()
        {
            // Hover is worked out from the cursor position because this method also runs outside
            // mouse events, from property setters and OnClick.
            Point pos = this.PointToClient(Control.MousePosition);  //如果当前鼠标在控件中
            bool mouseOver = this.ClientRectangle.Contains(pos);
            if (this.m_b_activeMode && isPushed)
            {
                _colorRealBgColor = _colorBg_Clicked;
                _colorRealFgColor = _colorBg_Clicked;
                return;
            }
            _colorRealBgColor = mouseOver ? _colorBg_Default : _colorBg_DefaultActive;
            _colorRealFgColor = mouseOver ? _colorBg_Default : _colorBg_DefaultActive;
        }

        protected override void OnClick(EventArgs e)
        {
            // The state is toggled before base.OnClick, so Click handlers already see the new
            // IsChecked value.
            if (this.m_b_activeMode)   //如果开启按钮选中模式
                isPushed = !isPushed;
            base.OnClick(e);
            __Refresh();    //立即刷新颜色
            Invalidate();
        }


        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);
            Graphics g = e.Graphics;
            // The quality settings go on before rendering, so the SVG is drawn antialiased.
            setMinRenderMode(g);
            drawColorFg(g);
        }

        private void drawColorFg(Graphics g)
        {
            string bghtml = getColorHtml(_colorRealBgColor);
            string fghtml = getColorHtml(_colorRealFgColor);

            // A null or empty selector skips its pass. Otherwise, each element under the root with
            // that class gets its attribute set to the HTML color string.
            if (!string.IsNullOrEmpty(_htmlBg_Default))
            {
                foreach (var item in htmls.GetRootElement().FindChildrenByClass(_htmlBg_Default))
                {
                    item.SetAttribute(StringTable.GetString117(), bghtml, false);
                }
            }
            if (!string.IsNullOrEmpty(_htmlFg_DefaultActive))
            {
                foreach (var item in htmls.GetRootElement().FindChildrenByClass(_htmlFg_DefaultActive))
                {
                    item.SetAttribute(StringTable.GetString118(), fghtml, false);
                }
            }
            // The SVG is drawn into the whole client area, centered.
            htmls.Render(ClientRectangle, g, ContentAlignment.MiddleCenter);
        }

        /// <summary>
        /// 颜色字符串
        /// </summary>        
        private static string getColorHtml(Color _colorDefaultFGByMouseOver)
        {
            // Known colors come back by name and the rest as #RRGGBB: Color.White gives "White",
            // and alpha is dropped.
            return System.Drawing.ColorTranslator.ToHtml(_colorDefaultFGByMouseOver);
        }

        /// <summary>
        /// 设置绘制质量
        /// </summary>
        private static void setMinRenderMode(Graphics g)
        {
            g.SmoothingMode = System.Drawing.Drawing2D.SmoothingMode.HighQuality;
            g.InterpolationMode = System.Drawing.Drawing2D.InterpolationMode.HighQualityBilinear;
            g.CompositingQuality = System.Drawing.Drawing2D.CompositingQuality.HighQuality;
            g.PixelOffsetMode = System.Drawing.Drawing2D.PixelOffsetMode.HighQuality;
        }
    }
}
