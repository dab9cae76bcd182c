/*
 * A PictureBox that paints a gridded chart with axes, a list of diagram items, a centred title and
 * three buttons (zoom in, zoom out, export) stacked in its top-right corner. Dragging moves the
 * origin held in the shared ViewState. The zoom buttons rescale both axes' step sizes and move the
 * origin about the client centre, then raise the view-changed event. Button shapes are rebuilt
 * from the current width for every paint and hit test, so they follow resizing. Hover flags set in
 * OnMouseMove choose the outline colours, and the tooltip shows either a button tip or the
 * cursor's data coordinates.
 */
using App.Text;
using Controls;
using Experiments;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;
using System.Windows.Forms;

namespace Acoustics.Charting
{
    /// <summary>
    /// 可缩放、可拖动的曲线图控件
    /// </summary>
    internal partial class ZoomPanControl : PictureBox
    {
        const string DownloadIconPath = "M19 12v7H5v-7H3v7c0 1.1.9 2 2 2h14c1.1 0 2-.9 2-2v-7h-2zm-6 .67l2.59-2.58L17 11.5l-5 5-5-5 1.41-1.41L11 12.67V3h2v9.67z";
        const int DefaultLimit = 5000;
        private List<DiagramItem> elements;
        private ViewState view;
        private string title;
        private Font titleFont;
        private int primaryOffset;
        private int secondaryOffset;
        private float sensitivity;
        /// <summary>
        /// The parity of this counter picks the zoom factor, 2.5 or 2, so successive zooms
        /// alternate factors and ZoomOut undoes the last ZoomIn.
        /// </summary>
        private int zoomLevel;
        private int buttonWidth;
        private int buttonHeight;
        private int buttonMargin;
        private int buttonRadius;
        /// <summary>
        /// Last cursor point seen; OnMouseMove ignores events that report this same point, and
        /// OnMouseEnter and OnMouseLeave reset it.
        /// </summary>
        private Point lastMouseLocation;
        private bool isDragging;
        /// <summary>
        /// The press point and the offset at that moment; drag offsets are computed from these
        /// instead of being added up per move, and OnClick measures click distance from dragStart.
        /// </summary>
        private Point dragStart;
        private PointF dragOrigin;
        private bool hoverZoomIn, hoverZoomOut, hoverExport;
        /// <summary>
        /// Maximum pixel distance between press and click for Click to be raised.
        /// </summary>
        private int clickTolerance;
        /// <summary>
        /// Parsed once; each CreateExportPath(true) call rescales and moves it in place to fit the
        /// export button.
        /// </summary>
        private GraphicsPath exportIconPath;
        private ToolTip toolTip;
        /// <summary>
        /// Raised only by ZoomIn and ZoomOut, not by dragging.
        /// </summary>
        private EventHandler viewChanged;
        private HorizontalAxis horizontalAxis;
        private VerticalAxis verticalAxis;
        public List<DiagramItem> GetElements()
        {
            return this.elements;
        }
        public HorizontalAxis GetHorizontalAxis()
        {
            return this.horizontalAxis;
        }
        public VerticalAxis GetVerticalAxis()
        {
            return this.verticalAxis;
        }
        public ViewState GetView()
        {
            return this.view;
        }
        public string GetTitle()
        {
            return this.title;
        }
        public void SetTitle(string value)
        {
            this.title = value;
        }
        public Font GetTitleFont()
        {
            return this.titleFont;
        }
        public void SetTitleFont(Font value)
        {
            this.titleFont = value;
        }
        public int GetPrimaryOffset()
        {
            return this.primaryOffset;
        }
        public void SetPrimaryOffset(int value)
        {
            this.primaryOffset = value;
        }
        public int GetSecondaryOffset()
        {
            return this.secondaryOffset;
        }
        public void SetSecondaryOffset(int value)
        {
            this.secondaryOffset = value;
        }
        public float GetSensitivity()
        {
            return this.sensitivity;
        }
        public void SetSensitivity(float value)
        {
            this.sensitivity = value;
        }
        public int GetZoomLevel()
        {
            return this.zoomLevel;
        }
        public bool GetIsDragging()
        {
            return this.isDragging;
        }
        public ZoomPanControl()
        {
            //设置样式，比如双缓冲等
            this.SetStyle(
                ControlStyles.UserPaint | ControlStyles.ResizeRedraw | ControlStyles.AllPaintingInWmPaint | ControlStyles.OptimizedDoubleBuffer, true);
            this.title = StringTable.GetString0();
            this.primaryOffset = 10;
            this.secondaryOffset = -10;
            this.sensitivity = 0.5f;
            this.zoomLevel = 0;

            this.buttonWidth = 24;
            this.buttonHeight = 24;
            this.buttonMargin = 8;
            this.buttonRadius = 4;

            this.elements = new List<DiagramItem>();
            // The 10×10 bounds and unit scale are placeholders that DrawChart and OnResize
            // overwrite; the origin starts 10 px from the left and 200 px down. Both axes receive
            // this same ViewState instance.
            this.view = new ViewState(new RectangleF(0, 0, 10, 10), new PointF(10, 200), new PointF(1.0f, 1.0f));
            this.horizontalAxis = new HorizontalAxis(view);
            this.verticalAxis = new VerticalAxis(view);

            // 设置外观
            this.Cursor = Cursors.Hand;
            this.titleFont = new Font(StringTable.GetString114(), 12, FontStyle.Bold);
            this.clickTolerance = 2;

            // 预设按钮区域
            this.exportIconPath = ImageExtensions.ParseSvgPath(StringTable.GetDownloadIconPath());

            // 初始化ToolTip提示信息
            this.toolTip = new ToolTip { InitialDelay = 700, ReshowDelay = 300 };
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);

