/*
 * Frame-by-frame image transitions shown in a PictureBox. PictureTransition resizes the start and
 * end images to the box, and Start passes them, with the frame count Duration / PERIOD, to a
 * TransitionBase effect. A WinForms timer then calls the effect's Step once per frame, until
 * Finish leaves the end image displayed, resets the effect and raises endSlide. TransitionBase
 * keeps the frame counter and elapsed time and supplies formulas for decelerating motion. Each
 * subclass overrides Initialize to precompute geometry and Step to draw the current frame into the
 * box, replacing the image it drew on the previous frame.
 */
using System;
using System.Windows.Forms;
using System.Drawing;
using Controls;

namespace Controls
{
    public class PictureTransition
    {
        private PictureBox _pic;

        private Image _imgInitial;
        private Image _imgTarget;
        private bool _bOrg;
        private Timer _timer = null;

        public int Duration = 200; //总时间，ms
        private const int PERIOD = 20; //周期 需要整出20的整数
        private int _counter = 0;
        private int _periodCount;

        private EventHandler _endSlide;

        public int FirstTickInterval; //开始时间/

        public bool IsCompleted => isCompleted;
        private bool isCompleted = false;

        private TransitionBase _ImageSlideEffect;

        public PictureTransition(
            PictureBox pic, Image imgInitial, Image imgTarget, TransitionBase imageSlideEffect,
            EventHandler endSlide = null, bool bOrg = false)
        {
            _pic = pic;
            // Both images are replaced by copies sized to the box, so every effect works in box
            // coordinates.
            imgInitial = ImageExtensions.ResizeImage(imgInitial, pic.Size, false);
            imgTarget = ImageExtensions.ResizeImage(imgTarget, pic.Size, false);
            _imgInitial = imgInitial;
            _imgTarget = imgTarget;
            // bOrg decides whether Finish disposes the images the box still holds when the
            // transition ends.
            _bOrg = bOrg;
            _endSlide = endSlide;
            _ImageSlideEffect = imageSlideEffect;

            _timer = new Timer();
            _timer.Tick += Animation;
            _timer.Interval = PERIOD;
        }

        private void Animation(object sender, EventArgs e)
        {
            // A custom first delay applies to the first tick only; later ticks come every PERIOD
            // ms.
            if (FirstTickInterval > 0)
            {
                _timer.Interval = PERIOD;
                FirstTickInterval = 0;
            }
            _counter++;
            // The timer is disabled while stepping so a slow frame cannot overlap the next tick,
            // and it is re-enabled below only while frames remain.
            _timer.Enabled = false;

            _ImageSlideEffect.Step();

            if (_counter >= _periodCount)
            {
                Finish();
            }
            else
            {
                _timer.Enabled = true;
            }
        }

        public void Start()
        {
            _timer.Interval = (FirstTickInterval > 0) ? FirstTickInterval : PERIOD;

            // Example: Duration 200 gives 10 frames. A Duration below PERIOD gives 0 frames, so
            // the first tick already calls Finish.
            _periodCount = Duration / PERIOD;

            _ImageSlideEffect.Initialize(_pic, _imgInitial, _imgTarget, _periodCount, PERIOD, Duration);
            _timer.Enabled = true;
        }

        public void Finish()
        {
            _timer.Enabled = false;
            _timer.Dispose();
            _timer = null;
            _counter = 0;

            // With bOrg set, the image and background that the box holds from the effect's last
            // frame are disposed before the end image replaces them.
            if (_bOrg && _pic.Image != null) _pic.Image.Dispose();
            if (_bOrg && _pic.BackgroundImage != null)
            {
                _pic.BackgroundImage.Dispose();
                _pic.BackgroundImage = null;
            }

            _imgInitial.Dispose();
            _pic.Image = _imgTarget;// 使Image与下面的Dispose没有联系，免得Image被Dispose掉了。
            _ImageSlideEffect.Reset();
            if (_endSlide != null)
                _endSlide(_pic, null);

            System.GC.Collect();
            System.GC.WaitForPendingFinalizers();
            // IsCompleted turns true only after the callback and the collection have run.
            isCompleted = true;
        }

        public void Pause()
        {
            // After Finish the timer is null, so Pause and Resume do nothing.
            if (_timer == null)
                return;
            _timer.Enabled = false;
        }

