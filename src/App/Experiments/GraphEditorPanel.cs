/*
 * Builds an editing page for an experiment's graph: a scrolling column of option fields on the
 * left and a zoomable chart on the right, both tied to one series object loaded from the
 * experiment definition. Text fields write the title, axis labels, axis ranges and per-item
 * parameters into that series, and accepted changes redraw the chart; chart drags and view changes
 * copy the chart's scales back into the series and the axis fields. For each series item, toolbars
 * let the user click points, a line, a quadratic curve or a slope elbow onto the chart; clicks go
 * to the one active toolbar and, once enough points are collected, are stored in the item.
 * LayoutRootControl fills the grids and fields, then sets _loaded, which the chart resize handler
 * waits for.
 */
using ScienceVirtualLab;
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Drawing;
using System.Drawing.Drawing2D;
using Experiment;
using Graph;
using App.Text;
using App.Controls;
using Controls;
using Acoustics.Charting;

namespace App.Experiments
{
    internal partial class GraphEditorPanel : BasePage
    {
        private ExperimentDefinition _definition;
        private SweepTable _table;
        /// <summary>
        /// The series whose title, axis scales and items every field, grid and toolbar on this page
        /// reads or writes.
        /// </summary>
        private Chart2 _series;
        private ZoomPanControl _chart;
        private FlowLayoutPanel _flowPanel;
        private Panel _scrollPanel;
        /// <summary>
        /// One comparison grid per series item, added in item order, so _grids[i] belongs to
        /// _series.Items[i].
        /// </summary>
        private List<DataGridView> _grids;
        /// <summary>
        /// For each axis, the three fields filled by CreateAxisRow; index 0 holds Min, 1 Max and 2
        /// Step, matching the index OnAxisFieldChanged receives.
        /// </summary>
        private Dictionary<AxisType, TextField[]> _axisFields;
        /// <summary>
        /// Set only at the end of LayoutRootControl; until then chart resizes do not push the
        /// series scales onto the chart.
        /// </summary>
        private bool _loaded;
        /// <summary>
        /// The toolbar that chart clicks and mouse previews are routed to; null means clicks are
        /// ignored.
        /// </summary>
        private GraphToolbar _activeToolbar;

        /// <summary>
        /// Loads the experiment's table and series, then builds the option controls from them.
        /// </summary>
        public GraphEditorPanel(PanelHost host, TransitionBase transition, ExperimentDefinition definition) : base(host, transition, definition)
        {
 
            // Created before BuildOptions, because CreateAxisRow stores its fields in this
            // dictionary.
            _axisFields = new Dictionary<AxisType, TextField[]>();

            _definition = definition;
            var l = definition.LoadExperiment();
            _table = l.GetTable();
            _series = l.GetSeries();


 
            // BuildOptions adds to _flowPanel and _chart, so both must already exist from
            // BuildControl when this runs.
            BuildOptions();
        }

        /// <summary>
        /// Creates the root panel with a fixed-width scrolling options column (320 wide) and the
        /// chart placed 2 pixels to its right, and wires the chart events that keep the series and
        /// the fields in step.
        /// </summary>
        public override Control BuildControl()
        {
            var p = ControlFactory.CreatePanel(10, 10, null);
            p.BackColor = ControlPaint.Dark(Theme.CanvasColor);

            _scrollPanel = ControlFactory.CreatePanel(320, 100, null);
            _scrollPanel.BackColor = Theme.CanvasColor;
            _scrollPanel.AutoScroll = true;
            // Auto-sizing lets the flow panel grow with its contents so that the outer scroll
            // panel, not the flow panel, provides the scroll bars.
            _flowPanel = new FlowLayoutPanel()
            {
                FlowDirection = FlowDirection.TopDown,
                AutoSize = true,
                AutoSizeMode = AutoSizeMode.GrowAndShrink,
                BackColor = Theme.CanvasColor
            };
            _scrollPanel.Controls.Add(_flowPanel);
            p.Controls.Add(_scrollPanel);

            _chart = ControlFactory.CreateChart(_scrollPanel.Right + 2, 0, 100, 100);
            _chart.Click += OnChartClick;
            _chart.MouseMove += OnChartMouseMove;
            _chart.MouseLeave += OnChartMouseLeave;
            // View changes on the chart feed back into the series and the axis fields through
            // OnChartAxisChanged.
            _chart.AddViewChanged(OnChartAxisChanged);
            _chart.Resize += OnChartResize;
            p.Controls.Add(_chart);
            p.Resize += LayoutHelpers.FitWidthToRemaining;
            p.Resize += LayoutHelpers.StretchChildHeights;
            return p;
        }
        /// <summary>
        /// Does nothing, so any dashed preview stays as last drawn after the cursor leaves the
        /// chart.
        /// </summary>
        private void OnChartMouseLeave(object sender, EventArgs e)
        {
        }

