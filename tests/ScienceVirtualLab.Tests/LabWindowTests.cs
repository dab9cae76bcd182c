// The lab window (LabWindow) and its pages, driven through the window's own code on the free sample
// SimplePendulum_1; the electricity experiment OhmsLaw_1 is behind the licence: the window refuses it, so its scene
// page is made directly. Fresh database copy, a signed-in user. Modal dialogs are answered from a timer.
using App.Experiments;

namespace ScienceVirtualLab.Tests
{
    public class LabWindowTests
    {
        /// <summary>
        /// Collects each report the window hands to its report callback, together with the
        /// experiment name, in order of arrival; tests wait on its count to know a submission
        /// happened.
        /// </summary>
        private readonly List<Tuple<string, ExperimentReport>> results = new List<Tuple<string, ExperimentReport>>();
        /// <summary>
        /// The tests rely on definitions from this catalog giving the same experiment objects the
        /// window drives, so values set in the window can be read back through LoadExperiment.
        /// </summary>
        private readonly ExperimentCatalog catalog;

        /// <summary>
        /// xUnit makes a new instance for every test, so each one starts on a fresh database copy,
        /// a signed-in user and its own catalog.
        /// </summary>
        public LabWindowTests()
        {
            FreshDatabase("lab");
            UserCache.Initialize();
            SignIn("Ada", "Lovelace", "ada@lab.example.org");
            catalog = new ExperimentCatalog(AppConfig.DataFilePath, StringTable.GetString965());
        }

        private LabWindow Open(string title, out Form form)
        {
            ExperimentDefinition definition = catalog.FindExperiment(title);
            // The first callback does nothing; the second records every report in results.
            LabWindow window = new LabWindow(definition, definition.ResolvedPath, (s, e) => { },
                (name, report) => results.Add(Tuple.Create(name, report)), true);
            // The chained assignment fills both the out parameter and the local. The form field
            // stays null when the window refuses the experiment, and then nothing is shown.
            Form shown = form = Field<Form>(window, "form");
            if (shown == null) return window;
            window.Show();
            // Opening counts as finished only when the form is visible and the first page is
            // active.
            Pump(() => shown.Visible && Pages(window)[0].IsActive());
            return window;
        }

        private static List<BasePage> Pages(LabWindow window)
        {
            // The pages in step-bar order; the sample has five pages against four bar labels, and
            // the fifth page is reached only after a submission.
            return Field<List<BasePage>>(window, "pages");
        }

        private static void Step(LabWindow window, int index)
        {
            SegmentedBar bar = Field<SegmentedBar>(window, "stepBar");
            bar.SelectedIndex = index;
            // After setting the index, the window's own click handler is invoked, then the pump
            // runs until the chosen page is active.
            Call(window, "OnStepClicked", bar, null);
            Pump(() => Pages(window)[index].IsActive());
        }

        private static Image Shown(ParameterView page)
        {
            // Tests compare these images by reference, so a new Image object is taken to mean that
            // the scene was drawn again.
            return Field<PictureBox>(page, "previewBox").Image;
        }

        [Fact]
        public void TheFreeSampleOpensAndAnExperimentBehindTheLicenceDoesNot()
        {
            Form form;
            LabWindow window = Open("SimplePendulum_1", out form);
            Assert.True(form.Visible);
            Assert.Equal(new[] { "Lab", "Readings", "Graph", "Questions" }, Field<SegmentedBar>(window, "stepBar").Items);
            Assert.IsType<ParameterView>(Pages(window)[0]);
            // Five pages behind four labels: the result page has no step of its own before
            // submitting.
            Assert.Equal(5, Pages(window).Count);
            form.Close();

            int open = Application.OpenForms.Count;
            Open("OhmsLaw_1", out form);
            Assert.Null(form);
            // A refused experiment must leave no extra open form behind.
            Assert.Equal(open, Application.OpenForms.Count);
        }

