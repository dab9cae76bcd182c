/*
 * Shows a borderless, centred modal form whose visible surface is a single CloseablePanel, sized
 * as a fraction of the screen's working area or to custom pixel values. Callers register content
 * controls by name and footer buttons by alignment. OnResize then lays the content out in a
 * scrolling flow panel and the footer in left, centre and right flow panels. Opening and closing
 * can fade the form's Opacity in steps driven by one shared timer, and fadeDirection records which
 * way it is moving. Most setters push their value straight into the panel, but size and footer
 * settings only take effect at the next layout pass.
 */
using App.Controls;
using App.Text;
using Lib;
using NiceViews;
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.Linq;
using System.Windows.Forms;

namespace Controls {
    /// <summary>
    /// A borderless form whose background is made transparent so that only the child panel shows;
    /// it holds the content and footer registries and the fade state shared by load, close and the
    /// timer tick.
    /// </summary>
    internal class ModalDialog : Form {

        #region Local ModalSizes Constants

        /// <summary>
        /// Fractions of the working-area width or height for each ModalSize, applied by
        /// ScaleBySize.
        /// </summary>
        private const float TinyScale = 0.15f;
        private const float SmallScale = 0.30f;
        private const float MediumScale = 0.50f;
        private const float LargeScale = 0.75f;
        private const float FullScale = 1.00f;

        #endregion

        #region Local Color Constants

        private const string AccentColorHex = "#0478B2";
        private const string WhiteColorHex = "#ffffff";
        private const string LightGrayColorHex = "#F5F5F5";
        private const string BlackColorHex = "#000000";

        #endregion
        /// <summary>
        /// Shared by every instance and applied in OnLoad only when non-null, so it must be set
        /// before a dialog loads.
        /// </summary>
        public static Icon DialogIcon;
        #region Public Accessors

        public ModalSize GetWidthMode() {
            return widthMode;
        }
        public void SetWidthMode(ModalSize value) {
            widthMode = value;
        }
        public ModalSize GetHeightMode() {
            return heightMode;
        }
        public void SetHeightMode(ModalSize value) {
            heightMode = value;
        }

        public int GetCustomWidth() {
            return customWidth;
        }
        public void SetCustomWidth(int value) {
            customWidth = value;
        }
        public int GetCustomHeight() {
            return customHeight;
        }
        public void SetCustomHeight(int value) {
            customHeight = value;
        }
        public Color GetAccentColor() {
            return accentColor;
        }
        public void SetAccentColor(Color value) {
            // The fill is pushed to the panel at once, and UpdatePanelLayout applies it again on
            // every resize.
            accentColor = value;
            panel.FillColor(value);
        }
        public Color GetTextColor() {
            return textColor;
        }
        public void SetTextColor(Color value) {
            textColor = value;
            panel.ForeColor = value;
        }
        public int GetGutter() {
            return gutter;
        }
        public void SetGutter(int value) {
            gutter = value;
            // Besides storing it, the gutter becomes the panel's corner radius.
            panel.CornerRadius(value);
        }
        public int GetMargin() {
            return margin;
        }
        public void SetMargin(int value) {
            margin = value;
            // Besides storing it, the margin is forwarded to the panel's buttons; content and
            // footer spacing read it again at the next layout.
            panel.ButtonMargin(value);
        }
        public string GetTitle() {
            return title;
        }
        public void SetTitle(string value) {
            title = value;
            panel.Text = value;
        }
        public bool GetShowHeader() {
            return showHeader;
        }
        public void SetShowHeader(bool value) {
            showHeader = value;
            // The header flag also switches dragging on the panel.
            panel.DragEnabled(value);
        }
        public int GetHeaderHeight() {
            return headerHeight;
        }
        public void SetHeaderHeight(int value) {
            headerHeight = value;
            panel.BarHeight(value);
        }
        public int GetFooterHeight() {
            return footerHeight;
        }
        public void SetFooterHeight(int value) {
            // Only read by GetFooterBounds and GetContentBounds, so a change shows after the next
            // resize.
            footerHeight = value;
        }
        public bool GetContentOverHeader() {
            return contentOverHeader;
        }
        public void SetContentOverHeader(bool value) {
            contentOverHeader = value;
            // Content-over-header also calls the panel's Hidden with the same flag;
            // GetContentBounds then starts content at margin instead of headerHeight.
            panel.Hidden(value);
        }
        public bool GetCompactFooter() {
            return compactFooter;
        }
        public void SetCompactFooter(bool value) {
            compactFooter = value;
        }
        public bool GetFadeInOnLoad() {
            return fadeInOnLoad;
        }
        public void SetFadeInOnLoad(bool value) {
            fadeInOnLoad = value;
        }
        public bool GetFadeOutOnClose() {
            return fadeOutOnClose;
        }
        public void SetFadeOutOnClose(bool value) {
            fadeOutOnClose = value;
        }
        public int GetFadeDuration() {
            return fadeDuration;
        }
        public void SetFadeDuration(int value) {
            fadeDuration = value;
        }
        public Color GetHighlightColor() {
            return highlightColor;
        }
        public void SetHighlightColor(Color value) {
            highlightColor = value;
        }
        public double GetDimLevel() {
            return dimLevel;
        }
        public void SetDimLevel(double value) {
            dimLevel = value;
        }
        public Color GetScrollPanelColor() {
            return scrollPanelColor;
        }
        public void SetScrollPanelColor(Color value) {
            scrollPanelColor = value;
            scrollPanel.BackColor = value;
        }
        #endregion
        #region Timer