        /// <summary>
        /// Reapplies the stored series scales after a resize so the chart keeps the ranges the user
        /// set.
        /// </summary>
        private void OnChartResize(object sender, EventArgs e)
        {
            // Before LayoutRootControl has finished, the series and fields are not yet shown, so
            // resizes are ignored.
            if (!_loaded)
            {
                return;
            }
            _chart.GetHorizontalAxis().ApplyScale(_series.XAxis);
            _chart.GetVerticalAxis().ApplyScale(_series.YAxis);
        }

        /// <summary>
        /// Copies the chart's current scales into the series, then rewrites the axis fields to
        /// match.
        /// </summary>
        private void OnChartAxisChanged(object sender, EventArgs e)
        {
            _series.XAxis.CopyFrom(_chart.GetHorizontalAxis().GetScale());
            _series.YAxis.CopyFrom(_chart.GetVerticalAxis().GetScale());
            // The programmatic text changes made here leave TextBox.Modified false, so
            // OnAxisFieldChanged returns early instead of writing the values back again.
            RefreshAxisFields();
        }

        /// <summary>
        /// Without a drag in progress the move only updates the drawing preview; during a drag the
        /// chart's panned scales are copied into the series and shown in the axis fields.
        /// </summary>
        private void OnChartMouseMove(object sender, MouseEventArgs e)
        {
            if (!_chart.GetIsDragging())
            {
                PreviewDrawing();
                return;
            }
            _series.XAxis.CopyFrom(_chart.GetHorizontalAxis().GetScale());
            _series.YAxis.CopyFrom(_chart.GetVerticalAxis().GetScale());
            RefreshAxisFields();
        }


