/*
 * Builds WinForms controls styled with Theme colors and fonts, and assembles the HTML fragments
 * shown in WebBrowser panes for experiments and apparatus. Each control factory constructs one
 * control, sets its size, position and styling, and returns it without adding it to any parent, so
 * placing it is up to the caller. The HTML builders join pieces formatted from StringTable
 * templates: BuildReport and BuildDocument draw on GetImage, BuildList, GetStyle and GetFeedback,
 * and SetBrowserHtml wraps a finished body in a page template and hands it to a browser made by
 * CreateBrowser. Theme's static state must be ready before any of these run.
 */
using App.Controls;
using App.Text;
using Controls;
using Experiments;
using Lib;
using NiceViews;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Text.RegularExpressions;
using System.Windows.Forms;
using System.ComponentModel;



namespace Acoustics.Charting
{
    static class ControlFactory
    {
        #region ////////////// Pannel  //////////////////////
        /// <summary>
        /// Scales a size to a fixed-range width while keeping its aspect ratio: the width is
        /// tripled, then clamped to MinScaledWidth..MaxScaledWidth, and the height follows with
        /// integer division. For example, 500x400 gives 1500, which is raised to 2000, and the
        /// height is 2000*400/500 = 1600. 1200x300 gives 3600, which is capped at 3000, and the
        /// height is 750. A zero input width throws DivideByZeroException on the height line.
        /// </summary>
        public static Size ScaleSize(Size p)
        {
            var width = Math.Min(MaxScaledWidth, Math.Max(MinScaledWidth, p.Width * 3));
            var height = (width * p.Height) / (p.Width);

            return new Size(width, height);
        }
        #endregion

        #region ////////////// Loading View  //////////////////////
        /// <summary>
        /// These are public mutable statics, so a change made anywhere affects every later call
        /// that reads them; ScaleSize reads the min and max widths on each call.
        /// </summary>
        public static int DefaultTileWidth = 150;
        public static int DefaultTileHeight = 150;
        public static int MinScaledWidth = 2000;
        public static int MaxScaledWidth = 3000;
        public static int LargeLimit = 2000;
        public static int MediumLimit = 1500;
        #endregion

        #region ////////////// Menu Items  //////////////////////
        /// <summary>
        /// Makes a pill-shaped button: the corner radius is half the height, so the default 36
        /// gives 18. Each call creates a new bold medium Font.
        /// </summary>
        static public ActionButton CreateButton(string title, Image image, int width = 200, int height = 36)
        {
            var item = new ActionButton
            {
                Text = title,
                Image = image,
                Width = width,
                Height = height,
                ImageAlign = ContentAlignment.MiddleLeft,
            };
            item.FillColor(Theme.PrimaryColor);
            item.ForeColor = Color.White;
            item.Cursor = Cursors.Hand;
            item.Font = Theme.MediumFont(true);

            item.CornerRadius(height / 2);
            item.IconPadding(8);
            return item;
        }

        /// <summary>
        /// The styling setters all run before Build, so whatever Build produces sees the final
        /// colors, font and alignment. The extraColor default is passed through unchanged.
        /// </summary>
        public static HoverLabel CreateItem(string name, Image resource, ItemAlignment textAlignment, string extraColor = "")
        {

            HoverLabel item = new HoverLabel(name, resource);
            item.TextColor(Theme.AccentColor);
            item.ItemForeColor(Theme.PrimaryColor);
            item.BackgroundColor(Color.WhiteSmoke);
            item.MenuLineColor(Color.White);
            item.ItemFont(Theme.MediumFont(true));
            item.ItemTextAlign(textAlignment);
            item.ExtraColor(extraColor);
            item.Build();
            return item;
        }

