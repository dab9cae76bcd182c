/*
 * Runs a reading quiz for the current experiment as two screens swapped inside the root panel.
 * RefreshContent starts a new ReadingSession and shows an intro with the stored score and a start
 * button. HandleStart swaps in the answer screen: a picture of the current reading, a progress
 * bar, restart and check buttons, and an answer field. The check button's caption decides whether
 * a press checks the answer or advances to the next step. A wrong answer or the last step ends the
 * round, stores the score and calls the completion handler. An optional magnifier renders a zoomed
 * cursor on a background worker as the mouse moves.
 */
using System;
using System.Linq;
using System.Windows.Forms;
using System.Drawing;
using System.ComponentModel;
using System.Media;
using System.Runtime.InteropServices;
using NiceViews;
using App.Controls;
using App.Text;
using Acoustics.Charting;
using Controls;

namespace App.Experiments
{
    /// <summary>
    /// A slide where readings of an instrument are entered and checked.
    /// </summary>
    class QuizPanel : SimulationView
    {

        /** the editor. */
        private Label _actionLbl;
        /// <summary>
        /// _actionLbl and _startButn are built once in CreateInputPanel. The answer-screen fields
        /// below are built once in CreateBeedsPanel and reused on every later round.
        /// </summary>
        private ActionButton _startButn;
        private PictureBox _picureBox;
        private ActionButton _restartButn;
        private ActionButton _nextButn;
        /// <summary>
        /// _smallBeedsScn is the answer field, _smallBeedsScn2 the progress bar whose SegmentStates
        /// mark correct steps, and _smallBeeds the active session.
        /// </summary>
        private SuffixTextField _smallBeedsScn;
        private ChevronBar _smallBeedsScn2;
        private ReadingSession _smallBeeds;
        private SvgButton _magnifierBox;
        private BackgroundWorker _backWork;
        /// <summary>
        /// Keeps the last applied magnifier cursor so its handle can be released when a newer one
        /// replaces it.
        /// </summary>
        private Cursor _cursor;
        private ToolTip _toolTip;
        
        /** the sound player. */
        private static SoundPlayer _player;

        /// <summary>
        /// Releases the icon handle that Bitmap.GetHicon created for a replaced magnifier cursor.
        /// </summary>
        [DllImport("user32.dll", SetLastError = true)]
        private static extern bool DestroyIcon(IntPtr hIcon);

        /**
         * Creates the reading quiz slide.
         */
        public QuizPanel(PanelHost _parent, TransitionBase _slide, EventHandler _handler) 
            : base(_parent, _slide, _handler)
        {
        }

        /**
         * Create the content panel of this slide.
         */
        public override Control BuildControl()
        {
            // The root starts empty; RefreshContent and HandleStart place one screen in it. The
            // handlers size that single child to the root.
            Panel _panel = ControlFactory.CreatePanel(10, 10, null);
            _panel.Resize += LayoutHelpers.StretchChildWidths;
            _panel.Resize += LayoutHelpers.FitHeightToRemaining;
            return _panel;
        }

        /**
         * Prepares the content.
         */
        public override void RefreshContent()
        {
            /* create first panel. */
            Panel _panel1 = this.CreateInputPanel();
            // Drops whichever screen is shown; the reused controls are moved, not disposed.
            this.rootControl.Controls.Clear();
            this.rootControl.Controls.Add(_panel1);
            // Shrinking and regrowing by one pixel raises Resize, so the new child is sized and
            // its own reposition handler runs.
            this.rootControl.Width -= 1; this.rootControl.Width += 1;


            /* start a new session. */
            this._smallBeeds = new ReadingSession(this.currentItem.GetInstrument(), 3, 5);
            // The label is built only once, so the text is refreshed here to show the latest
            // stored score.
            this._actionLbl.Text = string.Format(StringTable.QuizIntroFormat(),
                StringTable.QuizIntroCount(),
                    ScoreCache.GetInstance().GetScore(AppConfig.GetUserId(), this.currentItem.Name));
            this._startButn.Enabled = AppConfig.HasFullAccess(this.currentItem);
        }

        /**
         * Update the image.
         */
        private void UpdateImage()
        {
            /* create a bitmap image. */
            if (this._picureBox.Image != null)
            {
                // The previous bitmap is disposed before it is replaced.
                this._picureBox.Image.Dispose();
            }
            // The reading is rendered at the picture box's current size, so callers size the box
            // first.
            this._picureBox.Image = this._smallBeeds.RenderImage(
                _picureBox.Width, _picureBox.Height);
        }