        /// <summary>
        /// Fills the options column: a title field, a label field and a min/max/step row for each
        /// axis, then for every series item a caption, a point toolbar, a line or curve toolbar, a
        /// grid, and the optional slope, intercept and bound rows its flags call for.
        /// </summary>
        private void BuildOptions()
        {

            int paddingLeft = 8;
 
            _flowPanel.Left = paddingLeft;

            // Field width inside the 320-wide column: 320 - 8 - 24 = 288, so three-field rows get
            // 96 each and two-field rows 144.
            int cw = 320 - paddingLeft - 24;
            
            var maxValue = ControlFactory.CreateTextBox(StringTable.jfq(), cw, 60, 0);
            maxValue.ShowHelperText(false);
            // Despite its name, this field edits the series title and redraws the chart on each
            // keystroke.
            maxValue.InnerTextBox().TextChanged += (object sender, EventArgs e) =>
            {
                _series.Title = maxValue.InnerTextBox().Text;
                RefreshChart();
            };

            var l4 = ControlFactory.CreateCaption(StringTable.kao(), 4, 4, cw, 30);
            
            var minValue = ControlFactory.CreateTextBox(StringTable.kap(), cw, 60, 0);
            minValue.ShowHelperText(false);
            minValue.InnerTextBox().TextChanged += (object sender, EventArgs e) =>
            {
                _series.XAxis.Label = minValue.InnerTextBox().Text;
                RefreshChart();
            };

            // X-axis min, max and step fields, registered in _axisFields under X_AXIS.
            var l1 = CreateAxisRow(cw, AxisType.X_AXIS);

            var l5 = ControlFactory.CreateCaption(StringTable.kaq(), 4, 4, cw, 30);
            
            var maxYValue = ControlFactory.CreateTextBox(StringTable.kap(), cw, 60, 0);
            maxYValue.ShowHelperText(false);
            maxYValue.InnerTextBox().TextChanged += (object sender, EventArgs e) =>
            {
                _series.YAxis.Label = maxYValue.InnerTextBox().Text;
                RefreshChart();
            };

            var l2 = CreateAxisRow(cw, AxisType.Y_AXIS);


            _flowPanel.Controls.Add(maxValue);
            _flowPanel.Controls.Add(l4);
            _flowPanel.Controls.Add(minValue);
            _flowPanel.Controls.Add(l1);
            _flowPanel.Controls.Add(l5);
            _flowPanel.Controls.Add(maxYValue);
            _flowPanel.Controls.Add(l2);

            _grids = new List<DataGridView>();


            // Controls are added to the flow panel in the order they should appear from top to
            // bottom.
            for (int i = 0, len = _series.ItemCount(); i < len; i++)
            {
                // A for-loop variable is shared by all iterations, so the lambda below captures
                // this copy; capturing i would see its final value, len.
                var index = i;

                var name = _series.Items[i].Shape;
                var xName = _series.Items[i].XVariable;
                var yName = _series.Items[i].YVariable;

                // Caption built from the item's Y and X variable names, in that order.
                var l3 = ControlFactory.CreateCaption(string.Format(StringTable.kar(), yName, xName), 4, 4, cw, 30);
                _flowPanel.Controls.Add(l3);


                // Items whose shape is not QUADRATIC get the straight-line toolbar.
                GraphPlotType type = GraphPlotType.LINE;
                string lineTitle = StringTable.iys();


                if (name.Equals(LineShape.QUADRATIC))
                {
                    type = GraphPlotType.QUADRATIC;
                    lineTitle = StringTable.kas();
                }

                // Each toolbar carries its item index i, which later selects the series item its
                // points are saved into.
                var dp = new GraphToolbar(cw, 40, StringTable.iyr(), i, GraphPlotType.POINT, OnToolbarSelected, OnToolbarCleared);
                var sp = new GraphToolbar(cw, 40, lineTitle, i, type, OnToolbarSelected, OnToolbarCleared);

                // Toolbar styles are added to the chart's elements so that points drawn into them
                // are painted on the chart.
                _chart.GetElements().Add(dp.Style);
                _chart.GetElements().Add(sp.Style);

                _flowPanel.Controls.Add(dp.Surface);
                _flowPanel.Controls.Add(sp.Surface);


                // ********************************************
                //                    显示区域
                // ********************************************

                var dj = ControlFactory.CreateGrid(cw, 60, false, false);

                // The grid's height is refitted each time LayoutRootControl gives it a data
                // source.
                dj.DataSourceChanged += FitGridHeight;
                _flowPanel.Controls.Add(dj);
                _grids.Add(dj);


                // A linear item that draws a line also gets a slope toolbar, two label rows and
                // one more parameter field; a quadratic item with intercepts gets an intercept row
                // instead.
                if (_series.Items[i].DrawLine && name.Equals(LineShape.LINEAR))
                {
                    // Its style is added to the chart like the other toolbars, but its surface is
                    // placed after the caption below.
                    var ns = new GraphToolbar(cw, 40, StringTable.iyt(), i, GraphPlotType.SLOPE, OnToolbarSelected, OnToolbarCleared);
                    _chart.GetElements().Add(ns.Style);

                    var l7 = ControlFactory.CreateCaption(StringTable.iwx(), 4, 4, cw, 30);

                    var fn = ControlFactory.CreateTextBox(StringTable.kat(), cw, 80, 0);

                    // Captures index, not i, so each field writes into the coefficients of its own
                    // item.
                    fn.InnerTextBox().TextChanged += (object sender, EventArgs e) =>
                    {
                        this.UpdateParameter(fn, _series.Items[index].Coefficients, StringTable.iwp());
                    };

                    // Two rows of three fields each, writing into the item's Coefficients under
                    // keys built from the given name.
                    var l9 = CreateLabelRow(cw, StringTable.GetString304(), i);
                    var l10 = CreateLabelRow(cw, StringTable.GetString247(), i);

                    _flowPanel.Controls.Add(l7);
                    _flowPanel.Controls.Add(ns.Surface);
                    _flowPanel.Controls.Add(l9);
                    _flowPanel.Controls.Add(l10);
                    _flowPanel.Controls.Add(fn);

                }
                else if (_series.Items[i].ShowIntercepts && name.Equals(LineShape.QUADRATIC))
                {

                    // Two fields writing into the item's InterceptValues.
                    var l11 = ControlFactory.CreateCaption(StringTable.kau(), 4, 4, cw, 30);

                    var l12 = CreateQuadraticRow(cw, i);

                    _flowPanel.Controls.Add(l11);
                    _flowPanel.Controls.Add(l12);

                }



                // ********************************************
                //                  动态计算线
                // ********************************************
                if (!_series.Items[i].HasSlope && !_series.Items[i].HasIntercept)
                {
                    // Items with neither a slope nor an intercept get no bound-value row.
                    continue;
                }

                var l13 = ControlFactory.CreateCaption(StringTable.kav(), 4, 4, cw, 30);

                // The number of slope fields for the row; CreateDynamicRow only builds fields for
                // counts of 1 or 2.
                int controlCount = _series.Items[i].CountSlopeTerms();

                var l14 = CreateDynamicRow(cw, i, _series.Items[i].HasIntercept, controlCount);

                _flowPanel.Controls.Add(l13);
                _flowPanel.Controls.Add(l14);



            }

        }

