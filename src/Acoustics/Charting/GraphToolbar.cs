/*
 * Builds the small strip that sits above one graph series, with a title, a lock indicator on the
 * left, and draw and clear buttons on the right. Two flags, locked and drawing, drive the strip;
 * RefreshState mirrors them onto the buttons and empties the collected points whenever drawing is
 * not active. The owner is told through the two callbacks passed to the constructor: one when the
 * draw button toggles, one when the strip is cleared. BuildStyle turns the plot type and palette
 * index into the series look, and BuildElbowPoints turns a two-point line into a right-angle path.
 */
using ScienceVirtualLab;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using App.Text;
using Controls;
using Experiments;

namespace Acoustics.Charting
{
    partial class GraphToolbar
    {
        /// <summary>
        /// Panel that hosts every control of the toolbar; the owner places it through Surface.
        /// </summary>
        private Control surface;
        public Control Surface => surface;
        private SvgButton checkButton;
        private SvgButton drawButton;
        private SvgButton clearButton;
        private const string PointHint = "Locate data points on graph.";
        private const string LineHint = "Draw line of best fit on graph points.\nClick 2 points on the graph to plot a line.";
        private const string QuadraticHint = "Draw quadratic curve on graph points.\nClick 3 points on the graph to plot a curve.";
        private const string SlopeHint = "Draw slope on graph.\nClick 2 points on the line of best fit to draw a slope.";
        private const string ClearPointsHint = "Remove all points on graph.";
        private const string ClearLineHint = "Remove line from graph.";
        private const string ClearCurveHint = "Remove curve from graph.";
        private const string ClearSlopeHint = "Remove slope from graph.";
        /// <summary>
        /// Chooses the tooltips in AddButtons and the series look in BuildStyle.
        /// </summary>
        private ScienceVirtualLab.GraphPlotType plotType;
        public ScienceVirtualLab.GraphPlotType PlotType => plotType;
        private int width;
        private int height;
        private const int Spacing = 4;
        private const int ButtonSize = 30;
        /// <summary>
        /// Palette slot shared by the series fill and, except for slopes, the line colour.
        /// </summary>
        private int colorIndex;
        public int ColorIndex => colorIndex;
        private bool isLocked;
        /// <summary>
        /// Locking always ends drawing first, so the draw button cannot look checked while the
        /// strip is locked.
        /// </summary>
        public bool IsLocked
        {
            get => isLocked;
            set
            {
                isLocked = value;
                if (isLocked) isDrawing = false;
                RefreshState();
            }
        }
        private bool isDrawing;
        /// <summary>
        /// Turning drawing off while unlocked runs the full clear path, so series points are
        /// removed and the cleared callback fires, just as a click on the clear button would.
        /// </summary>
        public bool IsDrawing
        {
            get => isDrawing;
            set
            {
                isDrawing = value;
                if (!isLocked && !isDrawing) OnClearClicked(clearButton, null);
                RefreshState();
            }
        }
        private EventHandler drawToggled;
        private EventHandler cleared;
        private ToolTip toolTip;
        private PointSeries style;
        public PointSeries Style => style;
        /// <summary>
        /// Returned by reference, so callers add to this same list; RefreshState empties it each
        /// time drawing is not active.
        /// </summary>
        private List<PointF> points = new List<PointF>();
        /// <summary>
        /// The list of user-drawn points.
        /// </summary>
        public List<PointF> Points => points;

        /// <summary>
        /// RefreshState needs checkButton and drawButton, so AddButtons must come before it.
        /// </summary>
        public GraphToolbar(int toolbarWidth, int toolbarHeight, string title,
            int paletteIndex, ScienceVirtualLab.GraphPlotType type,
            EventHandler onDrawToggled, EventHandler onCleared)
        {
            width = toolbarWidth;
            height = toolbarHeight;
            colorIndex = paletteIndex;
            plotType = type;

            drawToggled = onDrawToggled;
            cleared = onCleared;
            toolTip = new ToolTip() { InitialDelay = 400, ReshowDelay = 300, AutoPopDelay = 12000, IsBalloon = true };

            surface = ControlFactory.CreatePanel(toolbarWidth, toolbarHeight, null);

            AddTitle(title);
            AddButtons();
            RefreshState();
            // The style is built last, so the clear path, which calls style.ClearPoints, can only
            // run once construction is done.
            InitializeStyle();
        }

        private void InitializeStyle()
        {
            style = BuildStyle(plotType, colorIndex);
        }

        /// <summary>
        /// Point plots show markers and no line; every other type shows a 4-pixel line. Slopes also
        /// use the flag colour and a dotted dash, so they stand out from the curve they sit on.
        /// </summary>
        public static PointSeries BuildStyle(ScienceVirtualLab.GraphPlotType type, int paletteIndex)
        {
            PointSeries series = new PointSeries();
            series.MarkerSize = 6;
            series.MarkerBorderWidth = 6;
            series.FillColor = Theme.PaletteColor(paletteIndex);
            series.MarkerBorderColor = Color.FromArgb(150, Color.White);
            series.ShowLine = !type.Equals(GraphPlotType.POINT);
            series.ShowMarkers = type.Equals(GraphPlotType.POINT);
            series.LineWidth = 4;
            series.LineColor = type.Equals(GraphPlotType.SLOPE) ? Theme.FlagColor : Theme.PaletteColor(paletteIndex);
            if (type.Equals(GraphPlotType.SLOPE)) series.DashStyle = System.Drawing.Drawing2D.DashStyle.Dot;
            return series;
        }

