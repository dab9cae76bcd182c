// The experiments screen (ExperimentView with its document, parameters, resources and past-results pages) and the
// progress screen (ProgressScreen), driven as a user drives them: the accordion's rows, the page bar, the fields and
// the buttons. No licence key: only the free sample SimplePendulum_1 (and MomentOfInertia_11) open fully.
// Fresh database copy, a signed-in user. Modal dialogs are answered from a timer.
using App.Experiments;

namespace ScienceVirtualLab.Tests
{
    public class ExperimentScreenTests
    {
        /// <summary>
        /// This is the id of the user the constructor signs in; the save and progress tests look up
        /// and write results under it.
        /// </summary>
        private readonly int userId;
        private Form mainForm;
        private BrowserStandIn document, resources, details;

        public ExperimentScreenTests()
        {
            // xUnit runs this constructor before every test, so each test gets a fresh database
            // copy. Configuration is initialized first, then the database, then the user cache.
            AppConfig.InitializeConfiguration();
            FreshDatabase("experiments");
            UserCache.Initialize();
            userId = SignIn("Ada", "Lovelace", "ada@lab.example.org").Id;
            // This confirms the sign-in took effect, as the result-saving tests need a real user
            // rather than a guest.
            Assert.False(AppConfig.IsGuestSession());
        }

        // The window as MainForm builds it, with a WinForms synchronization context as in the program.
        private PanelHost Window()
        {
            SynchronizationContext.SetSynchronizationContext(new WindowsFormsSynchronizationContext());
            // mainForm is filled through the out parameter so that each test can close the window
            // at its end.
            return Host(out mainForm);
        }

        private ExperimentView Open()
        {
            ExperimentView view = new ExperimentView(Window(), ScreenBase.CreateSlideTransition(1));
            // The browsers are reached through private fields and attached before view.Open runs,
            // so the HTML written while opening is captured.
            document = BrowserStandIn.Attach((WebBrowser)Field<Control>(Field<PageBase>(view, "documentPage"), "rootControl"));
            resources = BrowserStandIn.Attach((WebBrowser)Field<Control>(Field<PageBase>(view, "resourcePage"), "rootControl"));
            details = BrowserStandIn.Attach(Field<WebBrowser>(Field<PageBase>(view, "resultsPage"), "detailBrowser"));
            view.Open();
            // This lets queued window messages run before the test asserts on what opening showed.
            Application.DoEvents();
            return view;
        }

        /// <summary>
        /// Section and row are zero-based indexes into the accordion; for example, (4, 0) is the
        /// first Electricity experiment.
        /// </summary>
        private static void Choose(ExperimentView view, int section, int row) => ChooseRow(Field<Accordion>(view, "experimentAccordion"), section, row);

        // Pages: 0 document (aim, principle, procedure), 1 parameters, 2 resources (theory), 3 past results.
        private static T Page<T>(ExperimentView view, int page) where T : PageBase
        {
            SegmentedBar bar = Field<SegmentedBar>(view, "pageSelector");
            // The x coordinate is the centre of segment page among four equal segments. For a
            // 400-pixel bar, page 2 gives 400 × 5 / 8 = 250, the middle of 200–300.
            Raise(bar, "OnMouseClick", new MouseEventArgs(MouseButtons.Left, 1, bar.Width * (2 * page + 1) / 8, bar.Height / 2, 0));
            T shown = (T)Field<List<PageBase>>(view, "pages")[page];
            // Pump's result isn't checked here; if the page never becomes active, the test's later
            // asserts fail instead.
            Pump(() => shown.IsActive());
            return shown;
        }

        private static ExperimentDefinition Chosen(ExperimentView view) => Field<ExperimentDefinition>(view, "selectedExperiment");

        // Runs the action (which opens a modal dialog), reads the dialog's texts and presses its Close button from a timer.
        private static string Dialog(Action show)
        {
            string texts = null;
            AnswerDialog(show, dialog =>
            {
                // The title and then every label text, joined with "|", form one string that the
                // tests compare whole.
                texts = dialog.GetTitle() + "|" + string.Join("|", All(dialog).OfType<Label>().Select(l => l.Text));
                // The close button is picked by its text from the string table.
                Click(All(dialog).OfType<ActionButton>().First(b => b.Text == StringTable.GetString456()));
                return true;
            });
            // This waits until no ModalDialog is left open, so the test's next step does not run
            // while the dialog is still up.
            Pump(() => !Application.OpenForms.OfType<ModalDialog>().Any(), 3);
            return texts;
        }