        /// <summary>
        /// One timer serves both fades, and fadeDirection decides which way each tick moves
        /// Opacity.
        /// </summary>
        private Timer fadeTimer;

        #endregion

        #region Private Variables

        /// <summary>
        /// Used only when the matching mode is ModalSize.CUSTOM.
        /// </summary>
        private int customWidth = 0;
        private int customHeight = 0;
        /// <summary>
        /// The visible dialog surface; it hosts the scroll panel and the footer panels.
        /// </summary>
        private CloseablePanel panel;
        private bool contentOverHeader = false;
        private bool compactFooter = false;
        private const int FullOpacityPercent = 100;
        private bool fadeInOnLoad = true;
        private bool fadeOutOnClose = true;
        /// <summary>
        /// Total fade time in milliseconds, split evenly over fadeSteps ticks.
        /// </summary>
        private int fadeDuration = 200;
        private int fadeSteps = 10;
        /// <summary>
        /// +1 while fading in and -1 while fading out; BeginClose reads it to spot a close already
        /// in progress.
        /// </summary>
        private int fadeDirection = 1;
        /// <summary>
        /// Sized to GetContentBounds and scrolls when contentPanel grows taller than it.
        /// </summary>
        private Panel scrollPanel;
        private FlowLayoutPanel contentPanel;

        #region Settings

        private ModalSize widthMode = ModalSize.MEDIUM;
        private ModalSize heightMode = ModalSize.MEDIUM;
        private Color accentColor = ColorTranslator.FromHtml(StringTable.GetString285());
        private Color textColor = Color.White;
        private int gutter = 20;
        private int margin = 20;
        private string title = StringTable.GetString0();
        private bool showHeader = true;
        private int headerHeight = 50;
        private int footerHeight = 60;
        /// <summary>
        /// Serves both as BackColor and TransparencyKey, so the form's own background pixels are
        /// not drawn and only the panel is seen.
        /// </summary>
        private Color transparentColor = ColorTranslator.FromHtml(StringTable.GetString286());
        private Color highlightColor = Color.Lime;
        private double dimLevel = 0.3;
        private Color scrollPanelColor = ColorTranslator.FromHtml(StringTable.GetString287());

        #endregion

        #endregion

        #region Constructors

