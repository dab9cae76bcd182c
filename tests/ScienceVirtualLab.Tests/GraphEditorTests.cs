// The graph page of the lab window (GraphEditorPanel), made as LabWindow makes it and driven as a user drives it:
// the axis fields are typed into, the toolbars' draw buttons clicked, and the chart clicked where the readings lie
// (the mouse is moved there and pressed; the chart reads the cursor, as it does for a user).
using App.Experiments;
using Experiments;

namespace ScienceVirtualLab.Tests
{
    /// <summary>
    /// xUnit makes a new instance for each test and disposes it afterwards, so every test gets its
    /// own form, chart and experiment.
    /// </summary>
    public class GraphEditorTests : IDisposable
    {
        private Form form;
        private ZoomPanControl chart;
        private FlowLayoutPanel options;
        private ExperimentBase lab;

        public GraphEditorTests()
        {
            // The constructor runs once per test, so each test starts from its own copy of the
            // "test" database.
            FreshDatabase("test");
        }

        public void Dispose()
        {
            // The form is null if Open threw before making it, so Dispose must not assume it
            // exists.
            form?.Dispose();
        }

        // The experiment from the catalog as the scene and table pages leave it: loaded, every reading taken.
        // Then the graph page in a window, as LabWindow makes it, opened.
        private GraphEditorPanel Open(string title)
        {
            ExperimentDefinition definition = new ExperimentCatalog(AppConfig.DataFilePath, StringTable.GetString965()).FindExperiment(title);
            lab = definition.LoadExperiment();
            lab.LoadFile();
            // The clone is taken before anything is written, because it is the source of the
            // values copied back into the live table.
            SweepTable correct = lab.CloneTable();
            // Every variable but the first is copied row by row into the live table, so the graph
            // page sees a table with every reading taken.
            foreach (ReadingItem variable in correct.GetVariables().Skip(1))
            {
                float[] values = correct.GetValues(variable.Key);
                for (int row = 0; row < values.Length; row++) lab.GetTable().SetValue(variable.Key, row, values[row]);
            }
            // The form has a fixed size at a fixed place because Click moves the real cursor onto
            // the chart.
            form = new Form { Width = 1100, Height = 760, StartPosition = FormStartPosition.Manual, Left = 0, Top = 0 };
            var content = new Panel { Dock = DockStyle.Fill };
            form.Controls.Add(content);
            var page = new GraphEditorPanel(new PanelHost(content), ScreenBase.CreateSlideTransition(1), definition);
            form.Show();
            page.Open();
            // DoEvents lets the page lay itself out before its controls are found by position.
            Application.DoEvents();
            // These lookups depend on the page's control tree. Options is the first child of the
            // root's first child, and the chart is the root's second child. Any change to the
            // page's layout breaks these casts.
            Control root = content.Controls[0];
            options = (FlowLayoutPanel)root.Controls[0].Controls[0];
            chart = (ZoomPanControl)root.Controls[1];
            return page;
        }

        // The page's input fields, in the order it shows them.
        private List<TextField> Fields()
        {
            // Nested panels are flattened one level only, so fields nested deeper would be missed.
            // Indexes below depend on this order.
            var fields = new List<TextField>();
            foreach (Control c in options.Controls)
            {
                if (c is TextField) fields.Add((TextField)c);
                else if (c is FlowLayoutPanel) fields.AddRange(c.Controls.OfType<TextField>());
            }
            return fields;
        }

        // Typed into, as a user does (the box is modified by the user).
        private static void Type(TextField field, string text)
        {
            // Modified is set before Text, so the change arrives with the box already marked as
            // edited by the user.
            Assert.True(Reachable(field), field.Text);
            TextBox box = field.InnerTextBox();
            box.Modified = true;
            box.Text = text;
            Application.DoEvents();
        }

        // The axes typed in: the ranges the program itself picks for these readings (the report's own axes).
        private void TypeAxes()
        {
            // Each axis has three fields from its base index: min, max, step. The x axis starts at
            // 2 and the y axis at 6. The max is typed first so a new min is never checked against
            // the old, smaller max. The page refuses a min above the max.
            List<TextField> fields = Fields();
            foreach (var axis in new[] { (lab.GetSeries().BuildXAxis(lab.GetTable()), 2), (lab.GetSeries().BuildYAxis(lab.GetTable()), 6) })
            {
                Type(fields[axis.Item2 + 1], axis.Item1.Max.ToString());
                Type(fields[axis.Item2], axis.Item1.Min.ToString());
                Type(fields[axis.Item2 + 2], axis.Item1.Step.ToString());
            }
        }