        /// <summary>
        /// Sizes a grid to show every row without its own scroll bar: header height plus each row's
        /// height and 1 pixel, e.g. header 23 and three rows of 22 give 23 + 3 × 23 = 92.
        /// </summary>
        private void FitGridHeight(object sender, EventArgs e)
        {
            var g = sender as DataGridView;

            var h = g.ColumnHeadersHeight;
            foreach (DataGridViewRow r in g.Rows)
            {
                h += r.Height + 1;
            }
            g.Height = h;
        }

        /// <summary>
        /// Fills each item's grid from the table, shows the current axis values, draws the chart,
        /// and only then allows resize handling.
        /// </summary>
        public override void LayoutRootControl()
        {
            base.LayoutRootControl();

            for (int len = _series.ItemCount(), i = 0; i < len; i++)
            {
                string xName = _series.Items[i].XVariable, yName = _series.Items[i].YVariable;

                // Setting DataSource raises DataSourceChanged, which runs FitGridHeight for this
                // grid.
                _grids[i].DataSource = _table.ToComparisonTable(xName, yName);
            }

            // 初始化坐标系区域
            RefreshAxisFields();

            RefreshChart();

            // From here on, OnChartResize reapplies the series scales.
            _loaded = true;
        }

        /// <summary>
        /// Writes the series axis Min, Max and Step into the two axis rows, using the same 0/1/2
        /// order as OnAxisFieldChanged.
        /// </summary>
        private void RefreshAxisFields()
        {
            // 设置空间值

            var posX = _series.XAxis;

            var posY = _series.YAxis;

            // Setting Text fires TextChanged, but Modified stays false, so the series is not
            // written back.
            _axisFields[AxisType.X_AXIS][0].InnerTextBox().Text = posX.Min.ToString();
            _axisFields[AxisType.X_AXIS][1].InnerTextBox().Text = posX.Max.ToString();
            _axisFields[AxisType.X_AXIS][2].InnerTextBox().Text = posX.Step.ToString();

            _axisFields[AxisType.Y_AXIS][0].InnerTextBox().Text = posY.Min.ToString();
            _axisFields[AxisType.Y_AXIS][1].InnerTextBox().Text = posY.Max.ToString();
            _axisFields[AxisType.Y_AXIS][2].InnerTextBox().Text = posY.Step.ToString();

        }

        /// <summary>
        /// Builds a row of three fields for one axis and records them in _axisFields; each field
        /// reports its position (0 min, 1 max, 2 step) to OnAxisFieldChanged.
        /// </summary>
        private FlowLayoutPanel CreateAxisRow(int w, AxisType axis)
        {
            // 288 / 3 = 96 per field; integer division drops any remainder.
            int itemWidth = w / 3;

            var l1 = ControlFactory.CreateTextBox(StringTable.kaa(), itemWidth, 80, 0);
            var l2 = ControlFactory.CreateTextBox(StringTable.jzz(), itemWidth, 80, 0);
            var l3 = ControlFactory.CreateTextBox(StringTable.kab(), itemWidth, 80, 0);

            l1.InnerTextBox().TextChanged += (object sender, EventArgs e) =>
            {
                this.OnAxisFieldChanged(l1.InnerTextBox(), l1, axis, 0);
            };
            l2.InnerTextBox().TextChanged += (object sender, EventArgs e) =>
            {
                this.OnAxisFieldChanged(l2.InnerTextBox(), l2, axis, 1);
            };
            l3.InnerTextBox().TextChanged += (object sender, EventArgs e) =>
            {
                this.OnAxisFieldChanged(l3.InnerTextBox(), l3, axis, 2);
            };

            TextField l = l1;
            TextField m = l2;
            TextField n = l3;

            // A second call for the same axis replaces the stored fields.
            _axisFields[axis] = new TextField[] { l, m, n };


            var p = new FlowLayoutPanel()
            {
                FlowDirection = FlowDirection.LeftToRight,
                WrapContents = false,
                AutoSize = true,
                AutoSizeMode = AutoSizeMode.GrowAndShrink,
                Padding = new Padding(0)
            };

            p.Controls.Add(l1);
            p.Controls.Add(l2);
            p.Controls.Add(l3);


            return p;
        }

