/*
 * Builds and manages a Windows Forms chart: a Plot overload creates a fresh Chart with one title,
 * chart area, legend and first series, then places it in a host control. AddXySeries,
 * AddCategorySeries and PlotRanges layer further series on top, each taking the next palette color
 * unless one is given; the numeric ones also widen the shared X range kept in minimumX and
 * maximumX. The public style fields are read when the chart parts are built, while the private Set
 * helpers change both the live chart and the matching field. A right-click menu leads to printing,
 * saving as an image or a maximized window showing a serialized copy of the chart, and three
 * button handlers read their inputs from the button's Tag. Plot must run first, since the other
 * methods index Titles[0], ChartAreas[0] and Legends[0], and ApplyChartSettings needs the host.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows;
using System.Windows.Forms;
using System.Windows.Forms.DataVisualization.Charting;
using System.Windows.Forms.VisualStyles;
using App.Text;

namespace Controls
{
    /// <summary>
    /// A wrapper for the <see cref="Chart"/> class that provides additional functionality and simplifies various tasks in using the <see cref="Chart"/> class.
    /// </summary>
    public class ChartBuilder
    {
        /// <summary>
        /// Container the chart is placed into; Plot and CloneForControl set it, and
        /// ApplyChartSettings clears its controls before adding the chart, so it must be set before
        /// that method runs.
        /// </summary>
        private Control hostControl;
        /// <summary>
        /// Inputs of the latest Plot call; only the categorical overload stores the categories,
        /// while both overloads store the Y values.
        /// </summary>
        private IEnumerable<string> plotCategories;
        private IEnumerable<double> plotYValues;
        /// <summary>
        /// 图表对象.
        /// </summary>
        public Chart Chart = new Chart();
        /// <summary>
        /// 宽度.
        /// </summary>
        public int ChartWidth = 500;
        /// <summary>
        /// 高度.
        /// </summary>
        public int ChartHeight = 300;
        /// <summary>
        /// 图表停靠.
        /// </summary>
        public DockStyle ChartDock = DockStyle.Fill;
        /// <summary>
        /// 四周边距.
        /// </summary>
        public Padding ChartMargin = new Padding(0, 5, 0, 5);
        /// <summary>
        /// 背景色.
        /// </summary>
        public Color ChartBackColor = Color.White;
        /// <summary>
        /// 边框颜色.
        /// </summary>
        public Color BorderlineColor = ColorTranslator.FromHtml(StringTable.GetString25());
        /// <summary>
        /// 边线样式.
        /// </summary>
        public ChartDashStyle BorderlineDashStyle = ChartDashStyle.Solid;
        /// <summary>
        /// 边线宽度.
        /// </summary>
        public int BorderlineWidth = 5;
        /// <summary>
        /// 字体.
        /// </summary>
        public Font TitleFont = new Font(StringTable.GetString26(), 11, FontStyle.Regular);
        /// <summary>
        /// 背景色.
        /// </summary>
        public Color AreaBackColor = Color.White;
        /// <summary>
        /// 图表文字颜色.
        /// </summary>
        public Color TextColor = Color.Black;
        /// <summary>
        /// 图表线条颜色.
        /// </summary>
        public Color GridColor = Color.Black;
        /// <summary>
        /// X轴标题字体.
        /// </summary>
        public Font AxisXTitleFont = new Font(StringTable.GetString26(), 10, FontStyle.Regular);
        /// <summary>
        /// Y轴标题字体.
        /// </summary>
        public Font AxisYTitleFont = new Font(StringTable.GetString26(), 10, FontStyle.Regular);
        /// <summary>
        /// 是否显示 X轴 主网格线.
        /// </summary>
        public bool majorGridXEnabled = true;

        /// <summary>
        /// 是否显示 Y轴 主网格线.
        /// </summary>
        public bool majorGridYEnabled = true;

        /// <summary>
        /// 是否显示 X轴 副网格线.
        /// </summary>
        public bool showMinorGridX = false;

        /// <summary>
        /// 是否显示 Y轴 副网格线.
        /// </summary>
        public bool showMinorGridY = false;

        /// <summary>
        /// 上一次使用的 X 轴间隔.
        /// </summary>
        public double lastAxisInterval;

        /// <summary>
        /// 图表坐标小数位数.
        /// </summary>
        public int RoundDigits = 4;

        /// <summary>
        /// 主网格线间隔数.
        /// </summary>
        public static double TargetIntervalCount = 10;

        /// <summary>
        /// 主网格线间隔保留的有效位数.
        /// </summary>
        public static int IntervalRoundDigits = 2;

        /// <summary>
        /// 图形的线条宽度.
        /// </summary>
        public int SeriesBorderWidth = 3;

        /// <summary>
        /// 阴影偏移距离.
        /// </summary>
        public int SeriesShadowOffset = 1;

        /// <summary>
        /// 阴影颜色.
        /// </summary>
        public Color SeriesShadowColor = Color.Gray;

        /// <summary>
        /// 主题色.
        /// </summary>
        public Color DefaultSeriesColor = ColorTranslator.FromHtml(StringTable.GetString13());

        /// <summary>
        /// 标记点的样式.
        /// </summary>
        public MarkerStyle MarkerStyle = MarkerStyle.Circle;

        /// <summary>
        /// 标记点的边框颜色.
        /// </summary>
        public Color MarkerBorderColor = ColorTranslator.FromHtml(StringTable.GetString27());

        /// <summary>
        /// 标记点的颜色.
        /// </summary>
        public Color MarkerColor = ColorTranslator.FromHtml(StringTable.GetString27());
        /// <summary>
        /// 系列.
        /// </summary>
        private SeriesChartType plotChartType;

        /// <summary>
        /// 标题.
        /// </summary>
        private string chartTitle;

        /// <summary>
        /// 坐标 X 轴名称.
        /// </summary>
        private string axisXTitle;

        /// <summary>
        /// 坐标 Y 轴名称.
        /// </summary>
        private string axisYTitle;

        /// <summary>
        /// 是否显示标记点.
        /// </summary>
        private bool plotShowMarkers;
        /// <summary>
        /// 图例字体
        /// </summary>
        public Font LegendFont = new Font(StringTable.GetString26(), 9, FontStyle.Bold);
        /// <summary>
        /// 图例是否可见
        /// </summary>
        public bool LegendEnabled = true;
        /// <summary>
        /// 右键菜单.
        /// </summary>
        public ContextMenuStrip contextMenu;
        /// <summary>
        /// 第几个颜色.
        /// </summary>
        public int colorIndex = 0;

        /// <summary>
        /// X 轴的最小值和最大值.
        /// </summary>
        public double minimumX = 0, maximumX = 0;

        /// <summary>
        /// Like the other Set helpers below, it writes to the live chart part at index 0 and then
        /// to the matching field, so the chart must already have been built by Plot, and the field
        /// keeps reporting the value now shown.
        /// </summary>
        private void SetChartTitle(string value)
        {
            Chart.Titles[0].Text = value;
            chartTitle = value;
        }

        /// <summary>
        /// OnApplyTitleClick builds the font passed here from the current TitleFont family, so the
        /// family stays fixed and only the size changes.
        /// </summary>
        private void SetTitleFont(Font value)
        {
            Chart.Titles[0].Font = value;
            TitleFont = value;
        }

        private void SetAxisXTitle(string value)
        {
            Chart.ChartAreas[0].AxisX.Title = value;
            axisXTitle = value;
        }

        /// <summary>
        /// Axis title fonts replace the ones CreateChartArea took from AxisXTitleFont and
        /// AxisYTitleFont when the area was built.
        /// </summary>
        private void SetAxisXTitleFont(Font value)
        {
            Chart.ChartAreas[0].AxisX.TitleFont = value;
            AxisXTitleFont = value;
        }

        private void SetAxisYTitle(string value)
        {
            Chart.ChartAreas[0].AxisY.Title = value;
            axisYTitle = value;
        }

        private void SetAxisYTitleFont(Font value)
        {
            Chart.ChartAreas[0].AxisY.TitleFont = value;
            AxisYTitleFont = value;
        }

        /// <summary>
        /// One color drives the axis titles, tick labels, both axis lines and the main title, the
        /// same parts that CreateChartArea and BuildChart color from TextColor at build time.
        /// </summary>
        private void SetTextColor(Color value)
        {
            Chart.ChartAreas[0].AxisX.TitleForeColor = value;
            Chart.ChartAreas[0].AxisY.TitleForeColor = value;
            Chart.ChartAreas[0].AxisX.LabelStyle.ForeColor = value;
            Chart.ChartAreas[0].AxisY.LabelStyle.ForeColor = value;
            Chart.ChartAreas[0].AxisX.LineColor = value;
            Chart.ChartAreas[0].AxisY.LineColor = value;
            Chart.Titles[0].ForeColor = value;
            TextColor = value;
        }

        /// <summary>
        /// Grid lines, tick marks and the interlaced color of both axes change together, so a
        /// recolor after the build also replaces the interlaced color that CreateChartArea took
        /// from TextColor.
        /// </summary>
        private void SetGridColor(Color value)
        {
            Chart.ChartAreas[0].AxisX.MinorGrid.LineColor = value;
            Chart.ChartAreas[0].AxisX.MajorGrid.LineColor = value;
            Chart.ChartAreas[0].AxisY.MinorGrid.LineColor = value;
            Chart.ChartAreas[0].AxisY.MajorGrid.LineColor = value;
            Chart.ChartAreas[0].AxisX.MinorTickMark.LineColor = value;
            Chart.ChartAreas[0].AxisX.MajorTickMark.LineColor = value;
            Chart.ChartAreas[0].AxisY.MinorTickMark.LineColor = value;
            Chart.ChartAreas[0].AxisY.MajorTickMark.LineColor = value;
            Chart.ChartAreas[0].AxisX.InterlacedColor = value;
            Chart.ChartAreas[0].AxisY.InterlacedColor = value;
            GridColor = value;
        }

        /// <summary>
        /// Recolors every series already on the chart, including ones that were given an explicit
        /// color, and stores the value as the fallback CreateSeries uses when no color is passed.
        /// </summary>
        private void SetSeriesColor(Color value)
        {
            int count = Chart.Series.Count;
            for (int index = 0; index < count; index++)
            {
                Chart.Series[index].Color = value;
            }
            DefaultSeriesColor = value;
        }

        /// <summary>
        /// The chart background and the plot area take one shared color here, so both fields are
        /// updated even though they can differ before the build.
        /// </summary>
        private void SetBackColor(Color value)
        {
            Chart.BackColor = value;
            Chart.ChartAreas[0].BackColor = value;
            ChartBackColor = value;
            AreaBackColor = value;
        }

        /// <summary>
        /// The grid toggles are called from OnApplyGridClick; each switches the live axis grid and
        /// the field that CreateChartArea reads on the next build.
        /// </summary>
        private void SetMinorGridX(bool value)
        {
            Chart.ChartAreas[0].AxisX.MinorGrid.Enabled = value;
            showMinorGridX = value;
        }

        private void SetMajorGridX(bool value)
        {
            Chart.ChartAreas[0].AxisX.MajorGrid.Enabled = value;
            majorGridXEnabled = value;
        }

        private void SetMinorGridY(bool value)
        {
            Chart.ChartAreas[0].AxisY.MinorGrid.Enabled = value;
            showMinorGridY = value;
        }

        private void SetMajorGridY(bool value)
        {
            Chart.ChartAreas[0].AxisY.MajorGrid.Enabled = value;
            majorGridYEnabled = value;
        }

        /// <summary>
        /// Shows or hides the whole legend; the per-series IsVisibleInLegend flags stay as they
        /// are.
        /// </summary>
        private void SetLegendEnabled(bool value)
        {
            Chart.Legends[0].Enabled = value;
            LegendEnabled = value;
        }

        /// <summary>
        /// 图表场景.
        /// </summary>
        /// <param name="host">图表准备添加至的容器.</param>
        /// <param name="xValues">图表的 X 数据源.</param>
        /// <param name="yValues">图表的 Y 数据源.</param>
        /// <param name="chartType">系列.</param>
        /// <param name="title">标题.</param>
        /// <param name="xTitle">坐标轴 X 轴名称.</param>
        /// <param name="yTitle">坐标轴 Y 轴名称.</param>
        /// <param name="legendText">图例名称.</param>
        /// <param name="showMarkers">是否显示标记点.</param>
        /// <param name="showLegend">是否显示图例.</param>
        /// <param name="addTicks">X 轴是否添加刻度.</param>
        /// <param name="dashStyle">线条样式.</param>
        public void Plot(Control host, IEnumerable<double> xValues, IEnumerable<double> yValues, SeriesChartType chartType, string title = "Chart", string xTitle = "x", string yTitle = "Frequency", string legendText = "", bool showMarkers = true, bool showLegend = true, bool addTicks = false, ChartDashStyle dashStyle = ChartDashStyle.Solid)
        {
            // hostControl is stored first because BuildChart calls ApplyChartSettings, which
            // places the chart into this host.
            hostControl = host;
            plotYValues = yValues;
            plotChartType = chartType;
            chartTitle = title;
            axisXTitle = xTitle;
            axisYTitle = yTitle;
            // BuildChart replaces Chart with a new instance, so series added to the previous chart
            // are dropped. xValues must be non-empty because Min and Max throw on an empty
            // sequence. minimumX, maximumX and lastAxisInterval are not reset, so a second Plot on
            // the same builder keeps the earlier range and interval as floors.
            BuildChart(xValues, yValues, chartType, title, xTitle, yTitle, legendText, showMarkers, showLegend, addTicks, dashStyle);
            hostControl.Controls.Clear();
            hostControl.Controls.Add(Chart);
        }
        /// <summary>
        /// 图表场景.
        /// </summary>
        /// <param name="host">图表准备添加至的容器.</param>
        /// <param name="categories">图表的 X 数据源.</param>
        /// <param name="yValues">图表的 Y 数据源.</param>
        /// <param name="chartType">系列.</param>
        /// <param name="title">标题.</param>
        /// <param name="xTitle">坐标轴 X 轴名称.</param>
        /// <param name="yTitle">坐标轴 Y 轴名称.</param>
        /// <param name="legendText">图例名称.</param>
        /// <param name="showMarkers">是否显示标记点.</param>
        /// <param name="showLegend">是否显示图例.</param>
        /// <param name="addTicks">X 轴是否添加刻度.</param>
        /// <param name="dashStyle">线条样式.</param>
        public void Plot(Control host, IEnumerable<string> categories, IEnumerable<double> yValues, SeriesChartType chartType, string title = "Chart", string xTitle = "x", string yTitle = "Frequency", string legendText = "", bool showMarkers = true, bool showLegend = true, bool addTicks = false, ChartDashStyle dashStyle = ChartDashStyle.Solid)
        {
            // Same flow as the numeric overload, but the X axis is categorical: the interval comes
            // from the category count and the stored X range is left untouched.
            hostControl = host;
            plotCategories = categories;
            plotYValues = yValues;
            plotChartType = chartType;
            chartTitle = title;
            axisXTitle = xTitle;
            axisYTitle = yTitle;
            plotShowMarkers = showMarkers;
            BuildChart(categories, yValues, chartType, title, xTitle, yTitle, legendText, showMarkers, showLegend, addTicks, dashStyle);
            hostControl.Controls.Clear();
            hostControl.Controls.Add(Chart);
        }
        /// <summary>
        /// 为图表添加范围数据系列.
        /// </summary>
        /// <param name="xSets">X 值数据集合</param>
        /// <param name="ySets">Y 值数据集合</param>
        /// <param name="rangeHeight">填充高度差值.</param>
        /// <param name="chartType">图表类型.</param>
        /// <param name="legendText">图例名称.</param>
        /// <param name="showMarkers">是否显示标记点.</param>
        /// <param name="showLegend">是否显示图例.</param>
        /// <param name="color">线条颜色.</param>
        /// <param name="borderWidth">线条宽度.</param>
        /// <param name="shadowOffset">阴影偏移距离.</param>
        /// <param name="dashStyle">线条样式.</param>
        /// <param name="alpha">GDI 颜色 ALPHA 值.</param>
        public void PlotRanges(IEnumerable<double[]> xSets, IEnumerable<double[]> ySets, double rangeHeight, SeriesChartType chartType = SeriesChartType.Range, string legendText = "", bool showMarkers = true, bool showLegend = true, Color? color = null, int borderWidth = 2, int shadowOffset = 1, ChartDashStyle dashStyle = ChartDashStyle.Solid, int alpha = 127)
        {
            // One color is chosen for the whole call, so every range set added here shares it;
            // when no color is given, NextColor advances the palette once, not once per set.
            Color seriesColor = color ?? NextColor();
            {
                // xSets and ySets are paired by position, so ySets needs at least as many arrays
                // as xSets; each pair becomes its own series with the same legend text and the
                // constant rangeHeight as its second Y value.
                int count = xSets.Count();
                for (int index = 0; index < count; index++)
                {
                    double[] xValues = xSets.ElementAt(index);
                    double[] yValues = ySets.ElementAt(index);
                    Series series = CreateSeries(xValues, yValues, chartType, legendText, showMarkers, showLegend, seriesColor, dashStyle, rangeHeight);
                    series.BorderWidth = borderWidth;
                    series.ShadowOffset = shadowOffset;
                    Chart.Series.Add(series);
                    // The X range widens with each set; for example, sets spanning 0..5 and then
                    // 3..9 leave the axis at 0..9 after the loop.
                    UpdateAxisInterval(Chart.ChartAreas[0], xValues.Count(), true, xValues.Min(), xValues.Max());
                }
            }
        }
        /// <summary>
        /// 为图表添加数值型数据系列.
        /// </summary>
        /// <param name="xValues">X 值数据集合</param>
        /// <param name="yValues">Y 值数据集合</param>
        /// <param name="chartType">图表类型.</param>
        /// <param name="legendText">图例名称.</param>
        /// <param name="showMarkers">是否显示标记点.</param>
        /// <param name="showLegend">是否显示图例.</param>
        /// <param name="color">线条颜色.</param>
        /// <param name="borderWidth">线条宽度.</param>
        /// <param name="shadowOffset">阴影偏移距离.</param>
        /// <param name="dashStyle">线条样式.</param>
        /// <param name="rangeHeight">填充高度差值.</param>
        /// <param name="alpha">GDI 颜色 ALPHA 值.</param>
        public void AddXySeries(IEnumerable<double> xValues, IEnumerable<double> yValues, SeriesChartType chartType, string legendText = "", bool showMarkers = true, bool showLegend = true, Color? color = null, int borderWidth = 2, int shadowOffset = 1, ChartDashStyle dashStyle = ChartDashStyle.Solid, double? rangeHeight = null, int alpha = 127)
        {
            Color seriesColor = color ?? NextColor();
            // CreateSeries is given Solid and the requested dashStyle is applied afterwards, while
            // borderWidth and shadowOffset overwrite the defaults CreateSeries took from
            // SeriesBorderWidth and SeriesShadowOffset.
            Series series = CreateSeries(xValues, yValues, chartType, legendText, showMarkers, showLegend, seriesColor, ChartDashStyle.Solid, rangeHeight, alpha);
            series.BorderWidth = borderWidth;
            series.ShadowOffset = shadowOffset;
            series.BorderDashStyle = dashStyle;
            Chart.Series.Add(series);
            // Widens the shared X range to include this series; xValues must be non-empty for Min
            // and Max.
            UpdateAxisInterval(Chart.ChartAreas[0], xValues.Count(), true, xValues.Min(), xValues.Max());
        }
        /// <summary>
        /// 为图表添加分类型数据系列.
        /// </summary>
        /// <param name="categories">X 值数据集合</param>
        /// <param name="yValues">Y 值数据集合</param>
        /// <param name="chartType">图表类型.</param>
        /// <param name="legendText">图例名称.</param>
        /// <param name="showMarkers">是否显示标记点.</param>
        /// <param name="showLegend">是否显示图例.</param>
        /// <param name="color">线条颜色.</param>
        /// <param name="alpha">GDI 颜色 ALPHA 值.</param>
        public void AddCategorySeries(IEnumerable<string> categories, IEnumerable<double> yValues, SeriesChartType chartType, string legendText = "", bool showMarkers = true, bool showLegend = true, Color? color = null, int alpha = 127)
        {
            Color seriesColor = color ?? NextColor();
            Series series = CreateSeries(categories, yValues, chartType, legendText, showMarkers, showLegend, seriesColor);
            Chart.Series.Add(series);
            // Categories only feed the label interval, so the numeric X range held in minimumX and
            // maximumX is not changed.
            UpdateAxisInterval(Chart.ChartAreas[0], categories.Count(), false, 0, 0);
        }
        /// <summary>
        /// 初始化图表的基础外观.
        /// </summary>
        public void ApplyChartSettings()
        {
            // Copies the border, size and background fields onto the chart, then moves the chart
            // into hostControl, replacing whatever that container held.
            Chart.BackColor = ChartBackColor;
            Chart.BorderlineWidth = BorderlineWidth;
            Chart.BorderlineDashStyle = BorderlineDashStyle;
            Chart.BorderlineColor = BorderlineColor;
            Chart.Width = ChartWidth;
            Chart.Height = ChartHeight;
            Chart.Margin = ChartMargin;
            hostControl.Controls.Clear();
            hostControl.Controls.Add(Chart);
            // Dock is applied after the chart joins the host; with Fill the chart takes the
            // container's size, so ChartWidth and ChartHeight have no effect while it stays
            // docked.
            Chart.Dock = ChartDock;
            Chart.Palette = ChartColorPalette.BrightPastel;

            // BuildChart and CloneForControl call this once per new Chart; calling it again on the
            // same Chart would attach the tooltip handler a second time and replace the menu.
            Chart.GetToolTipText += OnGetToolTipText;
            //右击菜单
            contextMenu = new ContextMenuStrip();
            contextMenu.Items.Add(StringTable.GetString6());
            contextMenu.Items.Add(StringTable.GetString7());
            // The two items carry table strings as their text, and OnContextMenuItemClicked
            // matches clicked items by lowercased text, so the item texts and the compared strings
            // must stay in step.
            contextMenu.ItemClicked += OnContextMenuItemClicked;
            Chart.ContextMenuStrip = contextMenu;
        }
        private void OnChartMouseMove(object sender, MouseEventArgs e)
        {
            // Converts the pointer position to axis values; values above 1 in magnitude are
            // rounded to RoundDigits places, for example 123.456789 becomes 123.4568 with 4
            // digits, while 0.000123456 keeps full precision.
            double xValue = Chart.ChartAreas[0].AxisX.PixelPositionToValue(e.X);
            double yValue = Chart.ChartAreas[0].AxisY.PixelPositionToValue(e.Y);

            if (Math.Abs(xValue) > 1)
            {
                xValue = Math.Round(xValue, RoundDigits);
            }
            if (Math.Abs(yValue) > 1)
            {
                yValue = Math.Round(yValue, RoundDigits);
            }
        }

        private Chart BuildChart(IEnumerable<double> xValues, IEnumerable<double> yValues, SeriesChartType chartType, string title = "Chart", string xTitle = "x", string yTitle = "Frequency", string legendText = "", bool showMarkers = true, bool showLegend = true, bool addTicks = false, ChartDashStyle dashStyle = ChartDashStyle.Solid)
        {
            // Starts from a new Chart, so earlier series, the tooltip handler and the menu stay
            // with the discarded instance.
            Chart = new Chart();
            // The first series gets a null color and so takes DefaultSeriesColor; the area is
            // numeric and scaled from the Min and Max of xValues.
            Series series = CreateSeries(xValues, yValues, chartType, legendText, showMarkers, showLegend, null, dashStyle);
            ChartArea area = CreateChartArea(xValues.Count(), xTitle, yTitle, addTicks, true, xValues.Min(), xValues.Max());
            Legend legend = CreateLegend();
            // Titles.Add creates Titles[0], which SetChartTitle, SetTitleFont and SetTextColor
            // index directly.
            Chart.Titles.Add(title);
            Chart.Titles[0].Font = TitleFont;
            Chart.Titles[0].ForeColor = TextColor;
            Chart.Series.Add(series);
            Chart.ChartAreas.Add(area);
            Chart.Legends.Add(legend);
            // Runs last so that the fully assembled chart is what goes into the host.
            ApplyChartSettings();
            return Chart;
        }
        private Chart BuildChart(IEnumerable<string> categories, IEnumerable<double> yValues, SeriesChartType chartType, string title = "Chart", string xTitle = "x", string yTitle = "Frequency", string legendText = "", bool showMarkers = true, bool showLegend = true, bool addTicks = false, ChartDashStyle dashStyle = ChartDashStyle.Solid)
        {
            // Same assembly as the numeric overload, but the area is built as categorical with no
            // X bounds.
            Chart = new Chart();
            Series series = CreateSeries(categories, yValues, chartType, legendText, showMarkers, showLegend, null, dashStyle);
            ChartArea area = CreateChartArea(categories.Count(), xTitle, yTitle, addTicks);
            Legend legend = CreateLegend();
            Chart.Titles.Add(title);
            Chart.Titles[0].Font = TitleFont;
            Chart.Titles[0].ForeColor = TextColor;
            Chart.Series.Add(series);
            Chart.ChartAreas.Add(area);
            Chart.Legends.Add(legend);
            ApplyChartSettings();
            return Chart;
        }
        /// <summary>
        /// Legend visibility follows LegendEnabled at build time; later changes go through
        /// SetLegendEnabled.
        /// </summary>
        private Legend CreateLegend()
        {

            return new Legend
            {
                Enabled = LegendEnabled,
                Font = LegendFont,
                TextWrapThreshold = 50,//不能太小，否则会导致图例重叠
                IsTextAutoFit = true,
                Docking = Docking.Bottom

            };
        }

        /// <summary>
        /// Builds a plot area from the current style fields; isNumeric, minimum and maximum go
        /// straight to UpdateAxisInterval, and their defaults describe a categorical axis.
        /// </summary>
        private ChartArea CreateChartArea(int pointCount, string xTitle = "x", string yTitle = "Frequency", bool addTicks = false, bool isNumeric = false, double minimum = 0, double maximum = 0)
        {
            ChartArea area = new ChartArea();
            area.BackColor = AreaBackColor;
            //定义X轴标题
            area.AxisX.Title = xTitle;
            //定义Y轴标题             
            area.AxisY.Title = yTitle;
            //define x axis's gridlines
            area.AxisX.MajorGrid.Enabled = majorGridXEnabled;
            area.AxisX.MinorGrid.Enabled = showMinorGridX;
            area.AxisY.MajorGrid.Enabled = majorGridYEnabled;
            area.AxisY.MinorGrid.Enabled = showMinorGridY;

            area.AxisX.TitleFont = AxisXTitleFont;
            area.AxisY.TitleFont = AxisYTitleFont;
            //字体颜色
            area.AxisX.TitleForeColor = TextColor;
            area.AxisY.TitleForeColor = TextColor;
            //设置线条颜色
            area.AxisX.LineColor = TextColor;
            area.AxisY.LineColor = TextColor;
            //设置刻度之间颜色
            area.AxisX.InterlacedColor = TextColor;
            area.AxisY.InterlacedColor = TextColor;
            //设置刻度颜色
            area.AxisX.MajorTickMark.LineColor = GridColor;
            area.AxisX.MinorTickMark.LineColor = GridColor;
            area.AxisY.MajorTickMark.LineColor = GridColor;
            area.AxisY.MinorTickMark.LineColor = GridColor;
            //设置刻度文字颜色
            area.AxisX.LabelStyle.ForeColor = TextColor;
            area.AxisY.LabelStyle.ForeColor = TextColor;

            area.AxisX.MinorGrid.LineColor = GridColor;
            area.AxisX.MajorGrid.LineColor = GridColor;
            area.AxisY.MinorGrid.LineColor = GridColor;
            area.AxisY.MajorGrid.LineColor = GridColor;
            // All grid lines are dotted, whichever grid levels are enabled.
            area.AxisX.MinorGrid.LineDashStyle = ChartDashStyle.Dot;
            area.AxisX.MajorGrid.LineDashStyle = ChartDashStyle.Dot;
            area.AxisY.MinorGrid.LineDashStyle = ChartDashStyle.Dot;
            area.AxisY.MajorGrid.LineDashStyle = ChartDashStyle.Dot;
            UpdateAxisInterval(area, pointCount, isNumeric, minimum, maximum);
            return area;
        }

        /// <summary>
        /// Computes one X interval and applies it to the axis, its labels, the major grid and the
        /// major tick marks so that all four stay aligned.
        /// </summary>
        private void UpdateAxisInterval(ChartArea area, int pointCount, bool isNumeric, double minimum, double maximum)
        {
            double interval = 1;
            int maxLabels = 15;
            if (!isNumeric)
            {
                // Categorical axes label every point up to 15 points; beyond that the interval is
                // the ceiling of pointCount / 15, so 40 points give ceil(2.67) = 3.
                if (pointCount > maxLabels)
                {
                    interval = Convert.ToInt32(Math.Ceiling(pointCount * 1.0 / (1.0 * maxLabels)));
                }
            }
            else
            {
                // Equal bounds mean a single X value or a (0, 0) call, so the axis's own Minimum
                // and Maximum are used instead; these stay NaN while the axis has never been given
                // bounds, which ends the method below.
                if (minimum == maximum)
                {
                    minimum = area.AxisX.Minimum;
                    maximum = area.AxisX.Maximum;

                }

                // minimumX and maximumX hold the range of every numeric series so far, with equal
                // values meaning none yet; new bounds can only widen that range.
                if (minimumX != maximumX)
                {
                    minimum = Math.Min(minimum, minimumX);
                    maximum = Math.Max(maximum, maximumX);
                }
                // NaN bounds leave the axis, the stored range and lastAxisInterval unchanged.
                if (double.IsNaN(minimum) || double.IsNaN(maximum))
                {
                    return;
                }
                area.AxisX.Minimum = minimum;
                area.AxisX.Maximum = maximum;
                minimumX = minimum;
                maximumX = maximum;
                // The interval aims at TargetIntervalCount steps: 0..37 gives 3.7, which is
                // rounded to 4 because it exceeds 0.5 and then passed to RoundSignificant with
                // IntervalRoundDigits; 0..3 gives 0.3, which skips the whole-number rounding.
                interval = (maximum - minimum) / TargetIntervalCount;
                if (interval > 0.5)
                    interval = Math.Round(interval);
                interval = ValueHelpers.RoundSignificant(interval, IntervalRoundDigits);
            }
            // lastAxisInterval acts as a floor for both categorical and numeric calls: the
            // interval never drops below the largest one applied so far, so a narrower series
            // added later keeps the wider spacing.
            interval = Math.Max(interval, lastAxisInterval);
            lastAxisInterval = interval;
            area.AxisX.Interval = interval;
            area.AxisX.LabelStyle.Interval = interval;
            area.AxisX.MajorGrid.Interval = interval;
            area.AxisX.MajorTickMark.Interval = interval;
        }

        /// <summary>
        /// Builds one series that is not yet attached; the caller adds it to Chart.Series and may
        /// overwrite BorderWidth and ShadowOffset.
        /// </summary>
        private Series CreateSeries(IEnumerable<double> xValues, IEnumerable<double> yValues, SeriesChartType chartType, string legendText = "", bool showMarkers = true, bool showLegend = true, Color? color = null, ChartDashStyle dashStyle = ChartDashStyle.Solid, double? rangeHeight = null, int alpha = 127)
        {
            Series series = new Series();
            // 设置系列的颜色
            Color seriesColor = color ?? DefaultSeriesColor;
            series.Color = seriesColor;

            // 设置线条宽度
            series.BorderWidth = SeriesBorderWidth;

            // 设置图表的类型
            series.ChartType = chartType;

            // 绑定数据
            if (!rangeHeight.HasValue)
                series.Points.DataBindXY(xValues, yValues);
            else
            {
                // With rangeHeight, each point gets two Y values, the data value and the constant
                // height, and its own color with the given alpha, where 127 of 255 gives a roughly
                // half-transparent fill; yValues must be at least as long as xValues.
                int count = xValues.Count();
                double height = Convert.ToDouble(rangeHeight);
                series.YValuesPerPoint = 2;
                for (int index = 0; index < count; index++)
                {
                    series.Points.AddXY(xValues.ElementAt(index), yValues.ElementAt(index), height);
                    series.Points[index].Color = Color.FromArgb(alpha, seriesColor);
                }
            }

            // 设置阴影偏移距离
            series.ShadowOffset = SeriesShadowOffset;

            // 设置阴影颜色
            series.ShadowColor = SeriesShadowColor;

            // Every series gets the same table string as its tooltip; OnGetToolTipText changes the
            // text only when the resolved text is null or trims to another table string.
            series.ToolTip = StringTable.GetString8();

            // 设置图例显示的名称
            series.LegendText = legendText;

            // 设置是否在图例中显示
            series.IsVisibleInLegend = showLegend;

            // 设置是否显示图表的值
            series.IsValueShownAsLabel = false;

            // Markers apply only to Line and Area types; for any other type showMarkers has no
            // effect.
            if (showMarkers)
            {
                if (chartType == SeriesChartType.Line || chartType == SeriesChartType.Area)
                {
                    // 设置标记点类型
                    series.MarkerStyle = MarkerStyle;
                    // 设置标志点颜色
                    series.MarkerColor = MarkerColor;
                    // 设置标志点大小
                    series.MarkerSize = 8;
                    // 设置标志点边框大小
                    series.MarkerBorderWidth = 2;
                    // 设置标志点边框颜色
                    series.MarkerBorderColor = MarkerBorderColor;
                }
            }

            series.BorderDashStyle = dashStyle;

            return series;
        }

        /// <summary>
        /// Categorical counterpart of the numeric CreateSeries: DataBindXY turns the categories
        /// into point labels, and there is no range branch.
        /// </summary>
        private Series CreateSeries(IEnumerable<string> categories, IEnumerable<double> yValues, SeriesChartType chartType, string legendText = "", bool showMarkers = true, bool showLegend = true, Color? color = null, ChartDashStyle dashStyle = ChartDashStyle.Solid)
        {
            Series series = new Series();
            Color seriesColor = color ?? DefaultSeriesColor;

            // 设置图表的类型
            series.ChartType = chartType;

            // 绑定数据
            series.Points.DataBindXY(categories, yValues);

            // 设置阴影偏移距离
            series.ShadowOffset = SeriesShadowOffset;

            // 设置阴影颜色
            series.ShadowColor = SeriesShadowColor;

            series.Color = seriesColor;

            series.BorderWidth = SeriesBorderWidth;
            series.ToolTip = StringTable.GetString8();

            // 设置图例显示的名称
            series.LegendText = legendText;

            // 设置是否在图例中显示
            series.IsVisibleInLegend = showLegend;

            // 设置是否显示图表的值
            series.IsValueShownAsLabel = false;

            if (showMarkers)
            {
                if (chartType == SeriesChartType.Line || chartType == SeriesChartType.Area)
                {
                    // 设置标记点类型
                    series.MarkerStyle = MarkerStyle;
                    // 设置标志点颜色
                    series.MarkerColor = MarkerColor;
                    // 设置标志点大小
                    series.MarkerSize = 8;
                    // 设置标志点边框大小
                    series.MarkerBorderWidth = 2;
                    // 设置标志点边框颜色
                    series.MarkerBorderColor = MarkerBorderColor;
                }
            }

            series.BorderDashStyle = dashStyle;

            return series;
        }

        /// <summary>
        /// Compares the lowercased item text against three table strings in order; the first match
        /// wins, and an item that matches none does nothing.
        /// </summary>
        private void OnContextMenuItemClicked(object sender, ToolStripItemClickedEventArgs e)
        {
            ToolStripItem clickedItem = e.ClickedItem;
            if (e.ClickedItem.Text.ToLower() == StringTable.GetString9())
            {
                contextMenu.Close();
                // Passing true shows the print dialog before printing.
                Chart.Printing.Print(true);
            }
            else if (e.ClickedItem.Text.ToLower() == StringTable.GetString10())
            {
                contextMenu.Close();
                ImageExtensions.SaveControlAsImage(Chart, StringTable.GetString11(), true, true);
            }
            else if (e.ClickedItem.Text.ToLower() == StringTable.GetString12())
            {
                contextMenu.Close();
                ShowInNewWindow();

            }
        }

        /// <summary>
        /// CloneForControl places a serialized copy of the chart into the panel, so the window
        /// shows a separate Chart and the original stays in its host; closing the form clears its
        /// controls through ClearHostControls.
        /// </summary>
        private void ShowInNewWindow()
        {
            Form form = new Form();
            form.StartPosition = FormStartPosition.CenterScreen;
            Panel panel = new Panel();
            panel.Dock = DockStyle.Fill;
            form.Controls.Add(panel);
            form.WindowState = FormWindowState.Maximized;
            CloneForControl(panel);
            form.Icon = null;
            form.FormClosing += ClearHostControls;
            form.Show();
        }

        /// <summary>
        /// colorIndex is incremented before the lookup, so the first call returns the second entry;
        /// the first entry, built from the same table string as the initial DefaultSeriesColor,
        /// comes back only on the 13th call, when 13 % 13 = 0.
        /// </summary>
        private Color NextColor()
        {
            colorIndex++;

            Color[] colors = { ColorTranslator.FromHtml(StringTable.GetString13()), ColorTranslator.FromHtml(StringTable.GetString14()), ColorTranslator.FromHtml(StringTable.GetString15()), Color.Orange, Color.Violet, Color.Yellow, Color.Magenta, System.Drawing.Color.Brown, Color.Crimson, Color.Gold, Color.Pink, Color.Navy, Color.MintCream };
            return colors[colorIndex % colors.Length];
        }

        /// <summary>
        /// 获取克隆对象.
        /// </summary>
        /// <param name="host">克隆图表准备添加至的容器.</param>
        /// <returns>
        /// 图表对象的克隆对象.
        /// </returns>
        public ChartBuilder CloneForControl(Control host)
        {
            string[] excludedNames = { StringTable.GetString16(), StringTable.GetString17() };

            PropertyInfo[] properties = typeof(ChartBuilder).GetProperties(BindingFlags.Public | BindingFlags.Instance);
            ChartBuilder clone = new ChartBuilder();

            foreach (PropertyInfo property in properties)
            {
                if (!property.Name.Equals(StringTable.GetString18()) && property.CanWrite && property.CanRead && !excludedNames.Contains(property.Name))
                    property.SetValue(clone, property.GetValue(Chart, null), null);
            }
            // The background, area, series and text colors carry over to the clone; its other
            // style fields keep their defaults when ApplyChartSettings reads them.
            clone.ChartBackColor = ChartBackColor;
            clone.AreaBackColor = AreaBackColor;
            clone.DefaultSeriesColor = DefaultSeriesColor;
            clone.TextColor = TextColor;
            // The clone's fresh Chart is filled from this chart's serialized state through a
            // memory stream, so its series, areas and titles are rebuilt rather than shared;
            // Position is reset to 0 so that Load reads from the start.
            clone.Chart = new Chart();
            clone.hostControl = host;
            using (MemoryStream stream = new MemoryStream())
            {
                this.Chart.Serializer.Save(stream);
                stream.Position = 0;
                clone.Chart.Serializer.Load(stream);
            }
            {
                // The loop leaves chartTitle holding the text of the last title, or leaves it
                // untouched when there are no titles.
                int titleCount = this.Chart.Titles.Count;
                for (int index = 0; index < titleCount; index++)
                {
                    clone.chartTitle = this.Chart.Titles[index].Text;
                }
            }
            // ApplyChartSettings moves the copied chart into host and gives it its own tooltip
            // handler and menu.
            clone.ApplyChartSettings();
            return clone;
        }
        /// <summary>
        /// 清空窗体中的控件.
        /// </summary>
        /// <param name="sender">要清空的窗体.</param>
        /// <param name="e">事件参数.</param>
        public void ClearHostControls(object sender, EventArgs e)
        {
            ((Form)sender).Controls.Clear();
        }
        /// <summary>
        /// tooltip
        /// </summary>
        /// <param name="sender">图表.</param>
        /// <param name="e">提示文字事件参数.</param>
        public void OnGetToolTipText(object sender, ToolTipEventArgs e)
        {
            // Fills in text only when the chart supplied none, or text that trims to a table
            // string, and only while the context menu exists and is not disposed; in every other
            // case the text is left as it is.
            if (e.Text == null || e.Text.Trim() == StringTable.GetString0())
            {
                if (this.contextMenu != null && !this.contextMenu.IsDisposed)
                {
                    e.Text = StringTable.GetString19();

                }
            }
        }

        private void OnSettingsMenuItemClicked(object sender, ToolStripItemClickedEventArgs e)
        {
            contextMenu.Close();
            ToolStripItem clickedItem = e.ClickedItem;
        }

        /// <summary>
        /// 应用按钮事件.
        /// </summary>
        /// <param name="sender">应用按钮.</param>
        /// <param name="e">应用按钮的点击事件.</param>
        private void OnApplyTitleClick(object sender, EventArgs e)
        {
            // The button's Tag is a dictionary with an input array, a TextBox then a ComboBox,
            // under one table key and a type string under another; the type selects the chart
            // title, the X axis or the Y axis.
            Dictionary<string, object> tag = (Dictionary<string, object>)((Button)sender).Tag;
            object[] inputs = (object[])tag[StringTable.GetString20()];
            TextBox textBox = (TextBox)inputs[0];
            ComboBox sizeBox = (ComboBox)inputs[1];
            String type = tag[StringTable.GetString21()].ToString();

            int size = 0;
            // A failed parse leaves size at 0, so the text is still applied but the font stays as
            // it was.
            int.TryParse(sizeBox.Text, out size);

            if (type == StringTable.GetString22())
            {
                SetChartTitle(textBox.Text);

            }
            else if (type == StringTable.GetString23())
            {
                SetAxisXTitle(textBox.Text);

            }
            else if (type == StringTable.GetString24())
            {
                SetAxisYTitle(textBox.Text);

            }
            if (size > 0)
            {
                // The new font keeps TitleFont's family for all three targets and takes only the
                // size, so "12" gives a 12 point font; sizeBox.Text is parsed again here and
                // yields the same value as size.
                Font font = new Font(TitleFont.FontFamily, Convert.ToInt32(sizeBox.Text));
                if (type == StringTable.GetString22())
                {
                    SetTitleFont(font);

                }
                else if (type == StringTable.GetString23())
                {
                    SetAxisXTitleFont(font);
                }
                else if (type == StringTable.GetString24())
                {
                    SetAxisYTitleFont(font);
                }


            }
        }

        /// <summary>
        /// 应用按钮事件.
        /// </summary>
        /// <param name="sender">应用按钮.</param>
        /// <param name="e">应用按钮的点击事件.</param>
        private void OnApplyGridClick(object sender, EventArgs e)
        {
            // The Tag uses the same key as the title handler; the array holds check boxes in the
            // order minor X, major X, minor Y, major Y.
            object[] inputs = (object[])((Dictionary<string, object>)((Button)sender).Tag)[StringTable.GetString20()];

            CheckBox minorGridXBox = (CheckBox)inputs[0];
            CheckBox majorGridXBox = (CheckBox)inputs[1];
            CheckBox minorGridYBox = (CheckBox)inputs[2];
            CheckBox majorGridYBox = (CheckBox)inputs[3];

            SetMinorGridX(minorGridXBox.Checked);
            SetMajorGridX(majorGridXBox.Checked);
            SetMinorGridY(minorGridYBox.Checked);
            SetMajorGridY(majorGridYBox.Checked);
        }
        /// <summary>
        /// 应用按钮事件.
        /// </summary>
        /// <param name="sender">应用按钮.</param>
        /// <param name="e">应用按钮的点击事件.</param>
        private void OnApplyLegendClick(object sender, EventArgs e)
        {
            // The first input is the legend check box, and each following text box renames the
            // series one index lower; three inputs rename Series[0] and Series[1], so the chart
            // needs at least count - 1 series.
            object[] inputs = (object[])((Dictionary<string, object>)((Button)sender).Tag)[StringTable.GetString20()];

            CheckBox legendBox = (CheckBox)inputs[0];
            SetLegendEnabled(legendBox.Checked);
            int count = inputs.Count();
            if (count > 1)
            {
                for (int index = 0; index < count - 1; index++)
                {
                    Chart.Series[index].LegendText = ((TextBox)inputs[index + 1]).Text;
                }
            }
        }
    }
}