        private static Form LabForm(ExperimentDefinition definition)
        {
            // The lab window is matched by a visible form whose title equals the definition's
            // ResolvedPath; null means it did not open.
            return Application.OpenForms.Cast<Form>().FirstOrDefault(f => f.Text == definition.ResolvedPath && f.Visible);
        }

        [Fact]
        public void TheTopicsAndExperimentsAreListedAndTheChosenOneFillsTheDocumentAndResourcesPages()
        {
            ExperimentView view = Open();
            // The catalog is read again from the same data file, independently of the view, to
            // compare against what the accordion lists.
            ExperimentCatalog catalog = new ExperimentCatalog(AppConfig.DataFilePath, StringTable.GetString965());
            Accordion accordion = Field<Accordion>(view, "experimentAccordion");
            Assert.Equal(new[] { "Mechanics", "Heat", "Waves", "Optics", "Electricity" }, catalog.TopicGroups.Keys);
            // Each accordion section's item keys must equal the catalog's titles for that topic,
            // in the same order.
            Assert.Equal(catalog.TopicGroups.Values.Select(list => list.Select(e => e.Title)),
                accordion.Sections.Select(s => s.Items.Cast<ImageTextButton>().Select(i => i.Key)));
            Assert.Equal(40, accordion.Sections.Sum(s => s.Items.Count));

            // The first experiment is chosen on opening: the free sample, its document in the browser.
            ExperimentDefinition sample = Chosen(view);
            Assert.Equal("SimplePendulum_1", sample.Title);
            Assert.Equal("Mechanics - SimplePendulum_1 - Simple Pendulum", Field<Label>(view, "titleLabel").Text);
            Assert.Contains(sample.Aim2, document.Html);
            Assert.Contains(sample.Principle2, document.Html);
            Assert.Contains(sample.Procedure2.Substring(0, 30), document.Html);
            Page<ResourcePage>(view, 2);
            Assert.Contains(sample.Theory2.Substring(0, 40), resources.Html);

            // An electricity experiment behind the licence: its aim shows, its theory and procedure are locked.
            Choose(view, 4, 0);
            ExperimentDefinition locked = Chosen(view);
            Assert.Equal("OhmsLaw_1", locked.Title);
            // The locked resources page shows this string in place of the theory.
            Assert.Contains(StringTable.GetString567(), resources.Html);
            Assert.DoesNotContain(locked.Theory2.Substring(0, 40), resources.Html);
            Page<DocumentPage>(view, 0);
            Assert.Contains(locked.Aim2, document.Html);
            Assert.DoesNotContain(locked.Procedure2.Substring(0, 30), document.Html);
            mainForm.Close();
        }