            Graphics g = e.Graphics;
            g.SmoothingMode = SmoothingMode.HighQuality; // 去除棱角
            g.InterpolationMode = InterpolationMode.HighQualityBicubic; // 双三次插值法调整图像尺寸
            // On screen the buttons are drawn; ExportImage and CaptureImage call DrawChart with
            // false.
            DrawChart(g, true); // 绘制曲线图 
        }
        /// <summary>
        /// 绘制曲线图
        /// </summary>
        private void DrawChart(Graphics graphics, bool drawButtons = true)
        {
            // The shared view is refreshed from the current client size, the axes' step counts,
            // the fonts and ForeColor before anything reads it.
            this.view.SetBounds(new RectangleF(0, 0, this.ClientSize.Width, this.ClientSize.Height));
            this.view.SetScale(new PointF(this.horizontalAxis.GetStepCount(), this.verticalAxis.GetStepCount()));
            this.view.SetLabelFont(this.Font);
            this.view.SetAxisFont(titleFont);
            this.view.SetTextColor(this.ForeColor);
            // Layers are drawn as grid, ticks, items, title, then buttons, each painting over the
            // one before.
            this.horizontalAxis.DrawGrid(graphics);
            this.verticalAxis.DrawGrid(graphics);
            this.horizontalAxis.DrawTicks(graphics);
            this.verticalAxis.DrawTicks(graphics);

            // 绘制图元
            foreach (DiagramItem s in elements)
            {
                s.Draw(graphics, this.view);
            }

            // 绘制标题
            if (!string.IsNullOrEmpty(this.title))
            {
                SolidBrush b = this.view.CreateTextBrush();
                SizeF size = ImageExtensions.MeasureStringSize(this.title, titleFont, 0, 0);
                // Centres the title horizontally, 10 px below the top: a 400 px wide view and a
                // 100 px wide title give x = 150.
                PointF p = new PointF((this.view.GetBounds().Width - size.Width) / 2, 10);
                graphics.DrawString(this.title, titleFont, b, p);
                b.Dispose();
            }
            // 绘制按钮
            SolidBrush back = new SolidBrush(this.BackColor);
            // The hovered button is outlined and filled in ForeColor and the others in a shade
            // darkened by ControlPaint.Dark; all five objects are disposed at the end, even when
            // buttons are skipped.
            Pen foref = new Pen(this.ForeColor, 2);
            Pen forel = new Pen(ControlPaint.Dark(this.ForeColor, 0.1f), 2);
            SolidBrush fores = new SolidBrush(this.ForeColor);
            SolidBrush fored = new SolidBrush(ControlPaint.Dark(this.ForeColor, 0.1f));
            if (drawButtons)
            {
                GraphicsPath gpathAdd = this.CreateZoomInPath();
                graphics.FillPath(back, gpathAdd);
                graphics.DrawPath(this.hoverZoomIn ? foref : forel, gpathAdd);
                GraphicsPath gpathMinus = this.CreateZoomOutPath();
                graphics.FillPath(back, gpathMinus);
                graphics.DrawPath(this.hoverZoomOut ? foref : forel, gpathMinus);
                // This call also moves exportIconPath onto the button, so it must come before the
                // icon fill below.
                GraphicsPath gpathExcel = this.CreateExportPath(true);
                graphics.FillPath(back, gpathExcel);
                graphics.DrawPath(this.hoverExport ? foref : forel, gpathExcel);
                graphics.FillPath(this.hoverExport ? fores : fored, this.exportIconPath);
                gpathAdd.Dispose();
                gpathMinus.Dispose();
                gpathExcel.Dispose();
            }
            back.Dispose();
            foref.Dispose();
            forel.Dispose();
            fores.Dispose();
            fored.Dispose();
        }