        // The n-th toolbar (points, line or curve, slope).
        private Control Toolbar(int toolbar)
        {
            // Only children holding an SvgButton count as toolbars, so the index is the position
            // among toolbars, not among all the options.
            return options.Controls.Cast<Control>().Where(c => c.Controls.OfType<SvgButton>().Any()).ElementAt(toolbar);
        }

        // The draw button of the n-th toolbar.
        private void Draw(int toolbar)
        {
            // Button 1 of a toolbar draws; button 2 clears, as the first test uses it.
            Control surface = Toolbar(toolbar);
            Assert.True(Reachable(surface), "toolbar " + toolbar);
            Raise(surface.Controls.OfType<SvgButton>().ElementAt(1), "OnClick", EventArgs.Empty);
        }

        // A click on the chart at the pixel where a value lies; returns the value the chart reads there.
        private PointF Click(float x, float y)
        {
            // o and u are the data values at pixels (0,0) and (1,1), so their difference is data
            // per pixel. For example, with o.X = −2 and u.X = −1.99, the value 3 lies at pixel (3
            // + 2) / 0.01 = 500.
            PointF o = chart.ToDataPoint(PointF.Empty), u = chart.ToDataPoint(new PointF(1, 1));
            var pixel = new Point((int)Math.Round((x - o.X) / (u.X - o.X)), (int)Math.Round((y - o.Y) / (u.Y - o.Y)));
            // The cursor is moved as well as the events raised, because the chart reads the cursor
            // position.
            Cursor.Position = chart.PointToScreen(pixel);
            var e = new MouseEventArgs(MouseButtons.Left, 1, pixel.X, pixel.Y, 0);
            Raise(chart, "OnMouseMove", e);
            Raise(chart, "OnMouseDown", e);
            Raise(chart, "OnMouseUp", e);
            Raise(chart, "OnClick", EventArgs.Empty);
            // This returns the value at the rounded pixel, not the reading asked for. The
            // assertions compare against this value.
            return chart.ToDataPoint(pixel);
        }

        private PointF Reading(LineFit line, int row)
        {
            return new PointF(lab.GetTable().GetValues(line.XVariable)[row], lab.GetTable().GetValues(line.YVariable)[row]);
        }

        private PointSeries Drawn(int n)
        {
            // Elements are in drawing order: points first, then the line or curve, then the slope.
            return (PointSeries)chart.GetElements()[n];
        }

        [Fact]
        public void PointsAndLineAreDrawnWhereClickedOnTheSampleExperiment()
        {
            GraphEditorPanel page = Open("SimplePendulum_1");
            LineFit line = lab.GetSeries().Items[0];
            List<TextField> fields = Fields();
            Type(fields[0], "Period against length");
            Type(fields[1], "l (cm)");
            TypeAxes();
            Assert.Equal("Period against length", chart.GetTitle());
            Assert.Equal(lab.GetSeries().BuildXAxis(lab.GetTable()).Max, chart.GetHorizontalAxis().GetScale().Max, 3);
            Assert.Equal("l (cm)", lab.GetSeries().XAxis.Label);

            Draw(0);
            int rows = lab.GetTable().CountSteps();
            var clicked = new List<PointF>();
            for (int row = 0; row < rows; row++) clicked.Add(Click(Reading(line, row).X, Reading(line, row).Y));
            Assert.Equal(clicked, line.GraphPoints);
            Assert.Equal(clicked, Drawn(0).Points);
            Assert.Equal(1f, line.ComputeMeanResidual(lab.GetTable()));   // the points lie on the readings

            Draw(1);
            PointF first = Click(Reading(line, 0).X, Reading(line, 0).Y);
            // One click stores nothing; the line is kept only once both ends are given.
            Assert.Empty(line.SecondaryPoints);
            PointF last = Click(Reading(line, rows - 1).X, Reading(line, rows - 1).Y);
            Assert.Equal(new[] { first, last }, line.SecondaryPoints);
            Assert.Equal(new[] { first, last }, Drawn(1).Points);
            Assert.Equal(System.Drawing.Drawing2D.DashStyle.Solid, Drawn(1).DashStyle);
            Assert.Equal(1f, line.ComputeResidualError(lab.GetTable()));    // the line lies on the readings' line
            Click(Reading(line, 1).X, Reading(line, 1).Y);                  // the line is done: a further click draws nothing
            Assert.Equal(2, line.SecondaryPoints.Count);
            Raise(Toolbar(1).Controls.OfType<SvgButton>().ElementAt(2), "OnClick", EventArgs.Empty);   // the done line cleared
            Assert.Empty(line.SecondaryPoints);

            page.InitializeContent();                                       // the window's 1-second tick on this page
            Assert.Equal(1, lab.GetGraph().NotCounts[StringTable.GetString440()]);
        }