        /// <summary>
        /// Builds three fields that write validated numbers into _series.Items[i].Coefficients; the
        /// first two keys are name plus a suffix, the third is a prefix plus name.
        /// </summary>
        private FlowLayoutPanel CreateLabelRow(int w, string name, int i)
        {

            var itemWidth = w / 3;

            // i is a parameter, so each call's lambdas keep their own item index.
            var l1 = ControlFactory.CreateTextBox(name + StringTable.GetString335(), itemWidth, 80, 0);
            var l2 = ControlFactory.CreateTextBox(name + StringTable.GetString361(), itemWidth, 80, 0);
            var l3 = ControlFactory.CreateTextBox(string.Format(StringTable.kaw(), name), itemWidth, 80, 0);

            l1.InnerTextBox().TextChanged += (object sender, EventArgs e) =>
            {
                this.UpdateParameter(l1, _series.Items[i].Coefficients, name + StringTable.GetString335());
            };
            l2.InnerTextBox().TextChanged += (object sender, EventArgs e) =>
            {
                this.UpdateParameter(l2, _series.Items[i].Coefficients, name + StringTable.GetString361());
            };
            l3.InnerTextBox().TextChanged += (object sender, EventArgs e) =>
            {
                // This key is built differently from the field's caption above it.
                this.UpdateParameter(l3, _series.Items[i].Coefficients, StringTable.iwq() + name);
            };



            var p = new FlowLayoutPanel()
            {
                FlowDirection = FlowDirection.LeftToRight,
                WrapContents = false,
                AutoSize = true,
                AutoSizeMode = AutoSizeMode.GrowAndShrink,
                Padding = new Padding(0)
            };

            p.Controls.Add(l1);
            p.Controls.Add(l2);
            p.Controls.Add(l3);


            return p;
        }

        /// <summary>
        /// Builds the bound-value row: one or two slope fields chosen by controlCount, plus one
        /// more field when pd is true, all writing into _series.Items[i].BoundValues.
        /// </summary>
        private FlowLayoutPanel CreateDynamicRow(int w, int i, bool pd, int controlCount = 0)
        {
            // Total fields share the row width, e.g. pd true and controlCount 2 give 3 fields of
            // 288 / 3 = 96.
            var itemCount = pd ? 1 : 0;

            itemCount += controlCount;

            var p = new FlowLayoutPanel()
            {
                FlowDirection = FlowDirection.LeftToRight,
                WrapContents = false,
                AutoSize = true,
                AutoSizeMode = AutoSizeMode.GrowAndShrink,
                Padding = new Padding(0)
            };


            // Returning the empty panel here avoids dividing the width by zero.
            if (itemCount == 0)
            {
                return p;
            }

            var itemWidth = w / itemCount;

            // Any other count adds no slope fields, though it still divides the width.
            if (controlCount == 1)
            {
                var l1 = ControlFactory.CreateTextBox(StringTable.GetString247(), itemWidth, 80, 0);

                l1.InnerTextBox().TextChanged += (object sender, EventArgs e) =>
                {
                    this.UpdateParameter(l1, _series.Items[i].BoundValues, StringTable.GetString247());
                };

                p.Controls.Add(l1);

            }
            else if (controlCount == 2)
            {
                var l1 = ControlFactory.CreateTextBox(StringTable.GetString135(), itemWidth, 80, 0);
                var l2 = ControlFactory.CreateTextBox(StringTable.GetString136(), itemWidth, 80, 0);

                l1.InnerTextBox().TextChanged += (object sender, EventArgs e) =>
                {
                    this.UpdateParameter(l1, _series.Items[i].BoundValues, StringTable.GetString135());
                };
                l2.InnerTextBox().TextChanged += (object sender, EventArgs e) =>
                {
                    this.UpdateParameter(l2, _series.Items[i].BoundValues, StringTable.GetString136());
                };

                p.Controls.Add(l1);
                p.Controls.Add(l2);
            }

            // The pd field goes last, after the slope fields.
            if (pd)
            {
                var l3 = ControlFactory.CreateTextBox(StringTable.GetString304(), itemWidth, 80, 0);

                l3.InnerTextBox().TextChanged += (object sender, EventArgs e) =>
                {
                    this.UpdateParameter(l3, _series.Items[i].BoundValues, StringTable.GetString304());
                };

                p.Controls.Add(l3);
            }


            return p;
        }