        /**
         * create and update control panel. 
         */
        private Panel CreateInputPanel()
        {
            Panel _panel = ControlFactory.CreatePanel(100, 10, null);
            // Only the first call creates the label and button. Later calls move them onto a new
            // panel, so the Click handler is attached once.
            if (this._actionLbl == null)
            {
                this._actionLbl = new Label() {
                    Font = Theme.HugeFont(true),
                    TextAlign = ContentAlignment.MiddleCenter,
                    AutoSize = false,
                    ForeColor = Theme.TextColor,
                    Top = 50,
                    Text = string.Format(StringTable.QuizIntroFormat(),
                        StringTable.QuizIntroCount(),
                            ScoreCache.GetInstance().GetScore(AppConfig.GetUserId(), this.currentItem.Name)),
                    Height = 80
                };
                Image _startImg = ImageExtensions.ApplyColorTint(ScienceVirtualLab.Properties.Resources.start, Color.White);
                this._startButn = ControlFactory.CreateButton(StringTable.StartButtonText(),
                    _startImg, 150, 44);
                this._startButn.Font = Theme.LargeFont(false);
                this._startButn.FillColor(Theme.CanvasColor);
                this._startButn.Click += this.HandleStart;
            }
            _panel.Controls.Add(this._actionLbl);
            _panel.Controls.Add(this._startButn);
            // Each new panel gets its own handler, which centers the button and widens the label.
            _panel.Resize += this.RepositionInputPanel;
            return _panel;
        }

        /**
         * When the start button is clicked.
         */
        private void HandleStart(Object sender, EventArgs args)
        {
            // Swaps in a freshly reset answer screen.
            this.rootControl.Controls.Clear();
            this.rootControl.Controls.Add(this.CreateBeedsPanel());
            this.rootControl.Width -= 1; this.rootControl.Width += 1;
            // The image is rendered after the size nudge so it matches the laid-out picture box.
            this.UpdateImage();
            // The answer field shows the instrument's unit as its suffix.
            this._smallBeedsScn.SuffixText(this.currentItem.GetInstrument().Unit);
            this._smallBeedsScn.Invalidate();
        }

        /**
         * Reposition the start panel.
         */
        private void RepositionInputPanel(Object sender, EventArgs args)
        {
            Control _parent = sender as Control;
            // The label's Left is never set, so it stays 0 and the label spans the full width.
            _actionLbl.Width = _parent.Width - 2 * _actionLbl.Left;
            this._startButn.Left = (_parent.Width - _startButn.Width) / 2;
            // For a 600 by 400 panel and a 150 by 44 button, the button goes to Left 225 and Top
            // 178.
            this._startButn.Top = (_parent.Height - _startButn.Height) / 2;
        }

        /**
         * Create the the check panel.
         */
        private Panel CreateBeedsPanel()
        {
            Panel _panel = ControlFactory.CreatePanel(100, 10, null);
            // A null picture box means the answer controls were never built. Handlers and the
            // worker are attached only in this branch.
            if (this._picureBox == null)
            {
                this._picureBox = new PictureBox()
                {
                    SizeMode = PictureBoxSizeMode.Zoom,
                    Left = 10,
                    Top = 0,
                    Width = 500,
                    Height = 300
                };
                this._smallBeedsScn = ControlFactory.CreateInputField(StringTable.AnswerPlaceholder(), 240, 80);
                Image _startImg = ImageExtensions.ApplyColorTint(ScienceVirtualLab.Properties.Resources.restart, Color.White);
                this._restartButn = ControlFactory.CreateButton(StringTable.RestartButtonText(),
                    _startImg, 120, 36);
                this._restartButn.FillColor(Theme.WarmColor);
                this._nextButn = ControlFactory.CreateButton(StringTable.CheckButtonText(),
                    (Image) null, 120, 36);
                this._nextButn.FillColor(Theme.RoseColor);
                this._smallBeedsScn2 = ControlFactory.CreateGradientBar(300, 20);
                this._restartButn.Click += this.HandleRestart;
                this._nextButn.Click += this.HandleCheck;
                // Enter in the inner text box acts like pressing the check button.
                this._smallBeedsScn.InnerTextBox().KeyPress += this.TextBoxEnterKeyPressed;
                this._picureBox.MouseMove += this.PictureBoxMouseMoved;

                /* Put the magnifier box together. */
                int _border = 10;
                this._toolTip = new System.Windows.Forms.ToolTip();
                this._magnifierBox = ControlFactory.CreateBadge(ScienceVirtualLab.Properties.Resources.magnifier_svg, _border, _border, true);
                this._picureBox.Controls.Add(_magnifierBox);
                this._magnifierBox.Click += this.MagnifierClick;
                this._toolTip.SetToolTip(_magnifierBox, StringTable.MagnifierToolTip());

                /* background worker to updated the cursor. */
                this._backWork = new BackgroundWorker();
                this._backWork.DoWork += this.CreateMagnifier;
                this._backWork.RunWorkerCompleted += this.UpdateMagnifier;
            }
            // Every round starts with the button visible, enabled and captioned for checking, the
            // progress bar reset and the answer field cleared.
            this._nextButn.Enabled = true;
            this._nextButn.Visible = true;
            this._nextButn.Text = StringTable.CheckButtonText();
            this._smallBeedsScn2.Reset();
            this.ResetAnswerField();
            _panel.Controls.Add(this._picureBox);
            _panel.Controls.Add(this._smallBeedsScn2);
            _panel.Controls.Add(this._restartButn);
            _panel.Controls.Add(this._smallBeedsScn);
            _panel.Controls.Add(this._nextButn);
            _panel.Resize += this.RepositionSmallBeedsPanel;
            return _panel;
        }

