/*
 * Custom WinForms control that paints one filled pie sector and an optional text label. Each
 * appearance setter except TextAlignment stores its value and calls Invalidate, and a resize also
 * invalidates, so OnPaint runs again. Painting first fills in PieBounds from the control size if
 * its width is 0, then fills the sector with FillColor, and finally draws Text at one of nine
 * positions in the client area.
 */
using System;
using System.Windows.Forms;
using System.Windows.Forms.VisualStyles;
using System.Drawing;
using ContentAlignment = System.Drawing.ContentAlignment;

namespace Controls
{
    public class PieSliceControl : Control
    {
        /// <summary>
        /// Angle in degrees where the sector begins; it is passed unchanged to Graphics.FillPie,
        /// which measures clockwise from the x-axis.
        /// </summary>
        private float _startAngle;
        /// <summary>
        /// Ellipse bounding box for the sector. A width of 0 means it is filled in from the control
        /// size on the next paint.
        /// </summary>
        private System.Drawing.Rectangle _rectangle;

        ///<summary>
        ///Pie之颜色，用于填充
        ///</summary>
        private Color _color = Color.Gray;

        [System.ComponentModel.Category("Appearance")]
        [System.ComponentModel.Description("The pie's fill color."),System.ComponentModel.DefaultValue(typeof(Color),"gray")]
        public Color FillColor
        {
            set
            {
                // Color.Transparent is ignored and the previous color is kept; any other color is
                // stored and triggers a repaint.
                if (value == Color.Transparent)
                    return;
                _color = value;
                Invalidate();
            }
            get
            {
                return _color;
            }
        }

        [System.ComponentModel.Category("Appearance")]
        [System.ComponentModel.Description("The pie's start angle."),System.ComponentModel.DefaultValue(typeof(float),"0")]
        public float StartAngle
        {
            set { _startAngle = value; Invalidate(); }
            get { return _startAngle; }
        }

        ///<summary>
        ///Pie所占比例，取值0～360
        ///</summary>
        private float _scanAngle = 45;
        [System.ComponentModel.Category("Appearance")]
        [System.ComponentModel.Description("The pie's sweep angle."), System.ComponentModel.DefaultValue(typeof(float), "45")]
        public float SweepAngle
        {
            // Sweep in degrees, passed to FillPie, which draws clockwise for positive values and
            // counterclockwise for negative ones.
            set { _scanAngle = value; Invalidate(); }
            get { return _scanAngle; }
        }

        ///<summary>
        ///Pie所在的范围
        ///</summary>
        [System.ComponentModel.Category("Appearance")]
        [System.ComponentModel.Description("The pie's scope."), System.ComponentModel.DefaultValue(typeof(Rectangle), "")]
        public Rectangle PieBounds
        {
            // A rectangle with Width 0 lets init_pie replace it with the control's size at the
            // next paint.
            set { _rectangle = value; Invalidate(); }
            get { return _rectangle; }
        }

        private ContentAlignment _textAlign = ContentAlignment.MiddleCenter;
        [System.ComponentModel.Category("Appearance")]
        [System.ComponentModel.Description("The position for text"),System.ComponentModel.DefaultValue(typeof(ContentAlignment),"MiddleCenter")]
        public ContentAlignment TextAlignment
        {
            set
            {
                // Unlike the other setters, this one does not call Invalidate, so a new alignment
                // appears at the next repaint.
                _textAlign = value;
            }
            get
            {
                return _textAlign;
            }
        }

        public PieSliceControl(Color? color = null)
        {
            // A null argument selects Gray. A Transparent argument is ignored by FillColor,
            // leaving the field's initial Gray.
            var c = (color == null) ? Color.Gray : color.GetValueOrDefault();
            FillColor = c;
        }

        protected override void OnSizeChanged(EventArgs e)
        {
            base.OnSizeChanged(e);
            // Forces a repaint on resize, so text positioned from ClientRectangle is redrawn for
            // the new size.
            this.Invalidate();
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);
            e.Graphics.SmoothingMode = System.Drawing.Drawing2D.SmoothingMode.AntiAlias;
            e.Graphics.InterpolationMode = System.Drawing.Drawing2D.InterpolationMode.HighQualityBicubic;
            //画饼图
            init_pie();
            drawPie(e.Graphics);
            DrawTextInPie(e.Graphics);
        }

        private void init_pie()
        {
            // Once set, _rectangle keeps that size because its Width is then non-zero; later
            // resizes reuse it unless PieBounds is set again.
            if (_rectangle.Width == 0)
            {
                _rectangle = new Rectangle(Point.Empty, this.Size);
            }
        }
        private void drawPie(Graphics g)
        {
            SolidBrush myBrush = new SolidBrush(_color);
            g.FillPie(myBrush, _rectangle, _startAngle, _scanAngle);
            myBrush.Dispose();
        }

        private void DrawTextInPie(Graphics g)
        {
            if (Text.Length == 0)
            {
                return;
            }
            // MeasureString sizes the text in the control's Font, and the casts below drop the
            // fractional width and height.
            SizeF sizeText = g.MeasureString(Text, Font);

            Rectangle controlRect = this.ClientRectangle;
            int xPos, yPos;
            // Defaults to the center of the client area, not of PieBounds. MiddleCenter and any
            // value not listed below keep that position. Example: client width 200 and text width
            // 60 give an xPos of 70.
            xPos = (controlRect.Width - (int)sizeText.Width) / 2;
            yPos = (controlRect.Height - (int)sizeText.Height) / 2;

            if (_textAlign == ContentAlignment.BottomCenter)
            {
                yPos = controlRect.Height - (int)sizeText.Height;
            }
            else if (_textAlign == ContentAlignment.BottomLeft)
            {
                xPos = 0;
                yPos = controlRect.Height - (int)sizeText.Height;
            }
            else if (_textAlign == ContentAlignment.BottomRight)
            {
                xPos = controlRect.Width - (int)sizeText.Width;
                yPos = controlRect.Height - (int)sizeText.Height;
            }
            else if (_textAlign == ContentAlignment.MiddleLeft)
            {
                xPos = 0;
            }
            else if (_textAlign == ContentAlignment.MiddleRight)
            {
                xPos = controlRect.Width - (int)sizeText.Width;
            }
            else if (_textAlign == ContentAlignment.TopCenter)
            {
                yPos = 0;
            }
            else if (_textAlign == ContentAlignment.TopLeft)
            {
                xPos = 0;
                yPos = 0;
            }
            else if (_textAlign == ContentAlignment.TopRight)
            {
                xPos = controlRect.Width - (int)sizeText.Width;
                yPos = 0;
            }

            // The transparent background leaves the pie visible behind the text.
            TextRenderer.DrawText(g, this.Text, Font, new Point(xPos, yPos), this.ForeColor, Color.Transparent);

        }
    }
}