        [Fact]
        public void SlopeIsDrawnOnTheLineAndItsEntriesMatchIt()
        {
            Open("OhmsLaw_1");
            LineFit line = lab.GetSeries().Items[0];
            TypeAxes();
            int rows = lab.GetTable().CountSteps();
            Draw(1);
            Click(Reading(line, 0).X, Reading(line, 0).Y);
            Click(Reading(line, rows - 1).X, Reading(line, rows - 1).Y);

            Draw(2);
            PointF a = Click(Reading(line, 1).X, Reading(line, 1).Y);
            PointF b = Click(Reading(line, rows - 2).X, Reading(line, rows - 2).Y);
            Assert.Equal(new[] { a, b }, line.SlopePoints);
            Assert.Equal(new[] { a, new PointF(b.X, a.Y), b }, Drawn(2).Points);   // the slope's triangle

            // The slope read off the triangle: y1, y2, Δy, x1, x2, Δx, then the slope.
            List<TextField> fields = Fields().Skip(9).ToList();
            float[] entries = { a.Y, b.Y, b.Y - a.Y, a.X, b.X, b.X - a.X, (b.Y - a.Y) / (b.X - a.X) };
            for (int i = 0; i < entries.Length; i++) Type(fields[i], entries[i].ToString());
            Assert.Equal(entries.Length, line.Coefficients.Count);
            Assert.Equal(entries[6], line.Coefficients[StringTable.GetString744()], 4);
            Assert.Equal(entries[5], line.Coefficients[StringTable.GetString139()], 4);
            Assert.Equal(1f, line.ComputeCombinedError(lab.GetTable()));     // the entries match the slope, the line and the readings
        }

        [Fact]
        public void CurveIsDrawnThroughThreeClicksAndItsTurningPointMatches()
        {
            Open("PrismMinimumDeviation_9");
            LineFit curve = lab.GetSeries().Items[0];
            Assert.Equal(Experiment.LineShape.QUADRATIC, curve.Shape);
            TypeAxes();
            int rows = lab.GetTable().CountSteps();
            Draw(1);
            PointF a = Click(Reading(curve, 0).X, Reading(curve, 0).Y);
            PointF b = Click(Reading(curve, rows / 2).X, Reading(curve, rows / 2).Y);
            PointF c = Click(Reading(curve, rows - 1).X, Reading(curve, rows - 1).Y);
            // The stored order is first, last, then middle, not the order of the clicks.
            Assert.Equal(new[] { a, c, b }, curve.SecondaryPoints);
            Assert.Equal(200, Drawn(1).Points.Count);
            var through = new QuadraticFit(new[] { a.X, b.X, c.X }, new[] { a.Y, b.Y, c.Y });
            foreach (PointF p in new[] { a, b, c }) Assert.Equal(p.Y, through.Evaluate(p.X), 2);
            Assert.Equal(1f, curve.ComputeResidualError(lab.GetTable()));  // the curve lies on the readings' curve

            List<TextField> fields = Fields().Skip(9).ToList();              // the turning point: x, y
            Type(fields[0], through.VertexPosition().ToString());
            Type(fields[1], through.ValueAtVertex().ToString());
            Assert.Equal(through.VertexPosition(), curve.InterceptValues[StringTable.GetString247()], 4);
            Assert.Equal(1f, curve.ComputeInterceptError(lab.GetTable()));
        }

        [Fact]
        public void AxisFieldRefusesANonNumberAStepOfZeroAndAMinimumAboveTheMaximum()
        {
            Open("SimplePendulum_1");
            List<TextField> fields = Fields();
            AxisScale x = lab.GetSeries().XAxis;
            // Each refused entry sets an error and helper text on its field: a non-number, a step
            // of zero, a min above the max.
            Type(fields[2], "abc");
            Assert.True(fields[2].HasError());
            Assert.Equal(StringTable.kax(), fields[2].HelperText());
            Type(fields[4], "0");
            Assert.Equal(StringTable.kay(), fields[4].HelperText());
            Type(fields[2], (x.Max + 1).ToString());
            // The helper text for a min above the max ends with the current max.
            Assert.Equal(StringTable.kba() + x.Max, fields[2].HelperText());
            Assert.Equal(new[] { -2f, 8f, 1f }, new[] { x.Min, x.Max, x.Step });   // nothing refused was applied

            // A value that is accepted clears the error and reaches both the axis and the chart.
            Type(fields[2], "0");
            Assert.False(fields[2].HasError());
            Assert.Equal(0f, x.Min);
            Assert.Equal(0f, chart.GetHorizontalAxis().GetScale().Min, 3);
        }
    }
}
