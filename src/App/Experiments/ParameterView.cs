/*
 * Lets the user adjust the variables of a loaded experiment and shows a live preview image of it.
 * Preview and cursor bitmaps are drawn on two BackgroundWorkers, and both go through the shared
 * pendingJobs queue, which RunNextJob drains one job at a time while isRendering is set. The value
 * controls (slider, combo box, key radio buttons, toggle) write into the experiment's graph
 * variables and then queue a render. The play button runs a countdown on countdownTimer, after
 * which pollTimer advances the experiment, re-renders and refreshes the cursor on each tick until
 * the run is stopped.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using Acoustics.Charting;
using App.Controls;
using App.Text;
using Controls;

namespace App.Experiments
{
    /// <summary>
    /// Khung dieu chinh thong so va xem truoc mo phong vat li
    /// </summary>
    class ParameterView : BasePage
    {
        private PictureBox previewBox;
        private Panel stagePanel;
        private ExperimentDefinition owner;
        private ActionButton playButton;
        private Slider valueSlider;
        private int sliderWidth;
        private ExperimentBase state;
        private string selectedKey;
        private ComboBox choiceBox;
        private SvgButton zoomButton;
        private SvgButton measureButton;
        private CheckBox toggleBox;
        /// <summary>
        /// True from the moment RunNextJob starts a worker until that worker's completion handler
        /// runs; while it is set, no other job starts and snapshot requests are deferred.
        /// </summary>
        private bool isRendering;
        private BackgroundWorker renderWorker;
        private Timer pollTimer;
        private Timer countdownTimer;
        private Timer refreshTimer;
        /// <summary>
        /// Number shown on the countdown label; it counts down from countdownSeconds and is reset
        /// to 0 when the countdown ends.
        /// </summary>
        private int countdownValue;
        private int countdownSeconds;
        private Label countdownLabel;
        private bool isCounting;
        private bool cursorActive;
        /// <summary>
        /// Set when a snapshot is requested during a countdown or a render; the render completion
        /// handler then saves the snapshot and clears the flag.
        /// </summary>
        private bool pendingRedraw;
        private BackgroundWorker cursorWorker;
        private Cursor customCursor;
        /// <summary>
        /// Native icon handle behind customCursor, kept so ReleaseCursorIcon can destroy it when
        /// the cursor is replaced or dropped.
        /// </summary>
        private IntPtr cursorIcon;
        /// <summary>
        /// Latest mouse position in previewBox client coordinates; the cursor worker reads it when
        /// it runs, so a queued job uses the newest point rather than the one at queue time.
        /// </summary>
        private Point cursorPoint;
        private ToolTip tooltip;
        /// <summary>
        /// FIFO queue of worker and argument pairs; render jobs carry the preview's client Size and
        /// cursor jobs carry null.
        /// </summary>
        private List<KeyValuePair<BackgroundWorker, object>> pendingJobs;

        /*
         * Khoi tao
         */
        public ParameterView(PanelHost parent, TransitionBase transition, ExperimentDefinition definition) : base(parent, transition, definition)
        {
            sliderWidth = 160;
            selectedKey = StringTable.GetString0();
            countdownSeconds = 3;
            pendingJobs = new List<KeyValuePair<BackgroundWorker, object>>();
            owner = definition;
            // state is the experiment that every handler in this view reads and changes.
            state = definition.LoadExperiment();
            // BuildControl must already have created stagePanel, previewBox, the timers and the
            // badges before this body runs, because BuildStage and the lines below use them.
            BuildStage();
            previewBox.ClientSizeChanged += PreviewBox_ClientSizeChanged;
            QueueRender();
            if (state.GetIsBusy())
            {
                // Busy experiments give the refresh timer their own interval here, but the timer
                // only starts in OnActivated; a WinForms Timer throws if the interval is zero or
                // negative.
                refreshTimer.Interval = state.GetScale();
            }
            if (state.GetIsHighlighted())
            {
                // The measure badge is put on the preview only for highlighted experiments;
                // otherwise it is created but not shown.
                previewBox.Controls.Add(measureButton);
            }
        }

        /// <summary>
        /// Thiet lap khung
        /// </summary>
        /// <returns></returns>
        public override Control BuildControl()
        {
            // The root holds the 200 px stage panel on the left and previewBox just to its right
            // at x=202, leaving a 2 px gap that shows the darkened root background.
            Panel result = ControlFactory.CreatePanel(10, 10, null);
            tooltip = new ToolTip();
            result.BackColor = ControlPaint.Dark(Theme.CanvasColor);

            stagePanel = ControlFactory.CreatePanel(200, 200, null);
            stagePanel.BackColor = Theme.CanvasColor;
            result.Controls.Add(stagePanel);

            // CenterImage shows a rendered bitmap unscaled and centered, which is why renders are
            // requested at the box's client size.
            previewBox = new PictureBox() { Width = 100, Height = 20, Left = 202, Top = 0, Margin = new Padding(0), Padding = new Padding(0), BackColor = Theme.CanvasColor, SizeMode = PictureBoxSizeMode.CenterImage };
            previewBox.MouseMove += PreviewBox_MouseMove;
            result.Controls.Add(previewBox);

            result.Resize += LayoutHelpers.FitWidthToRemaining;
            result.Resize += LayoutHelpers.StretchChildHeights;

            // Both workers are started only through RunNextJob, never directly.
            renderWorker = new BackgroundWorker();
            renderWorker.DoWork += RenderWorker_DoWork;
            renderWorker.RunWorkerCompleted += RenderWorker_RunWorkerCompleted;

            pollTimer = new Timer();
            pollTimer.Tick += PollTimer_Tick;

            countdownTimer = new Timer();
            countdownTimer.Tick += CountdownTimer_Tick;
            countdownTimer.Interval = 1000;

            // The countdown label starts out detached; PlayButton_Click parents it to rootControl,
            // and the countdown end or a Stop removes it again.
            countdownLabel = new Label() { Width = 120, Height = 120, TextAlign = ContentAlignment.MiddleCenter, ForeColor = Theme.CanvasColor, Font = Theme.SizedFont(60, true), BackColor = Theme.TextColor };

            cursorWorker = new BackgroundWorker();
            cursorWorker.DoWork += CursorWorker_DoWork;
            cursorWorker.RunWorkerCompleted += CursorWorker_RunWorkerCompleted;

            refreshTimer = new Timer();
            refreshTimer.Tick += RefreshTimer_Tick;

            zoomButton = ControlFactory.CreateBadge(ScienceVirtualLab.Properties.Resources.magnifier_svg, 10, 10, true);
            tooltip.SetToolTip(zoomButton, StringTable.GetZoomTooltip());
            previewBox.Controls.Add(zoomButton);
            zoomButton.Click += ZoomButton_Click;

            // The measure badge sits 4 px below the zoom badge.
            measureButton = ControlFactory.CreateBadge(ScienceVirtualLab.Properties.Resources.measure_svg, zoomButton.Bottom + 4, 10, true);
            measureButton.Click += MeasureButton_Click;
            tooltip.SetToolTip(measureButton, StringTable.GetMeasureTooltip());

            return result;
        }

        private void OnSaveRequested(object sender, EventArgs e)
        {
            // A save during a countdown or while a worker runs is deferred through pendingRedraw
            // and served after the next render finishes; otherwise the snapshot is saved at once.
            if (isCounting || isRendering)
            {
                pendingRedraw = true;
                return;
            }
            SaveSnapshot();
        }

        private void SaveSnapshot()
        {
            // Renders a separate bitmap at the ControlFactory large and medium limits instead of
            // reusing the preview image, and disposes it after saving.
            Bitmap bitmap = state.CreateAlignedBitmap(ControlFactory.LargeLimit, ControlFactory.MediumLimit, ContentAlignment.MiddleCenter);
            ImageExtensions.SaveImage(bitmap, true);
            bitmap.Dispose();
        }

        private void MeasureButton_Click(object sender, EventArgs e)
        {
            state.SetIsChanged(measureButton.IsChecked);
            QueueRender();
        }

        private void ZoomButton_Click(object sender, EventArgs e)
        {
            // The checked state is passed as the sender argument, which SetCursorActive casts to
            // bool.
            SetCursorActive(zoomButton.IsChecked, null);
        }

        private void RefreshTimer_Tick(object sender, EventArgs e)
        {
            // Advances a busy experiment one step while the view is active, then redraws.
            state.OnAfterRender();
            QueueRender();
        }

        private void CountdownTimer_Tick(object sender, EventArgs e)
        {
            // With countdownSeconds 3 the label starts at 3, the first tick shows 2, the second
            // shows 1, and the third reaches this branch, which stops the countdown, removes the
            // label and starts pollTimer.
            if (countdownValue == 1)
            {
                countdownTimer.Enabled = false;
                pollTimer.Enabled = true;
                countdownValue = 0;
                countdownLabel.Parent = null;
                return;
            }
            countdownValue--;
            // The label is recentered on every tick, so it stays in the middle if the root is
            // resized during the countdown.
            countdownLabel.Left = (rootControl.Width - countdownLabel.Width) / 2;
            countdownLabel.Top = (rootControl.Height - countdownLabel.Height) / 2;
            countdownLabel.Text = countdownValue + StringTable.GetString0();
        }

        public void SetCursorActive(object sender, EventArgs e)
        {
            // sender must be a boxed bool, or the cast throws. Turning the mode off restores the
            // arrow cursor; turning it on waits for the next mouse move.
            cursorActive = (bool)sender;
            if (!cursorActive)
            {
                previewBox.Cursor = Cursors.Arrow;
            }
        }

        private void PollTimer_Tick(object sender, EventArgs e)
        {
            // Once the run has been stopped, the timer turns itself off.
            if (!isCounting)
            {
                pollTimer.Enabled = false;
                return;
            }
            // The timer is paused while the step and render are queued and re-enabled afterwards,
            // which restarts its interval after each step.
            pollTimer.Enabled = false;
            state.OnAfterRender();
            QueueRender();
            // Refreshes the magnifier cursor because the image under the mouse has changed.
            UpdateCursor();
            pollTimer.Enabled = true;
        }

        public override void LayoutRootControl()
        {
            base.LayoutRootControl();
        }

        public override void OnActivated()
        {
            base.OnActivated();
            // Busy experiments advance on refreshTimer only while this view is active;
            // OnDeactivated turns the timer off again.
            if (state.GetIsBusy())
            {
                refreshTimer.Enabled = true;
            }
        }

        private void PreviewBox_ClientSizeChanged(object sender, EventArgs e)
        {
            QueueRender();
        }

        private void QueueRender()
        {
            KeyValuePair<BackgroundWorker, object> job = new KeyValuePair<BackgroundWorker, object>(renderWorker, previewBox.ClientSize);
            // Drops any queued render so only the newest size is drawn; a render that is already
            // running is not cancelled, and the new job follows it.
            RemoveJobs(renderWorker);
            pendingJobs.Add(job);
            RunNextJob();
        }

        private void BuildStage()
        {
            // The 200 px stage is laid out from the top: an optional play button or toggle row,
            // then the key selector, then the value slot shared by choiceBox and valueSlider. A
            // 120 px button is centered at Left (200 - 120) / 2 = 40.
            int top = 4;
            Control selector;
            SvgDocument sliderImage;

            if (state.GetIsReady())
            {
                playButton = ControlFactory.CreateButton(StringTable.GetStartText(), ImageExtensions.ApplyColorTint(ScienceVirtualLab.Properties.Resources.play, Color.White), 120, 36);
                playButton.Top = 4;
                playButton.Left = (200 - playButton.Width) / 2;
                stagePanel.Controls.Add(playButton);
                top = playButton.Bottom + 4;
                playButton.Click += PlayButton_Click;
            }
            else if (state.GetIsHidden())
            {
                Panel row = CreateToggleRow();
                row.Top = 4;
                row.Left = (200 - row.Width) / 2;
                stagePanel.Controls.Add(row);
                top = row.Bottom + 4;
            }

            selector = BuildKeySelector(top);
            stagePanel.Controls.Add(selector);

            // choiceBox and valueSlider share the same top, and UpdateValueControls makes only one
            // of them visible.
            choiceBox = ControlFactory.CreateComboBox(192, 4, selector.Bottom + 16);
            stagePanel.Controls.Add(choiceBox);
            choiceBox.Visible = false;

            sliderImage = new SvgDocument(ScienceVirtualLab.Properties.Resources.vertical_slider_view);
            valueSlider = ControlFactory.CreateProgress(sliderImage, sliderWidth, 50);
            valueSlider.Left = (200 - sliderWidth) / 2;
            valueSlider.Top = choiceBox.Top;
            stagePanel.Controls.Add(valueSlider);

            // The handlers are attached first, so the initial values set by UpdateValueControls
            // can already raise them.
            valueSlider.ValueChanged += ValueSlider_ValueChanged;
            choiceBox.SelectedIndexChanged += ChoiceBox_SelectedIndexChanged;
            UpdateValueControls();
            stagePanel.Resize += StagePanel_Resize;
        }

        private Panel CreateToggleRow()
        {
            Panel row = new Panel();
            Label caption = new Label() { Text = StringTable.GetToggleLabel(), Font = Theme.MediumFont(false), AutoSize = false, Width = 100, Height = 30, TextAlign = ContentAlignment.MiddleCenter, ForeColor = Theme.TextColor };
            toggleBox = ControlFactory.CreateActionButton(70, 30);
            toggleBox.CheckedChanged += ToggleBox_CheckedChanged;
            row.Controls.Add(caption);
            row.Controls.Add(toggleBox);
            LayoutHelpers.LayoutChildrenHorizontally(row);
            // The row ends at the toggle's right edge, so it can be centered in the stage like the
            // play button.
            row.Width = toggleBox.Right;
            row.Height = toggleBox.Height;
            return row;
        }

        private void ToggleBox_CheckedChanged(object sender, EventArgs e)
        {
            // The toggle's checked state becomes the experiment's locked flag, and the preview is
            // redrawn.
            state.SetIsLocked(toggleBox.Checked);
            QueueRender();
        }

        private void StagePanel_Resize(object sender, EventArgs e)
        {
            Panel panel = sender as Panel;
            // The slider fills the stage below its top with a 4 px bottom margin; in a 500 px
            // panel with the slider at top 150 it becomes 346 px tall.
            valueSlider.Height = panel.Height - valueSlider.Top - 4;
        }

        private void ChoiceBox_SelectedIndexChanged(object sender, EventArgs e)
        {
            // For categorical variables the selected index itself is stored as the value; a busy
            // experiment is reset so it restarts with the new value.
            state.GetGraph().GetVariable(selectedKey).Value = choiceBox.SelectedIndex;
            if (state.GetIsBusy())
            {
                state.OnResetting();
            }
            QueueRender();
        }

        private Control BuildKeySelector(int top = 0)
        {
            List<string> keys = state.GetGraph().VariableNames;
            int height = 28;
            // The first variable is selected initially; an empty variable list makes keys[0]
            // throw.
            selectedKey = keys[0];

            // With a single variable there is nothing to choose, so only its label is shown.
            if (keys.Count == 1)
            {
                return new Label() { Font = Theme.MediumFont(false), TextAlign = ContentAlignment.MiddleCenter, Width = 200, Height = height, Margin = new Padding(0), Padding = new Padding(0), ForeColor = Theme.TextColor, Text = state.GetGraph().GetVariable(selectedKey).FormatKey(StringTable.GetString0()), Top = top };
            }

            // Radio buttons wrap inside a flow capped at 200 px wide; the minimum height set below
            // keeps the flow at its wrapped height for that width.
            FlowLayoutPanel flow = new FlowLayoutPanel() { AutoSize = true, AutoSizeMode = AutoSizeMode.GrowAndShrink, FlowDirection = FlowDirection.LeftToRight, MaximumSize = new Size(200, 0), BackColor = Theme.CanvasColor, Left = 4, Top = top };
            foreach (string key in keys)
            {
                ReadingItem item = state.GetGraph().GetVariable(key);
                RadioButton option = new RadioButton() { Text = item.FormatKey(StringTable.GetString0()), Margin = new Padding(0), BackColor = Theme.CanvasColor, ForeColor = Theme.GlareColor, Font = Theme.MediumFont(false), Tag = key, AutoSize = true, Cursor = Cursors.Hand };
                // CheckedChanged is attached before Checked is set, so the initially selected
                // option gets the accent color at once.
                option.CheckedChanged += KeyOption_CheckedChanged;
                option.Checked = key.Equals(selectedKey);
                option.Click += KeyOption_Click;
                flow.Controls.Add(option);
            }
            flow.MinimumSize = new Size(0, flow.GetPreferredSize(flow.MaximumSize).Height);
            return flow;
        }

        private void KeyOption_CheckedChanged(object sender, EventArgs e)
        {
            RadioButton option = sender as RadioButton;
            // Fires for both the newly checked and the newly unchecked button, so the selected key
            // shows the accent color and the others the glare color.
            option.ForeColor = option.Checked ? Theme.AccentColor : Theme.GlareColor;
        }

        private void KeyOption_Click(object sender, EventArgs e)
        {
            // The variable name is kept in Tag; clicking the key that is already selected does
            // nothing.
            string key = (sender as Control).Tag.ToString();
            if (key.Equals(selectedKey))
            {
                return;
            }
            selectedKey = key;
            UpdateValueControls();
        }

        private void UpdateValueControls()
        {
            ReadingItem item = state.GetGraph().GetVariable(selectedKey);
            if (item.IsCategorical)
            {
                choiceBox.Items.Clear();
                choiceBox.Items.AddRange(item.Categories.ToArray());
                // Convert.ToInt32 rounds the stored float to the nearest integer, with halves
                // going to even (2.5 gives 2). Setting the index raises SelectedIndexChanged,
                // which writes the index back and queues a render.
                choiceBox.SelectedIndex = Convert.ToInt32(item.Value);
                valueSlider.Visible = false;
                choiceBox.Visible = true;
                return;
            }

            // The value is captured before the range changes; if the range update moves the
            // slider, ValueChanged writes that value into the same item, and the final assignment
            // restores the captured one.
            float value = item.Value;
            valueSlider.Minimum = 0f;
            valueSlider.Maximum = item.Max;
            valueSlider.Minimum = item.Min;
            valueSlider.SmallChange = item.Step;
            valueSlider.LargeChange = item.Step;
            valueSlider.Value = value;
            valueSlider.Visible = true;
            choiceBox.Visible = false;
        }

        private void PlayButton_Click(object sender, EventArgs e)
        {
            // While counting, the button acts as Stop: the experiment is reset, both timers stop,
            // the countdown label is removed and the slider is unlocked.
            if (isCounting)
            {
                state.OnResetting();
                playButton.Text = StringTable.GetStartText();
                isCounting = false;
                pollTimer.Enabled = false;
                countdownTimer.Enabled = false;
                countdownLabel.Parent = null;
                valueSlider.Enabled = true;
                QueueRender();
                return;
            }

            isCounting = true;
            // On start the countdown begins at countdownSeconds and the poll interval comes from
            // the experiment's scale; pollTimer stays off until CountdownTimer_Tick ends the
            // countdown.
            countdownValue = countdownSeconds;
            state.OnBeforeRender();
            QueueRender();
            pollTimer.Interval = state.GetScale();

            // Centers the 120 px label on the root; in an 800 by 600 root it lands at 340, 240.
            countdownLabel.Left = (rootControl.Width - countdownLabel.Width) / 2;
            countdownLabel.Top = (rootControl.Height - countdownLabel.Height) / 2;
            countdownLabel.Text = countdownValue + StringTable.GetString0();
            countdownLabel.Parent = rootControl;
            countdownLabel.BringToFront();

            pollTimer.Enabled = false;
            countdownTimer.Enabled = true;
            playButton.Text = StringTable.GetStopText();
            valueSlider.Enabled = false;
        }

        private void ValueSlider_ValueChanged(object sender, EventArgs e)
        {
            // Writes the slider value into the selected variable and shows its rounded form on the
            // slider; a busy experiment is reset.
            ReadingItem item = state.GetGraph().GetVariable(selectedKey);
            item.Value = valueSlider.Value;
            valueSlider.Text = item.RoundedValue() + StringTable.GetString0();
            if (state.GetIsBusy())
            {
                state.OnResetting();
            }
            if (state.GetIsHidden())
            {
                state.GetIsLocked();
            }
            QueueRender();
        }

        private void RenderWorker_DoWork(object sender, DoWorkEventArgs e)
        {
            // Runs off the UI thread; the argument is the Size captured by QueueRender, so the
            // bitmap matches the preview size at queue time.
            Size size = (Size)e.Argument;
            e.Result = state.CreateAlignedBitmap(size.Width, size.Height, ContentAlignment.MiddleCenter);
        }

        private void RenderWorker_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            // The old image is disposed only when a new one arrives; a failed or empty render
            // leaves the previous image in place.
            if (e.Error == null && e.Result != null)
            {
                if (previewBox.Image != null)
                {
                    previewBox.Image.Dispose();
                }
                previewBox.Image = (Image)e.Result;
            }
            if (pendingRedraw)
            {
                SaveSnapshot();
                pendingRedraw = false;
            }
            // Both completion handlers clear the flag and start the next job; without this no
            // further job would run.
            isRendering = false;
            RunNextJob();
        }

        public override void OnDeactivated()
        {
            base.OnDeactivated();
            // Leaving the view stops any run by simulating a Stop click, pauses the refresh timer
            // and stops sound.
            if (isCounting)
            {
                PlayButton_Click(playButton, null);
            }
            if (state.GetIsBusy())
            {
                refreshTimer.Enabled = false;
            }
            ExperimentBase.StopSound();
        }

        private void CursorWorker_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            // A failed or empty cursor render restores the arrow and releases the previous custom
            // cursor and its icon handle.
            if (e.Error != null || e.Result == null)
            {
                if (previewBox.Cursor != Cursors.Arrow)
                {
                    previewBox.Cursor = Cursors.Arrow;
                }
                if (customCursor != null)
                {
                    customCursor.Dispose();
                }
                ReleaseCursorIcon();
            }
            else
            {
                Bitmap bitmap = (Bitmap)e.Result;
                // GetHicon creates a separate native icon, so the bitmap can be disposed once the
                // cursor exists, while the handle lives on in cursorIcon.
                IntPtr icon = bitmap.GetHicon();
                previewBox.Cursor = new Cursor(icon);
                if (customCursor != null)
                {
                    customCursor.Dispose();
                }
                // The previous cursor and icon are released before the new handle is stored, so at
                // most one icon handle is held.
                ReleaseCursorIcon();
                cursorIcon = icon;
                customCursor = previewBox.Cursor;
                bitmap.Dispose();
            }
            isRendering = false;
            RunNextJob();
        }

        [DllImport("user32.dll")]
        private static extern bool DestroyIcon(IntPtr handle);

        private void ReleaseCursorIcon()
        {
            // Icon handles from GetHicon are not freed by the garbage collector, so they are
            // destroyed through user32 on Windows NT platforms; the field is cleared in every
            // case.
            if (cursorIcon != IntPtr.Zero && Environment.OSVersion.Platform == PlatformID.Win32NT)
            {
                DestroyIcon(cursorIcon);
            }
            cursorIcon = IntPtr.Zero;
        }

        private void CursorWorker_DoWork(object sender, DoWorkEventArgs e)
        {
            // Reads cursorPoint at run time, so several moves while a job waits collapse into one
            // render at the latest position.
            e.Result = CreateCursorBitmap(cursorPoint);
        }

        private void PreviewBox_MouseMove(object sender, MouseEventArgs e)
        {
            UpdateCursor();
        }

        private void UpdateCursor()
        {
            // Skips the update when magnify mode is off, or when the mouse is outside the preview
            // or within 4 px of any edge; in a 300 px wide box, x = 297 is skipped because 300 -
            // 297 < 4.
            Point point = previewBox.PointToClient(Cursor.Position);
            if (!cursorActive || !previewBox.ClientRectangle.Contains(point) || previewBox.ClientSize.Width - point.X < 4 || point.X < 4 || previewBox.ClientSize.Height - point.Y < 4 || point.Y < 4)
            {
                return;
            }
            KeyValuePair<BackgroundWorker, object> job = new KeyValuePair<BackgroundWorker, object>(cursorWorker, null);
            cursorPoint = point;
            // At most one cursor job waits in the queue; the point it will use has already been
            // updated above.
            if (!HasJob(cursorWorker))
            {
                pendingJobs.Add(job);
            }
            RunNextJob();
        }

        private Bitmap CreateCursorBitmap(Point point)
        {
            // The worker checks again because the mode or the mouse may have changed while the job
            // waited; null leads the completion handler back to the arrow.
            if (!cursorActive || !previewBox.ClientRectangle.Contains(point) || point.X < 4 || point.Y < 4)
            {
                return null;
            }
            int width = previewBox.ClientSize.Width;
            int height = previewBox.ClientSize.Height;
            // The mouse position is passed as a fraction of the preview size, so x = 150 in a 300
            // px box gives 0.5.
            float relativeX = (float)point.X / (float)width;
            float relativeY = (float)point.Y / (float)height;
            Color backColor = previewBox.BackColor;
            Size size = ControlFactory.ScaleSize(previewBox.ClientSize);
            int targetWidth = size.Width;
            int targetHeight = size.Height;
            int tileWidth = ControlFactory.DefaultTileWidth;
            int tileHeight = ControlFactory.DefaultTileHeight;
            try
            {
                // Any exception while drawing is swallowed and reported as null, which resets the
                // cursor to the arrow.
                return state.CreateStyledBitmap(targetWidth, targetHeight, tileWidth, tileHeight, relativeX, relativeY, backColor, ContentAlignment.MiddleCenter);
            }
            catch
            {
            }
            return null;
        }

        private bool HasJob(BackgroundWorker worker)
        {
            foreach (KeyValuePair<BackgroundWorker, object> job in pendingJobs)
            {
                if (job.Key.Equals(worker))
                {
                    return true;
                }
            }
            return false;
        }

        private void RemoveJobs(BackgroundWorker worker)
        {
            List<KeyValuePair<BackgroundWorker, object>> remaining = new List<KeyValuePair<BackgroundWorker, object>>();
            foreach (KeyValuePair<BackgroundWorker, object> job in pendingJobs)
            {
                if (!job.Key.Equals(worker))
                {
                    remaining.Add(job);
                }
            }
            // The field is replaced with a filtered copy instead of being edited during
            // enumeration.
            pendingJobs = remaining;
        }

        private void RunNextJob()
        {
            // Starts nothing while a job is running; isRendering is cleared only by the two
            // completion handlers.
            if (isRendering || renderWorker.IsBusy || cursorWorker.IsBusy)
            {
                return;
            }
            if (pendingJobs.Count > 0)
            {
                isRendering = true;
                // Jobs run in the order they were queued.
                KeyValuePair<BackgroundWorker, object> job = pendingJobs[0];
                pendingJobs.RemoveAt(0);
                job.Key.RunWorkerAsync(job.Value);
            }
        }

        public override void InitializeContent()
        {
            // Adds one to the run counter in the graph's NotCounts of the experiment loaded from
            // the owner; the key must already exist, because reading a missing key through the
            // indexer throws.
            Dictionary<string, int> counters = owner.LoadExperiment().GetGraph().NotCounts;
            counters[StringTable.GetRunCountKey()] = counters[StringTable.GetRunCountKey()] + 1;
        }

        public override void ReloadContent()
        {
            // Reloading only locks the slider.
            valueSlider.Enabled = false;
        }
    }
}