        public void Resume()
        {
            if (_timer == null)
                return;
            _timer.Enabled = true;
        }
    }

    /// <summary>
    /// Shared frame state for effects. Initialize stores the images, frame count, frame interval
    /// and total duration. Step advances frame, and elapsed by one interval, until frame reaches
    /// totalFrames; after that, further calls change nothing.
    /// </summary>
    public class TransitionBase
    {
        public enum SlidePath
        {
            Vertical, //垂直
            Horizontal, //水平
            Diagonal, //对角，倾斜
        }

        protected PictureBox picture;
        protected Image startImage;
        protected Image endImage;

        protected int totalFrames;
        protected int frame;

        protected int duration;
        protected int elapsed = 0;
        protected int frameInterval;

        protected Image buffer;

        protected int direction;

        public void SetDirection(int direct)
        {
            // Any negative value becomes -1, and anything else, zero included, becomes +1. Effects
            // multiply distances by it or test its sign.
            direction = (direct < 0) ? -1 : 1;
        }

        public TransitionBase(int direct)
        {
            SetDirection(direct);
        }

        public virtual void Initialize(PictureBox pic, Image imgInitial, Image imgTarget,
           int periodCount, int period, int periodDuration)
        {
            picture = pic;
            startImage = imgInitial;
            endImage = imgTarget;
            totalFrames = periodCount;
            frameInterval = period;
            duration = periodDuration;
            elapsed = 0;
            frame = 0;
        }

        public bool IsFinished()
        {
            return frame >= totalFrames;
        }

        /// <summary>
        /// Overrides call this first, so frame and elapsed already describe the frame being drawn.
        /// The last frame has elapsed equal to totalFrames × frameInterval, e.g. 10 × 20 = 200 ms.
        /// </summary>
        public virtual void Step()
        {
            if (IsFinished()) return;
            frame++;
            elapsed += frameInterval;
        }

        /// <summary>
        /// Combined with v0 from ComputeVelocity, this gives uniform deceleration that comes to
        /// rest exactly at totalTime: a = -2D/T². For D 90 and 200 ms, T is 0.2 s and a is -4500
        /// per second squared.
        /// </summary>
        public static double ComputeAcceleration(double totalDistance, double totalTime, bool bms = true)
        {
            //total distance and total time
            if (bms) totalTime /= 1000;
            return -2 * totalDistance / System.Math.Pow(totalTime, 2);
        }

        /// <summary>
        /// v0 = 2D/T, twice the mean speed, so that slowing to rest at T covers exactly D. Example:
        /// 90 over 0.2 s gives 900 per second.
        /// </summary>
        public static double ComputeVelocity(double totalDistance, double totalTime, bool bms = true)
        {
            if (bms) totalTime /= 1000;
            return 2 * totalDistance / totalTime;
        }

        /// <summary>
        /// s = v0·t + ½·a·t², clamped at 0; bms means the time is in ms and is converted to seconds
        /// first. With the values above, t 0.1 s gives 90 − 22.5 = 67.5, and t 0.2 s gives 180 − 90
        /// = 90, the full distance.
        /// </summary>
        public static double ComputeDisplacement(double initialSpeed, double acceleration, double currTime, bool bms = true)
        {
            if (bms) currTime /= 1000;
            return System.Math.Max(0, initialSpeed * currTime + 0.5 * acceleration * currTime * currTime);
        }

        /// <summary>
        /// Rewinds the counters and disposes the last frame buffer. PictureTransition calls it in
        /// Finish after the end image has been put into the box.
        /// </summary>
        public void Reset()
        {
            elapsed = 0;
            frame = 0;
            if(buffer != null)
                buffer.Dispose();
        }

        /// <summary>
        /// Only disposes; the property still references the disposed image, so callers assign a new
        /// image right after.
        /// </summary>
        protected void DisposeImage()
        {
            if (picture.Image != null) picture.Image.Dispose();
        }

        protected void DisposeBackground()
        {
            if (picture.BackgroundImage != null) picture.BackgroundImage.Dispose();
        }
    }
}

namespace App.Controls
{
    /// <summary>
    /// Rotates the start image away over the end image through 90 degrees in total, slowing as it
    /// goes. direction sets the sign of the angle.
    /// </summary>
    public class RotationEffect : TransitionBase
    {
        private double _acceleration;
        private double v0;
        private double _totalDistance = 90; // 初始化