        public ModalDialog() {
            // TransparencyKey makes every pixel of this colour see-through, and painting the whole
            // form background in it leaves just the panel visible.
            TransparencyKey = transparentColor;
            BackColor = transparentColor;

            panel = new CloseablePanel();
            // The panel takes the form's font now; the later Font assignment reaches it through
            // OnFontChanged.
            panel.Font = Font;
            panel.Text = title;
            Controls.Add(panel);


            AllowTransparency = true;
            WindowState = FormWindowState.Normal;
            FormBorderStyle = FormBorderStyle.None;

            // The panel's close request goes through BeginClose, so it honours the fade-out
            // setting.
            panel.AddCloseRequested(OnCloseRequested);
            scrollPanel = new Panel {
                BackColor =scrollPanelColor,
                AutoScroll = true
            };
            contentPanel = new FlowLayoutPanel {
                Left = margin,
                FlowDirection = FlowDirection.LeftToRight,
                AutoSize = true,
                AutoSizeMode = AutoSizeMode.GrowAndShrink
            };

            // The interval is not set here; OnLoad and BeginClose set it just before enabling the
            // timer.
            fadeTimer = new Timer();
            fadeTimer.Tick += OnFadeTimerTick;

            Font = new System.Drawing.Font(StringTable.GetString282(), 14, FontStyle.Regular);
            ShowInTaskbar =true;
    }

        #endregion

        #region Methods

        /// <summary>
        /// Content controls keyed by unique name; LayoutContent adds them to contentPanel in the
        /// dictionary's enumeration order.
        /// </summary>
        private System.Collections.Generic.Dictionary<string, System.Windows.Forms.Control> contentControls = new System.Collections.Generic.Dictionary<string, System.Windows.Forms.Control>();
        /// <summary>
        /// Footer controls with their alignment; list order is flow order inside each alignment's
        /// panel.
        /// </summary>
        private System.Collections.Generic.List<System.Collections.Generic.KeyValuePair<Lib.ItemAlignment, System.Windows.Forms.Control>> footerItems = new System.Collections.Generic.List<System.Collections.Generic.KeyValuePair<Lib.ItemAlignment, System.Windows.Forms.Control>>();
        /// <summary>
        /// Timer Methods
        /// Change the opacity to animate Show Modal and Close
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void OnFadeTimerTick(object sender, EventArgs e)
        {
            // Each tick moves Opacity by 1/fadeSteps, clamped to 0 to 1; with 10 steps a fade from
            // 0 reaches 1 after 10 ticks.
            Opacity = Math.Max(0, Math.Min(1, Opacity + fadeDirection / (double)fadeSteps));
            // animation finished?
            if ((Opacity == 1 || Opacity == 0) && (fadeDirection > 0 || Enabled))
            {
                // The timer stops only at an end value, and then only when fading in or when the
                // form is enabled.
                fadeTimer.Enabled = false;// Stop the timer
                // A finished fade-out ends with the real Close, which runs OnFormClosing and
                // disposes the timer.
                if (fadeDirection < 0)
                { // If is closing, close the form
                    Close();
                }
            }
        }

        protected override void OnFormClosing(FormClosingEventArgs e) {
            // The timer is released here so no tick can fire on a form that is closing.
            fadeTimer.Dispose();
            base.OnFormClosing(e);
        }

        private void OnCloseRequested(object sender, EventArgs e) {
            BeginClose();
        }
        /// <summary>
        /// Start close this form
        /// </summary>
        public void BeginClose() {
            // is closing already?
            if (fadeTimer.Enabled && fadeDirection < 0) {
                // Returns early while a fade-out is running, so repeated close clicks do not
                // restart it.
                return;
            }// Skip
            // play animation
            if (fadeOutOnClose)
            {
                // Integer division: 200 / 10 gives 20 ms per tick. fadeDuration must be at least
                // fadeSteps, because the WinForms Timer needs an interval of 1 ms or more.
                fadeTimer.Interval = fadeDuration / fadeSteps;// defines the interval
                fadeDirection = -1;// fade out
                fadeTimer.Enabled = true;// start
            }
            else
            {// no animation
                // Without a fade the form closes at once.
                Close();
            }
        }

        public int GetDialogWidth() {
            if (widthMode.Equals(ModalSize.CUSTOM)) {
                return customWidth;
            }
            // Non-custom sizes come from the working area of the screen the form is on, so the
            // taskbar is left out; for example MEDIUM on a 1920-wide area gives 960.
            Size screenSize = System.Windows.Forms.Screen.FromControl(this).WorkingArea.Size;
            return ScaleBySize(widthMode, screenSize.Width);
        }