        [Fact]
        public void TheSliderAndThePlayButtonChangeTheSceneAndTheReading()
        {
            Form form;
            LabWindow window = Open("SimplePendulum_1", out form);
            ParameterView page = (ParameterView)Pages(window)[0];
            // This is the same experiment object the window shows, so the graph variable can be
            // checked directly after the slider moves.
            ExperimentBase lab = catalog.FindExperiment("SimplePendulum_1").LoadExperiment();
            // The first preview is drawn after opening, so this waits for it before taking a
            // reference.
            Pump(() => Shown(page) != null);

            Image before = Shown(page);
            Slider slider = Field<Slider>(page, "valueSlider");
            // Moving the slider writes the graph's first variable straight away, and the slider
            // shows the value as "60" with no decimals.
            slider.Value = 60f;
            Assert.Equal(60f, lab.GetGraph().GetVariableAt(0).Value);
            Assert.Equal("60", slider.Text);
            Assert.True(Pump(() => Shown(page) != before), "the scene is drawn again");

            // The experiment's apparatus field is the stopwatch that the play button runs.
            ScaleBase stopwatch = Field<ScaleBase>(lab, "apparatus");
            Click(Field<ActionButton>(page, "playButton"));
            Assert.Equal(StringTable.GetStopText(), Field<ActionButton>(page, "playButton").Text);
            // While a run is going, the slider is locked so the input cannot change mid-run.
            Assert.False(slider.Enabled);
            // The stopwatch only starts counting after a countdown, so the pump waits for a
            // reading past 0.3.
            Assert.True(Pump(() => stopwatch.CurrentValue > 0.3f), "the stopwatch runs after the countdown");
            Image swinging = Shown(page);
            Assert.True(Pump(() => Shown(page) != swinging), "the pendulum moves");

            // A second click stops the run, turns the button back to its start text and frees the
            // slider.
            Click(Field<ActionButton>(page, "playButton"));
            Assert.Equal(StringTable.GetStartText(), Field<ActionButton>(page, "playButton").Text);
            Assert.True(slider.Enabled);
            form.Close();
        }

        [Fact]
        public void TheSwitchOfAnElectricityExperimentClosesTheCircuit()
        {
            // behind the licence: the scene page is made directly, as the lab window would make it
            ExperimentDefinition definition = catalog.FindExperiment("OhmsLaw_1");
            definition.LoadExperiment().LoadFile();
            // The panel sits on a visible form so the page has a real control to draw into and
            // slide onto.
            Panel content = new Panel { Width = 800, Height = 600 };
            Form host = new Form { Width = 820, Height = 640 };
            host.Controls.Add(content);
            host.Show();
            // The page is built with a one-step slide transition, as the window would build it.
            ParameterView page = new ParameterView(new PanelHost(content), ScreenBase.CreateSlideTransition(1), definition);
            page.Open();
            Pump(() => Shown(page) != null);

            ExperimentBase lab = definition.LoadExperiment();
            ScaleBase ammeter = Field<ScaleBase>(lab, "ammeter");
            // With the switch open, the ammeter must read zero.
            Assert.Equal(0f, ammeter.CurrentValue);
            Image before = Shown(page);
            // Checking the box closes the circuit; the experiment then reports itself locked and
            // draws again.
            Field<CheckBox>(page, "toggleBox").Checked = true;
            Assert.True(lab.GetIsLocked());
            Assert.True(Pump(() => Shown(page) != before), "the scene is drawn again");
            Assert.True(ammeter.CurrentValue > 0f, "the ammeter reads a current");
            host.Close();
        }