        public RotationEffect(int direct) : base(direct)
        {
        }

        public override void Initialize(PictureBox pic, Image imgInitial, Image imgTarget,
            int periodCount, int period, int periodDuration)
        {
            base.Initialize(pic, imgInitial, imgTarget, periodCount, period, periodDuration);

            //初速度，加速度
            v0 = ComputeVelocity(_totalDistance, (double)periodDuration);

            // Deriving both values from _totalDistance and the duration in ms makes the angle
            // reach exactly 90 at the last frame.
            _acceleration = ComputeAcceleration(_totalDistance, (double)periodDuration);
        }

        private double IntevalCurrentLength()
        {
            return ComputeDisplacement(v0, _acceleration, elapsed);
        }

        public override void Step()
        {
            base.Step();

            // Signed angle for this frame; example: halfway through a 200 ms run with direction +1
            // it is 67.5.
            double Length = direction * IntevalCurrentLength();

            // On later frames the previous buffer, which is also the box image, is released before
            // the new one is built.
            if (buffer != null)
            {
                buffer.Dispose();
                picture.Image.Dispose();
            }
            // Each frame starts from a fresh copy of the end image, so the rotated start image is
            // drawn over a clean background.
            buffer = endImage.Clone() as Image;
            Graphics g = Graphics.FromImage(buffer);
            
            ImageExtensions.DrawRotatedImage(g, startImage, (float)Length, new Point(0, 0));
            
            picture.Image = buffer;
            g.Dispose();

        }

    }

    /// <summary>
    /// Each frame has ImageExtensions compose the start and end images around a slanted edge. The
    /// edge has moved frame × _lengthPerImg pixels, at an angle solved once in Initialize.
    /// </summary>
    public class CurlEffect : TransitionBase
    {
        private float _lengthPerImg;
        private float _width;

        private float _tanalpha;

        private bool _bf;

        private Color _color = Color.Gray;

        public CurlEffect(int direct, bool b = false, Color? color = null) : base(direct)
        {
            _color = color ?? _color;
            _bf = b;
        }

        public override void Initialize(PictureBox pic, Image imgInitial, Image imgTarget,
            int periodCount, int period, int periodDuration)
        {
            base.Initialize(pic, imgInitial, imgTarget, periodCount, period, periodDuration);
            // b true lets the edge travel the full image width; otherwise it travels half.
            _width = (float)((_bf) ? endImage.Width : endImage.Width / 2.0f);
            // Dividing by totalFrames + 1 keeps the last frame short of the full width. Example:
            // width 400 and 10 frames give about 36.4 px per frame and 363.6 px at the end.
            _lengthPerImg = _width / (totalFrames + 1);
            _tanalpha = GetAngle();
        }

        /// <summary>
        /// Newton's method on f(N) = N − π/4 − (π/4)·h/(w·tan N), with derivative 1 +
        /// (π/4)·h/(w·sin²N). It starts at π/4 + 0.1 and stops after 30 iterations or once a step
        /// is under 1e-4. The root is returned in degrees, and that is what _tanalpha holds.
        /// </summary>
        private float GetAngle()
        {
            float width = _width;
            float height = endImage.Height;
            double tolerance = 1e-4;
            float N0 = (float)System.Math.PI / 4;
            float N1 = N0 + (float)0.1;
            int N = 30;
            int i = 0;

            while (i < N)
            {
                i++;
                float f = N1 - N0 - N0 * height / (width * (float)System.Math.Tan(N1));
                float df = 1 + N0 * height / (width * (float)System.Math.Pow(System.Math.Sin(N1), 2));
                float next = N1 - f / df;
                float tese = N1 - next;
                N1 = next;
                if (System.Math.Abs(tese) < tolerance)
                    break;
            }
            return (N1 * 180 / (float)System.Math.PI);
        }

        public override void Step()
        {
            base.Step();
            float LengthPerDiv = frame * _lengthPerImg;

            // The previous frame is disposed before the next is assigned; on the first frame this
            // disposes whatever image the box held.
            if (picture.Image != null) picture.Image.Dispose();

            // _bf picks the variant drawn with _color. A direction below zero is passed as a flag
            // to either helper.
            if (_bf)
            {
                picture.Image = ImageExtensions.ApplySlantedTexture(startImage, endImage, _color, LengthPerDiv,
                    _width, _tanalpha, direction < 0);
            }
            else
            {
                picture.Image = ImageExtensions.ApplyMirroredSlant(startImage, endImage, LengthPerDiv, 
                    _width, _tanalpha, direction < 0);
            }
        }
    }