        public int GetDialogHeight() {
            if (heightMode.Equals(ModalSize.CUSTOM)) {
                return customHeight;
            }
            Size screenSize = System.Windows.Forms.Screen.FromControl(this).WorkingArea.Size;
            return ScaleBySize(heightMode, screenSize.Height);
        }

        public int GetContentWidth() {
            // Width minus one and a half margins; for 960 with margin 20 this gives 960 - 20 - 10
            // = 930.
            return GetDialogWidth() - margin - margin / 2;
        }

        public static int ScaleBySize(ModalSize size, int length) {
            // CUSTOM and any unlisted mode keep this 1.00 default, so they return the full length.
            float scale = 1.00f;
            switch (size) {
                case ModalSize.TINY:
                    scale = TinyScale;
                    break;
                case ModalSize.SMALL:
                    scale = SmallScale;
                    break;
                case ModalSize.MEDIUM:
                    scale = MediumScale;
                    break;
                case ModalSize.LARGE:
                    scale = LargeScale;
                    break;
                case ModalSize.FULL:
                    scale = FullScale;
                    break;
            }
            // Convert.ToInt32 rounds to the nearest integer; 1366 * 0.15 = 204.9 becomes 205.
            return Convert.ToInt32(length * scale);
        }

        public System.Drawing.Rectangle GetHeaderBounds() {
            int width = GetDialogWidth();
            int height = GetDialogHeight();
            // The header is a strip of headerHeight at the top, as wide as the dialog.
            return new System.Drawing.Rectangle(0, 0, width, headerHeight);
        }

        public System.Drawing.Rectangle GetFooterBounds() {
            int width = GetDialogWidth();
            int height = GetDialogHeight();
            // The footer is the bottom strip; for a height of 540 it starts at y 480 and is 60
            // high.
            return new System.Drawing.Rectangle(0, height - footerHeight, width, footerHeight);
        }

        public System.Drawing.Rectangle GetContentBounds() {
            int width = GetDialogWidth();
            int height = GetDialogHeight();
            // Content starts below the header, or just one margin down when it overlaps the
            // header.
            int top = contentOverHeader ? margin : headerHeight;
            // With the defaults and a height of 540, content spans 540 - 50 - 60 = 430; a compact
            // footer takes only one margin off the bottom instead.
            int contentHeight = compactFooter ? height - top - margin : height - top - footerHeight;
            return new System.Drawing.Rectangle(0, top, width, contentHeight);
        }

        protected override void OnLoad(EventArgs e) {// When open this form
            // Centring uses working-area sizes only, so the position is measured from the screen
            // origin.
            Size screenSize = System.Windows.Forms.Screen.FromControl(this).WorkingArea.Size;
            // Size
            int width = GetDialogWidth();
            int height = GetDialogHeight();
            // Setting ClientSize here normally raises OnResize, which is what first lays out
            // content and footer.
            ClientSize = new Size(width, height);
            // Top and Left
            Top = (screenSize.Height - height) / 2;
            Left = (screenSize.Width - width) / 2;
            UpdatePanelLayout();
            // Animation
            if (fadeInOnLoad) //apenas se animation estiver ativo
            {
                fadeTimer.Interval = fadeDuration / fadeSteps;// defines the interval
                // Opacity is zeroed before Visible is set, so the form never shows at full opacity
                // before the fade.
                Opacity = 0; // starts with opacity zero
                fadeDirection = 1; // fade in
                fadeTimer.Enabled = true; // start animation
            }
            // When is Visible
            Visible = true;
            BringToFront();

            if (DialogIcon != null)
            {
                // A null icon leaves the form's existing icon in place.
                Icon = DialogIcon;
            }

            // A null or empty title falls back to a StringTable value for the window caption.
            Text = string.IsNullOrEmpty(GetTitle()) ? StringTable.GetString0() : GetTitle();

            // The base call comes last, so Load subscribers see the form already sized, placed and
            // visible.
            base.OnLoad(e);
        }

        protected override void OnResize(EventArgs e) {
            base.OnResize(e);
            // Both layouts depend on the dialog size, so they are redone on every resize.
            UpdatePanelLayout();
            LayoutContent();
        }

