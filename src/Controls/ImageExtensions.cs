/*
 * Static helpers for System.Drawing images and WinForms controls. They cover scaling, cropping,
 * control capture, recolouring through color matrices and remap tables, grayscale and array
 * conversion, styled drawing, point geometry, rounded-rectangle paths, a compact SVG path parser
 * and base64 PNG output. Image producers such as ResizeImage, CropImage and ApplyColorMatrix
 * return a new Bitmap; ToBase64Png instead disposes the image it is given. Several methods build
 * on others: ApplyColorTint on ApplyColorMatrix, RecolorImage on RemapImageColors, ParseSvgPath on
 * SplitSvgNumbers and SplitCommand. Shared state is the default drawing colours, the dialog filter
 * and the extension list in static fields.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;
using System.Drawing.Text;
using System.Windows.Forms;
using System.IO;
using System.Diagnostics;
using System.Text.RegularExpressions;
using System.Linq;
using App.Text;

namespace Controls
{
    /// <summary>
    /// 图片与绘图扩展类
    /// </summary>
    public static class ImageExtensions
    {
        #region 图片操作

        /// <summary>
        /// 获取图片等比例缩放后的尺寸的辅助方法
        /// </summary>
        public static Size ComputeFitSize(Image image, Size resize)
        {
            // Scale factor m: a non-positive width bound means only the height limits, and a
            // non-positive height bound means only the width limits. Otherwise the smaller ratio
            // is used so both sides fit. Example: a 400x200 image into 100x100 gives mw 0.25 and
            // mh 0.5, so m is 0.25 and the result is 100x50.
            int oldw = image.Width;
            int oldh = image.Height;
            float m;//缩放倍数
            if (resize.Width <= 0)
            {
                m = (float)resize.Height / (float)oldh;
            }
            else if (resize.Height <= 0)
            {
                m = (float)resize.Width / (float)oldw;
            }
            else
            {
                float mw = (float)resize.Width / (float)oldw;//宽度倍数
                float mh = (float)resize.Height / (float)oldh;//高度倍数
                if (mh < mw) m = mh;//使用更小的倍数，确保缩小后的最大尺寸，不超过给出的边界
                else m = mw;
            }
            // Casting truncates, so 0.25 * 333 = 83.25 becomes 83.
            return new Size((int)(m * oldw), (int)(m * oldh));
        }
        /// <summary>
        /// 返回图片的缩略图
        /// </summary>
        /// <param name="image">原图</param>
        /// <param name="resize">缩略图尺寸，某项为0或负数的话，为不限制该维度</param>
        /// <param name="keepAspectRatio">为false时强制拉伸到该尺寸，忽略原图长宽比</param>
        public static Image ResizeImage(this Image image, Size resize, bool keepAspectRatio = true)
        {
            // With keepAspectRatio the target size is derived the same way as in ComputeFitSize.
            // Otherwise resize is used as given, and the image is stretched to it.
            int width = image.Width;
            int height = image.Height;
            //size图片尺寸大。则开始缩小
            float m = 0;//缩放倍数
            int w = resize.Width;
            int h = resize.Height;
            if (keepAspectRatio)
            {
                if (resize.Width <= 0)
                {
                    m = (float)resize.Height / (float)height;
                }
                else if (resize.Height <= 0)
                {
                    m = (float)resize.Width / (float)width;
                }
                else
                {
                    float mw = (float)resize.Width / (float)width;//宽度倍数
                    float mh = (float)resize.Height / (float)height;//高度倍数
                    if (mh < mw) m = mh;//使用更小的倍数，确保缩小后的最大尺寸，不超过给出的边界
                    else m = mw;
                }
                w = (int)(width * m);
                h = (int)(height * m);
            }
            // Each side is raised to at least 1 because Bitmap rejects zero or negative sizes.
            // Example: 1000x10 resized to width 50 gives m 0.05 and height 0.5, truncated to 0 and
            // then raised to 1.
            w = Math.Max(1, w);
            h = Math.Max(1, h);
            // The caller owns the new bitmap; the source image is neither changed nor disposed.
            Bitmap newimage = new Bitmap(w, h);//根据倍数缩小
            Graphics g = Graphics.FromImage(newimage);//从原图中剪下一块矩形放到新图上，相当于从原图缩小
            // The quality settings apply to the single DrawImage call, which scales the whole
            // source into w x h.
            g.InterpolationMode = InterpolationMode.HighQualityBicubic;//设置插值模式
            g.PixelOffsetMode = PixelOffsetMode.HighQuality;//设置偏移模式为高质量
            g.SmoothingMode = SmoothingMode.HighQuality;
            g.DrawImage(image, 0, 0, w, h);//指定高宽缩放（可能变形） 
            g.Dispose();
            return newimage;
        }
        #region 绘制辅助方法
        /// <summary>
        /// 绘制线条
        /// </summary>
        public static void DrawStyledLine(this Graphics graphics, Point Begin, Point End, float penWitch = 1, Color? color = null)
        {
            // With no colour given the pen uses lineColor, which is black. A pen is created and
            // disposed on each call.
            Pen curPen = new Pen(color ?? lineColor, penWitch);
            graphics.DrawLine(curPen, Begin, End);
            curPen.Dispose();
        }
        /// <summary>
        /// 绘制一组线段
        /// </summary>
        public static void DrawStyledLines(this Graphics graphics, Point[] points, float penWitch = 1, Color? color = null)
        {
            // Draws connected segments through the points in array order; the colour default is
            // the same as in DrawStyledLine.
            Pen curPen = new Pen(color ?? lineColor, penWitch);
            graphics.DrawLines(curPen, points);
            curPen.Dispose();
        }
        /// <summary>
        /// 绘制矩形 
        /// </summary>
        public static void DrawStyledRectangle(this Graphics graphics, Point location, Size size, float penWitch = 1, Color? color = null)
        {
            Pen curPen = new Pen(color ?? lineColor, penWitch);
            graphics.DrawRectangle(curPen, new Rectangle(location, size));
            curPen.Dispose();
        }
        //填充矩形
        public static void FillStyledRectangle(this Graphics graphics, Point location, Size size, Color? color = null)
        {
            // Filling uses fromColor, which is black, when no colour is given.
            SolidBrush solidBrush = new SolidBrush(color ?? fromColor);
            graphics.FillRectangle(solidBrush, new Rectangle(location, size));
            solidBrush.Dispose();
        }
        /// <summary>
        /// 绘制文字
        /// </summary>
        public static void DrawColoredText(this Graphics graphics, string text, PointF pointF, Font textFont, Color? color = null)
        {
            // Text uses fromColor by default and a default StringFormat, so pointF is the top-left
            // corner of the text.
            SolidBrush textBrush = new SolidBrush(color ?? fromColor);
            StringFormat stringFormat = new StringFormat();
            graphics.DrawString(text, textFont, textBrush, pointF, stringFormat);
            textBrush.Dispose();
            stringFormat.Dispose();
        }
        /// <summary>
        /// 基于当前画板，以自动缩放样式进行绘图
        /// </summary>
        /// <param name="grp">画板</param>
        /// <param name="img">原始图片</param>
        /// <param name="rect">自动缩放后，自动定位至矩形中间位置</param>
        public static void DrawImageFitted(this Graphics grp, Image img, Rectangle rect)
        {
            // The image keeps its aspect ratio via ComputeFitSize and is drawn at the rectangle's
            // top-left corner in the fitted size, not moved to the rectangle's centre.
            Size size = ComputeFitSize(img, rect.Size);//自动缩放尺寸

            Rectangle rect1 = new Rectangle(rect.X, rect.Y, size.Width, size.Height);//新矩形比例也已经更改
            rect.Size = size;
            grp.DrawImage(img, rect1);
        }
        /// <summary>
        /// 分割图片
        /// </summary>
        /// <param name="img">原图片</param>
        /// <param name="lenth">分割长度</param>
        /// <returns></returns>
        public static Image[] SplitImageIntoStrips(this Image img, int lenth)
        {
            // Cuts the image top to bottom into full-width strips of lenth rows, the last one
            // holding what remains; lenth must be positive. Example: height 250 with lenth 100
            // gives strips at y 0, 100 and 200 with heights 100, 100 and 50. Height 200 gives
            // exactly two strips.
            int width = img.Width;
            int height = img.Height;
            List<Image> imgs = new List<Image>();
            int oldHeight = height;//原始总长度
            int edgeLenth = 0;//截取下边界位置
            int edgeoffset = 0;//上次下边界

            int edgeCount = 0;//截取次数
            bool end = true;//能否继续截取
            while (end)
            {
                // If the remaining height is at or below lenth, this strip takes all of it and the
                // loop ends.
                if (oldHeight <= lenth)
                {
                    edgeLenth = oldHeight;
                    end = false;
                }
                else
                {
                    edgeLenth = lenth;
                }
                Rectangle rect = new Rectangle(0, edgeoffset, width, edgeLenth);
                imgs.Add(img.CropImage(rect));
                // oldHeight drops by a full lenth each pass, while edgeoffset advances by the
                // height actually cut, so the next crop starts where this one ended.
                oldHeight -= lenth;
                edgeoffset += edgeLenth;
                edgeCount += 1;
            }
            return imgs.ToArray();
        }
        /// <summary>
        /// 从原图中获取一个图片
        /// </summary>
        /// <param name="img">原图</param>
        /// <param name="rectangle">截取后，图片范围</param>
        public static Bitmap CropImage(this Image img, Rectangle rectangle)
        {
            // The image is first copied into a Bitmap so any Image can be cropped. Clone then
            // copies the region in the same pixel format, and the rectangle must lie inside the
            // image.
            Bitmap bitmap = new Bitmap(img);
            return bitmap.Clone(rectangle, bitmap.PixelFormat);
        }
        /// <summary>
        /// 将控件绘制到位图上
        /// </summary>
        public static Image CaptureControl(this Control ctr)
        {
            // A zero-sized control yields a 1x1 bitmap because Bitmap cannot be created with a
            // zero dimension.
            if (ctr.Width == 0 || ctr.Height == 0) return new Bitmap(1, 1);

            //创建一个位图，其大小和颜色格式是与graphics参数兼容的指定大小的空位图。
            Bitmap colorful = new Bitmap(ctr.Width, ctr.Height);

            //获取控件一定区域的信息
            ctr.DrawToBitmap(colorful, new Rectangle(0, 0, ctr.Width, ctr.Height));

            return colorful;
        }
        /// <summary>
        /// 旋转画板后绘制图片
        /// </summary>
        /// <param name="Rotation">旋转角度</param>
        /// <param name="nowPoint">绘制位置</param>
        public static void DrawRotatedImage(this Graphics g, Image img, float Rotation, Point nowPoint)
        {
            // RotateTransform changes the world transform of g around its current origin and is
            // not reset. nowPoint is therefore taken in rotated coordinates, and later drawing on
            // g stays rotated.
            g.RotateTransform(Rotation); //旋转
            g.InterpolationMode = InterpolationMode.HighQualityBicubic;//设置插值模式
            // DrawImageUnscaled draws the image at its own size.
            g.DrawImageUnscaled(img, nowPoint);
        }
        #region 图片窗体常用方法

        /// <summary>
        /// 保存控件的截图
        /// </summary>
        /// <param name="whthDlg">是否弹窗选择保存位置</param>
        /// <param name="openAfterSave">保存截图后是否直接打开查看</param>
        public static void SaveControlAsImage(this Control control, string title = "image.png", bool whthDlg = true, bool openAfterSave = true)
        {

            // With the dialog, cancelling returns before any capture and title becomes the chosen
            // path; without the dialog, title itself is the file path.
            if (whthDlg)
            {
                SaveFileDialog saveFile = new SaveFileDialog();
                saveFile.Filter = DefaultDialogFilter;
                saveFile.FileName = title;
                if (saveFile.ShowDialog() == DialogResult.Cancel) return;
                title = saveFile.FileName;
            }
            Image img = control.CaptureControl();//获取截图

            img.Save(title);
            if (openAfterSave)
            {
                // Process.Start with a file path opens the saved file in the program associated
                // with its type.
                Process.Start(title);
            }
        }
        /// <summary>
        /// 弹窗保存图片
        /// </summary>
        public static void SaveImage(this Image img, bool openAfterSave = true)
        {
            // Same flow as SaveControlAsImage with a dialog, starting from a default file name
            // taken from StringTable.
            string title = StringTable.GetString49();
            SaveFileDialog saveFile = new SaveFileDialog();
            saveFile.Filter = DefaultDialogFilter;
            saveFile.FileName = title;
            if (saveFile.ShowDialog() == DialogResult.Cancel) return;
            title = saveFile.FileName;

            img.Save(title);
            if (openAfterSave)
            {
                Process.Start(title);
            }
        }
        /// <summary>
        /// load一张图片
        /// </summary>
        public static Image OpenImageFile()
        {
            Image image = null;
            OpenFileDialog openFile = new OpenFileDialog();//创建一个打开文件的窗口
            openFile.Filter = DefaultDialogFilter;//打开图片的各种格式
            DialogResult drslt = openFile.ShowDialog();//显示
            // Returns null when the dialog ends with anything other than OK or Yes.
            if (drslt == DialogResult.OK || drslt == DialogResult.Yes)
            {
                // Image.FromFile keeps the file locked for the image's lifetime; LoadImageFromFile
                // avoids this by decoding from memory.
                image = Image.FromFile(openFile.FileName);//创建图片
            }
            openFile.Dispose();
            return image;
        }
        #endregion
        #region 图片实用方法
        /// <summary>
        /// 调节透明度
        /// </summary>
        /// <param name="opacity">百分比值，0.0f ~ 1.0f</param>
        public static Image SetOpacity(this Image originalImage, float opacity)
        {
            // The default ColorMatrix is the identity, and setting Matrix33 scales only the alpha
            // channel. Example: opacity 0.5 turns a pixel with alpha 200 into alpha 100, colour
            // unchanged.
            try
            {
                //创建位图
                Bitmap bmp = new Bitmap(originalImage.Width, originalImage.Height);
                using (Graphics g = Graphics.FromImage(bmp))
                {
                    //创建颜色矩阵
                    ColorMatrix cmatrix = new ColorMatrix();
                    //矩阵的Matrix33值为透明度
                    cmatrix.Matrix33 = opacity;
                    //创建图像属性
                    ImageAttributes imgAttributes = new ImageAttributes();
                    //设置颜色矩阵
                    imgAttributes.SetColorMatrix(cmatrix, ColorMatrixFlag.Default, ColorAdjustType.Bitmap);

                    //g呈现原始图像
                    g.DrawImage(originalImage,
                        new Rectangle(0, 0, bmp.Width, bmp.Height),
                        0, 0, originalImage.Width, originalImage.Height, GraphicsUnit.Pixel, imgAttributes);
                }
                return bmp;
            }
            catch (Exception)
            {
                // Any exception while creating or drawing yields null instead of an image, so
                // callers must check the result.
                return null;
            }

        }
        /// <summary>
        /// 返回颜色对比色的方法
        /// </summary>
        /// <param name="color">颜色</param>
        /// <param name="lightColor">浅色</param>
        /// <param name="darkColor">深色</param>
        /// <returns></returns>
        public static Color GetContrastColor(Color color, Color? lightColor = null, Color? darkColor = null)
        {
            // The light result defaults to white and the dark result to black.
            Color lFlash = lightColor ?? Color.White;
            Color dFlash = darkColor ?? Color.Black;
            // Darkness is 1 minus luma, using weights 0.299, 0.587 and 0.114 scaled to 0..1. Below
            // 0.45 the colour counts as light and gets the dark contrast. Example: yellow
            // (255,255,0) has luma about 225.9 and darkness about 0.11, so black is returned; navy
            // (0,0,128) has darkness about 0.94 and gets white.
            double darknessScale = 1 - (0.299 * color.R + 0.587 * color.G + 0.114 * color.B) / 255;
            if (darknessScale < 0.45) return dFlash;
            return lFlash;
        }
        /// <summary>
        /// 生成带斑点轮廓的图片
        /// </summary>
        /// <param name="color">轮廓颜色</param>
        /// <param name="color2">底色</param>
        public static Image CreateBlobImage(Control control, Color color, Color color2)
        {
            // The control supplies only the size, which must be non-zero in both dimensions for
            // the Bitmap.
            int height = control.Height;
            int width = control.Width;
            Rectangle rect = new Rectangle(0, 0, width, height);

            Bitmap image = new Bitmap(width, height);
            Graphics g = Graphics.FromImage(image);
            Brush brush = new SolidBrush(color);
            g.SmoothingMode = SmoothingMode.AntiAlias;
            g.InterpolationMode = InterpolationMode.HighQualityBicubic;//设置高质量插值法

            // color2 covers the whole image first, then the blob outline is filled over it in
            // color.
            g.FillRectangle(new SolidBrush(color2), rect);

            // FillClosedCurve draws a smooth curve through the 53 points returned for Num 50.
            g.FillClosedCurve(brush, CreateBlobPoints(height, width, 50));
            brush.Dispose();
            g.Dispose();
            return image;
        }
        /// <summary>
        /// 获取斑点轮廓的坐标点
        /// </summary>
        /// <param name="height"></param>
        /// <param name="width"></param>
        /// <param name="Num"></param>
        /// <returns></returns>
        private static PointF[] CreateBlobPoints(int height, int width, int Num = 100)
        {
            // The array holds Num + 3 points: the bottom-left corner, Num sampled curve points,
            // the bottom-right corner, and the bottom-left corner again to close the outline.
            PointF[] ps = new PointF[Num + 3];
            // Samples are spaced width / (Num - 1) apart, starting at index 1. e1 = 30 / A sets
            // how steep the curve's rising and falling edges are.
            double dWidth = 1.0 * width / (Num - 1.0);
            double A = width / 2.0;
            double B = height / 2;
            double e1 = 30 / A;
            ps[0] = new PointF(0, height);
            for (int j = 1; j < Num + 1; j++)
            {
                double dx = dWidth * j;
                double dy = 0;
                // Left of x = A the curve is a logistic step rising from the bottom toward the top
                // around x = B; right of A a mirrored step falls back around x = width - B,
                // leaving a flat top in between. Example: width 200 and height 100 give A 100, B
                // 50 and e1 0.3. At dx 50 the exponent is 0, so dy = 100 - 100/2 = 50, halfway up.
                if (dx < A)
                {
                    dy = (height - height / (1 + Math.Exp(e1 * (-dx + B))));
                }
                else
                {
                    dy = (height - (height - height / (1 + Math.Exp(e1 * (-dx + width - B)))));
                }
                ps[j] = new PointF((float)dx, (float)dy);
            }
            ps[Num + 1] = new PointF(width, height);
            ps[Num + 2] = ps[0];
            return ps;
        }
        /// <summary>
        /// 测量控件文本所占的尺寸
        /// </summary>
        /// <param name="control"></param>
        public static Size MeasureControlText(Control control)
        {
            // Measures with the control's own Graphics and font. Convert.ToInt32 rounds to nearest
            // with ties to even, so 12.5 becomes 12 and 13.5 becomes 14.
            string text = control.Text;
            Font font = control.Font;

            Graphics graphics = control.CreateGraphics();
            SizeF sizeF = graphics.MeasureString(text, font);

            return new Size(Convert.ToInt32(sizeF.Width), Convert.ToInt32(sizeF.Height));
        }
        /// <summary>
        /// 测量文本在控件中所占的尺寸
        /// </summary>
        /// <param name="font">字体</param>
        public static Size MeasureTextInControl(string text, Font font, Control control)
        {
            // Same measurement as MeasureControlText, but for any text and font; the control
            // supplies only the Graphics.
            Graphics graphics = control.CreateGraphics();
            SizeF sizeF = graphics.MeasureString(text, font);
            return new Size(Convert.ToInt32(sizeF.Width), Convert.ToInt32(sizeF.Height));
        }
        /// <summary>
        /// 判断文件是否图片类型
        /// </summary>
        /// <returns></returns>
        public static bool IsSupportedExtension(string filePath)
        {
            // Path.GetExtension includes the leading dot. The extension is lowercased before the
            // lookup, and a null path gives false.
            string ext = Path.GetExtension(filePath);
            if (ext == null) return false;
            return imageExts.Contains(ext.ToLower());
        }
        /// <summary>
        /// 自动生成灰度的方法
        /// </summary>
        public static Color ToGrayscaleColor(Color color)
        {
            // Plain integer average of R, G and B; alpha is dropped, so the result is opaque.
            // Example: pure red (255,0,0) gives 85.
            byte B = (byte)((color.R + color.G + color.B) / 3); //越大越灰
            return Color.FromArgb(B, B, B);
        }
        /// <summary>
        /// 返回转换为灰度的位图
        /// </summary>
        /// <param name="bmp">彩色位图</param>
        public static Bitmap ToGrayscale(Bitmap bmp)
        {
            // Converts pixel by pixel with GetPixel and SetPixel into a new opaque bitmap of the
            // same size.
            Bitmap grryBmp = new Bitmap(bmp.Width, bmp.Height);
            for (int W = 0; W < bmp.Width; W++)
            {
                for (int H = 0; H < bmp.Height; H++)
                {
                    Color color = ToGrayscaleColor(bmp.GetPixel(W, H));
                    grryBmp.SetPixel(W, H, color);
                }
            }
            return grryBmp;
        }
        /// <summary>
        /// 将一个位图转成数组
        /// </summary>
        public static double[,] ToNormalizedRedArray(Bitmap bmp)
        {
            // Indexed [x, y], keeping only the red channel scaled to 0..1. For a bitmap from
            // ToGrayscale, red equals the gray level.
            double[,] array = new double[bmp.Width, bmp.Height];
            for (int W = 0; W < bmp.Width; W++)
            {
                for (int H = 0; H < bmp.Height; H++)
                {
                    array[W, H] = bmp.GetPixel(W, H).R / 255.0;
                }
            }
            return array;
        }
        /// <summary>
        /// 将一个数组转成位图
        /// </summary>
        public static Bitmap FromNormalizedArray(double[,] array)
        {
            // Dimension 0 is width and dimension 1 is height, matching ToNormalizedRedArray.
            int width = array.GetLength(0);
            int height = array.GetLength(1);
            Bitmap bmp = new Bitmap(width, height);
            for (int W = 0; W < bmp.Width; W++)
            {
                for (int H = 0; H < bmp.Height; H++)
                {
                    // Values are rounded and clamped to 0..255. Math.Round sends ties to even, so
                    // 0.5 * 255 = 127.5 becomes 128; 1.2 gives 306, clamped to 255, and negative
                    // values become 0.
                    int color = (int)Math.Round(array[W, H] * 255.0);
                    color = color > 255 ? 255 : color;
                    color = color < 0 ? 0 : color;
                    bmp.SetPixel(W, H, Color.FromArgb(color, color, color));
                }
            }
            return bmp;
        }
        /// <summary>
        /// 截取屏幕并获取图片
        /// </summary>
        public static Image LoadDefaultImage()
        {
            ScreenCapture screenCapture = new ScreenCapture();
            // Returns whatever ScreenCapture.Capture produces.
            return screenCapture.Capture();
        }
        /// <summary>
        /// 获取一个图片
        /// </summary>
        /// <param name="filepath">指定图片路径</param>
        public static Image LoadImageFromFile(string filepath)
        {
            Image sImage;
            // The file is copied into a MemoryStream and the image is decoded from that, so the
            // file is released when the using block ends. The MemoryStream stays open because
            // Image.FromStream needs its stream for the image's lifetime.
            using (FileStream fs = new FileStream(filepath, FileMode.Open, FileAccess.Read))
            {
                MemoryStream ms = new MemoryStream();
                fs.CopyTo(ms);
                ms.Position = 0;
                sImage = Image.FromStream(ms);
                fs.Close();
            }
            return sImage;
        }
        /// <summary>
        /// 对图片应用颜色矩阵
        /// </summary>
        /// <param name="sourceImage">原图</param>
        /// <param name="colorMatrix">需要的效果</param>
        public static Image ApplyColorMatrix(Image sourceImage, ColorMatrix colorMatrix)
        {
            // Redraws the whole source through the matrix into a new bitmap of the same size; the
            // source is not changed.
            ImageAttributes attributes = new ImageAttributes(); //创建图片属性
            attributes.SetColorMatrix(colorMatrix); //设置颜色矩阵
            Bitmap bitmap = new Bitmap(sourceImage.Width, sourceImage.Height); //创建空白位图
            Graphics graphics = Graphics.FromImage(bitmap); //创建绘图面板
            Rectangle rectangle = new Rectangle(0, 0, sourceImage.Width, sourceImage.Height); //创建Rectangle对象
            graphics.DrawImage(sourceImage, rectangle, 0, 0, sourceImage.Width, sourceImage.Height, GraphicsUnit.Pixel, attributes); //绘制经过颜色变换的图像
            return bitmap;
        }
        /// <summary>
        /// 更改色彩
        /// </summary>
        /// <param name="sourceImage">原图</param>
        /// <param name="sColor">更改的颜色</param>
        public static Image ApplyColorTint(Image sourceImage, Color sColor)
        {
            // In GDI+ each new colour is the row vector (r, g, b, a, 1) times this matrix. The
            // zero rows remove the original colour, the alpha row keeps alpha, and the last row
            // adds the tint as a constant. Example: with white, every pixel becomes (255, 255,
            // 255) with its own alpha.
            ColorMatrix colorMatrix = new ColorMatrix(new[]  //创建颜色矩阵
                                            {
                                                new float[]{0, 0, 0, 0, 0},  //红色色阶
                                                new float[]{0, 0, 0, 0, 0},  //绿色色阶
                                                new float[]{0, 0, 0, 0, 0},  //蓝色色阶
                                                new float[]{0, 0, 0, 1, 0},  //Alpha色阶
                                                new float[]{sColor.R/255f, sColor.G/255f, sColor.B/255f, 0, 1}   //附加色
                                            });
            return ApplyColorMatrix(sourceImage, colorMatrix); //返回颜色变换后的图像
        }
        /// <summary>
        /// 反相颜色
        /// </summary>
        /// <param name="c"></param>
        public static Color InvertColor(Color c, bool deepen = false)
        {
            // Each channel is inverted, and gray is the luma of the inverted colour using weights
            // 0.299, 0.587 and 0.114.
            double red = 255 - c.R;
            double green = 255 - c.G;
            double blue = 255 - c.B;
            double gray = 0.299 * red + 0.587 * green + 0.114 * blue;

            // With deepen the result is gray, and it is forced to white when every inverted
            // channel lies strictly between 117 and 137. Example: (128,128,128) inverts to 127 on
            // each channel, so it becomes white. (200,100,50) inverts to (55,155,205), outside
            // that range, and gives gray 131.
            if (deepen)
            {
                double center = 127;
                double minSpace = 10;
                double minValue = center - minSpace;
                double maxValue = center + minSpace;
                if (red > minValue && red < maxValue && green > minValue && green < maxValue && blue > minValue && blue < maxValue)
                {
                    gray = 255;
                }
                red = gray;
                green = gray;
                blue = gray;
            }
            // Alpha is copied unchanged from the input.
            return Color.FromArgb(c.A, Convert.ToInt32(red), Convert.ToInt32(green), Convert.ToInt32(blue));
        }
        /// <summary>
        /// 进度条
        /// </summary>
        /// <param name="offColor">底色</param>
        public static void DrawProgressRing(Control control, float percent, Color offColor, Color onColor, float bold = 10f)
        {
            // Draws straight onto the control's surface through CreateGraphics. The ring is not
            // part of the control's own painting and disappears when the control repaints.
            Graphics g = control.CreateGraphics();
            // The ring's diameter is the smaller control side minus twice the pen width, inset by
            // bold on both axes. Example: a 100x120 control with bold 10 gives a circle in (10,
            // 10, 80, 80).
            float height = (Math.Min(control.Width, control.Height) - 2 * bold);

            Pen pen_off = new Pen(new SolidBrush(offColor), bold);
            Pen pen_on = new Pen(new SolidBrush(onColor), bold);
            pen_on.SetLineCap(LineCap.Round, LineCap.Round, DashCap.Round);
            Rectangle rect = new Rectangle(Convert.ToInt32(bold), Convert.ToInt32(bold), Convert.ToInt32(height), Convert.ToInt32(height));
            //设置画布的平滑模式
            g.SmoothingMode = SmoothingMode.HighQuality;
            // The full background ring is drawn first. The progress arc then starts at -90 degrees
            // (top) and sweeps clockwise by 360 * percent / 100, so percent 25 ends at the right.
            g.DrawArc(pen_off, rect, 0, 360f);
            g.DrawArc(pen_on, rect, -90f, 360 * percent / 100);
        }
        /// <summary>
        /// 图像旋转
        /// </summary>
        /// <param name="img">原始图像</param>
        /// <param name="centerPoint">旋转中心</param>
        /// <param name="angleDegree">顺时针旋转角度</param>
        public static Image RotateImage(Image img, float angleDegree, PointF centerPoint)
        {
            // Translate to the centre, rotate, translate back, so rotation happens around
            // centerPoint rather than the origin. The output keeps the input's size, so corners
            // turned outside are cut off. Positive angles turn clockwise on screen because y
            // points down.
            Bitmap endImage = new Bitmap(img.Width, img.Height);
            Graphics g = Graphics.FromImage(endImage);
            g.TranslateTransform(centerPoint.X, centerPoint.Y);
            g.RotateTransform(angleDegree);
            g.TranslateTransform(-centerPoint.X, -centerPoint.Y);
            g.InterpolationMode = InterpolationMode.HighQualityBicubic;//设置高质量插值法
            g.DrawImage(img, new Point(0, 0));
            g.Dispose();
            return endImage;
        }
        /// <summary>
        /// 返回两个合起来的图片（沿直线剪裁两张图合并成一张）
        /// </summary>
        /// <param name="img1">原始图片</param>
        /// <param name="img2">纹理图片</param>
        /// <param name="back">背景颜色</param>
        /// <param name="d1">线条方向</param>
        /// <param name="x">X位移</param>
        /// <param name="y">Y位移</param>
        public static Image ApplySlantedTexture(Image img1, Image img2, Color back, float d1, float x, float y, bool leftRight = true)
        {
            // Fills a slanted polygon at the lower right of a copy of img1 (lower left when
            // leftRight) with img2 as texture. It then fills a second polygon in back after moving
            // and rotating the drawing origin. x must be non-zero, and img1 itself is not changed.
            float height = img1.Height;
            float width = img1.Width;

            // an is an angle in degrees from the horizontal, growing from 45 by 45 * d1 / x; r is
            // the same angle in radians. Example: d1 10 and x 30 give an = 60.
            float an = 45 + 45 * d1 / x;//与水平面夹角
            float r = (float)(an * Math.PI / 180);//夹角--弧度
            float ld = 0;//底边

            PointF sp1 = new PointF(width - d1, height);//左点
            PointF sp2 = new PointF(width, height);//右下点

            PointF[] ps1, ps2;
            int angle = 1;
            PointF tempPointF = sp1;
            // y acts as an angle threshold. Above it, the first polygon is a quadrilateral
            // reaching the top edge, with ld derived from height / tan(r). Otherwise it is a
            // triangle whose right side rises by w = d1 * tan(r). Example: d1 10 and an 60 give w
            // of about 17.3, so the triangle is (width-10, height), (width, height), (width,
            // height-17.3).
            if (an > y)
            {
                ld = d1 - height / (float)Math.Tan(r);//长边的长度
                PointF sp4 = new PointF(width, 0);//右上点
                PointF sp5 = new PointF(width - ld, 0);//底边上的点

                ps1 = new PointF[] { sp1, sp2, sp4, sp5 };
                // ps2 is given relative to tempPointF, which becomes the drawing origin before the
                // second fill.
                ps2 = new PointF[] { new PointF(-d1, 0), new PointF(0, 0), new PointF(ld - d1, -height), new PointF(-d1, -height) };
            }
            else
            {
                float w = d1 * (float)Math.Tan(r);//短边的长度
                PointF sp3 = new PointF(width, height - w);

                ps1 = new PointF[] { sp1, sp2, sp3 };
                ps2 = new PointF[] { new PointF(-d1, 0), new PointF(0, 0), new PointF(-d1, -w) };
            }
            // Mirroring flips ps1 across the vertical line x = width / 2. For ps2, the reflection
            // across -width/2 + d1 followed by the width - 2*d1 shift nets out to negating each x,
            // so (-d1, 0) becomes (d1, 0). The rotation sign flips, and the origin moves to (d1,
            // height), the mirror image of sp1.
            if (leftRight)
            {
                ps1 = MirrorPoints(ps1, new PointF(width / 2, height), 1);
                ps2 = MirrorPoints(ps2, new PointF(-width / 2 + d1, -height), 1);
                PointF movePointF = new PointF(width - 2 * d1, 0);
                ps2 = TranslatePoints(ps2, movePointF);
                angle *= -1;
                tempPointF = new PointF(d1, height);
            }

            // Drawing happens on a clone, which the caller owns.
            Image image = img1.Clone() as Image;
            Graphics g = Graphics.FromImage(image);
            TextureBrush bru = new TextureBrush(img2);
            SolidBrush bck = new SolidBrush(back);
            g.FillPolygon(bru, ps1);
            // The translation and rotation affect only the second fill. Example: an 60 rotates by
            // 180 - 120 = 60 degrees, or by -60 when mirrored.
            g.TranslateTransform(tempPointF.X, tempPointF.Y);
            g.RotateTransform(angle * (180 - 2 * an));
            g.FillPolygon(bck, ps2);

            bru.Dispose();
            bck.Dispose();
            g.Dispose();
            return image;
        }
        /// <summary>
        /// Same geometry as ApplySlantedTexture, but the second polygon is filled with a texture
        /// cut from img2 instead of a plain colour: the right half when leftRight is true, the left
        /// half otherwise. Example: width 101 takes columns 50..100 (51 wide) when mirrored and
        /// 0..49 (50 wide) otherwise. img2 must be at least as large as img1 for these crops.
        /// </summary>
        public static Image ApplyMirroredSlant(Image img1, Image img2, float d1, float x, float y, bool leftRight = true)
        {
            float height = img1.Height;
            float width = img1.Width;

            float an = 45 + 45 * d1 / x;//与水平面夹角
            float r = (float)(an * Math.PI / 180);//夹角--弧度
            float ld = 0;//底边

            PointF sp1 = new PointF(width - d1, height);//左点
            PointF sp2 = new PointF(width, height);//右下点

            PointF[] ps1, ps2;
            int angle = 1;
            PointF tempPointF = sp1;
            if (an > y)
            {
                ld = d1 - height / (float)Math.Tan(r);//长边的长度
                PointF sp4 = new PointF(width, 0);//右上点
                PointF sp5 = new PointF(width - ld, 0);//底边上的点

                ps1 = new PointF[] { sp1, sp2, sp4, sp5 };
                ps2 = new PointF[] { new PointF(-d1, 0), new PointF(0, 0), new PointF(ld - d1, -height), new PointF(-d1, -height) };
            }
            else
            {
                float w = d1 * (float)Math.Tan(r);//短边的长度
                PointF sp3 = new PointF(width, height - w);

                ps1 = new PointF[] { sp1, sp2, sp3 };
                ps2 = new PointF[] { new PointF(-d1, 0), new PointF(0, 0), new PointF(-d1, -w) };
            }
            if (leftRight)
            {
                ps1 = MirrorPoints(ps1, new PointF(width / 2, height), 1);
                ps2 = MirrorPoints(ps2, new PointF(-width / 2 + d1, -height), 1);
                PointF movePointF = new PointF(width - 2 * d1, 0);
                ps2 = TranslatePoints(ps2, movePointF);
                angle *= -1;
                tempPointF = new PointF(d1, height);
            }

            Image image = img1.Clone() as Image;

            Image img3 = leftRight ? img2.CropImage(new Rectangle((int)width / 2, 0, (int)width - (int)width / 2, (int)height)) : img2.CropImage(new Rectangle(0, 0, (int)width / 2, (int)height));//裁剪

            Graphics g = Graphics.FromImage(image);

            TextureBrush bru = new TextureBrush(img2);
            TextureBrush bru2 = new TextureBrush(img3);

            g.FillPolygon(bru, ps1);
            g.TranslateTransform(tempPointF.X, tempPointF.Y);
            g.RotateTransform(angle * (180 - 2 * an));
            g.FillPolygon(bru2, ps2);

            bru.Dispose();
            bru2.Dispose();
            g.Dispose();
            img3.Dispose();
            return image;
        }

        /// <summary>
        /// 移动点集
        /// </summary>
        /// <param name="sps">点集</param>
        /// <param name="offSet">位移 </param>
        public static PointF[] TranslatePoints(PointF[] sps, PointF offSet)
        {
            // Returns a new array and leaves the input unchanged.
            PointF[] pfs = new PointF[sps.Length];
            for (int i = 0; i < sps.Length; i++)
            {
                pfs[i] = TranslatePoint(sps[i], offSet);
            }
            return pfs;
        }
        /// <summary>
        /// 移动点
        /// </summary>
        /// <param name="sp">坐标</param>
        /// <param name="offSet">位移</param>
        public static PointF TranslatePoint(PointF sp, PointF offSet)
        {
            return new PointF(sp.X + offSet.X, sp.Y + offSet.Y);
        }
        /// <summary> 
        /// 根据坐标偏移获取点集
        /// </summary> 
        /// <param name="sourcePoints">源点集</param> 
        /// <param name="bais">偏移量</param> 
        /// <param name="flag">平移方向 0：左右 1：上下 其它为中心偏移</param> 
        public static PointF[] MirrorPoints(PointF[] sourcePoints, PointF bais, int flag)
        {
            // Reflects, not translates. flag 0 mirrors across the horizontal line y = bais.Y, flag
            // 1 across the vertical line x = bais.X, and any other value through the point bais.
            // Example: flag 1 with bais (50, 0) maps (70, 5) to (30, 5). A new array is returned.
            PointF[] tmp = new PointF[sourcePoints.Length];
            float x0 = bais.X;
            float y0 = bais.Y;
            for (int i = 0; i < sourcePoints.Length; i++)
            {
                float x1 = sourcePoints[i].X;
                float y1 = sourcePoints[i].Y;
                if (flag == 0)
                {
                    y1 = (2 * y0 - y1);
                }
                else if (flag == 1)
                {
                    x1 = (2 * x0 - x1);
                }
                else
                {
                    x1 = (2 * x0 - x1);
                    y1 = (2 * y0 - y1);
                }
                tmp[i] = new PointF(x1, y1);
            }
            return tmp;
        }
        /// <summary> 
        /// 根据对称和角度计算旋转后点集
        /// </summary> 
        /// <param name="sourcePoints">原坐标</param> 
        /// <param name="center">旋转中心点</param> 
        /// <param name="angle">以弧度为单位的角度值，逆时针为正</param> 
        public static PointF[] RotatePoints(PointF[] sourcePoints, PointF center, float angle)
        {
            // Unlike TranslatePoints, this overwrites the passed array in place and returns that
            // same array.
            for (int i = 0; i < sourcePoints.Length; i++)
            {
                sourcePoints[i] = RotatePoint(sourcePoints[i], center, angle);
            }
            return sourcePoints;
        }
        /// <summary> 
        /// 根据对称和角度计算旋转后点集
        /// </summary> 
        /// <param name="sourcePoint">原坐标</param> 
        /// <param name="center">旋转中心点</param> 
        /// <param name="angle">以弧度为单位的角度值，逆时针为正</param> 
        public static PointF RotatePoint(PointF sourcePoint, PointF center, float angle)
        {
            // Standard rotation about center. With screen coordinates, where y points down, a
            // positive angle turns clockwise on screen. Example: (10, 0) rotated about (0, 0) by
            // π/2 gives about (0, 10).
            float x = center.X + ((sourcePoint.X - center.X) * (float)Math.Cos(angle) - (sourcePoint.Y - center.Y) * (float)Math.Sin(angle));
            float y = center.Y + ((sourcePoint.X - center.X) * (float)Math.Sin(angle) + (sourcePoint.Y - center.Y) * (float)Math.Cos(angle));
            return new PointF(x, y);
        }
        /// <summary>
        /// 创建带圆角的矩形
        /// </summary>
        public static GraphicsPath CreateRoundedRectPath(float X, float Y, float Width, float Height, float ovalWidth, float ovalHeight)
        {
            GraphicsPath gp = new GraphicsPath();
            // ovalWidth and ovalHeight are corner radii, doubled into the arc box; a non-positive
            // radius gives a plain rectangle.
            if (ovalWidth <= 0.0F || ovalHeight <= 0.0F)
            {
                gp.AddRectangle(new RectangleF(X, Y, Width, Height));
                return gp;
            }
            float fDia1 = ovalWidth * 2;
            float fDia2 = ovalHeight * 2;
            RectangleF rr = new RectangleF(X, Y, fDia1, fDia2);
            // Corner arcs are added clockwise from the top-left, and GraphicsPath joins
            // consecutive arcs with straight edges. Example: (0, 0, 100, 50) with radii 10 uses
            // 20x20 arc boxes at (0,0), (80,0), (80,30) and (0,30).
            gp.AddArc(rr, 180, 90);   //左上角   
            rr.X = X + Width - fDia1;
            gp.AddArc(rr, 270, 90);  //右上角   
            rr.Y = Y + Height - fDia2;
            gp.AddArc(rr, 0, 90);   //右下角   
            rr.X = X;
            gp.AddArc(rr, 90, 90);  //左下角   
            gp.CloseFigure();
            return gp;
        }
        /// <summary>
        /// 创建带圆角的矩形
        /// </summary>
        public static GraphicsPath CreateRoundedRectangle(Rectangle rect, int radius, bool TopLeft = true, bool TopRight = true, bool BottomRight = true, bool BottomLeft = true)
        {
            int cDiameter = radius * 2;
            Size cSize = new Size(cDiameter, cDiameter);
            // The arc box is a square of twice the radius, starting at the top-left and moved
            // corner by corner below.
            Rectangle arc = new Rectangle(rect.Location, cSize);
            GraphicsPath path = new GraphicsPath();

            // Radius 0 yields a plain rectangle with no arcs.
            if (radius == 0)
            {
                path.AddRectangle(rect);
                return path;
            }

            // A disabled corner adds a zero-length line at the corner point, so the path still
            // passes through that sharp corner and the straight edges meet there.
            if (TopLeft) path.AddArc(arc, 180, 90);
            else path.AddLine(new Point(rect.Left, rect.Top), new Point(rect.Left, rect.Top));

            arc.X = rect.Right - cDiameter;
            if (TopRight) path.AddArc(arc, 270, 90);
            else path.AddLine(new Point(rect.Left + rect.Width, rect.Top), new Point(rect.Left + rect.Width, rect.Top));

            arc.Y = rect.Bottom - cDiameter;
            if (BottomRight) path.AddArc(arc, 0, 90);
            else path.AddLine(new Point(rect.Left + rect.Width, rect.Top + rect.Height), new Point(rect.Left + rect.Width, rect.Top + rect.Height));

            arc.X = rect.Left;
            if (BottomLeft) path.AddArc(arc, 90, 90);
            else path.AddLine(new Point(rect.Left, rect.Top + rect.Height), new Point(rect.Left, rect.Top + rect.Height));

            path.CloseFigure();
            return path;
        }
        /// <summary>
        /// 替换颜色
        /// </summary>
        public static Image RecolorImage(Image sourceImage, Color sourceColor, Color destinationColor)
        {
            // Single-colour form of RemapImageColors.
            return RemapImageColors(sourceImage, new[] { sourceColor }, new[] { destinationColor });
        }
        /// <summary>
        /// 替换颜色
        /// </summary>
        public static Image RemapImageColors(Image sourceImage, Color[] sourceColors, Color[] destinationColors)
        {
            // Only pixels whose colour matches a source colour exactly are replaced.
            // destinationColors is read at the same index, so it must be at least as long as
            // sourceColors.
            Bitmap destination = new Bitmap(sourceImage.Width, sourceImage.Height);
            Graphics g = Graphics.FromImage(destination);
            int count = sourceColors.Length;

            ColorMap[] clrMap = new ColorMap[sourceColors.Length];
            for (int i = 0; i < count; i++)
            {
                ColorMap colorMap = new ColorMap();
                colorMap.OldColor = sourceColors[i];
                colorMap.NewColor = destinationColors[i];
                clrMap[i] = colorMap;
            }
            ImageAttributes ia = new ImageAttributes();
            ia.SetRemapTable(clrMap);
            Rectangle rectangle = new Rectangle(0, 0, sourceImage.Width, sourceImage.Height);
            // Drawing the source through the remap table into a new bitmap applies the
            // replacements; the source is not changed.
            g.DrawImage(sourceImage, rectangle, 0, 0, rectangle.Width, rectangle.Height, GraphicsUnit.Pixel, ia);
            g.Dispose();
            ia.Dispose();
            return destination;
        }
        /// <summary>
        /// 判断两个颜色是否相等
        /// </summary>
        /// <param name="color1"></param>
        /// <param name="color2"></param>
        public static bool ColorsEqual(Color color1, Color color2)
        {
            // Compares only the ARGB channels. Color's own equality also compares names, so
            // Color.Red and Color.FromArgb(255, 0, 0) differ there but match here.
            return color1.R == color2.R && color1.G == color2.G && color1.B == color2.B && color1.A == color2.A;
        }
        /// <summary>
        /// 根据图片和文本自动生成头像
        /// </summary>
        /// <param name="faceText">文本</param>
        /// <param name="wh">图片大小</param>
        /// <param name="fontFaces">字体</param>
        /// <param name="foreColor">字体颜色</param>
        /// <param name="faceColor">头像背景颜色</param>
        /// <param name="faceBorder">头像是否带边框</param>
        /// <param name="borderColor">头像边框颜色</param>
        /// <param name="cutValue">圆角弧度</param>
        /// <param name="borderSize">边框粗细</param>
        public static Image CreateTextImage(string faceText, Size wh, Font fontFaces, Color foreColor, Color faceColor, bool faceBorder = false, int cutValue = 4, int borderSize = 2, Color? borderColor = null)
        {
            // Builds a wh-sized bitmap, fills the background, optionally draws a rounded border,
            // and centres faceText over it.
            Bitmap myBitmap = new Bitmap(wh.Width, wh.Height);//创建Bitmap位图
            Graphics gBitmap = Graphics.FromImage(myBitmap);//Bitmap新建Graphic画布

            // The rectangle is one pixel smaller than the bitmap in each direction, so its right
            // and bottom edges stay inside the bitmap.
            Rectangle b_rec = new Rectangle(0, 0, wh.Width - 1, wh.Height - 1);//图片位置
            SolidBrush whiteBrush = new SolidBrush(faceColor);

            if (faceBorder)
            {
                Color newBorderColor = borderColor ?? Color.DarkOrange;
                GraphicsPath radiusRectangle = CreateRoundedRectangle(b_rec, cutValue, true, true, true, true);
                Pen borderPen = new Pen(newBorderColor);//颜色和画笔宽度
                borderPen.Width = borderSize;//画笔宽度
                // Inset alignment keeps the border inside the path; the interior, inset by
                // borderSize, is then filled with the background colour. Example: 40x40 with
                // borderSize 2 fills (2, 2, 36, 36), and cutValue is the corner radius.
                borderPen.Alignment = PenAlignment.Inset;//画笔对齐方式
                gBitmap.DrawPath(borderPen, radiusRectangle);//画出当前边框
                borderPen.Dispose();

                Rectangle rect = new Rectangle(borderSize, borderSize, wh.Width - 2 * borderSize, wh.Height - 2 * borderSize);
                gBitmap.FillRectangle(whiteBrush, rect);
            }
            else
            {
                gBitmap.FillRectangle(whiteBrush, b_rec);
            }
            whiteBrush.Dispose();
            // TextRenderer centres the text both ways inside b_rec over a transparent background,
            // so the fill stays visible.
            TextRenderer.DrawText(gBitmap, faceText, fontFaces, b_rec, foreColor, Color.Transparent
                , TextFormatFlags.HorizontalCenter | TextFormatFlags.VerticalCenter);//写字
            gBitmap.Dispose();
            return myBitmap;
        }
        /// <summary>
        /// 获取星星的点集合
        /// </summary>
        /// <param name="r">半径</param>
        /// <param name="x">X偏移</param>
        /// <param name="y">Y偏移</param>
        /// <param name="n">几个角</param>
        /// <param name="f">初始偏移角度</param>
        public static List<PointF> CreatePolygonPoints(float r, float x, float y, int n, float f = 0)
        {
            // Returns 2n points: for each of n equal steps around a circle of radius r centred at
            // (x, y), the start and end of that step, beginning at f degrees, so shared vertices
            // appear twice. Example: n 4, r 10, centre (0, 0), f 0 gives (10,0)-(0,10),
            // (0,10)-(-10,0), (-10,0)-(0,-10), (0,-10)-(10,0), up to float rounding.
            List<PointF> list = new List<PointF>();
            //需要画一个360°的星星 , 且分成n份，那么每一份的度数
            float stepAngle = 360f / n;

            //设置自定义三角形的计算坐标默认角度
            float f1 = f;
            for (int i = 0; i < n; i++)
            {
                float q = Convert.ToSingle(f1 * Math.PI / 180);//起始点角度
                // The end angle is taken modulo 360, which yields the same point.
                float h = Convert.ToSingle(((f1 + stepAngle) % 360.0) * Math.PI / 180);//末尾点角度

                float x1 = r * Convert.ToSingle(Math.Cos(q)) + x;
                float y1 = r * Convert.ToSingle(Math.Sin(q)) + y;
                float x2 = r * Convert.ToSingle(Math.Cos(h)) + x;
                float y2 = r * Convert.ToSingle(Math.Sin(h)) + y;
                f1 = f1 + stepAngle;

                list.Add(new PointF(x1, y1));
                list.Add(new PointF(x2, y2));
            }
            return list;
        }
        /// <summary>
        /// 根据字体计算占据的大小
        /// </summary>
        public static SizeF MeasureStringSize(string text, Font font, int width = 0, int height = 0)
        {
            // A 2x2 scratch bitmap supplies a Graphics without needing a control.
            // GenericTypographic leaves out the default format's extra padding, and width and
            // height are then added as explicit padding.
            Bitmap bitmap = new Bitmap(2, 2);
            Graphics graphics = Graphics.FromImage(bitmap);
            SizeF sizeF = graphics.MeasureString(text, font, new PointF(0, 0), StringFormat.GenericTypographic);
            sizeF = new SizeF(sizeF.Width + width, sizeF.Height + height);
            graphics.Dispose();
            bitmap.Dispose();
            return sizeF;

        }
        #endregion
        #endregion
        #endregion
        #region 私有字段
        /// <summary>
        /// Default pen colour for the DrawStyled methods and default brush colour for
        /// FillStyledRectangle and DrawColoredText; nothing in this class reassigns them.
        /// </summary>
        private static Color lineColor = Color.Black;
        private static Color fromColor = Color.Black;
        #endregion
        #region SVG解析
        static string[] SplitSvgNumbers(string svg)
        {
            // Tokens are split on commas and spaces, with empty entries dropped.
            string[] arry = svg.Split(new char[] { ',', ' ' }, StringSplitOptions.RemoveEmptyEntries);//以,分割

            List<string> list = new List<string>();
            Regex re = new Regex(StringTable.GetString50());
            foreach (string num in arry)
            {
                if (num.Length == 0) continue;
                // Tokens matching the StringTable pattern are split on '.' and rebuilt: for parts
                // a, b and c the output is a + S + b followed by S + c, where S is
                // StringTable.GetString51(). Other tokens pass through unchanged.
                if (re.IsMatch(num))
                {
                    string[] _array = num.Split('.');
                    for (int j = 1; j < _array.Length; j++)
                    {
                        if (j == 1)
                        {
                            list.Add(_array[0] + StringTable.GetString51() + _array[1]);
                        }
                        else
                        {
                            list.Add(StringTable.GetString51() + _array[j]);
                        }
                    }
                }
                else
                {
                    list.Add(num);
                }
            }
            return list.ToArray();
        }
        static int GetCommandArgCount(string cmd)
        {
            // Number of arguments for one use of each command, as in SVG path data,
            // case-insensitive: M, L and T take a coordinate pair, H and V one value, Q and S
            // four, C six, A seven, Z none. Unknown commands count 0.
            switch (cmd.ToLower())
            {
                case "m": return 2;
                case "z": return 0;
                case "l": return 2;
                case "h": return 1;
                case "v": return 1;
                case "q": return 4;
                case "c": return 6;
                case "s": return 4;
                case "t": return 2;
                case "a": return 7;
                default: return 0;
            }
        }
        private static List<KeyValuePair<string, float[]>> SplitCommand(string cmd, List<float> list)
        {
            List<KeyValuePair<string, float[]>> listFloat = new List<KeyValuePair<string, float[]>>();

            // len is the group size for one repetition of the command; isUpper records whether cmd
            // is upper case.
            int len = GetCommandArgCount(cmd);//控制长度
            int iLen = list.Count;
            bool isUpper = !char.IsLower(cmd[0]);

            // For the command named by StringTable.GetString52(), when more than one group is
            // present, the first len values stay with the original command. The rest are regrouped
            // in pairs under a replacement command chosen by case: GetString54 if upper,
            // GetString53 if lower.
            if (cmd.ToLower().Equals(StringTable.GetString52()) && iLen > len)
            {
                listFloat.Add(new KeyValuePair<string, float[]>(cmd, list.GetRange(0, len).ToArray()));
                list = list.GetRange(len, iLen - len);

                cmd = (isUpper ? StringTable.GetString54() : StringTable.GetString53());
                iLen = list.Count;

                len = 2;
            }

            // Values are cut into whole groups of len, and any remainder is dropped. Example: L
            // with 6 values gives three L entries of 2 values each; with 5 values it gives two
            // entries and ignores the last value.
            int count = iLen / len;
            for (int i = 0; i < count; i++)
            {
                float[] array = list.GetRange(i * len, len).ToArray();
                listFloat.Add(new KeyValuePair<string, float[]>(cmd, array));
            }
            return listFloat;
        }
        /// <summary>
        /// 从SVG的PATH获取一个GraphicsPath
        /// </summary>
        public static GraphicsPath ParseSvgPath(string path)
        {
            List<KeyValuePair<string, float[]>> listFloat = new List<KeyValuePair<string, float[]>>();

            //简单解析
            //获取指令和参数---铺平数据
            Regex reg_cmd = new Regex(StringTable.GetString55(), RegexOptions.IgnoreCase);
            MatchCollection match_cmd = reg_cmd.Matches(path.Replace(StringTable.GetString56(), StringTable.GetString57()));
            foreach (Match item in match_cmd)
            {
                // Each regex match gives the command letter in group 1 and its raw argument text
                // in group 2.
                string cmd = item.Groups[1].Value;//指令
                string valuteText = item.Groups[2].Value.Trim();//相应的参数
                // A command without argument text, such as a closepath, becomes one entry with an
                // empty array.
                if (valuteText.Length == 0)
                {
                    listFloat.Add(new KeyValuePair<string, float[]>(cmd, new float[] { }));
                    continue;
                }

                List<float> floatdate = new List<float>();
                // If any number fails to convert, the raw text is shown in a message box and an
                // empty list is used instead, so a command that needs arguments contributes no
                // entries.
                try
                {
                    floatdate = SplitSvgNumbers(valuteText).Select(x => Convert.ToSingle(x)).ToList();
                }
                catch (Exception)
                {
                    MessageBox.Show(valuteText);
                }
                listFloat.AddRange(SplitCommand(cmd, floatdate));
            }

            //创建绘图路径
            GraphicsPath gp = new GraphicsPath();
            // curX and curY are the current point, and offsetX and offsetY are the start of the
            // current subpath, restored by Z. ctrlX2 and ctrlY2 keep the last second control point
            // for S and T reflection.
            float curX = 0;
            float curY = 0;
            float offsetX = 0;
            float offsetY = 0;

            float x1 = 0;
            float y1 = 0;
            float x2 = 0;
            float y2 = 0;

            float ctrlX1 = 0;
            float ctrlY1 = 0;
            float ctrlX2 = 0;
            float ctrlY2 = 0;

            foreach (KeyValuePair<string, float[]> item in listFloat)
            {
                string Cmd = item.Key;
                float[] floatList = item.Value;
                // Upper-case commands use absolute coordinates; lower-case ones add the current
                // point to every coordinate.
                switch (Cmd)
                {
                    // Moveto only sets the current point and the subpath start; nothing is added
                    // to the path.
                    case "M":
                        offsetX = floatList[0];
                        offsetY = floatList[1];

                        curX = offsetX;
                        curY = offsetY;

                        break;
                    case "m":

                        offsetX = floatList[0] + curX;
                        offsetY = floatList[1] + curY;

                        curX = offsetX;
                        curY = offsetY;

                        break;
                    case "Z":
                        // Closing the figure returns the current point to the subpath start, so a
                        // following relative command is measured from there.
                        gp.CloseFigure();
                        curX = offsetX;
                        curY = offsetY;
                        break;
                    case "z":
                        gp.CloseFigure();
                        curX = offsetX;
                        curY = offsetY;
                        break;
                    case "L":
                        x2 = floatList[0];
                        y2 = floatList[1];
                        gp.AddLine(curX, curY, x2, y2);
                        curX = x2;
                        curY = y2;
                        break;
                    case "l":
                        x2 = floatList[0] + curX;
                        y2 = floatList[1] + curY;
                        gp.AddLine(curX, curY, x2, y2);
                        curX = x2;
                        curY = y2;
                        break;
                    case "H":
                        x2 = floatList[0];
                        gp.AddLine(curX, curY, x2, curY);
                        curX = x2;
                        break;
                    case "h":
                        x2 = floatList[0] + curX;
                        gp.AddLine(curX, curY, x2, curY);
                        curX = x2;
                        break;
                    case "V":
                        y2 = floatList[0];
                        gp.AddLine(curX, curY, curX, y2);
                        curY = y2;
                        break;
                    case "v":
                        y2 = floatList[0] + curY;
                        gp.AddLine(curX, curY, curX, y2);
                        curY = y2;
                        break;
                    case "Q":
                        ctrlX1 = floatList[0];
                        ctrlY1 = floatList[1];

                        x2 = floatList[2];
                        y2 = floatList[3];

                        // The quadratic curve goes to AddBeziers as a cubic whose two control
                        // points are both the quadratic control point.
                        List<PointF> points = new List<PointF>();
                        points.Add(new PointF(curX, curY));
                        points.Add(new PointF(ctrlX1, ctrlY1));
                        points.Add(new PointF(ctrlX1, ctrlY1));
                        points.Add(new PointF(x2, y2));
                        gp.AddBeziers(points.ToArray());

                        curX = x2;
                        curY = y2;

                        break;
                    case "q":
                        ctrlX1 = floatList[0] + curX;
                        ctrlY1 = floatList[1] + curY;
                        x2 = floatList[2] + curX;
                        y2 = floatList[3] + curY;

                        points = new List<PointF>();
                        points.Add(new PointF(curX, curY));
                        points.Add(new PointF(ctrlX1, ctrlY1));
                        points.Add(new PointF(ctrlX1, ctrlY1));
                        points.Add(new PointF(x2, y2));
                        gp.AddBeziers(points.ToArray());

                        curX = x2;
                        curY = y2;

                        break;
                    case "C":

                        ctrlX1 = floatList[0];
                        ctrlY1 = floatList[1];
                        ctrlX2 = floatList[2];
                        ctrlY2 = floatList[3];
                        x2 = floatList[4];
                        y2 = floatList[5];

                        points = new List<PointF>();
                        points.Add(new PointF(curX, curY));
                        points.Add(new PointF(ctrlX1, ctrlY1));
                        points.Add(new PointF(ctrlX2, ctrlY2));
                        points.Add(new PointF(x2, y2));
                        gp.AddBeziers(points.ToArray());

                        curX = x2;
                        curY = y2;

                        break;
                    case "c":
                        ctrlX1 = floatList[0] + curX;
                        ctrlY1 = floatList[1] + curY;
                        ctrlX2 = floatList[2] + curX;
                        ctrlY2 = floatList[3] + curY;
                        x2 = floatList[4] + curX;
                        y2 = floatList[5] + curY;

                        points = new List<PointF>();
                        points.Add(new PointF(curX, curY));
                        points.Add(new PointF(ctrlX1, ctrlY1));
                        points.Add(new PointF(ctrlX2, ctrlY2));
                        points.Add(new PointF(x2, y2));
                        gp.AddBeziers(points.ToArray());

                        curX = x2;
                        curY = y2;
                        break;
                    case "S":

                        // The first control point is the previous second control point reflected
                        // about the current point. Example: current point (10, 10) and previous
                        // control (5, 0) give (15, 20).
                        ctrlX1 = curX * 2 - ctrlX2;
                        ctrlY1 = curY * 2 - ctrlY2;

                        ctrlX2 = floatList[0];
                        ctrlY2 = floatList[1];
                        x2 = floatList[2];
                        y2 = floatList[3];

                        points = new List<PointF>();
                        points.Add(new PointF(curX, curY));
                        points.Add(new PointF(ctrlX1, ctrlY1));
                        points.Add(new PointF(ctrlX2, ctrlY2));
                        points.Add(new PointF(x2, y2));
                        gp.AddBeziers(points.ToArray());

                        curX = x2;
                        curY = y2;
                        break;
                    case "s":

                        ctrlX1 = curX * 2 - ctrlX2;
                        ctrlY1 = curY * 2 - ctrlY2;

                        ctrlX2 = floatList[0] + curX;
                        ctrlY2 = floatList[1] + curY;
                        x2 = floatList[2] + curX;
                        y2 = floatList[3] + curY;

                        points = new List<PointF>();
                        points.Add(new PointF(curX, curY));
                        points.Add(new PointF(ctrlX1, ctrlY1));
                        points.Add(new PointF(ctrlX2, ctrlY2));
                        points.Add(new PointF(x2, y2));
                        gp.AddBeziers(points.ToArray());

                        curX = x2;
                        curY = y2;
                        break;
                    case "T":

                        // The reflected point serves as both control points and is stored in
                        // ctrlX2 and ctrlY2, so a chain of T commands keeps reflecting from it.
                        ctrlX1 = curX * 2 - ctrlX2;
                        ctrlY1 = curY * 2 - ctrlY2;

                        ctrlX2 = ctrlX1;
                        ctrlY2 = ctrlY1;
                        x2 = floatList[0];
                        y2 = floatList[1];

                        points = new List<PointF>();
                        points.Add(new PointF(curX, curY));
                        points.Add(new PointF(ctrlX1, ctrlY1));
                        points.Add(new PointF(ctrlX2, ctrlY2));
                        points.Add(new PointF(x2, y2));
                        gp.AddBeziers(points.ToArray());

                        curX = x2;
                        curY = y2;
                        break;
                    case "t":

                        ctrlX1 = curX * 2 - ctrlX2;
                        ctrlY1 = curY * 2 - ctrlY2;

                        ctrlX2 = ctrlX1;
                        ctrlY2 = ctrlY1;
                        x2 = floatList[0] + curX;
                        y2 = floatList[1] + curY;

                        points = new List<PointF>();
                        points.Add(new PointF(curX, curY));
                        points.Add(new PointF(ctrlX1, ctrlY1));
                        points.Add(new PointF(ctrlX2, ctrlY2));
                        points.Add(new PointF(x2, y2));
                        gp.AddBeziers(points.ToArray());

                        curX = x2;
                        curY = y2;
                        break;
                    case "A":
                        // Arguments 0 to 4 follow SVG arc order (x and y radii, x-axis rotation,
                        // large-arc flag, sweep flag) and go to SvgPath.DrawArcHelper together
                        // with the start and end points.
                        x2 = floatList[5];
                        y2 = floatList[6];
                        App.Controls.SvgPath.DrawArcHelper(gp, curX, curY, x2, y2, floatList[0], floatList[1], floatList[2], floatList[3], floatList[4]);
                        curX = x2;
                        curY = y2;
                        break;
                    case "a":
                        // In the relative form only the end point is offset; the radii, rotation
                        // and flags are used as given.
                        x2 = floatList[5] + curX;
                        y2 = floatList[6] + curY;
                        App.Controls.SvgPath.DrawArcHelper(gp, curX, curY, x2, y2, floatList[0], floatList[1], floatList[2], floatList[3], floatList[4]);
                        curX = x2;
                        curY = y2;
                        break;
                }
            }
            return gp;
        }
        #endregion
        #region base64字符串
        /// <summary>
        /// 图片转png格式base64
        /// </summary>
        public static string ToBase64Png(Image image)
        {
            // The image is encoded as PNG into memory and then disposed, so the caller must not
            // use it after this call. The base64 text fills placeholder 0 of the StringTable
            // format.
            MemoryStream stream = new MemoryStream();
            image.Save(stream, ImageFormat.Png);
            string base64 = Convert.ToBase64String(stream.ToArray());
            image.Dispose();
            stream.Dispose();
            return string.Format(StringTable.GetString58(), base64);
        }

        #endregion
        #region 字段
        /// <summary>
        /// 图片文件对话框的过滤器
        /// </summary>
        public static string DefaultDialogFilter = StringTable.GetString59();
        /// <summary>
        /// 支持的图片扩展名
        /// </summary>
        static string[] imageExts = new string[] { StringTable.GetString60(), StringTable.GetString61(), StringTable.GetString62(), StringTable.GetString63(), StringTable.GetString64() };
        #endregion
    }
}