        private GraphicsPath CreateZoomInPath()
        {
            // Buttons are right-aligned 8 px from the edge and stacked 24 px tall with 8 px gaps:
            // with Width 400 the x is 368, and the tops are 8, 40 and 72 for zoom in, zoom out and
            // export.
            int x = this.Width - buttonWidth - buttonMargin;
            int y = buttonMargin;
            GraphicsPath gpath = ImageExtensions.CreateRoundedRectPath(x, y, buttonWidth, buttonHeight, buttonRadius, buttonRadius); // 画圆角矩形
            // CloseFigure after each part keeps the rectangle and the two strokes of the plus as
            // separate figures, so no connecting line is drawn between them.
            gpath.CloseFigure();
            int padding = 5;
            // The vertical stroke is inset 5 px at top and bottom, running from y + 5 to y + 19 on
            // a 24 px button.
            gpath.AddLine(x + buttonWidth / 2, y + padding, x + buttonWidth / 2, y + buttonHeight - padding);
            gpath.CloseFigure();
            gpath.AddLine(x + padding, y + buttonHeight / 2, x + buttonWidth - padding, y + buttonHeight / 2);
            gpath.CloseFigure();
            return gpath;
        }

        private GraphicsPath CreateZoomOutPath()
        {
            int x = this.Width - buttonWidth - buttonMargin;
            int y = 2 * buttonMargin + buttonHeight;
            GraphicsPath gpath = ImageExtensions.CreateRoundedRectPath(x, y, buttonWidth, buttonHeight, buttonRadius, buttonRadius); // 画圆角矩形
            gpath.CloseFigure();
            int padding = 5;
            gpath.AddLine(x + padding, y + buttonHeight / 2, x + buttonWidth - padding, y + buttonHeight / 2);
            gpath.CloseFigure();
            return gpath;
        }