        /// <summary>
        /// Builds two half-width fields (144 each for 288) that write into
        /// _series.Items[i].InterceptValues.
        /// </summary>
        private FlowLayoutPanel CreateQuadraticRow(int w, int i)
        {

            var itemWidth = w / 2;


            var l2 = ControlFactory.CreateTextBox(StringTable.GetString247(), itemWidth, 80, 0);
            var l3 = ControlFactory.CreateTextBox(StringTable.GetString304(), itemWidth, 80, 0);


            l2.InnerTextBox().TextChanged += (object sender, EventArgs e) =>
            {
                this.UpdateParameter(l2, _series.Items[i].InterceptValues, StringTable.GetString247());
            };

            l3.InnerTextBox().TextChanged += (object sender, EventArgs e) =>
            {
                this.UpdateParameter(l3, _series.Items[i].InterceptValues, StringTable.GetString304());
            };

            var p = new FlowLayoutPanel()
            {
                FlowDirection = FlowDirection.LeftToRight,
                WrapContents = false,
                AutoSize = true,
                AutoSizeMode = AutoSizeMode.GrowAndShrink,
                Padding = new Padding(0)
            };

            p.Controls.Add(l2);
            p.Controls.Add(l3);



            return p;
        }

        /// <summary>
        /// Validates one axis field and, if valid, stores it in the axis's Min (index 0), Max (1)
        /// or Step (2) and redraws the chart.
        /// </summary>
        private void OnAxisFieldChanged(TextBox box, TextField field, AxisType type, int index)
        {
            // Only user edits set Modified; text written by RefreshAxisFields is skipped here.
            if (!box.Modified)
            {
                return;
            }

            AxisScale posItem;
            string message = StringTable.GetString0();

            if (type.Equals(AxisType.X_AXIS))
            {
                posItem = _series.XAxis;
            }
            else
            {
                posItem = _series.YAxis;
            }

            // Step must be positive, Max may not be below the current Min, and Min may not be
            // above the current Max. Example: with Min 0 and Max 10, typing 12 into the min field
            // fails the max check and leaves the axis unchanged.
            message = this.ValidateValue(box.Text, index == 2, index == 1 ? posItem.Min : float.MinValue, index == 0 ? posItem.Max : float.MaxValue);

            // A null or empty message means valid; anything else marks the field in error.
            var flag = !string.IsNullOrEmpty(message);


            field.HasError(flag);
            field.HelperText(message);



            if (!flag)
            {
                // Parsing follows the same current culture as float.TryParse in ValidateValue, so
                // text that passed validation converts here.
                var f = System.Convert.ToSingle(box.Text);

                if (index == 0)
                {
                    posItem.Min = f;
                }
                else if (index == 1)
                {
                    posItem.Max = f;
                }
                else
                {
                    posItem.Step = f;
                }

                RefreshChart();
            }


        }

        /// <summary>
        /// Checks in order: parseable, positive if asked, not below min, not above max; the first
        /// failure's message is returned, with the bound appended for range errors.
        /// </summary>
        private string ValidateValue(string text, bool positive = true, float min = float.MinValue, float max = float.MaxValue)
        {

            float f;

            if (!float.TryParse(text, out f))
            {
                return StringTable.kax();
            }

            // Zero counts as not positive.
            if (positive && f <= 0)
            {
                return StringTable.kay();
            }

            // Equal values pass both bound checks, so Min may equal Max.
            if (f < min)
            {
                return StringTable.kaz() + min;
            }
            if (f > max)
            {
                return StringTable.kba() + max;
            }

            // Success return; callers test it with string.IsNullOrEmpty.
            return StringTable.GetString0();
        }