    /// <summary>
    /// Zooms between the images: the start image shrinks toward the centre while the end image
    /// grows from a small size. direction picks which image is in the foreground, and _bf whether
    /// the background image also scales.
    /// </summary>
    public class ZoomEffect : TransitionBase
    {
        private int _startWidth;
        private int _startHeight;

        private bool _bf;

        private int _margin = 10;
        private int _stepWidth = 10;
        private int _stepHeight = 10;

        public ZoomEffect(int direct, bool bf = false) : base(direct)
        {
            _bf = bf;
        }

        public override void Initialize(PictureBox pic, Image imgInitial, Image imgTarget,
            int periodCount, int period, int periodDuration)
        {
            base.Initialize(pic, imgInitial, imgTarget, periodCount, period, periodDuration);
            int width = pic.Width;
            int height = pic.Height;
            // if wider than high
            if (width > height)
            {
                _stepHeight = (height - _margin) / periodCount;
                _stepWidth = width * _stepHeight / height;
                _startHeight = _margin;
                _startWidth = width * _startHeight / height;
            } else // if higher than wide
            {
                _stepWidth = (width - _margin) / periodCount;
                _stepHeight = height * _stepWidth / width;
                _startWidth = _margin;
                _startHeight = height * _startWidth / width;
            }

            // Centred modes make the shrinking and growing frames scale around the middle of the
            // box.
            pic.SizeMode = PictureBoxSizeMode.CenterImage;
            pic.BackgroundImageLayout = ImageLayout.Center;
            // if go in
            if (direction >= 0)
            {
                pic.BackgroundImage = endImage.Clone() as Image;
            }
            else // if go out
            {
                pic.BackgroundImage = startImage.Clone() as Image;
            }
        }

        public override void Step()
        {
            base.Step();
            // Sizes for this frame. With the example above, frame 10 gives a grown 393×300 and,
            // for a 400×300 start image, a shrunk 20×10.
            int shrinkWidth = startImage.Width - _stepWidth * frame;
            int shrinkHeight = startImage.Height - _stepHeight * frame;

            int growWidth = _startWidth + _stepWidth * frame;
            int growHeight = _startHeight + _stepHeight * frame;

            DisposeImage();

            // Going in, the start image shrinks in the foreground over the end image. With _bf,
            // the background is replaced each frame by a growing end image.
            if (direction >= 0)
            {
                picture.Image = ImageExtensions.ResizeImage(startImage,
                    new Size(shrinkWidth, shrinkHeight), true);
                
                if (_bf)
                {
                    DisposeBackground();
                    picture.BackgroundImage = ImageExtensions.ResizeImage(endImage,
                        new Size(growWidth, growHeight), true);
                }
            }
            else
            {

                // Going out, the end image grows in the foreground over the start image. With _bf,
                // the start image also shrinks behind it.
                picture.Image = ImageExtensions.ResizeImage(endImage, new Size(growWidth, growHeight), true);

                if (_bf)
                {
                    DisposeBackground();
                    picture.BackgroundImage = ImageExtensions.ResizeImage(startImage,
                        new Size(shrinkWidth, shrinkHeight), true);
                }
            }
        }
    }

    /// <summary>
    /// Slides the images along a vertical, horizontal or diagonal path, with the same slowing
    /// motion as the rotation, over the box height, width or diagonal. bFarOut makes both images
    /// move together instead of one sliding over a still one.
    /// </summary>
    public class SlideEffect : TransitionBase
    {
        private double accelerateDirection;
        private double deltaSpeed;
        private SlidePath slidePath;
        private bool bFarOut;
        private double photoDistance;
        private double sinTheta;
        private double cosTheta;