        /**
         * Applies the magnifier cursor once it is created.
         */
        private void UpdateMagnifier(Object sender, RunWorkerCompletedEventArgs e)
        {
            // Runs back on the UI thread. A failed render falls back to the arrow cursor.
            if (e.Result == null)
            {
                _picureBox.Cursor = System.Windows.Forms.Cursors.Arrow;
                return;
            }
            _picureBox.Cursor = (Cursor)e.Result;
            // The new cursor is applied before the old one is disposed and, on Windows NT, its
            // icon handle destroyed.
            if (_cursor != null)
            {
                IntPtr _oldHandle = _cursor.Handle;
                _cursor.Dispose();
                if (Environment.OSVersion.Platform == PlatformID.Win32NT)
                {
                    DestroyIcon(_oldHandle);
                }
            }
            _cursor = _picureBox.Cursor;
        }

        /**
         * Creates the magnifier cursor in the background.
         */
        private void CreateMagnifier(Object sender, DoWorkEventArgs e)
        {
            /* collect all calculation. */
            object[] _data = (object[])e.Argument;
            // The argument array is built by PictureBoxMouseMoved as relative X, relative Y and
            // background color, in that order.
            float _atX = (float)_data[0];
            float _atY = (float)_data[1];
            Color _backColor = (Color)_data[2];

            /* request an image from the visualization. */
            Size _imgDim = ControlFactory.ScaleSize(new Size(_picureBox.Width, _picureBox.Height));
            int _imgW = _imgDim.Width;
            int _imgH = _imgDim.Height;
            // The magnified tile uses the factory's default tile size.
            int _magW = ControlFactory.DefaultTileWidth;
            int _magH = ControlFactory.DefaultTileHeight;

            /* get an image. */
            try
            {
                /* compose the image. */
                Bitmap _image = this._smallBeeds.RenderBitmap(_imgW, _imgH, _magW, _magH, _atX, _atY,
                    _backColor, ContentAlignment.MiddleCenter);
                // The bitmap is disposed right after the cursor is made from its icon handle.
                Cursor _cursor = new Cursor(_image.GetHicon());

                /* dispose the image and applpy the result. */
                _image.Dispose();
                e.Result = _cursor;
            }
            catch
            {
                // Any failure while rendering yields null, which UpdateMagnifier turns into the
                // arrow cursor.
                e.Result = null;
            }
        }

        /**
         * Moves the mouse above the visalization.
         */
        private void PictureBoxMouseMoved(Object sender, MouseEventArgs args)
        {
            // Does nothing when the magnifier is off or the pointer is within 4 pixels of the top
            // or left edge.
            if (!_magnifierBox.IsChecked || (args.Location.X < 4 || args.Location.Y < 4))
            {
                return;
            }
            int _parentW = _picureBox.Width;
            int _parentH = _picureBox.Height;
            Point _atAbs = args.Location;
            // Position is passed as a fraction of the box. For example, X 250 in a 500 wide box
            // gives 0.5.
            float _atRelX = (float)_atAbs.X / (float)_parentW;
            float _atRelY = (float)_atAbs.Y / (float)_parentH;

            object[] _data = new object[] {
                _atRelX, _atRelY, this._picureBox.BackColor
            };

            // Moves that arrive while a render is running are dropped, not queued.
            if (!this._backWork.IsBusy)
            {
                this._backWork.RunWorkerAsync(_data);
            }
        }