        private void UpdatePanelLayout() {
            //Size
            int width = GetDialogWidth();
            int height = GetDialogHeight();
            // The panel takes the computed dialog size, not the current client size.
            panel.Width = width;
            panel.Height = height;

            //Posição
            panel.Left = (ClientSize.Width - width) / 2;
            // The panel is centred in the client area; when they are the same size the offsets are
            // 0.
            panel.Top = (ClientRectangle.Height - height) / 2;

            // Cor do modal
            panel.FillColor(accentColor);
            panel.ForeColor = textColor;
            // Invalida o conteúdo
            panel.Invalidate();
        }

        private void LayoutContent() {
            System.Drawing.Rectangle bounds = GetContentBounds();
            // The scroll panel fills the content bounds, for example 0, 50, 960 by 430 with the
            // defaults.
            scrollPanel.Location = bounds.Location;
            scrollPanel.Size = bounds.Size;

            contentPanel.Left = margin / 2;
            // Width is capped at the content width so the flow wraps, and a height of 0 leaves
            // height uncapped.
            contentPanel.MaximumSize = new System.Drawing.Size(GetContentWidth(), 0);

            // Adding to the same parents on every resize keeps a single copy of each container.
            panel.Controls.Add(scrollPanel);
            scrollPanel.Controls.Add(contentPanel);
            // Clearing and refilling keeps the panel matched to the dictionary, including controls
            // added since the last layout.
            contentPanel.Controls.Clear();
            foreach (Control control in contentControls.Values) {
                contentPanel.Controls.Add(control);
            }
            // Minimum height is the lowest control Bottom, or 0 when there is no content, because
            // DefaultIfEmpty supplies a default of 0.
            contentPanel.MinimumSize = new Size(0, contentControls.Values.Select(control => control.Bottom).DefaultIfEmpty().Max());
            // The footer is rebuilt on every content layout, so footer items registered before a
            // resize appear after it.
            LayoutFooter();
        }

        private void LayoutFooter() {
            //Posição do footer
            System.Drawing.Rectangle bounds = GetFooterBounds();

            // Panels for align footer components
            FlowLayoutPanel leftPanel = new FlowLayoutPanel
            {
                FlowDirection = FlowDirection.LeftToRight,
                AutoSize = true,
                AutoSizeMode = AutoSizeMode.GrowAndShrink,
                BackColor = accentColor
            };
            // Each layout builds fresh panels; adding a control to one takes it out of its
            // previous parent.
            FlowLayoutPanel centerPanel = new FlowLayoutPanel
            {
                FlowDirection = FlowDirection.LeftToRight,
                AutoSize = true,
                AutoSizeMode = AutoSizeMode.GrowAndShrink,
                BackColor = accentColor
            };
            FlowLayoutPanel rightPanel = new FlowLayoutPanel
            {
                FlowDirection = FlowDirection.RightToLeft,
                AutoSize = true,
                AutoSizeMode = AutoSizeMode.GrowAndShrink,
                BackColor = accentColor
            };
            // Any alignment other than Left or Center goes to the right panel.
            foreach (System.Collections.Generic.KeyValuePair<
                ItemAlignment, Control
                > item in footerItems)
            {
                Control control = item.Value;
                // Half a margin on each side puts one full margin between neighbouring footer
                // items.
                control.Margin = new Padding(margin / 2, 0, margin / 2, 0);
                if (item.Key.Equals(ItemAlignment.Left)) {
                    leftPanel.Controls.Add(control);
                } else if (item.Key.Equals(ItemAlignment.Center)) {
                    centerPanel.Controls.Add(control);
                } else {
                    // The right panel flows right to left, so the earliest item in footerItems
                    // sits at the far right.
                    rightPanel.Controls.Add(control);
                }
            }
            //left
            if (leftPanel.Controls.Count > 0) {
                // A panel is only added when it has items, so empty alignments take no space.
                panel.Controls.Add(leftPanel);
                // Vertically centred in the footer strip: a 40-high panel in a 60-high footer at y
                // 480 gets top 490.
                leftPanel.Top = bounds.Top + (bounds.Height - leftPanel.ClientRectangle.Height) / 2;
                leftPanel.Left = bounds.Left + margin / 2;
            }
            //center
            if (centerPanel.Controls.Count > 0) {
                panel.Controls.Add(centerPanel);
                centerPanel.Top = bounds.Top + (bounds.Height - centerPanel.ClientRectangle.Height) / 2;
                // Centred horizontally across the full footer width.
                centerPanel.Left = bounds.Left + (bounds.Width - centerPanel.ClientRectangle.Width) / 2;
            }
            //right
            if (rightPanel.Controls.Count > 0) {
                panel.Controls.Add(rightPanel);
                rightPanel.Top = bounds.Top + (bounds.Height - rightPanel.ClientSize.Height) / 2;
                // The right edge is kept half a margin inside the footer's right side.
                rightPanel.Left = bounds.Left + bounds.Width - margin / 2 - rightPanel.ClientSize.Width;
            }
        }