        private GraphicsPath CreateExportPath(bool placeIcon = true)
        {
            int x = this.Width - buttonWidth - buttonMargin;
            int y = 3 * buttonMargin + buttonHeight * 2;
            GraphicsPath gpath = ImageExtensions.CreateRoundedRectPath(x, y, buttonWidth, buttonHeight, buttonRadius, buttonRadius); // 画圆角矩形
            gpath.CloseFigure();
            if (placeIcon)
            {
                // The icon is fitted into the 14×14 box left after a 5 px inset on each side.
                int top = 5, left = 5;
                int width = buttonWidth - left * 2, height = buttonHeight - top * 2;
                var bounds = this.exportIconPath.GetBounds();

                // 创建缩放矩阵
                System.Drawing.Drawing2D.Matrix scaleMatrix = new System.Drawing.Drawing2D.Matrix();
                float scaleX = width / bounds.Width, scaleY = height / bounds.Height;
                // Scaling is applied first and the translation is appended after it, so the scaled
                // left edge bounds.X × scaleX lands on x + 5 and the top on y + 5. Because the fit
                // is worked out from the path's current bounds, repeating it on each paint
                // re-places the icon at the button's current position.
                scaleMatrix.Scale(width / bounds.Width, height / bounds.Height);

                // 计算需要的平移量
                float translateX = x + left - bounds.X * scaleX;
                float translateY = y + top - bounds.Y * scaleY;
                scaleMatrix.Translate(translateX, translateY, System.Drawing.Drawing2D.MatrixOrder.Append);

                this.exportIconPath.Transform(scaleMatrix);
            }
            return gpath;
        }

        private bool IsOverZoomIn(Point point)
        {
            // The hit area is a Region built from the same path that is drawn, so hover and clicks
            // match the visible shape.
            GraphicsPath gpath = this.CreateZoomInPath();
            Region region = new Region(gpath);
            gpath.Dispose();
            bool flag = region.IsVisible(point);
            region.Dispose();
            return flag;
        }

        private bool IsOverZoomOut(Point point)
        {
            GraphicsPath gpath = this.CreateZoomOutPath();
            Region region = new Region(gpath);
            gpath.Dispose();
            bool flag = region.IsVisible(point);
            region.Dispose();
            return flag;
        }

        private bool IsOverExport(Point point)
        {
            // Passes false so that a hit test does not move the icon path.
            GraphicsPath gpath = this.CreateExportPath(false);
            Region region = new Region(gpath);
            gpath.Dispose();
            bool flag = region.IsVisible(point);
            region.Dispose();
            return flag;
        }

        protected override void OnMouseDown(MouseEventArgs e)
        {
            base.OnMouseDown(e);

            // A press on a button does not start a drag.
            if (IsOverZoomIn(e.Location) || IsOverZoomOut(e.Location) || IsOverExport(e.Location))
            {
                return;
            }

            this.isDragging = true;
            this.dragStart = e.Location;
            this.dragOrigin = this.view.GetOffset(); // 捕获当前的原点坐标（像素坐标系 非自定义坐标系）
            this.lastMouseLocation = e.Location;
        }

        protected override void OnMouseMove(MouseEventArgs e)
        {
            // Move events that report an unchanged point are dropped before the base handler runs,
            // so subscribers do not see them either.
            if (lastMouseLocation.Equals(e.Location))
            {
                return;
            }

            this.lastMouseLocation = e.Location;

            base.OnMouseMove(e);

            // 移动原点
            if (this.isDragging)
            {
                var location = e.Location;
                var origin = this.dragOrigin; // 捕获当前的原点坐标（像素坐标系 非自定义坐标系）
                // The new offset is the captured origin plus the total mouse travel: origin (10,
                // 200), a press at (100, 100) and the cursor at (130, 90) give (40, 190). While
                // dragging, the hover flags and the tooltip are not updated.
                this.view.SetOffset(new PointF(origin.X + location.X - this.dragStart.X, origin.Y + location.Y - this.dragStart.Y));
                this.Invalidate();
                return;
            }

            bool flag1 = IsOverZoomIn(e.Location);
            bool flag2 = IsOverZoomOut(e.Location);
            bool flag3 = IsOverExport(e.Location);
            if (flag1 != this.hoverZoomIn || flag2 != this.hoverZoomOut || flag3 != this.hoverExport) // 状态变化的时候才重绘（性能优化）
            {
                this.hoverZoomIn = flag1;
                this.hoverZoomOut = flag2;
                this.hoverExport = flag3;
                this.Invalidate();
            }
            this.UpdateToolTip();
        }