        [Fact]
        public void TheTableTakesNumbersRefusesOtherTextAndThePagesCountTheirTime()
        {
            Form form;
            LabWindow window = Open("SimplePendulum_1", out form);
            ExperimentBase lab = catalog.FindExperiment("SimplePendulum_1").LoadExperiment();
            // Per-page time counters, keyed by step label; each timer tick adds one to the counter
            // of the active page.
            Dictionary<string, int> counters = lab.GetGraph().NotCounts;

            int lab0 = counters["Lab"];
            Call(window, "OnTimerTick", null, EventArgs.Empty);
            Assert.Equal(lab0 + 1, counters["Lab"]);

            Step(window, 1);
            DataGridView grid = Field<DataGridView>(Pages(window)[1], "grid");
            // The grid has one row per step of the experiment's table.
            Assert.Equal(lab.GetTable().CountSteps(), grid.Rows.Count);
            // Grid column 2 maps to table column 1. Numeric text is written through to the table.
            grid.Rows[0].Cells[2].Value = "12.5";
            Assert.Equal("12.5", lab.GetTable().GetValueText(1, 0));
            // Non-numeric text is refused: the cell goes back to its last value and the table
            // keeps 12.5.
            grid.Rows[0].Cells[2].Value = "twelve";
            Assert.Equal("12.5", grid.Rows[0].Cells[2].Value.ToString());
            Assert.Equal("12.5", lab.GetTable().GetValueText(1, 0));

            int readings = counters["Readings"], elapsed = lab.GetGraph().ElapsedTime;
            Call(window, "OnTimerTick", null, EventArgs.Empty);
            // After switching steps, the tick is counted against the Readings page and also
            // advances the graph's elapsed time by one.
            Assert.Equal(readings + 1, counters["Readings"]);
            Assert.Equal(elapsed + 1, lab.GetGraph().ElapsedTime);
            form.Close();
        }