        /// <summary>
        /// This is the same configuration sequence as CreateItem, applied to an InteractiveLabel;
        /// the two must be kept in step if the shared styling changes.
        /// </summary>
        public static InteractiveLabel CreateAltItem(string name, Image resource, ItemAlignment textAlignment, string extraColor = "")
        {
            InteractiveLabel item = new InteractiveLabel(name, resource);

            item.TextColor(Theme.AccentColor);
            item.ItemForeColor(Theme.PrimaryColor);
            item.BackgroundColor(Color.WhiteSmoke);
            item.MenuLineColor(Color.White);
            item.ItemFont(Theme.MediumFont(true));
            item.ItemTextAlign(textAlignment);
            item.ExtraColor(extraColor);
            item.Build();
            return item;
        }
        #endregion

        #region ////////////// Base 1  //////////////////////
        /// <summary>
        /// Returns a panel at the origin with zero margin and padding, sized by the arguments.
        /// </summary>
        static public Panel CreatePanel(int width = 10, int height = 10, Color? color = null)
        {
            color = color ?? Theme.CanvasColor;
            return new Panel
            {
                Top = 0,
                Left = 0,
                Height = height,
                Width = width,
                Margin = new Padding(0),
                Padding = new Padding(0)
            };
        }

        static public WebBrowser CreateBrowser(bool hasScroll = true)
        {
            // Turns off the context menu, drag-and-drop onto the control and browser shortcuts,
            // and suppresses script error dialogs, so the pane acts only as a display surface.
            var browser = new WebBrowser
            {
                ScriptErrorsSuppressed = true,
                IsWebBrowserContextMenuEnabled = false,
                AllowWebBrowserDrop = false,
                ScrollBarsEnabled = hasScroll,
                WebBrowserShortcutsEnabled = false,
                BackColor = Theme.CanvasColor,
            };
            browser.Stop(); // binds its engine now: under Mono one bound after another browser is disposed throws when a dialog disables its form
            return browser;
        }
        /// <summary>
        /// Formats the section-style template with the given title and with the same table entry
        /// that Theme parses into AccentColor, so section headers carry the accent value.
        /// </summary>
        static string GetStyle(string title)
        {
            return String.Format(StringTable.GetString580(), title, StringTable.GetString506());
        }





        /// <summary>
        /// When an argument is null or empty, primary falls back to BackgroundColor and backColor
        /// falls back to TextColor, both as HTML color strings. The page template then receives
        /// body, the two colors, FontSizeLarge, FontFamilyName and one more table string, in that
        /// argument order. Setting DocumentText loads the page asynchronously, so the DOM is not
        /// ready when this method returns.
        /// </summary>
        static public void SetBrowserHtml(WebBrowser wb, string body, string primary = "", string backColor = "")
        {
            if (string.IsNullOrEmpty(primary))
            {
                primary = ColorTranslator.ToHtml(Theme.BackgroundColor);
            }

            if (string.IsNullOrEmpty(backColor))
            {
                backColor = ColorTranslator.ToHtml(Theme.TextColor);
            }
            var html = string.Format(StringTable.GetString561(), body, primary, backColor, Theme.FontSizeLarge,
                Theme.FontFamilyName, StringTable.GetString562());

            wb.DocumentText = html;
        }