        public SlideEffect(int direct, SlidePath imageSlidePath, bool bf=false) : base(direct)
        {
            slidePath = imageSlidePath;
            bFarOut = bf;
        }
        private double totalDistance = 90;
        public override void Initialize(PictureBox pic, Image imgInitial, Image imgTarget,
            int periodCount, int period, int periodDuration)
        {
            base.Initialize(pic, imgInitial, imgTarget, periodCount, period, periodDuration);
            int width = pic.Width;
            int height = pic.Height;
            // The distance is the full extent along the path; for a 400×300 box that is 300
            // vertically, 400 horizontally or 500 diagonally.
            if (slidePath == SlidePath.Vertical)
                totalDistance = height;
            else if (slidePath == SlidePath.Horizontal)
                totalDistance = width;
            else
                totalDistance = Math.Sqrt(width * width + height * height);
            deltaSpeed = ComputeVelocity(totalDistance, (double)periodDuration);
            accelerateDirection = ComputeAcceleration(totalDistance, (double)periodDuration);
            
            // The diagonal's angle from the vertical. Its sine and cosine split a diagonal
            // displacement into x and y; example: 250 along a 400×300 diagonal gives (200, 150).
            photoDistance = System.Math.Atan((double)width / (double)height);
            sinTheta = System.Math.Sin(photoDistance);
            cosTheta = System.Math.Cos(photoDistance);
        }

        private double IntevalCurrentLength()
        {
            return ComputeDisplacement(deltaSpeed, accelerateDirection, elapsed);
        }

        public override void Step()
        {
            base.Step();
            
            // Signed, so that direction −1 moves images up or left.
            double Length = direction * IntevalCurrentLength();
            if(buffer != null)
                buffer.Dispose();
            // A fresh bitmap is made per frame; the previous one, which the box still shows, is
            // disposed first.
            buffer = new Bitmap(startImage.Width, startImage.Height);
            Graphics g = Graphics.FromImage(buffer);
            Point location1 = new Point(0, 0);
            Point location2 = new Point(0, 0);
            Size size = new Size(startImage.Width, startImage.Height);
            if (slidePath == SlidePath.Vertical)
            {
                // Positive direction: the start image moves away by Length. With bFarOut the end
                // image follows one full distance behind it; otherwise it stays at the origin
                // underneath.
                if (direction >= 0)
                {
                    location1 = new Point(0, (int)Length);
                    if (bFarOut) location2 = new Point(0, (int)Length - (int)totalDistance);
                }
                else
                {
                    // Negative direction: the end image starts one full distance away and reaches
                    // the origin at the last frame, when Length equals −totalDistance. With
                    // bFarOut the start image moves out ahead of it.
                    location2 = new Point(0, (int)totalDistance + (int)Length);
                    if (bFarOut) location1 = new Point(0, (int)Length);
                }
            }
            else if (slidePath == SlidePath.Horizontal)
            {
                if (direction >= 0)
                {
                    location1 = new Point((int)Length, 0);
                    if (bFarOut) location2 = new Point((int)Length - (int)totalDistance, 0);
                }
                else
                {
                    location2 = new Point((int)totalDistance + (int)Length, 0);
                    if (bFarOut) location1 = new Point((int)Length, 0);
                }
            }
            else
            {
                if (!(direction >= 0))
                {
                    var x0 = totalDistance + Length;
                    location2 = new Point(
                        (int)(x0 * sinTheta), (int)(x0 * cosTheta));
                    if (bFarOut)
                    {
                        location1 = new Point((int)(Length * sinTheta), (int)(Length * cosTheta));
                    }
                }
                else
                {
                    location1 = new Point(
                        (int)(Length * sinTheta), (int)(Length * cosTheta));
                    if (bFarOut)
                    {
                        var x1 = Length - totalDistance;
                        location2 = new Point(
                        (int)(x1 * sinTheta), (int)(x1 * cosTheta));
                    }
                }
            }

            Rectangle destRect1 = new Rectangle(location1, size);
            Rectangle destRect2 = new Rectangle(location2, size);

            // The draw order puts the moving image on top: the start image when sliding forward,
            // the end image when sliding back.
            if (direction >= 0)
            {
                ImageExtensions.DrawImageFitted(g, endImage, destRect2);
                ImageExtensions.DrawImageFitted(g, startImage, destRect1);
            }
            else
            {
                ImageExtensions.DrawImageFitted(g, startImage, destRect1);
                ImageExtensions.DrawImageFitted(g, endImage, destRect2);
            }

            g.Dispose();
            picture.Image = buffer;
        }
    }
}