        [Fact]
        public void SubmitLocksThePagesScoresTheAnswersAndSavesTheReport()
        {
            Form form;
            LabWindow window = Open("SimplePendulum_1", out form);
            ExperimentDefinition definition = catalog.FindExperiment("SimplePendulum_1");
            Step(window, 3);
            QuizView quiz = (QuizView)Pages(window)[3];
            TextBox answer = (TextBox)Field<ImageTextField>(quiz, "noteBox").InnerControl();
            ActionButton next = Field<ActionButton>(quiz, "nextButton");
            // The definition's table model holds the question objects whose UserAnswer the quiz
            // page writes.
            List<Question> questions = definition.BuildTable().GetModel().Questions;
            // Each of the four questions gets an answer, and key-up is raised without pumping.
            // Next is clicked only when the page has enabled it, so empty answers may leave it
            // disabled.
            foreach (string text in new[] { "1", "", "", "no" })
            {
                answer.Text = text;
                Raise(answer, "OnKeyUp", new KeyEventArgs(Keys.O), pump: false);
                if (next.Enabled) Click(next);
            }
            // The answer is stored even though no key went up, so a plain Text change is enough to
            // update UserAnswer.
            answer.Text = "";             // cut and pasted back with the mouse: no key goes up
            Assert.Equal("", questions[3].UserAnswer);
            answer.Text = "no";
            Assert.Equal("no", questions[3].UserAnswer);
            // After the loop the quiz is on its last question, whose tile must be reachable.
            Assert.True(Reachable(Field<List<StatusTile>>(quiz, "pageTiles")[3]), "tile 4");
            Assert.Equal("Question 4 of 4", Field<Divider>(quiz, "pageCounter").Text);

            // the instructions read and closed first (their page's browser goes with them)
            Assert.True(ShowAndPress(() => Call(window, "OnInstructionsClicked", null, EventArgs.Empty), StringTable.GetString456()), "instructions");

            // "No" keeps the run open
            Assert.True(ShowAndPress(() => Call(window, "OnSubmitClicked", null, EventArgs.Empty), StringTable.GetString452()), "no");
            // Declining the submit dialog hands over no report and keeps the answer box editable.
            Assert.Empty(results);
            Assert.True(answer.Enabled);

            Assert.True(ShowAndPress(() => Call(window, "OnSubmitClicked", null, EventArgs.Empty), StringTable.GetString451()), "yes");
            // Confirming hands over exactly one report, then locks every input page and moves the
            // bar to Result.
            Assert.True(Pump(() => results.Count == 1), "handed");
            Assert.False(answer.Enabled);
            Assert.False(Field<Slider>(Pages(window)[0], "valueSlider").Enabled);
            Assert.False(Field<DataGridView>(Pages(window)[1], "grid").Enabled);
            // Of the four question tiles, only the last one stays engaged after submitting.
            Assert.Equal(new[] { false, false, false, true }, Field<List<StatusTile>>(quiz, "pageTiles").Select(t => t.Engaged));
            Assert.Equal("Result", Field<SegmentedBar>(window, "stepBar").SelectedItem);
            Assert.True(Pump(() => Pages(window)[4].IsActive()), "result page");

            ExperimentReport report = results[0].Item2;
            Assert.Equal("SimplePendulum_1", results[0].Item1);
            // The report handed over is the very object the definition builds as its result.
            Assert.Same(definition.BuildResult(), report);
            Assert.Equal(12.5f, report.ScoreBreakdown()["Question"]);
            // The finished run is recorded in the experiment cache under the signed-in user's id.
            Assert.True(ExperimentCache.GetInstance().HasExperiment(AppConfig.GetUserId(), "SimplePendulum_1"), "recorded");

            // Save: the file dialog is answered with a file name, as a user types it
            string path = Path.Combine(Path.GetTempPath(), "lab_report_" + Guid.NewGuid().ToString("N"));
            // The save dialog is modal, so the click below blocks in it; this timer polls every
            // 200 ms to fill the dialog in from inside that loop.
            System.Windows.Forms.Timer timer = new System.Windows.Forms.Timer { Interval = 200 };
            timer.Tick += (s, e) =>
            {
                // Looks for the system file dialog by its type name, leaving out the application's
                // own ModalDialog.
                Form dialog = Application.OpenForms.Cast<Form>().FirstOrDefault(f => f.GetType().Name.Contains("Dialog") && !(f is ModalDialog));
                if (dialog == null) return;
                // Stopping first keeps a later tick from handling the same dialog a second time.
                timer.Stop();
                try
                {
                    // The editable combo box is the file-name box, and the path is typed into it
                    // without an extension.
                    All(dialog).OfType<ComboBox>().First(c => c.DropDownStyle == ComboBoxStyle.DropDown).Text = path;
                    All(dialog).OfType<Button>().First(b => b.Text.Replace("&", "") == "Save").PerformClick();
                }
                catch (InvalidOperationException) { dialog.Close(); } // never left blocking
            };
            timer.Start();
            // The result page's toolbar holds a single button, which opens the save dialog.
            Click(All(Field<Panel>(Pages(window)[4], "toolbarPanel")).OfType<ActionButton>().Single());
            // Stopped again in case the dialog never appeared and the timer is still running.
            timer.Stop();
            // The save appends the string-table extension to the typed path, so the file is read
            // back under that full name.
            string html = File.ReadAllText(path + StringTable.GetString1547());
            // The saved HTML must equal the report rendered with the result template and the true
            // flag, and the file is deleted afterwards.
            Assert.Equal(report.RenderTemplate(ScienceVirtualLab.Properties.Resources.result_template, true), html); // the scored report, corrections shown
            File.Delete(path + StringTable.GetString1547());

            // "Stay" keeps the window, "Leave" closes it
            Assert.True(ShowAndPress(() => Call(window, "OnBackClicked", null, EventArgs.Empty), StringTable.GetString449()), "stay");
            // Choosing to stay must leave the lab window shown.
            Assert.True(form.Visible);
            bool left = false;   // pressed once; the dialog must be gone by a later tick (a dialog left open is closed, and fails)
            // AnswerDialog calls the callback on the dialog it finds and succeeds once the
            // callback returns true, here once the dialog is hidden.
            Assert.True(AnswerDialog(() => Call(window, "OnBackClicked", null, EventArgs.Empty), dialog =>
            {
                if (!left) { left = true; Click(All(dialog).OfType<ActionButton>().Single(b => b.Text == StringTable.GetString447())); }
                return !dialog.Visible;
            }), "leave");
            // Leaving disposes the lab window's form, and no ModalDialog may stay open.
            Assert.True(Pump(() => form.IsDisposed), "the lab window closes");
            Assert.DoesNotContain(Application.OpenForms.Cast<Form>(), f => f is ModalDialog);
        }