        #endregion
        #region ////////////// Code In Web Browser  //////////////////////
        /// <summary>
        /// Appends sections in a fixed order, each formatted with the same section template and its
        /// own GetStyle header. With isFeedback false, the sections are aim, image, apparatus list,
        /// principle, assessment, procedure and marking scheme. With isFeedback true, only image,
        /// principle and the readings section are kept, and the readings section appears only when
        /// GetFeedback returns text.
        /// </summary>
        public static string BuildReport(ExperimentDefinition test, bool isFeedback = false)
        {
            var html = StringTable.GetString0();
            if (!isFeedback)
                html += string.Format(StringTable.GetString563(), test.Aim2, GetStyle(StringTable.GetString564()));


            html += string.Format(StringTable.GetString563(), GetImage(test.ImagePath), GetStyle(StringTable.GetString565()));
            if (!isFeedback)
            {
                html += string.Format(StringTable.GetString563(), BuildList(test.Apparatus2), GetStyle(StringTable.GetString566()));
            }
            html += string.Format(StringTable.GetString563(), test.Principle2, GetStyle(StringTable.GetString443()));
            if (!isFeedback)
            {
                // When AppConfig.CanAccess(test) is false, the assessment and procedure bodies are
                // replaced by the same placeholder string; the BuildSummary theory text is gated
                // the same way.
                html += string.Format(StringTable.GetString563(),
                    AppConfig.CanAccess(test) ? BuildList(test.Assessment2) : StringTable.GetString567(),
                    GetStyle(StringTable.GetString568()));
            }
            if (!isFeedback)
            {
                html += string.Format(StringTable.GetString563(),
                    AppConfig.CanAccess(test) ? test.Procedure2 : StringTable.GetString567(),
                    GetStyle(StringTable.GetString569()));
            }
            if (isFeedback)
            {
                // showAll false limits the readings to variables flagged IsNegated.
                var readings = GetFeedback(test, false);
                if (!string.IsNullOrEmpty(readings))
                {
                    html += string.Format(StringTable.GetString563(), readings, GetStyle(StringTable.GetString570()));
                }
            }
            if (!isFeedback)
            {
                html += string.Format(StringTable.GetString563(), ScienceVirtualLab.Properties.Resources.marking_scheme,
                    GetStyle(StringTable.GetString571()));
            }
            return html;
        }
        /// <summary>
        /// Loads the experiment and walks its graph's Variables, formatting name, key, value and
        /// unit for each item that is IsNegated, or for every item when showAll is true. The
        /// wrapper strings are added only when some text has accumulated, so with no matching items
        /// BuildReport sees an empty result and drops the section.
        /// </summary>
        static string GetFeedback(ExperimentDefinition test, bool showAll = false)
        {
            string body = StringTable.GetString0();
            foreach (ReadingItem item in test.LoadExperiment().GetGraph().Variables.Values)
            {
                if (item.IsNegated || showAll)
                {
                    body += string.Format(StringTable.GetString572(), item.Name, item.Key, item.Value,
                        item.Unit);
                }
            }

            if (body.Length > 0) body = StringTable.GetString573() + body + StringTable.GetString574();
            return body;
        }

        /// <summary>
        /// Collects the first capture group of every regex match in source, formats each with the
        /// same list-item template BuildList uses, and wraps the whole run in a separate container
        /// template.
        /// </summary>
        static string HandleMarkingPre(string source)
        {

            Regex valueRegex = new Regex(StringTable.GetString575());
            string body = StringTable.GetString0();
            foreach (Match r in valueRegex.Matches(source))
            {
                body += string.Format(StringTable.GetString576(), r.Groups[1].Value);
            }

            return string.Format(StringTable.GetString577(), body);
        }
        /// <summary>
        /// Returns only the formatted theory, or the access placeholder when CanAccess fails; html
        /// stays at the table's initial string and is prefixed unchanged.
        /// </summary>
        public static string BuildSummary(ExperimentDefinition test)
        {
            string html = StringTable.GetString0();
            string body = StringTable.GetString0();
            if (AppConfig.CanAccess(test))
            {
                body = test.Theory2;
            }
            else
            {
                body = StringTable.GetString567();
            }

            return html + string.Format(StringTable.GetString578(), body);
        }


        /// <summary>
        /// Formats each entry with the list-item template and wraps the joined items in the list
        /// template, so an empty list still yields the wrapper. A null list throws at the foreach.
        /// </summary>
        public static string BuildList(List<string> markings)
        {
            string body = StringTable.GetString0();
            foreach (var marking in markings)
            {
                body += string.Format(StringTable.GetString576(), marking);
            }

            body = string.Format(StringTable.GetString579(), body);
            return body;
        }

        /// <summary>
        /// A missing file yields the table's initial string in place of an image tag, so a report
        /// never references an absent image. File.Exists resolves a relative path against the
        /// process's current directory.
        /// </summary>
        static string GetImage(string path)
        {
            if (!File.Exists(path))
            {
                return StringTable.GetString0();
            }
            return string.Format(StringTable.GetString581(), path);
        }