        /// <summary>
        /// Adds the clicked data point to the active toolbar; when a shape has all its points, it
        /// is stored in the toolbar's series item, the toolbar is locked and no toolbar stays
        /// active.
        /// </summary>
        private void OnChartClick(object sender, EventArgs e)
        {
            if (_activeToolbar == null)
            {
                return;
            }


            // Cursor position already converted to chart data coordinates.
            var p = _chart.GetCursorDataPoint();

            if (_activeToolbar.PlotType.Equals(GraphPlotType.POINT))
            {

                _activeToolbar.Style.AddPoint(p);

                // The point set is complete once it has one point per table step, e.g. 5 clicks
                // for a 5-step table.
                if (_activeToolbar.Style.Points.Count == _table.CountSteps())
                {
                    // The item is given the style's point list itself.
                    _series.Items[_activeToolbar.ColorIndex].GraphPoints = _activeToolbar.Style.Points;
                    _activeToolbar.IsLocked = true;
                    _activeToolbar = null;
                }
            }
            else if (_activeToolbar.PlotType.Equals(GraphPlotType.LINE))
            {

                // The first click is only kept in Points; PreviewDrawing shows the dashed segment
                // to the cursor until the second click.
                _activeToolbar.Points.Add(p);

                if (_activeToolbar.Points.Count == 2)
                {
                    _activeToolbar.Style.ClearPoints();
                    _activeToolbar.Style.AddPoints(_activeToolbar.Points);
                    _series.Items[_activeToolbar.ColorIndex].SecondaryPoints = _activeToolbar.Points;
                    _activeToolbar.IsLocked = true;
                    _activeToolbar.Style.DashStyle = DashStyle.Solid;
                    _activeToolbar = null;
                }
            }
            else if (_activeToolbar.PlotType.Equals(GraphPlotType.QUADRATIC))
            {
                // Three clicks define the curve; after the third the preview is replaced by the
                // final curve.
                _activeToolbar.Points.Add(p);
                if (_activeToolbar.Points.Count == 3)
                {

                    _activeToolbar.Style.ClearPoints();

                    // Swaps the second and third clicks, so the curve gets the points in the order
                    // first, third, second; this reordered list is also what the item stores.
                    var z = _activeToolbar.Points[1];
                    _activeToolbar.Points[1] = _activeToolbar.Points[2];
                    _activeToolbar.Points[2] = z;

                    // The reordered points and 200 are passed to CurveGeometry.QuadraticCurve,
                    // whose result becomes the drawn curve.
                    _activeToolbar.Style.AddPoints(CurveGeometry.QuadraticCurve(_activeToolbar.Points, 200));
                    _series.Items[_activeToolbar.ColorIndex].SecondaryPoints = _activeToolbar.Points;
                    _activeToolbar.IsLocked = true;
                    _activeToolbar.Style.DashStyle = DashStyle.Solid;
                    _activeToolbar = null;
                }
            }
            else if (_activeToolbar.PlotType.Equals(GraphPlotType.SLOPE))
            {

                // Two clicks give the slope's start and end; the stored SlopePoints hold just
                // these two.
                _activeToolbar.Points.Add(p);

                if (_activeToolbar.Points.Count == 2)
                {
                    _activeToolbar.Style.ClearPoints();
                    // The drawn shape comes from GraphToolbar.BuildElbowPoints rather than the two
                    // raw points.
                    _activeToolbar.Style.AddPoints(GraphToolbar.BuildElbowPoints(_activeToolbar.Points));
                    _series.Items[_activeToolbar.ColorIndex].SlopePoints = _activeToolbar.Points;
                    _activeToolbar.IsLocked = true;
                    _activeToolbar.Style.DashStyle = DashStyle.Dot;
                    _activeToolbar = null;
                }
                else
                {
                    // The first click is also drawn at once, unlike the first click of a line.
                    _activeToolbar.Style.AddPoint(p);
                }


            }

            // Repaints after every click, including the clicks that do not finish a shape.
            _chart.Invalidate();
        }

        /// <summary>
        /// Pushes the series scales and title onto the chart and repaints; called after every
        /// accepted field edit.
        /// </summary>
        private void RefreshChart()
        {

            _chart.GetHorizontalAxis().ApplyScale(_series.XAxis);
            _chart.GetVerticalAxis().ApplyScale(_series.YAxis);
            _chart.SetTitle(_series.Title);
            _chart.Invalidate();

        }

        /// <summary>
        /// Keeps at most one drawing toolbar: a toolbar that starts drawing takes over from the
        /// previous one, and any toolbar that stops drawing clears the active toolbar.
        /// </summary>
        private void OnToolbarSelected(object sender, EventArgs e)
        {
            // 保存选中线
            var l = sender as GraphToolbar;

            if (l.IsDrawing)
            {
                // The previous toolbar is told it is no longer drawing.
                if (_activeToolbar != null)
                {
                    // 脱离已有选中
                    _activeToolbar.IsDrawing = false;
                }
                _activeToolbar = l;
                return;
            }

            // Clears the active toolbar even when the sender was not the active one.
            _activeToolbar = null;

        }