        protected override void OnMouseUp(MouseEventArgs e)
        {
            // Ends any drag, whichever mouse button was released.
            this.isDragging = false;
            this.lastMouseLocation = e.Location;
            base.OnMouseUp(e);
            this.Invalidate();
        }

        protected override void OnMouseLeave(EventArgs e)
        {
            base.OnMouseLeave(e);

            // If a drag is in progress, the hover and position state are left untouched; otherwise
            // all buttons lose their highlight.
            if (this.isDragging) return;

            this.hoverZoomIn = this.hoverZoomOut = this.hoverExport = false;
            this.lastMouseLocation = new Point();
            this.Invalidate();
        }
        protected override void OnMouseEnter(EventArgs e)
        {
            // Seeds the last point with the cursor's client position on entry.
            this.lastMouseLocation = this.PointToClient(Cursor.Position);
            base.OnMouseEnter(e);
        }

        protected override void OnClick(EventArgs e)
        {
            // Uses the cursor position at click time; a hit on a button runs its action and skips
            // the base Click event.
            Point location = this.PointToClient(Cursor.Position);

            if (IsOverZoomIn(location))
            {
                this.ZoomIn();
                return;
            }
            if (IsOverZoomOut(location))
            {
                this.ZoomOut();
                return;
            }
            if (IsOverExport(location))
            {
                this.ExportImage();
                return;
            }
            // 拖动距离超过阈值时不视为单击
            if (Math.Sqrt(Math.Pow(location.X - this.dragStart.X, 2) + Math.Pow(location.Y - this.dragStart.Y, 2)) > this.clickTolerance)
            {
                return;
            }
            base.OnClick(e);
        }

        /// <summary>
        /// 放大
        /// </summary>
        public void ZoomIn()
        {
            // The level is raised before the factor is chosen. From 0, level 1 is odd, so steps
            // divide by 2.5, then by 2 at level 2; a step of 10 becomes 4, then 2.
            this.zoomLevel++;
            float scale = this.zoomLevel % 2 == 0 ? 2 : 2.5f;
            this.horizontalAxis.StepSize = this.horizontalAxis.StepSize / scale;
            this.verticalAxis.StepSize = this.verticalAxis.StepSize / scale;
            // The offset is scaled about the client centre so the data point at the centre stays
            // in place: width 400 and offset X 100 give 200 + (100 − 200) × 2.5 = −50. ClientSize
            // / 2 is integer division.
            float x = this.ClientSize.Width / 2 + (this.view.GetOffset().X - this.ClientSize.Width / 2) * scale;
            float y = this.ClientSize.Height / 2 + (this.view.GetOffset().Y - this.ClientSize.Height / 2) * scale;
            this.view.SetOffset(new PointF(x, y));
            this.Invalidate();
            this.OnViewChanged();
        }

        /// <summary>
        /// 缩小
        /// </summary>
        public void ZoomOut()
        {
            // The level is lowered before the factor is chosen, with the parity reversed from
            // ZoomIn, so going from level 1 back to 0 multiplies by 2.5 and undoes the matching
            // ZoomIn.
            this.zoomLevel--;
            float scale = this.zoomLevel % 2 == 0 ? 2.5f : 2f;
            this.horizontalAxis.StepSize = this.horizontalAxis.StepSize * scale;
            this.verticalAxis.StepSize = this.verticalAxis.StepSize * scale;
            float x = this.ClientSize.Width / 2 + (this.view.GetOffset().X - this.ClientSize.Width / 2) / scale;
            float y = this.ClientSize.Height / 2 + (this.view.GetOffset().Y - this.ClientSize.Height / 2) / scale;
            this.view.SetOffset(new PointF(x, y));
            this.Invalidate();
            this.OnViewChanged();
        }