        /// <summary>
        /// Appends the image, then the description, then the tips list in that order. Description
        /// and tips pass through ConvertMarkingScheme first, and each part is skipped when it is
        /// empty. A null Tips list throws at Count.
        /// </summary>
        public static string BuildDocument(ApparatusDefinition apparatus)
        {
            string body = StringTable.GetString0();
            body += GetImage(apparatus.ImagePath);
            if (!string.IsNullOrEmpty(apparatus.Description))
            {
                string description = ConvertMarkingScheme(apparatus.Description);
                body += string.Format(StringTable.GetString582(), description);
            }
            if (apparatus.Tips.Count > 0)
            {
                string tips = StringTable.GetString0();
                foreach (string tip in apparatus.Tips)
                {
                    tips += string.Format(StringTable.GetString576(), ConvertMarkingScheme(tip));
                }
                body += string.Format(StringTable.GetString583(), tips, GetStyle(StringTable.GetString568()));
            }
            return body;
        }
        /// <summary>
        /// Two different tokens are rewritten to the same replacement, first one and then the
        /// other. A null line throws.
        /// </summary>
        static string ConvertMarkingScheme(string line)
        {
            return line.Replace(StringTable.GetString584(), StringTable.GetString585()).Replace(StringTable.GetString409(), StringTable.GetString585());
        }

        #endregion
        #region ////////////// Table //////////////////////

        public static DataGridView CreateGrid(int width = 100, int height = 60,
            bool isSortable = false, bool isFormat = false)
        {
            // The same 40-pixel value sets both the header height and the row template height, so
            // headers and rows line up.
            var headerHeight = 40;

            var grid = new DataGridView
            {
                Left = 0,
                Top = 0,
                Width = width,
                Height = height,
                Font = Theme.MediumFont(),
                BorderStyle = BorderStyle.None,
                ColumnHeadersHeight = headerHeight,
                ColumnHeadersHeightSizeMode = DataGridViewColumnHeadersHeightSizeMode.DisableResizing,
                BackgroundColor = Theme.CanvasColor,
                AllowUserToDeleteRows = false,
                AllowUserToAddRows = false,
                AllowUserToOrderColumns = false,
                AutoSizeColumnsMode = DataGridViewAutoSizeColumnsMode.Fill,
                ReadOnly = false,
            };

            // Without turning header visual styles off, WinForms draws headers with system styles
            // and ignores the header colors set below.
            grid.EnableHeadersVisualStyles = false;
            // The alternating rows, column headers and row headers all share this 10% lighter
            // canvas shade.
            var firstColor = ControlPaint.Light(Theme.CanvasColor, 0.1f);


            grid.RowTemplate.Height = headerHeight;
            grid.RowsDefaultCellStyle.BackColor = Theme.CanvasColor;
            grid.AlternatingRowsDefaultCellStyle.BackColor = firstColor;
            grid.RowsDefaultCellStyle.ForeColor = Theme.GlareColor;
            grid.AlternatingRowsDefaultCellStyle.ForeColor = Theme.GlareColor;

            //header
            grid.ColumnHeadersDefaultCellStyle.Font = Theme.MediumFont(true);
            grid.ColumnHeadersDefaultCellStyle.ForeColor = Theme.GlareColor;
            grid.ColumnHeadersDefaultCellStyle.BackColor = firstColor;

            grid.RowHeadersDefaultCellStyle.BackColor = firstColor;
            // isFormat removes cell and header borders for a flat look.
            if (isFormat)
            {
                grid.CellBorderStyle = DataGridViewCellBorderStyle.None;
                grid.ColumnHeadersBorderStyle = DataGridViewHeaderBorderStyle.None;
                grid.RowHeadersBorderStyle = DataGridViewHeaderBorderStyle.None;
            }
            if (!isSortable)
            {
                // The handler runs as each column is added, so every column added later is made
                // unsortable; it must be attached before the caller adds columns.
                grid.ColumnAdded += (x, y) => { y.Column.SortMode = DataGridViewColumnSortMode.NotSortable; };
            }

            return grid;
        }