        /**
         * Update the mouse cursor.
         */
        private void MagnifierClick(Object sender, EventArgs args)
        {
            /* update the cursor. */
            if (!_magnifierBox.IsChecked)
            {
                // Turning the magnifier off restores the arrow. Turning it on changes nothing
                // until the mouse moves.
                _picureBox.Cursor = System.Windows.Forms.Cursors.Arrow;
            }
        }

        /**
         * Handles enter key in text box.
         */
        private void TextBoxEnterKeyPressed(Object sender, KeyPressEventArgs args)
        {
            // Accepts either carriage return or line feed. Marking it handled keeps the key out of
            // the text box.
            if (args.KeyChar.Equals('\r') || args.KeyChar.Equals('\n'))
            {
                this.HandleCheck(sender, null);
                args.Handled = true;
            }
        }

        /**
         * When the check button is clicked.
         */
        private void HandleCheck(Object sender, EventArgs args)
        {
            /* perform the check. */
            if (this._nextButn.Text.ToLower().StartsWith(StringTable.CheckPrefix()))
            {
                // The field stays disabled until ResetAnswerField runs for the next step or round.
                this._smallBeedsScn.Enabled = false;
                bool _success = this._smallBeeds.IsWithinTolerance(this._smallBeedsScn.GetInnerText());
                this._smallBeedsScn.HasError(!_success);
                PlayCheckResult(_success);
                if (_success)
                {
                    this._nextButn.Text = StringTable.ContinueButtonText();
                    // Marks the segment of the step just answered correctly.
                    this._smallBeedsScn2.SegmentStates[this._smallBeeds.StepIndex] = true;
                    this._smallBeedsScn.FocusColor(Theme.RoseColor);
                    this._smallBeedsScn.IdleColor(Theme.RoseColor);
                    this._smallBeedsScn.HelperText(string.Format(StringTable.ResultFormat(),
                        StringTable.ResultPrefix(), this._smallBeeds.CurrentReading,
                            StringTable.CorrectSuffix()));
                    this._smallBeedsScn2.Invalidate();
                }
                else
                {
                    this._smallBeedsScn.HelperText(string.Format(StringTable.ResultFormat(),
                        StringTable.ResultPrefix(), this._smallBeeds.CurrentReading,
                            StringTable.IncorrectSuffix()));
                }

                /* answer entered. */
                if (!_success || this._smallBeeds.IsLastStep())
                {
                    // The round ends on a wrong answer or on the last step. The button is hidden,
                    // so only restart remains.
                    this._nextButn.Enabled = false;
                    this._nextButn.Visible = false;

                    /* update the stored score. */
                    int _score = (_success) ? this._smallBeeds.StepIndex + 1 : this._smallBeeds.StepIndex;
                    // A correct answer counts the current step, a wrong one only the steps before
                    // it. For example, StepIndex 2 gives a score of 3 on success or 2 on failure.
                    // The completion handler is called after this and, on a correct last step,
                    // only once the modal dialog has closed.
                    ScoreCache.GetInstance().SetScore(AppConfig.GetUserId(), this.currentItem.Name, _score);
                    if (this._smallBeeds.IsLastStep() & _success)
                    {
                        this.ShowTextField();
                    }

                    /* fire changed score action. */
                    this.completionHandler.Invoke(null, null);
                }

                /* redraw to paint the colors. */
                this._smallBeedsScn.Invalidate();
                // Check mode ends here. The code below runs only when the caption reads continue.
                return;
            }

            /* proceed to next step. */
            this._smallBeeds.NextStep(); 
            // The session advances first, so the new image and progress index show the next step.
            this.UpdateImage();
            this._nextButn.Text = StringTable.CheckButtonText();

            /* reset the text fields to initial. */
            this.ResetAnswerField();

            /* update progress dots. */
            this._smallBeedsScn2.SelectedIndex = this._smallBeeds.StepIndex;
            this._smallBeedsScn2.Invalidate();
        }