        [Fact]
        public void ATimedRunSubmitsItselfWhenTheTimeIsUp()
        {
            Form form;
            ExperimentDefinition definition = catalog.FindExperiment("SimplePendulum_1");
            // The window is built here rather than through Open, so the time limit can be set
            // before it is shown.
            LabWindow window = new LabWindow(definition, definition.ResolvedPath, (s, e) => { },
                (name, report) => results.Add(Tuple.Create(name, report)), true);
            form = Field<Form>(window, "form");
            definition.LoadExperiment().GetGraph().IsTimed = true;
            // With a limit of 2 on a timed run, the pump waits until the window submits on its
            // own.
            definition.LoadExperiment().GetGraph().TimeLimit = 2;
            window.Show();

            Assert.True(Pump(() => results.Count == 1), "submitted at zero");
            // The timer item's "tText文本ccp" field must read zero once the time is up.
            Assert.Equal("00:00:00", Field<string>(Field<IMenuEntry>(window, "timerItem"), "tText文本ccp"));
            Assert.Equal("Result", Field<SegmentedBar>(window, "stepBar").SelectedItem);
            // The window's timer is stopped after the automatic submit, and the graph is marked
            // dirty.
            Assert.False(Field<System.Windows.Forms.Timer>(window, "timer").Enabled);
            Assert.True(definition.LoadExperiment().GetGraph().IsDirty);
            form.Close();
        }

        [Fact]
        public void TheCalculatorItemOpensTheLabelledCalculatorAndItsCloseKeyHidesIt()
        {
            Form form;
            LabWindow window = Open("SimplePendulum_1", out form);
            Call(window, "OnCalculatorClicked", null, EventArgs.Empty);
            // The calculator form sits inside the window's wrapper; its window shows when the menu
            // item is clicked.
            CalculatorForm calculator = Field<ExpressionWrapper>(window, "calculator").Inner;
            Form calculatorWindow = calculator.Window2;
            Assert.True(Pump(() => calculatorWindow.Visible));

            SvgDocument keys = calculator.Scene2;
            // Exactly 39 elements have an id of "btn_" plus two digits; the key labels checked
            // below are their "_main" and "_shift" text children.
            Assert.Equal(39, keys.registry.Index().Keys.Count(id => System.Text.RegularExpressions.Regex.IsMatch(id, @"^btn_\d\d$")));
            Assert.Equal("7", ((Text2)keys.GetElementById("btn_52_main")).Text);
            Assert.Equal("SHIFT", ((Text2)keys.GetElementById("btn_11_main")).Text);
            Assert.Equal("sin⁻¹", ((Text2)keys.GetElementById("btn_22_shift")).Text);
            Assert.Equal("=", ((Text2)keys.GetElementById("btn_85_main")).Text);

            // the pointer on the close key, then a click
            PictureBox picture = calculatorWindow.Controls.OfType<PictureBox>().Single();
            // The close key's bounds are in document units. Its centre is scaled by the picture's
            // client size over the document's size: a centre at x 100 in a 400-wide document on a
            // 200-wide picture lands at 50.
            RectangleF close = keys.GetElementById(StringTable.GetString866()).GetTransformedPath().GetBounds();
            Cursor.Position = picture.PointToScreen(new Point(
                (int)((close.X + close.Width / 2) * picture.ClientSize.Width / keys.GetWidth()),
                (int)((close.Y + close.Height / 2) * picture.ClientSize.Height / keys.GetHeight())));
            // The click lands where the cursor was placed, on the close key, which hides the
            // calculator window without closing it.
            Click(picture);
            Assert.False(calculatorWindow.Visible);

            form.Close();
            // Closing the lab window disposes the hidden calculator window along with it.
            Assert.True(calculatorWindow.IsDisposed);
        }
    }
}