        #endregion

        #region ////////////// Pair //////////////////////

        /// <summary>
        /// The slider works in a 0–100 float range, so callers pass progress as a percentage.
        /// </summary>
        public static Slider CreateProgress(SvgDocument diagram, int width, int height)
        {
            var slider = new Slider();
            slider.Diagram(diagram);
            slider.Width = width;
            slider.Height = height;
            slider.Maximum = 100f;
            slider.Minimum = 0f;
            slider.TrackColor(Theme.Accent2Color);
            slider.ThumbColor(Theme.HighlightColor);
            slider.Font = Theme.MediumFont(true);
            slider.Margin = new Padding(0);
            slider.Padding = new Padding(0);
            return slider;
        }

        public static ComboBox CreateComboBox(int width = 50, int left = 0, int top = 0)
        {
            return new ComboBox
            {
                Left = left,
                Top = top,
                Width = width,
                Font = Theme.MediumFont(false),
                DropDownStyle = ComboBoxStyle.DropDownList
            };
        }

        /// <summary>
        /// The badge is a fixed 32x32 square whatever SVG it shows. Note that the parameter order
        /// is top, then left. The idle color is white darkened by 10%, hover is pure white, and
        /// checked uses HighlightColor.
        /// </summary>
        public static SvgButton CreateBadge(string svg, int top = 0, int left = 0, bool isCheckable = false)
        {
            var size = 32;
            var button = new SvgButton();
            button.SvgSource = svg;
            button.HoverColor = Color.White;
            button.BaseColor = ControlPaint.Dark(Color.White, 0.1f);
            button.CheckedColor = Theme.HighlightColor;
            button.StrokeSelector = StringTable.GetString586();
            button.FillSelector = StringTable.GetString587();
            button.IsCheckable = isCheckable;
            button.Top = top;
            button.Left = left;
            button.Width = size;
            button.Height = size;
            return button;
        }

        /// <summary>
        /// Only the checked color is themed here; the unchecked appearance is the ToggleButton
        /// default.
        /// </summary>
        public static ToggleButton CreateActionButton(int width = 70, int height = 30)
        {
            var but = new ToggleButton
            {
                Cursor = Cursors.Hand,
                Width = width,
                Height = height,
                Font = Theme.MediumFont(true)
            };
            but.CheckedColor(Theme.HighlightColor);
            return but;
        }