        /**
         * Resets the answer field to its initial state.
         */
        private void ResetAnswerField()
        {
            // Clears the text, error state and helper text, restores the normal colors and
            // re-enables the field.
            this._smallBeedsScn.InnerControl().Text = StringTable.GetString0();
            this._smallBeedsScn.HasError(false);
            this._smallBeedsScn.FocusColor(Theme.SecondaryColor);
            this._smallBeedsScn.IdleColor(Theme.TextColor);
            this._smallBeedsScn.HelperText(StringTable.GetString0());
            this._smallBeedsScn.Enabled = true;
            this._smallBeedsScn.Invalidate();
        }

        /**
         * When the restart button is clicked.
         */
        private void HandleRestart(Object sender, EventArgs args)
        {
            // Restart rebuilds the start screen and a new session; the answer screen is rebuilt on
            // the next start.
            this.RefreshContent();
        }

        /**
         * Reposition the answer text.
         */
        private void RepositionSmallBeedsPanel(Object sender, EventArgs args)
        {
            // 120 pixels under the picture are left for the progress bar and the button row.
            int _yOffset = 120;
            Control _parent = sender as Control;
            this._picureBox.Width = _parent.Width - 2 * 10;
            this._picureBox.Height = _parent.Height - _yOffset;
            this._smallBeedsScn2.Top = this._picureBox.Bottom;
            this._smallBeedsScn2.Width = _parent.Width;
            int _offsetY1 = _smallBeedsScn2.Bottom;
            int _offsetY2 = _parent.Height - _offsetY1;
            int _offsetX = 20;
            // The restart button, answer field and next button are spread with 20 pixel gaps,
            // centered as one group. For an 800 wide panel this gives restart at 140, field at 280
            // and next at 540.
            this._restartButn.Left = (_parent.Width - this._restartButn.Width - this._smallBeedsScn.Width - this._nextButn.Width - 2 * _offsetX) / 2;
            // Each control in the row is centered vertically in the space below the progress bar.
            this._restartButn.Top = _offsetY1 + (_offsetY2 - this._restartButn.Height) / 2;
            this._nextButn.Left = _parent.Width - this._nextButn.Width - this._restartButn.Left;
            this._nextButn.Top = _offsetY1 + (_offsetY2 - this._nextButn.Height) / 2;
            this._smallBeedsScn.Left = (_parent.Width - _smallBeedsScn.Width) / 2;
            this._smallBeedsScn.Top = _offsetY1 + (_offsetY2 - this._smallBeedsScn.Height) / 2;
            // The image is rendered again at the new picture box size.
            this.UpdateImage();
        }

        /**
         * Plays sounds.
         */
        private void PlayCheckResult(bool _success)
        {
            /* stop any running smaple. */
            if(_player == null)
            {
                // The player is static, so one instance is shared by every quiz panel and created
                // on first use.
                _player = new SoundPlayer();
            }
            // Stopping first keeps a new result sound from overlapping the previous one.
            _player.Stop();

            /* start the right */
            if(_success)
            {
                _player.Stream = ScienceVirtualLab.Properties.Resources.applause;
            }
            else
            {
                _player.Stream = ScienceVirtualLab.Properties.Resources.boo;
            }
            // Play returns at once while the sound continues in the background.
            _player.Play();
        }

        /**
        * Shows the closing dialog after the last step.
        */
        private void ShowTextField()
        {

            /* static restrictions. */
            ModalDialog _dialog = ControlFactory.CreateDialog();
            _dialog.SetWidthMode(NiceViews.ModalSize.MEDIUM);
            _dialog.SetHeightMode(NiceViews.ModalSize.CUSTOM);
            _dialog.SetTitle(StringTable.CompletionTitle());

            /* create the web view element. */
            WebBrowser _browser = ControlFactory.CreateBrowser(false);
            _browser.Height = 400;
            ControlFactory.SetBrowserHtml(_browser, 
                AppConfig.GetHomePageUrl(),
                    StringTable.GetString287(), StringTable.GetString0());
            // The dialog's height is the 400 pixel browser plus 120, giving 520.
            _dialog.SetCustomHeight(_browser.Height + 120);

            /* pack to the modal content panel. */
            _dialog.AddControl(_browser, 1f, false, StringTable.GetString0());
            _dialog.AddCancelButton(StringTable.CloseButtonText());
            // The browser is disposed when the dialog closes.
            _dialog.FormClosed += delegate { _browser.Dispose();  };
            // Blocks until the dialog is closed, which delays the completion call in HandleCheck.
            _dialog.ShowDialog();
        }

    }
}