        /// <summary>
        /// Empties the series list that the cleared toolbar's plot type fills, and drops the
        /// toolbar if it was active.
        /// </summary>
        private void OnToolbarCleared(object sender, EventArgs e)
        {
            var l = sender as GraphToolbar;

            if (l != null)
            {
                // 删除已有线的情况
                var i = l.ColorIndex;

                if (l.PlotType.Equals(GraphPlotType.POINT))
                {
                    _series.Items[i].GraphPoints.Clear();
                }
                else if (l.PlotType.Equals(GraphPlotType.LINE) || l.PlotType.Equals(GraphPlotType.QUADRATIC))
                {
                    // Line and quadratic toolbars share the item's SecondaryPoints, so clearing
                    // either empties the same list.
                    _series.Items[i].SecondaryPoints.Clear();
                }
                else if (l.PlotType.Equals(GraphPlotType.SLOPE))
                {
                    _series.Items[i].SlopePoints.Clear();
                }
            }

            // Further clicks are not routed to a cleared toolbar.
            if (_activeToolbar != null && l == _activeToolbar)
            {
                _activeToolbar = null;
            }

            _chart.Invalidate();
        }

        /// <summary>
        /// Draws a dashed rubber-band preview from the points clicked so far to the cursor; point
        /// toolbars get no preview.
        /// </summary>
        private void PreviewDrawing()
        {

            if (_activeToolbar == null)
            {
                return;
            }
            if (!_activeToolbar.IsDrawing)
            {
                return;
            }

            var cursor = _chart.GetCursorDataPoint();

            // After one line click: a dashed segment from that point to the cursor.
            if (_activeToolbar.PlotType.Equals(GraphPlotType.LINE) && _activeToolbar.Points.Count == 1)
            {
                _activeToolbar.Style.ClearPoints();
                _activeToolbar.Style.AddPoint(_activeToolbar.Points[0]);
                _activeToolbar.Style.AddPoint(cursor);
                _activeToolbar.Style.DashStyle = DashStyle.Dash;

                _chart.Invalidate();

                return;
            }

            // After two curve clicks: a curve from the two clicked points plus the cursor, built
            // without the reordering OnChartClick applies.
            if (_activeToolbar.PlotType.Equals(GraphPlotType.QUADRATIC) && _activeToolbar.Points.Count == 2)
            {
                _activeToolbar.Style.ClearPoints();
                // A copy, so the preview never adds the cursor to the toolbar's stored points.
                var preview = new List<PointF>(_activeToolbar.Points);
                preview.Add(cursor);
                _activeToolbar.Style.AddPoints(CurveGeometry.QuadraticCurve(preview, 200));
                _activeToolbar.Style.DashStyle = DashStyle.Dash;
                _chart.Invalidate();

                return;
            }

            // After one slope click: an elbow across then up or down, e.g. start (1,2) and cursor
            // (4,5) give (1,2), (4,2), (4,5).
            if (_activeToolbar.PlotType.Equals(GraphPlotType.SLOPE) && _activeToolbar.Points.Count == 1)
            {
                var o = _activeToolbar.Points[0];
                var corner = new PointF(cursor.X, o.Y);

                _activeToolbar.Style.ClearPoints();
                _activeToolbar.Style.AddPoint(o);
                _activeToolbar.Style.AddPoint(corner);
                _activeToolbar.Style.AddPoint(cursor);
                _activeToolbar.Style.DashStyle = DashStyle.Dash;

                _chart.Invalidate();


            }



        }

        /// <summary>
        /// Validates a parameter field (any sign, no bounds) and, if valid, stores the value under
        /// key n, adding the key or replacing its value.
        /// </summary>
        private void UpdateParameter(TextField field, Dictionary<string, float> values, string n)
        {
            // Reads through InnerControl, where the other handlers use InnerTextBox.
            var v = field.InnerControl().Text;

            var message = this.ValidateValue(v, false);

            var flag = !string.IsNullOrEmpty(message);

            field.HelperText(message);
            field.HasError(flag);

            if (!flag)
            {
                float f = System.Convert.ToSingle(v);
                // Invalid text leaves the previous value for this key unchanged.
                values[n] = f;
            }

        }
        /// <summary>
        /// Loads the experiment again and adds 1 to its graph's NotCounts entry for the
        /// StringTable.ikx() key.
        /// </summary>
        public override void InitializeContent()
        {
            Dictionary<string, int> login = _definition.LoadExperiment().GetGraph().NotCounts;
            // The indexer read throws KeyNotFoundException if the key is not already in the
            // dictionary.
            login[StringTable.ikx()] = login[StringTable.ikx()] + 1;
        }
        /// <summary>
        /// Does nothing, so fields, grids and drawn shapes keep their current state on reload.
        /// </summary>
        public override void ReloadContent()
        {
        }
    }
}