        static public TextField
            CreateTextBox(string nv, int width = 260, int height = 80, int
                margin = 4)
        {
            // The wrapper uses BodyFont, while the inner TextBox is set to MediumFont below, so
            // typed text is larger than the field's own font. If InnerControl is not a TextBox,
            // the cast yields null and the font line throws.
            var but = new TextField { Text = nv, Width = width, Height = height, Font = Theme.BodyFont(false), Margin = new Padding(margin) };
            but.IdleColor(Color.LightGray);
            but.FocusColor(Theme.SecondaryColor);
            but.ErrorColor(Theme.WarmColor);
            (but.InnerControl() as TextBox).Font = Theme.MediumFont(false);

            return but;
        }
        static public ComboBoxField CreateDropdown(string nv, string[] source, int width = 260, int
      height = 80, int margin = 4)
        {
            // Items are loaded into the inner ComboBox from source, which must not be null; the
            // fonts follow the same two-font pattern as CreateTextBox.
            var but = new ComboBoxField { Text = nv, Width = width, Height = height, Font = Theme.BodyFont(false), Margin = new Padding(margin) };
            but.IdleColor(Color.LightGray);
            but.FocusColor(Theme.SecondaryColor);
            but.ErrorColor(Theme.WarmColor);
            (but.InnerControl() as ComboBox).Font = Theme.MediumFont(false);

            (but.InnerControl() as ComboBox).Items.AddRange(source);
            return but;
        }
        public static SuffixTextField CreateInputField(string nv, int width = 260, int
            height = 80)
        {
            // Unlike CreateTextBox, the idle color is SurfaceColor and the margin is fixed at 4.
            var but = new SuffixTextField { Text = nv, Width = width, Height = height, Font = Theme.BodyFont(false), Margin = new Padding(4) };
            but.IdleColor(Theme.SurfaceColor);
            but.FocusColor(Theme.SecondaryColor);
            but.ErrorColor(Theme.WarmColor);
            (but.InnerControl() as TextBox).Font = Theme.MediumFont(false);

            return but;
        }
        public static TimePicker CreateDatePicker(string nv, int width = 260, int
            height = 80)
        {
            // The inner control is cast to DateTimePicker; any other inner type makes the font
            // assignment throw.
            var but = new TimePicker { Text = nv, Width = width, Height = height, Font = Theme.BodyFont(false), Margin = new Padding(4) };
            but.IdleColor(Theme.SurfaceColor);
            but.FocusColor(Theme.SecondaryColor);
            but.ErrorColor(Theme.WarmColor);
            (but.InnerControl() as DateTimePicker).Font = Theme.MediumFont(false);

            return but;
        }
        public static ImageTextField CreateMultilineField(string nv, int width = 260, int
      height = 80)
        {
            // The wrapper font here is NormalFont, not BodyFont, and the inner TextBox again gets
            // MediumFont.
            var but = new ImageTextField { Text = nv, Width = width, Height = height, Font = Theme.NormalFont(false), Margin = new Padding(4) };
            but.IdleColor(Theme.SurfaceColor);
            but.FocusColor(Theme.SecondaryColor);
            but.ErrorColor(Theme.WarmColor);
            (but.InnerControl() as TextBox).Font = Theme.MediumFont(false);

            return but;
        }

        #endregion
        #region ////////////// Others //////////////////////

        static public BadgeControl CreateLabel(string text, int left = 10, int top = 10, int
             width = 100, int height = 40)
        {
            // The label fills with a lightened canvas color, has a one-pixel bottom inset and a
            // minimum width of 150, which is above the default width of 100.
            var la = new BadgeControl();
            la.FillColor(ControlPaint.Light(Theme.CanvasColor));
            la.ForeColor = Theme.TextColor;
            la.Height = height;
            la.Width = width;
            la.BottomInset(1);
            la.Text = text;
            la.Font = Theme.MediumFont(false);
            la.Padding = new Padding(6);
            la.Top = top;
            la.Left = left;
            la.Margin = new Padding(0);
            la.MinimumWidth(150);
            return la;
        }


        public static Divider CreateCaption(string text, int left = 4, int top = 4, int width = 100,
    int height = 30)
        {
            // The line and the text share SecondaryColor.
            var la = new Divider()
            {
                Text = text,
                Left = left,
                Top = top,
                Width = width,
                Height = height
            };
            la.LineColor = Theme.SecondaryColor;
            la.ForeColor = Theme.SecondaryColor;
            la.Font = Theme.MediumFont();
            return la;
        }

        public static ModalDialog CreateDialog()
        {
            // Both the accent color (a darkened primary) and the text color come from Theme; size
            // and content are left for the caller to set.
            var dialog = new ModalDialog { Font = Theme.MediumFont(false) };
            dialog.SetAccentColor(Theme.DarkPrimaryColor);
            dialog.SetTextColor(Theme.GlareColor);
            return dialog;
        }

        public static StatusTile CreateBadgeLabel(int index, string text)
        {
            // Active and base colors are both HighlightColor; only the border colors and the
            // highlight differ between states. The tile is fixed at 64x40, with a 4-pixel left and
            // top margin.
            var tile = new StatusTile();
            tile.ActiveColor(Theme.HighlightColor);
            tile.BaseColor(Theme.HighlightColor);
            tile.HighlightColor(Theme.BorderColor);
            tile.ActiveBorderColor(Theme.RoseColor);
            tile.InactiveBorderColor(Theme.CoralColor);
            tile.Font = Theme.NormalFont(false);
            tile.Index = index;
            tile.Text = text;
            tile.Width = 64;
            tile.Height = 40;
            tile.Margin = new Padding(4, 4, 0, 0);
            return tile;
        }