        [Fact]
        public void TheParametersReachTheLabWindowAndBadValuesAreRefused()
        {
            ExperimentView view = Open();
            Choose(view, 1, 0);   // Specific Heat of a Solid: its eight readings fill three rows above the time fields
            // This is asserted while Specific Heat is chosen, because its readings push the time
            // fields lowest on the page.
            Assert.True(Reachable(Field<TimePicker>(Page<ParameterPage>(view, 1), "timeLimitPicker")), "the time limit");
            Choose(view, 0, 0);
            ParameterPage page = Page<ParameterPage>(view, 1);
            SuffixTextField min = Field<SuffixTextField>(page, "minValueInput");
            SuffixTextField max = Field<SuffixTextField>(page, "maxValueInput");
            SuffixTextField step = Field<SuffixTextField>(page, "stepValueInput");
            // The min field's visible text is a label followed by the swept variable's key, "L".
            Assert.Equal(StringTable.GetString1514() + "L", min.Text);
            // A range of 20 to 100 in steps of 20 gives five steps: 20, 40, 60, 80 and 100.
            Assert.Equal(new[] { "20", "100", "20" }, new[] { min, max, step }.Select(f => f.InnerTextBox().Text));
            // The sweep table is kept so the test can check which typed values were actually
            // applied.
            SweepTable sweep = Chosen(view).LoadExperiment().GetTable();

            min.InnerTextBox().Text = "30";
            max.InnerTextBox().Text = "25";
            Assert.True(max.HasError());
            // The maximum 25 is below the minimum 30, and the helper text names the current
            // minimum, 30.
            Assert.Equal(StringTable.GetString1519() + "30", max.HelperText());
            step.InnerTextBox().Text = "ten";
            Assert.True(step.HasError());
            Assert.Equal(StringTable.GetString1517(), step.HelperText());
            min.InnerTextBox().Text = "10"; // below the length's own range (20 to 100 cm)
            Assert.Equal(StringTable.GetString1519() + "20", min.HelperText());
            // Only min = 30 was valid and applied; max stays 100 and step stays 20 because those
            // entries were refused.
            Assert.Equal(new[] { 30f, 100f, 20f }, new[] { sweep.GetMinValue(), sweep.GetMaxValue(), sweep.GetStepValue() });

            min.InnerTextBox().Text = "30";
            max.InnerTextBox().Text = "90";
            // These valid values give three steps: 30, 60 and 90.
            step.InnerTextBox().Text = "30";
            Assert.False(max.HasError() || step.HasError());
            // Ten minutes is 600 seconds, the time limit checked below.
            Field<TimePicker>(page, "timeLimitPicker").GetPicker().Text = "00:10:00";

            Click(Field<ActionButton>(view, "startButton"));
            ExperimentDefinition definition = Chosen(view);
            Assert.True(Pump(() => LabForm(definition) != null));
            // Starting an experiment hides the main window while the lab window is open.
            Assert.False(mainForm.Visible);
            ExperimentBase experiment = definition.LoadExperiment();
            Assert.Equal(new[] { 30f, 60f, 90f }, experiment.GetTable().GetSteps());
            // The results column "L" is filled with the step values themselves.
            Assert.Equal(new[] { 30f, 60f, 90f }, experiment.GetTable().GetResults()["L"].Values);
            Assert.True(experiment.GetGraph().IsTimed);
            Assert.Equal(600, experiment.GetGraph().TimeLimit);
            LabForm(definition).Close();
            // Closing the lab window brings the main window back.
            Assert.True(Pump(() => mainForm.Visible));
            mainForm.Close();
        }

        [Fact]
        public void StartOpensTheFreeSampleAndRefusesAnExperimentBehindTheLicence()
        {
            ExperimentView view = Open();
            ExperimentDefinition sample = Chosen(view);
            Click(Field<ActionButton>(view, "startButton"));
            Assert.True(Pump(() => LabForm(sample) != null));
            LabForm(sample).Close();
            Assert.True(Pump(() => mainForm.Visible));

            Choose(view, 4, 0);
            int open = Application.OpenForms.Count;
            string shown = Dialog(() => Click(Field<ActionButton>(view, "startButton")));
            Assert.Equal(StringTable.GetString986() + "|" + StringTable.GetString987(), shown);
            // The refusal opens no new form and starts no lab window.
            Assert.Equal(open, Application.OpenForms.Count);
            Assert.Null(LabForm(Chosen(view)));
            Assert.True(mainForm.Visible);
            mainForm.Close();
        }

        // The lab window hands its report to the view's result handler (ResultView: handler(Title, report)).
        private static ExperimentReport Submit(ExperimentView view)
        {
            ExperimentDefinition sample = Chosen(view);
            ExperimentReport report = sample.BuildResult();
            // SaveResult is private, so it is invoked by reflection with the title and the report.
            Call(view, "SaveResult", sample.Title, report);
            return report;
        }