        /// <summary>
        /// 下载
        /// </summary>
        public void ExportImage()
        {
            // Renders without buttons onto a bitmap cleared to BackColor, hands it to
            // ImageExtensions.SaveImage, then disposes the bitmap and the graphics.
            Bitmap img = new Bitmap(this.ClientSize.Width, this.ClientSize.Height);
            Graphics g = Graphics.FromImage(img);
            g.Clear(this.BackColor);
            g.SmoothingMode = SmoothingMode.HighQuality; // 去除棱角
            g.InterpolationMode = InterpolationMode.HighQualityBicubic; // 双三次插值法调整图像尺寸
            DrawChart(g, false); // 绘制曲线图 
            ImageExtensions.SaveImage(img, true);
            img.Dispose();
            g.Dispose();
        }
        public Image CaptureImage()
        {
            // Renders the same way as ExportImage, but returns the bitmap; the caller owns it and
            // must dispose it.
            Bitmap img = new Bitmap(this.ClientSize.Width, this.ClientSize.Height);
            Graphics g = Graphics.FromImage(img);
            g.Clear(this.BackColor);
            g.SmoothingMode = SmoothingMode.HighQuality; // 去除棱角
            g.InterpolationMode = InterpolationMode.HighQualityBicubic; // 双三次插值法调整图像尺寸
            DrawChart(g, false); // 绘制曲线图 
            g.Dispose();
            return img;
        }

        public PointF ToDataPoint(PointF p)
        {
            // Each pixel coordinate is converted by its own axis.
            float x = this.horizontalAxis.GetPosition(p.X), y = this.verticalAxis.GetPosition(p.Y);
            return new PointF(x, y);
        }
        public PointF GetCursorDataPoint()
        {
            Point client = this.PointToClient(Cursor.Position);
            return ToDataPoint(client);
        }

        private void UpdateToolTip()
        {
            string tip;
            Point location = this.PointToClient(Cursor.Position);
            // Button tips take priority in the order zoom out, zoom in, export; otherwise the tip
            // shows the cursor's data coordinates in StringTable's formats.
            tip = StringTable.GetString0();
            if (this.hoverZoomOut)
            {
                location.Offset(-50, -20);
                tip = StringTable.GetZoomOutTip();
            }
            else if (this.hoverZoomIn)
            {
                location.Offset(-50, -20);
                tip = StringTable.GetZoomInTip();
            }
            else if (this.hoverExport)
            {
                location.Offset(-50, -20);
                tip = StringTable.GetDownloadTip();
            }
            else
            {
                location.Offset(8, 2);
                PointF p = this.GetCursorDataPoint();
                tip = string.Format(StringTable.GetCoordinateFormat(), p.X.ToString(StringTable.GetNumberFormat()), p.Y.ToString(StringTable.GetNumberFormat()));
            }
            this.toolTip.SetToolTip(this, tip);
        }

        protected override void OnResize(EventArgs e)
        {
            // Bounds are updated before the base raises Resize, so handlers see the new size;
            // ResizeRedraw then repaints.
            this.view.SetBounds(new RectangleF(0, 0, this.ClientSize.Width, this.ClientSize.Height));
            base.OnResize(e);
        }
        public void AddViewChanged(EventHandler handler)
        {
            this.viewChanged += handler;
        }
        public void RemoveViewChanged(EventHandler handler)
        {
            this.viewChanged -= handler;
        }
        protected virtual void OnViewChanged()
        {
            // Does nothing when no handler has been added.
            viewChanged?.Invoke(this, EventArgs.Empty);
        }
    }
}
