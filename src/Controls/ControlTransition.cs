/*
 * Replaces a control's content through an animated transition. The constructor snapshots the
 * control and covers it with a PictureBox showing that snapshot. It then puts the descendant
 * inside the control and snapshots again. Start hands both images to a TransitionBase effect and
 * runs a WinForms timer, and each tick advances the effect one frame. When the frames run out,
 * Finish releases the overlay and the images and raises afterSlide. Start cannot run again after
 * Finish, because Finish disposes the timer and sets it to null.
 */
using System;
using System.Windows.Forms;
using System.Drawing;

namespace Controls
{
    public class ControlTransition
    {
        private Control _control;
        private Control _descendant;
        private PictureBox _pic;
        private EventHandler _afterSlide;
        private EventHandler _beforeSlide;

        private TransitionBase _ImageSlideEffect;
        private Image _imgInitial;
        private Image _imgTarget;
        private Timer _timer = null;

        public int Duration = 200; //总时间，ms
        private const int PERIOD = 20; //周期 需要整出20的整数
        private int _counter = 0;
        private int _periodCount;
        public int FirstTickInterval; //开始时间/

        public ControlTransition(Control control, Control descendant,
            TransitionBase imageSlideEffect, EventHandler afterSlide = null, EventHandler beforeSlide = null)
        {
            _control = control;
            _descendant = descendant;
            _afterSlide = afterSlide;
            _beforeSlide = beforeSlide;
            _ImageSlideEffect = imageSlideEffect;
            _imgInitial = ImageExtensions.CaptureControl(control);
            // The overlay has the control's bounds within the same parent and sits on top, which
            // hides the content swap below until the effect starts drawing.
            _pic = new PictureBox
            {
                Width = control.Width,
                Height = control.Height,
                Top = control.Top,
                Left = control.Left,
                SizeMode = PictureBoxSizeMode.Normal,
                BackgroundImageLayout = ImageLayout.None
            };
            _pic.Image = _imgInitial.Clone() as Image;
            control.Parent.Controls.Add(_pic);
            _pic.BringToFront();

            control.Controls.Clear();
            control.Controls.Add(descendant);

            if (_beforeSlide != null) _beforeSlide(this, null);
            // Captured after beforeSlide, so any changes the callback makes to the new content
            // appear in the target image.
            _imgTarget = ImageExtensions.CaptureControl(control);

            _timer = new Timer();
            _timer.Tick += Animation;
            
        }

        private void Animation(object sender, EventArgs e)
        {
            // Only the first tick can use a custom delay; after it the interval drops back to 20
            // ms.
            if (FirstTickInterval > 0)
            {
                _timer.Interval = 20;
                FirstTickInterval = 0;
            }
            _counter++;
            // Stopping the timer while the effect draws keeps ticks from queuing behind a slow
            // frame; the timer restarts only if frames remain.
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
            _timer.Interval = (FirstTickInterval > 0) ? FirstTickInterval : 20;

            // The frame count is Duration divided by 20 ms: 200 gives 10 frames, and any remainder
            // under 20 ms is dropped.
            _periodCount = Duration / 20;
            _pic.BringToFront();
            _ImageSlideEffect.Initialize(_pic, _imgInitial, _imgTarget, _periodCount, PERIOD, Duration);
            _timer.Enabled = true;
        }

        public void Finish()
        {
            _timer.Enabled = false;
            _timer.Dispose();
            _timer = null;
            _counter = 0;
            if(_pic.Image != null) _pic.Image.Dispose();
            if (_pic.BackgroundImage != null) _pic.BackgroundImage.Dispose();
            _pic.Dispose();
            _imgInitial.Dispose();
            _imgTarget.Dispose();
            _ImageSlideEffect.Reset();
            // afterSlide receives the control as sender, not this transition.
            if (_afterSlide != null)
                _afterSlide(_control, null);

            System.GC.Collect();
            System.GC.WaitForPendingFinalizers();
        }
    }

}