        public string AddControl(Control control, float widthRatio = 1.00f, bool fullRow = false, string name = "") {
            // Without a name, the smallest free numeric suffix is used, so a second control of one
            // type gets index 1.
            if (string.IsNullOrEmpty(name)) {
                name = control.GetType().Name + StringTable.GetString288();
                int index = 0;
                while (contentControls.ContainsKey(name + index.ToString())) {
                    index++;
                }
                name += index.ToString();
            }
            // Only an explicitly repeated name can reach this check, and it throws rather than
            // replace the existing control.
            if (contentControls.ContainsKey(name)) {
                throw new Exception(StringTable.GetString289());
            }
            int contentWidth = GetContentWidth();
            if (widthRatio > 0.00f) {
                // Width is a fraction of the content width minus half a margin; 930 * 0.5 = 465,
                // then 465 - 10 = 455. A ratio of 0 or less keeps the control's own width.
                control.Width = Convert.ToInt32(contentWidth * widthRatio) - margin / 2;
            }

            Padding padding = new Padding(margin / 2, margin / 2, 0, 0);
            if (fullRow) {
                // Right padding takes up the rest of the row so the flow must wrap after this
                // control; a 455-wide control gets 930 - 455 - 10 = 465.
                padding = new Padding(padding.Left, padding.Top, contentWidth - control.ClientRectangle.Width - padding.Left, 0);
            }
            control.Margin = padding;
            control.Name = name;
            // Registration only; the control appears at the next LayoutContent, which runs on
            // resize.
            contentControls[name] = control;
            return name;
        }

        public TextField AddTextField(string label, float widthRatio = 1.00F, string text = "", bool fullRow = false, string name = "") {
            // The field is built by the shared factory and then placed through AddControl like any
            // other content.
            TextField field = Acoustics.Charting.ControlFactory.CreateTextBox(label, 260, 80, 4);
            field.InnerControl().Text = text;
            // The generated name is not returned; GetControlByName needs an explicit name to find
            // the field later.
            AddControl(field, widthRatio, fullRow, name);
            return field;
        }

        public ComboBoxField AddComboField(string label, System.Collections.Generic.List<string> items, float widthRatio = 1.00f, string text = "", bool fullRow = false, string name = "") {
            ComboBoxField field = Acoustics.Charting.ControlFactory.CreateDropdown(label, new string[0], 260, 80, 4);
            ComboBox comboBox = field.InnerControl() as ComboBox;
            // A null item list leaves the combo box empty.
            if (items != null) {
                System.Windows.Forms.ComboBox.ObjectCollection comboItems = comboBox.Items;
                object[] values = items.ToArray();
                comboItems.AddRange(values);
            }
            // Text is set after the items are loaded.
            comboBox.Text = text;
            AddControl(field, widthRatio, fullRow, name);
            return field;
        }

        public Label AddLabel(string text, bool autoSize = false, System.Drawing.ContentAlignment alignment = System.Drawing.ContentAlignment.TopLeft, float heightRatio = 0.00f, float widthRatio = 1.00f, bool fullRow = false, string name = "") {
            Label label = new Label {
                Font = Font,
                TextAlign = alignment,
                Text = text,
                AutoSize = autoSize,
                ForeColor = Color.WhiteSmoke
            };
            // Height is derived from the current content area, so labels added before sizing
            // settings change keep the old proportion.
            int contentHeight = GetContentBounds().Height;
            if (!autoSize && heightRatio > 0.00f) {
                // With a content height of 430 and a ratio of 0.5, the label is 215 - 20 = 195
                // high; auto-sized labels ignore the ratio.
                label.Height = Convert.ToInt32(heightRatio * contentHeight) - margin;
            }
            AddControl(label, widthRatio, fullRow, name);
            return label;
        }

