/*
 * Builds each frame of a slide transition between two images. Initialize picks the travel length
 * from the path type and derives two easing coefficients from it and the duration. Step turns the
 * elapsed time into a band size and copies the incoming image, then paints the other image over
 * everything outside a centered band, so the band appears to grow or shrink. Horizontal and
 * vertical paths use an axis-aligned band. Any other path uses a band as long as the image
 * diagonal, rotated by the given angle around the image center.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using Controls;

namespace App.Controls
{
    public class SlideEffect2 : TransitionBase
    {
        private double kHypotenuse;
        private double kBottom;
        private double distance;
        private SlidePath m_Path;
        private double m_rAngle;

        /// <summary>
        /// 图片滑动过渡
        /// </summary>
        /// <param name="interval"></param>
        /// <param name="path"></param>
        /// <param name="angle"></param>
        public SlideEffect2(int interval, SlidePath path, float angle = 45) : base(interval)
        {
            m_Path = path;
            m_rAngle = angle;
        }

        public override void Initialize(PictureBox picCanvas, Image _left, Image _top, int _lastStepIndex, int _interval,
            int _duration)
        {
            base.Initialize(picCanvas, _left, _top, _lastStepIndex, _interval, _duration);
            // The travel length is the width, the height or the diagonal; a 300x400 image gives a
            // diagonal of 500.
            if (m_Path == SlidePath.Horizontal)
                distance = _left.Width;
            else if (m_Path == SlidePath.Vertical)
                distance = _left.Height;
            else
                distance = Math.Sqrt(Math.Pow(_left.Width, 2) + Math.Pow(_left.Height, 2));
            kBottom = TransitionBase.ComputeAcceleration(distance, _duration, true);
            kHypotenuse = TransitionBase.ComputeVelocity(distance, _duration, true);
        }

        private double GetK()
        {
            return TransitionBase.ComputeDisplacement(kHypotenuse, kBottom, elapsed, true);
        }

        public override void Step()
        {
            base.Step();
            var nd = direction * (float) GetK();

            if (buffer != null)
            {
                buffer.Dispose();
                picture.Image.Dispose();
            }

            // For a negative direction the band is counted back from the full length, so it
            // shrinks instead of growing: distance 100 and displacement 30 give nd = -30 + 100 =
            // 70. The 0.1 floor keeps the mask rectangle from being empty.
            nd = direction < 0 ? (float) distance + nd : nd;
            nd = Math.Max(nd, 0.1f);
            buffer = direction >= 0 ? (Image) endImage.Clone() : (Image) startImage.Clone();

            float w = 0;
            float h = 0;
            // This offset centers the band along the travel axis: distance 100 and nd 70 put it at
            // 15.
            var deltaX = Convert.ToSingle((distance - nd) / 2);
            float x = 0;
            float y = 0;

            var maskMiddle = new System.Drawing.Drawing2D.GraphicsPath();
            if (m_Path == SlidePath.Horizontal)
            {
                w = nd;
                h = buffer.Height;
                x = deltaX;
                maskMiddle.AddRectangle(new RectangleF(x, y, w, h));
            }
            else if (m_Path == SlidePath.Vertical)
            {
                w = buffer.Width;
                h = nd;
                y = deltaX;
                maskMiddle.AddRectangle(new RectangleF(x, y, w, h));
            }
            else
            {
                w = (float) distance;
                h = nd;
                // The diagonal band is centered on the bitmap before rotation, so turning it about
                // the center keeps it centered.
                x = (buffer.Width - w) / 2;
                y = (buffer.Height - nd) / 2;
                maskMiddle.AddRectangle(new RectangleF(x, y, w, h));
                var m = new System.Drawing.Drawing2D.Matrix();
                m.RotateAt((float) m_rAngle,
                    new PointF(buffer.Width / 2, buffer.Height / 2));
                maskMiddle.Transform(m);
            }


            var gMask = Graphics.FromImage(buffer);
            var maskFull = new RectangleF(0, 0, buffer.Width,
                buffer.Height);
            // Clipping to the whole frame minus the band means DrawImage below covers only the
            // outside, and the cloned image stays visible inside the band.
            gMask.SetClip(maskFull, System.Drawing.Drawing2D.CombineMode.Replace);
            gMask.SetClip(maskMiddle, System.Drawing.Drawing2D.CombineMode.Exclude);

            gMask.DrawImage(direction >= 0 ? startImage : endImage,
                new PointF(0, 0));
            picture.Image = buffer;
            gMask.Dispose();
        }
    }
}
