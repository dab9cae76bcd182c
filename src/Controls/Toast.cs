/*
 * Shows one popup box at a time on a parent control, holding either a label or a caller's control,
 * and removes it after a set duration. All state is static. Each Show first disposes any box still
 * showing and resets the shared fields, builds a new panel, places it with SetPosition and starts
 * a 100 ms timer. Each tick adds the interval to the elapsed count and moves the box by a per-tick
 * offset, which stays zero for the fixed positions. Once the count reaches the duration, the box
 * is disposed.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using App.Text;

namespace Controls
{
    public class Toast
    {
        public const int LongDuration = 10000;
        public const int DefaultDuration = 6000;
        public const int ShortDuration = 3000;

        /// <summary>
        /// Keeps repeated Show calls from subscribing DoTween more than once.
        /// </summary>
        private static bool Inited = false;
        /// <summary>
        /// The one shared timer; its interval is both the tick period and the number of
        /// milliseconds counted per tick.
        /// </summary>
        private static Timer _tmTween = new Timer { Interval = 100 };

        private static Color _boxColor = ColorTranslator.FromHtml(StringTable.GetString115());

        public enum Position
        {
            Center,
            Cursor,
            Left,
            Right,
            Top,
            Down,
            Start,
            LeftRight,
            RightLeft,
            TopDown,
            DownTop,
            TopDownDiagonal,
            DownTopDiagonal,
        }
        private static Position _position = Position.Center;
        private const int AnimationPeriod = 100;
        private static int _duration = 6000;
        private static Panel _pnlBox;
        private static int _counter = 0;
        private const int Margin = 30;

        /// <summary>
        /// Creates a tooltip popup bubble text on the control
        /// </summary>
        /// <param name="parent"></param>
        /// <param name="text"></param>
        /// <param name="duration"></param>
        /// <param name="position"></param>
        public static void Show(Control parent, string text, int duration = 6000, Position position = Position.Center)
        {
            Init();
            Create();

            // Text label
            _duration = duration;
            // Left and Top place the label inside the auto-sized panel, and the padding adds space
            // around the text.
            Label lblText = new Label
            {
                Text = text,
                Left = 5,
                Top = 5,
                Padding = new Padding(10),
                AutoSize = true,
                ForeColor = Color.White,
                Font = new Font(StringTable.GetString114(), 11, FontStyle.Regular)
            };
            // Add to panel
            _pnlBox.Controls.Add(lblText);

            // Add panel to parent
            parent.Controls.Add(_pnlBox);
            // Set before SetPosition, which reads it; the duration is set earlier for the same
            // reason.
            _position = position;
            SetPosition(parent);

            _tmTween.Enabled = true;
            _pnlBox.BringToFront();
        }

        /// <summary>
        /// Creates a tooltip popup bubble for your own control usage.
        /// </summary>
        /// <param name="parent"></param>
        /// <param name="control"></param>
        /// <param name="duration"></param>
        /// <param name="position"></param>
        public static void Show(Control parent, Control control, int duration = 6000, Position position = Position.Center)
        {
            Init();
            Create();

            _duration = duration;
            // The panel takes ownership of the caller's control: disposing the panel when the
            // toast ends disposes that control too.
            _pnlBox.Controls.Add(control);

            parent.Controls.Add(_pnlBox);
            _position = position;

            SetPosition(parent);
            _tmTween.Enabled = true;
            _pnlBox.BringToFront();
        }

        /// <summary>
        /// position the object correspoding to the specified parent container.
        /// </summary>
        /// <param name="parent"></param>
        private static void SetPosition(Control parent)
        {
            // Ticks in the lifetime, rounded up: 6000 ms at 100 ms gives 60. The sliding cases
            // divide the free space by this. Example: an 800 px wide parent and a 200 px panel
            // leave 600 px, so LeftRight moves 10 px per tick and reaches the right edge as time
            // runs out. Integer division can leave the box short of the edge.
            int counter = Convert.ToInt32(Math.Ceiling((double)_duration / AnimationPeriod));
            // Free space on each axis. This is also the left or top coordinate that puts the box
            // against the right or bottom edge.
            int defaultWidth = parent.Width - _pnlBox.Width;
            int defaultHeight = parent.Height - _pnlBox.Height;
            int centerX = (parent.Width - _pnlBox.Width) / 2;
            int centerY = (parent.Height - _pnlBox.Height) / 2;

            if (_position == Position.DownTop)
            {
                _dx = 0;
                _dy = -defaultHeight / counter;
                _pnlBox.Left = centerX ;
                _pnlBox.Top = defaultHeight ;
            }

            else if (_position == Position.TopDown)
            {
                _dx = 0;
                _dy = defaultHeight / counter;
                _pnlBox.Left = centerX;
                _pnlBox.Top = 0;
            }

            else if (_position == Position.LeftRight)
            {
                _dx = defaultWidth / counter;
                _dy = 0;
                _pnlBox.Left = 0;
                _pnlBox.Top = centerY;
            }

            else if (_position == Position.RightLeft)
            {
                _dx = -defaultWidth / counter;
                _dy = 0;
                _pnlBox.Left = defaultWidth;
                _pnlBox.Top = centerY;
            }

            else if (_position == Position.TopDownDiagonal)
            {
                _dx = defaultWidth / counter;
                _dy = defaultHeight / counter;
                _pnlBox.Left = 0;
                _pnlBox.Top = 0;
            }

            else if (_position == Position.DownTopDiagonal)
            {
                _dx = -defaultWidth / counter;
                _dy = -defaultHeight / counter;
                _pnlBox.Left = defaultWidth;
                _pnlBox.Top = defaultHeight;
            }
            else if (_position == Position.Center)
            {
                _pnlBox.Left = centerX;
                _pnlBox.Top = centerY;
            }
            else if (_position == Position.Left)
            {
                _pnlBox.Left = 0;
                _pnlBox.Top = centerY;
            }
            else if (_position == Position.Right)
            {
                _pnlBox.Left = defaultWidth;
                _pnlBox.Top = centerY;
            }
            else if (_position == Position.Top)
            {
                _pnlBox.Left = centerX;
                _pnlBox.Top = 0;
            }
            else if (_position == Position.Down)
            {
                _pnlBox.Left = centerX;
                _pnlBox.Top = defaultHeight;
            }
            else if (_position == Position.Start)
            {
                _pnlBox.Left = 0;
                _pnlBox.Top = 0;
            }
            else if (_position == Position.Cursor)
            {
                PositionToCursor(parent);
            }
        }

        /// <summary>
        /// Initializes resources to tween the bubble click animation.
        /// </summary>
        private static void Init()
        {
            // Only the first call subscribes DoTween; later calls only clear the previous toast.
            if (!Inited)
            {
                _tmTween.Tick += DoTween;
            }

            Inited = true;

            // A box still on screen is stopped and disposed, which also removes it from its
            // parent. The shared fields go back to defaults, so the next toast starts with no
            // movement and no elapsed time.
            if (_pnlBox != null)
            {
                _tmTween.Enabled = false;
                _pnlBox.Dispose();
                _position = Position.Center;
                _duration = 6000;
                _dx = 0;
                _dy = 0;
                _counter = 0;
            }
        }

        /// <summary>
        /// Creates a bubble interface object
        /// </summary>
        private static void Create()
        {
            // AutoSize with GrowAndShrink makes the panel fit whatever is added to it.
            _pnlBox = new Panel
            {
                BackColor = _boxColor,
                AutoSize = true,
                AutoSizeMode = AutoSizeMode.GrowAndShrink
            };
        }

        /// <summary>
        /// position next to the cursor
        /// </summary>
        /// <param name="parent"></param>
        private static void PositionToCursor(Control parent)
        {
            // Cursor.Position is in screen coordinates, so it is first mapped into the parent.
            // Negative values are clamped to 0, and a 2 px offset keeps the box off the pointer.
            Point cursorPosition = parent.PointToClient(Cursor.Position);
            int x = Math.Max(0, cursorPosition.X);
            int y = Math.Max(0, cursorPosition.Y);
            _pnlBox.Left = x + 2;
            _pnlBox.Top = y + 2;
        }
        private static int _dx = 0, _dy = 0;
        /// <summary>
        /// move object if necessary and check whether finished the specified duration.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="args"></param>
        private static void DoTween(object sender, EventArgs args)
        {
            // Counts milliseconds, so a _duration of 6000 ends the toast on the 60th tick.
            _counter += _tmTween.Interval;
            if (_counter >= _duration)
            {
                // Init stops the timer and disposes the panel. Clearing the reference afterwards
                // makes the next Init skip disposal.
                Init();
                _pnlBox = null;
            }
            else
            {
                MoveToLocation();
            }
        }

        /// <summary>
        /// slide left/right/down/up, or position the object correspoding to the specified parent container. 
        /// </summary>
        private static void MoveToLocation()
        {
            // Ignores ticks that arrive after the panel is gone.
            if (_pnlBox == null || _pnlBox.IsDisposed) return;
            _pnlBox.Left += _dx;
            _pnlBox.Top += _dy;
            // Brought to the front on every tick, so controls added to the parent later do not
            // cover it.
            _pnlBox.BringToFront();
        }
    }
}