        protected override void OnFontChanged(EventArgs e) {
            base.OnFontChanged(e);
            // Keeps the panel's font in step with the form.
            panel.Font = Font;
        }

        public void AddAlignedItem(ActionButton button, Lib.ItemAlignment alignment) {
            // Appended, so in the right-aligned panel it lands to the left of earlier items.
            footerItems.Add(
                new System.Collections.Generic.KeyValuePair<
                    ItemAlignment, Control
                >(alignment, button)
            );
        }

        public ActionButton InsertButton(string text, Image image = null, EventHandler onClick = null, string backColor = "", string foreColor = "") {
            // Callers' colours or StringTable defaults replace the factory fill and text colour.
            ActionButton button = CreateButton(text, image, 100, 40);
            button.FillColor(ColorTranslator.FromHtml(string.IsNullOrEmpty(backColor) ? StringTable.GetString290() : backColor));
            button.ForeColor = ColorTranslator.FromHtml(string.IsNullOrEmpty(foreColor) ? StringTable.GetString291() : foreColor);
            if (onClick != null) {
                button.Click += onClick;
            }

            // Inserted first, so it shows at the far right of the footer.
            footerItems.Insert(0, new System.Collections.Generic.KeyValuePair<ItemAlignment, Control>(ItemAlignment.Right, button));

            return button;
        }

        public ActionButton AddButton(string text, Image image = null, EventHandler onClick = null, string backColor = "", string foreColor = "") {
            ActionButton button = CreateButton(text, image, 100, 40);
            button.FillColor(ColorTranslator.FromHtml(string.IsNullOrEmpty(backColor) ? StringTable.GetString292() : backColor));
            button.ForeColor = ColorTranslator.FromHtml(string.IsNullOrEmpty(foreColor) ? StringTable.GetString293() : foreColor);
            if (onClick != null) {
                button.Click += onClick;
            }

            // Appended, so each new right-aligned button sits to the left of the previous ones.
            footerItems.Add(
                new System.Collections.Generic.KeyValuePair<
                    ItemAlignment, System.Windows.Forms.Control
                >(ItemAlignment.Right, button)
            );

            return button;
        }

        public ActionButton AddCancelButton(string text = "Cancel") {
            // The cancel button closes through BeginClose, the same path as the panel's close
            // request.
            return AddButton(text, null, OnCancelClick, StringTable.GetString0(), StringTable.GetString0());
        }

        private ActionButton CreateButton(string text, Image image, int width = 150, int height = 40) {
            ActionButton button = new ActionButton {
                Text = text,
                Image = image,
                Width = width,
                Height = height,
                ImageAlign = ContentAlignment.MiddleLeft
            };
            button.FillColor(Color.Blue);
            button.ForeColor = Color.White;
            button.Cursor = Cursors.Hand;
            button.Font = Font;
            // The corner radius is a quarter of the height, 10 for a 40-high button.
            button.CornerRadius(height / 4);
            return button;
        }

        public Control GetControlByName(string name) {
            // Returns null for an unknown name instead of throwing.
            if (contentControls.ContainsKey(name)) {
                return contentControls[name];
            }
            return null;
        }

        private void InitializeComponent()
        {
            SuspendLayout();
            ClientSize = new System.Drawing.Size(284, 261);
            Name = StringTable.GetString294();
            Load += OnDialogLoad;
            ResumeLayout(false);
        }

        private void OnDialogLoad(object sender, EventArgs e)
        {


        }

        public void SetItemsEnabled(bool enabled) {
            foreach (System.Collections.Generic.KeyValuePair<Lib.ItemAlignment, System.Windows.Forms.Control> item in footerItems) {
                // Only footer items are toggled; content controls keep their state.
                item.Value.Enabled = enabled;
            }
        }

        #endregion

        #region Method Events

        private void OnCancelClick(object sender, EventArgs e) {
            // Follows the fade-out setting just like a close request from the panel.
            BeginClose();
        }
        #endregion
    }
}