        [Fact]
        public void ASubmittedResultIsSavedAndThePastResultsPageListsItWithItsDetail()
        {
            ExperimentView view = Open();
            ExperimentResultsPage page = Page<ExperimentResultsPage>(view, 3);
            Panel stage = Field<Panel>(page, "StageContainer");
            // With no saved results, the stage shows the "no graph" label.
            Assert.True(Pump(() => stage.Controls.Contains(Field<Label>(page, "NoGraphLabel"))));
            Assert.Equal(StringTable.GetString1486(), Field<Label>(page, "NoGraphLabel").Text);

            ExperimentReport report = Submit(view);
            // Single also asserts that exactly one row was saved for this user and experiment.
            TELNOTIA.ExperimentResultTable saved = ResultRepository.GetExperimentResults(userId, "SimplePendulum_1").Single();
            Assert.Equal(report.Score, saved.AggregateScore, 3);
            Assert.Equal(StringTable.GetString988(), saved.Category);

            Page<DocumentPage>(view, 0);
            // Switching away and back makes the page reload its list of runs.
            Page<ExperimentResultsPage>(view, 3);
            ComboBox runs = Field<ComboBoxField>(page, "cmbTask").InnerComboBox();
            Assert.True(Pump(() => runs.Items.Count == 1 && runs.Visible));
            // The timestamp is stored in Unix seconds and converted to a file time to rebuild the
            // DateTime. The list item is the formatted date, a separator, then the short time.
            DateTime when = DateTime.FromFileTime(TextUtils.UnixSecondsToFileTime(saved.EntryTimeStamp, true));
            Assert.Equal(when.ToString(StringTable.GetString1487()) + StringTable.GetString1488() + when.ToShortTimeString(), runs.Items[0]);
            runs.SelectedIndex = 0; // the run the user looks at (the page chooses the latest itself once its chart is drawn)
            // This waits until the detail browser has rendered the report, which contains
            // "show_class".
            Assert.True(Pump(() => details.Html.Contains("show_class")));
            // The test compares the first 300 characters of the report rendered through the same
            // template.
            Assert.Contains(report.RenderTemplate(ScienceVirtualLab.Properties.Resources.result_template, true).Substring(0, 300), details.Html);

            // A second run: the page, opened again, lists both.
            Submit(view);
            Page<DocumentPage>(view, 0);
            Page<ExperimentResultsPage>(view, 3);
            // The run list now holds both saved runs.
            Assert.True(Pump(() => runs.Items.Count == 2));
            mainForm.Close();
        }

        [Fact]
        public void SharingAsATaskWithoutALicenceIsRefused()
        {
            ExperimentView view = Open();
            // Single also asserts that exactly one button carries the share text.
            ActionButton share = All(Field<Control>(view, "rootControl")).OfType<ActionButton>().Single(b => b.Text == StringTable.GetString976());
            string shown = Dialog(() => Click(share));
            // The dialog's title and its message are compared as a single joined string.
            Assert.Equal(StringTable.GetString976() + "|" + StringTable.GetString975(), shown);
            mainForm.Close();
        }

        [Fact]
        public void TheProgressScreenShowsTheBestInstrumentAndExperimentScores()
        {
            ResultRepository.RecordApparatusScore(userId, "vernier", 12);
            // Two vernier scores are recorded, 12 and 9; the screen is expected to show the best,
            // 12.
            ResultRepository.RecordApparatusScore(userId, "vernier", 9);
            using (AppDbContext context = new AppDbContext())
            {
                foreach (float score in new[] { 75f, 40f })
                {
                    context.ExperimentResultTable.Add(new TELNOTIA.ExperimentResultTable
                    {
                        UserId = userId, ExperimentId = "SimplePendulum_1", Category = StringTable.GetString988(),
                        AggregateScore = score, TimePerPageData = "{}", EntryTimeStamp = 1700000000
                    });
                }
                // Two pendulum results, 75 and 40, are written straight to the table with a fixed
                // timestamp; 75 is expected on screen.
                context.SaveChanges();
            }

            Experiments.ProgressScreen screen = new Experiments.ProgressScreen(Window(), ScreenBase.CreateSlideTransition(1));
            BrowserStandIn progress = BrowserStandIn.Attach(Field<WebBrowser>(screen, "browser"));
            screen.Open();
            string vernier = string.Format(StringTable.GetString813(), "Vernier Caliper", 12, StringTable.GetString452());
            Assert.True(Pump(() => progress.Html.Contains(vernier)), progress.Html);
            // The progress chart is embedded in the HTML as a base64 PNG data URI.
            Assert.Contains("<img src=\"data:image/png;base64,", progress.Html);

            System.ComponentModel.BackgroundWorker worker = Field<System.ComponentModel.BackgroundWorker>(screen, "worker");
            // The test waits for the worker to finish before switching tabs.
            Pump(() => !worker.IsBusy);
            Field<TabBar>(screen, "tabBar").SelectTab(1);
            string pendulum = string.Format(StringTable.GetString813(), "Simple Pendulum", 75, StringTable.GetString451());
            Assert.True(Pump(() => progress.Html.Contains(pendulum)), progress.Html);
            // Hooke's Law has no saved results and is still listed, with a score of 0.
            Assert.Contains(string.Format(StringTable.GetString813(), "Hooke's Law", 0, StringTable.GetString452()), progress.Html);
            mainForm.Close();
        }
    }
}