        public static ZoomPanControl CreateChart(int left = 0, int top = 0, int width = 100, int height = 100)
        {
            var chart = new ZoomPanControl
            {
                Left = left,
                Top = top,
                Width = width,
                Height = height,
                Margin = default(Padding),
                Padding = default(Padding),
                BackColor = Theme.CanvasColor,
                ForeColor = Color.White,
                Font = Theme.NormalFont(false)
            };
            chart.SetTitleFont(Theme.MediumFont(true));
            // The view bounds are set once from the initial width and height at origin 0,0;
            // resizing the control later does not update them here.
            chart.GetView().SetBounds(new RectangleF(0f, 0f, width, height));
            return chart;
        }
        #endregion

        #region ////////////// Buttons //////////////////////
        public static RoundButton CreateRoundButton(string t, Color preColor, int width = 150,
    int height = 40, int fontSize = 18)
        {
            // preColor and postColor start equal, so the button shows one color until a caller
            // changes postColor.
            var but = new RoundButton
            {
                preColor = preColor,
                postColor = preColor,
                Font = Theme.SizedFont(fontSize, false),
                ForeColor = Theme.BackgroundColor,
                Text = t,
                Width = width,
                Height = height,
                Cursor = Cursors.Hand
            };
            return but;
        }


        #endregion

        #region ////////////// Progressbar Resource //////////////////////

        public static ChevronBar CreateGradientBar(int width = 300, int height = 20)
        {


            // SegmentsPerItem must be set before the loop below, which reads it back to size the
            // state list.
            var rect = new ChevronBar();
            rect.Margin(2);
            rect.InactiveColor(Theme.BorderColor);
            rect.HighlightColor(Theme.TextColor);
            rect.OutlineColor(Theme.DarkBorderColor);
            rect.ArrowAngle(90f);
            rect.SegmentsPerItem(5);
            rect.Width = width;
            rect.Height = height;
            rect.Left = 0;
            rect.Top = 0;
            // The three segment colors match the factor 3 in the loop.
            rect.SegmentColors().AddRange(new Color[] { Theme.AmberColor, Theme.RoseColor, Theme.WarmColor });
            // With 5 segments per item and 3 items, this adds 15 states, all starting as false.
            for (int i = 0; i < rect.SegmentsPerItem() * 3; i++)
            {
                rect.SegmentStates.Add(false);
            }

            return rect;
        }
        #endregion

        #region ////////////// Buttons2 //////////////////////

        public static SegmentedBar CreateTrackBar(int width = 300, int height = 32)
        {
            var rect = new SegmentedBar();
            rect.SelectedColor = Theme.HighlightColor;
            rect.ItemColor = Theme.BorderColor;
            rect.Cursor = Cursors.Hand;
            rect.Width = width;
            rect.Height = height;
            // A radius of half the height makes the ends fully round; the default 32 gives 16.
            // Setting Height after this line would not update the radius.
            rect.CornerRadius = rect.Height / 2;
            rect.Font = Theme.MediumFont(true);
            return rect;
        }

        /// <summary>
        /// Shows a small-width, medium-height modal with one centered label and a single
        /// cancel-style button, and blocks until the user closes it.
        /// </summary>
        public static void ShowMessage(string message, string title)
        {
            var dialog = CreateDialog();
            dialog.SetWidthMode(ModalSize.SMALL);
            dialog.SetHeightMode(ModalSize.MEDIUM);
            dialog.SetTitle(title);
            dialog.AddLabel(message, false, ContentAlignment.MiddleCenter, 1f, 1f, true, StringTable.GetString0());
            dialog.AddCancelButton(StringTable.GetString456());
            dialog.ShowDialog();
        }
        #endregion
    }
}