        /// <summary>
        /// Builds a right-angle path from the first two points through a corner at (end.X,
        /// start.Y); for example (1,2) and (4,6) give (1,2), (4,2), (4,6). At least two points are
        /// required, and any after the second are ignored.
        /// </summary>
        public static List<PointF> BuildElbowPoints(List<PointF> linePoints)
        {
            var start = linePoints[0];
            var end = linePoints[1];
            var corner = new PointF(end.X, start.Y);
            return new List<PointF> { start, corner, end };
        }

        private void AddTitle(string text)
        {
            var label = new Label()
            {
                Text = text,
                Font = Theme.NormalFont(false),
                AutoSize = true,
                ForeColor = Theme.GlareColor,
                Left = 34,
                Top = 4
            };
            // Replaces the initial Top so the auto-sized label sits at the vertical centre of the
            // strip; Left 34 keeps it clear of the 30-pixel check button at 4.
            label.Top = (height - label.ClientRectangle.Height) / 2;
            surface.Controls.Add(label);
        }

        private void AddButtons()
        {
            /// Add action buttons
            checkButton = CreateButton(ScienceVirtualLab.Properties.Resources.check_circle, Theme.RoseColor, System.Drawing.Color.DarkGray, false);
            drawButton = CreateButton(ScienceVirtualLab.Properties.Resources.edit_location, Theme.TextColor, Theme.BorderColor, true, true);
            clearButton = CreateButton(ScienceVirtualLab.Properties.Resources.backspace, ControlPaint.Light(Theme.WarmColor), Theme.WarmColor, true);
            int gap = 4;
            checkButton.Left = 4;
            // The buttons are anchored to the right edge: with a width of 200, clear sits at 166
            // and draw at 132, leaving a 4-pixel gap between them.
            clearButton.Left = (width - 4 - 30);
            drawButton.Left = (width - 4 - 60 - gap);
            surface.Controls.Add(checkButton);
            surface.Controls.Add(drawButton);
            surface.Controls.Add(clearButton);
            drawButton.Click += OnDrawClicked;
            clearButton.Click += OnClearClicked;

            var drawHint = StringTable.GetString0();
            var clearHint = StringTable.GetString0();
            // Any type other than point, line or quadratic takes the last branch.
            if (plotType.Equals(GraphPlotType.POINT))
            {
                drawHint = StringTable.GetString429();
                clearHint = StringTable.GetString430();
            }
            else if (plotType.Equals(GraphPlotType.LINE))
            {
                drawHint = StringTable.GetString431();
                clearHint = StringTable.GetString432();
            }
            else if (plotType.Equals(GraphPlotType.QUADRATIC))
            {
                drawHint = StringTable.GetString433();
                clearHint = StringTable.GetString434();
            }
            else
            {
                drawHint = StringTable.GetString435();
                clearHint = StringTable.GetString436();
            }

            toolTip.SetToolTip(drawButton, drawHint);
            toolTip.SetToolTip(clearButton, clearHint);
        }

        private void OnClearClicked(object sender, EventArgs e)
        {
            // Both flags are reset, so a clear also unlocks the strip.
            isDrawing = false;
            isLocked = false;
            style.ClearPoints();
            RefreshState();
            cleared?.Invoke(this, e);
        }

        private void OnDrawClicked(object sender, EventArgs e)
        {
            // While locked, a click changes nothing except repainting the current state, and the
            // owner is not notified.
            if (isLocked)
            {
                RefreshState();
                return;
            }
            isDrawing = !isDrawing;
            RefreshState();
            drawToggled?.Invoke(this, e);
        }

        private SvgButton CreateButton(string svg, Color hoverColor, Color baseColor, bool enabled, bool checkable = false)
        {
            // The top of (height - 30) / 2 centres the 30-pixel button vertically; a 40-pixel
            // strip gives 5.
            var button = ControlFactory.CreateBadge(svg, (height - 30) / 2, 0, false);
            button.Width = 30;
            button.Height = 30;
            button.HoverColor = hoverColor;
            button.BaseColor = baseColor;
            button.Enabled = enabled;
            button.FillSelector = StringTable.GetString437();
            button.IsCheckable = checkable;
            return button;
        }

        public void RefreshState()
        {
            // The rose colour marks the locked state; otherwise the check button uses the dark
            // border colour.
            checkButton.BaseColor = isLocked ? Theme.RoseColor : Theme.DarkBorderColor;
            drawButton.IsChecked = !isLocked && isDrawing;
            checkButton.Invalidate();
            drawButton.Invalidate();
            // Points are only kept during an active, unlocked drawing session.
            if (isLocked || !isDrawing) points.Clear();
        }
    }
}
