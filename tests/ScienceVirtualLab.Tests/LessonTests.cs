// The lessons on the measuring instruments (LessonListPage with its theory, exploration and quiz tabs), driven as a
// user drives them: the accordion's rows and the tab bar are clicked, the slider is moved with the keys, readings are
// typed into the quiz's answer field and its buttons are clicked. No licence key: only "vernier" is fully open.
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.Remoting.Messaging;
using System.Runtime.Remoting.Proxies;
using System.Threading;
using System.Windows.Forms;
using Acoustics.Charting;
using App.Controls;
using App.Experiments;
using Controls;
using Xunit;

namespace ScienceVirtualLab.Tests
{
    public class LessonTests
    {
        private const int UserId = 1;

        // As DatabaseTests: a fresh copy of plab/svldb.db for the context; the score cache read from it.
        public LessonTests()
        {
            AppConfig.InitializeConfiguration();
            string folder = AppDomain.CurrentDomain.BaseDirectory;
            string copy = Path.Combine(folder, "svldb.test.db");
            File.Copy(Path.Combine(folder, "plab", "svldb.db"), copy, true);
            AppDbContext.dataSource = copy;
            AppConfig.SetUserId(UserId);
            ScoreCache.ResetInstance();
            Assert.False(AppConfig.IsGuestSession());
        }

        private static T Field<T>(object owner, string name)
        {
            for (Type type = owner.GetType(); type != null; type = type.BaseType)
            {
                FieldInfo field = type.GetField(name, BindingFlags.NonPublic | BindingFlags.Instance);
                if (field != null) return (T)field.GetValue(owner);
            }
            throw new MissingFieldException(name);
        }

        private static void Invoke(Control control, string method, EventArgs args)
        {
            typeof(Control).GetMethod(method, BindingFlags.NonPublic | BindingFlags.Instance).Invoke(control, new object[] { args });
            Application.DoEvents();
        }

        private static void Click(Control control) => Invoke(control, "OnClick", EventArgs.Empty);

        // Mono's WebBrowser writes DocumentText into its engine's document (Document.DocumentElement.OuterHTML) and reads
        // it back from there; the null engine it has here has no document, so the text is dropped. This stand-in, put in
        // front of the engine, gives it a document element that keeps the HTML: DocumentText then reads what was set.
        private class EngineStandIn : RealProxy
        {
            private readonly object engine;
            private readonly EngineStandIn root;
            private object document, element;
            private string html = "";

            private EngineStandIn(Type type, object engine, EngineStandIn root) : base(type)
            {
                this.engine = engine;
                this.root = root ?? this;
            }

            public override IMessage Invoke(IMessage message)
            {
                IMethodCallMessage call = (IMethodCallMessage)message;
                Type returns = ((MethodInfo)call.MethodBase).ReturnType;
                object result = null;
                if (call.MethodName == "get_Document")
                    result = root.document ?? (root.document = new EngineStandIn(returns, null, root).GetTransparentProxy());
                else if (call.MethodName == "get_DocumentElement")
                    result = root.element ?? (root.element = new EngineStandIn(returns, null, root).GetTransparentProxy());
                else if (call.MethodName == "set_OuterHTML")
                    root.html = (string)call.Args[0];
                else if (call.MethodName == "get_OuterHTML")
                    result = root.html;
                else if (engine != null)
                    result = call.MethodBase.Invoke(engine, call.Args);
                else if (returns.IsValueType && returns != typeof(void))
                    result = Activator.CreateInstance(returns);
                return new ReturnMessage(result, null, 0, call.LogicalCallContext, call);
            }

            public static void Attach(WebBrowser browser)
            {
                FieldInfo host = typeof(WebBrowserBase).GetField("webHost", BindingFlags.NonPublic | BindingFlags.Instance);
                host.SetValue(browser, new EngineStandIn(host.FieldType, host.GetValue(browser), null).GetTransparentProxy());
            }
        }

        // The window as MainForm builds it: a menu panel and a content panel joined by a PanelHost; the page opened on it.
        private static LessonListPage OpenPage()
        {
            Form form = new Form { Width = 1280, Height = 800 };
            Panel menuPanel = new Panel { Width = 1280, Height = SideMenu.GetMenuHeight() };
            Panel contentPanel = new Panel { Width = 1280, Height = 700, Top = menuPanel.Height };
            form.Controls.Add(menuPanel);
            form.Controls.Add(contentPanel);
            PanelHost host = new PanelHost(contentPanel, menuPanel);
            form.Show();
            LessonListPage page = new LessonListPage(host, ScreenBase.CreateSlideTransition(1));
            EngineStandIn.Attach((WebBrowser)Field<Control>(Field<object>(page, "_scn0"), "rootControl"));
            page.Open();
            Application.DoEvents();
            return page;
        }

        private static string Theory(LessonListPage page) => ((WebBrowser)Field<Control>(Field<object>(page, "_scn0"), "rootControl")).DocumentText;

        // A section's view holds its divider, its header and the panel of its rows (as ControlsTests).
        private static void ChooseInstrument(LessonListPage page, int section, int row)
        {
            Control view = Field<Control>(Field<Accordion>(page, "_contentView"), "panel");
            if (!Field<Accordion>(page, "_contentView").Sections[section].IsExpanded)
            {
                Click(view.Controls[section].Controls[1]);
            }
            Click(view.Controls[section].Controls[2].Controls[row]);
        }

        private static void ChooseTab(LessonListPage page, int tab)
        {
            SegmentedBar bar = Field<SegmentedBar>(page, "_contentTypePanel");
            Invoke(bar, "OnMouseClick", new MouseEventArgs(MouseButtons.Left, 1, bar.Width * (2 * tab + 1) / 6, bar.Height / 2, 0));
        }

        // Types the answer and presses the quiz's check/continue button.
        private static void Answer(QuizPanel quiz, string text)
        {
            Field<SuffixTextField>(quiz, "_smallBeedsScn").InnerTextBox().Text = text;
            Click(Field<ActionButton>(quiz, "_nextButn"));
        }

        // The reading as a user reads it off the vernier: to the least count, two decimals.
        private static string Reading(QuizPanel quiz) => Field<ReadingSession>(quiz, "_smallBeeds").CurrentReading.ToString("0.00", CultureInfo.CurrentCulture);

        private static QuizPanel StartQuiz(LessonListPage page)
        {
            ChooseTab(page, 2);
            QuizPanel quiz = Field<QuizPanel>(page, "_scn2");
            Click(Field<ActionButton>(quiz, "_startButn"));
            return quiz;
        }

        private static int StoredScore(string apparatus)
        {
            using (AppDbContext db = new AppDbContext())
            {
                return db.ApparatusQuizResult.Where(r => r.UserId == UserId && r.ApparatusId == apparatus).Select(r => r.Score).Single();
            }
        }

        [Fact]
        public void ListsTheInstrumentsByCategoryAndShowsTheChosenOneWithItsTheory()
        {
            LessonListPage page = OpenPage();
            ExperimentCatalog2 catalog = Field<ExperimentCatalog2>(page, "_catalog");
            Accordion accordion = Field<Accordion>(page, "_contentView");
            Assert.Equal(new[] { "Length", "Mass and Weight", "Volume", "Time and Temperature", "Angles and Light", "Electricity" },
                catalog.ExperimentsByCategory.Keys.ToArray());
            Assert.Equal(catalog.ExperimentsByCategory.Values.Select(list => list.Select(a => a.Name)),
                accordion.Sections.Select(s => s.Items.Cast<ImageTextButton>().Select(i => i.Key)));
            Assert.Equal(22, accordion.Sections.Sum(s => s.Items.Count));

            // On opening, the first instrument is chosen and its theory shown.
            Label name = Field<Label>(page, "_nameLabel");
            Assert.Equal("Vernier Caliper", name.Text);
            Assert.Contains("least count is 0.05 mm", Theory(page));

            // Electricity, first row: the ammeter.
            ChooseInstrument(page, 5, 0);
            Assert.Equal("Ammeter", name.Text);
            string html = Theory(page);
            Assert.Contains(Path.Combine("plab", "apparatus", "imgs", "ammeter.png"), html);
            Assert.Contains("<p>The ammeter measures", html);
            Assert.Contains("<li>", html);
            Assert.DoesNotContain("least count is 0.05 mm", html);
        }

        // The scene is drawn by a BackgroundWorker that reports to the window's thread: as in the program, a WinForms
        // synchronization context on this thread, whose messages are pumped until the drawing is done.
        private static void DrawScene(ImageSliderPanel panel)
        {
            BackgroundWorker worker = Field<BackgroundWorker>(panel, "_backWork");
            DateTime end = DateTime.Now.AddSeconds(30);
            do { Application.DoEvents(); Thread.Sleep(10); }
            while ((worker.IsBusy || Field<bool>(panel, "_again")) && DateTime.Now < end);
        }

        [Fact]
        public void ExplorationSliderStepsTheOpenInstrumentAndIsDisabledForALockedOne()
        {
            SynchronizationContext old = SynchronizationContext.Current;
            SynchronizationContext.SetSynchronizationContext(new WindowsFormsSynchronizationContext());
            try
            {
                LessonListPage page = OpenPage();
                ChooseTab(page, 1);
                ImageSliderPanel panel = Field<ImageSliderPanel>(page, "_scn1");
                Slider slider = Field<Slider>(panel, "_sceneSlider");
                ScaleBase vernier = panel.GetCurrentItem().GetInstrument();
                Assert.Equal("vernier", panel.GetCurrentItem().Name);
                Assert.True(slider.Enabled);
                Assert.Equal(vernier.TickCount(), (int)slider.Maximum);
                Assert.Equal("0 mm", slider.Text);

                for (int i = 0; i < 7; i++) Invoke(slider, "OnKeyDown", new KeyEventArgs(Keys.Right));
                Assert.Equal(7, vernier.CurrentStep);
                Assert.Equal("0.35 mm", slider.Text);
                DrawScene(panel);
                Assert.NotNull(Field<PictureBox>(panel, "_picureBox").Image);

                ChooseInstrument(page, 5, 0);
                Assert.Equal("ammeter", panel.GetCurrentItem().Name);
                Assert.False(slider.Enabled);
                DrawScene(panel);
            }
            finally { SynchronizationContext.SetSynchronizationContext(old); }
        }

        [Fact]
        public void QuizMarksReadingsEndsAtTheFirstWrongOneAndKeepsTheBestScore()
        {
            LessonListPage page = OpenPage();
            QuizPanel quiz = StartQuiz(page);
            SuffixTextField field = Field<SuffixTextField>(quiz, "_smallBeedsScn");
            ActionButton next = Field<ActionButton>(quiz, "_nextButn");
            ChevronBar steps = Field<ChevronBar>(quiz, "_smallBeedsScn2");

            Answer(quiz, Reading(quiz));
            Assert.False(field.HasError());
            Assert.EndsWith("right", field.HelperText());
            Assert.Equal("Continue", next.Text);
            Assert.True(steps.SegmentStates[0]);

            Click(next);
            Assert.Equal(1, Field<ReadingSession>(quiz, "_smallBeeds").StepIndex);
            Assert.Equal("Check", next.Text);
            Assert.Equal("", field.GetInnerText());

            string right = Reading(quiz);
            Answer(quiz, (float.Parse(right) + 5f).ToString("0.00"));
            Assert.True(field.HasError());
            Assert.Equal("Reading: " + Field<ReadingSession>(quiz, "_smallBeeds").CurrentReading + " - wrong", field.HelperText());
            Assert.False(next.Visible);
            Assert.Equal(1, ScoreCache.GetInstance().GetScore(UserId, "vernier"));
            Assert.Equal(1, StoredScore("vernier"));

            // A later run that scores 0 keeps the best score, in the cache and in the database.
            Click(Field<ActionButton>(quiz, "_restartButn"));
            Assert.Equal("Best score: 1 / 15", Field<Label>(quiz, "_actionLbl").Text);
            Click(Field<ActionButton>(quiz, "_startButn"));
            Answer(quiz, "not a number");
            Assert.True(field.HasError());
            Assert.Equal(1, ScoreCache.GetInstance().GetScore(UserId, "vernier"));
            ScoreCache.ResetInstance();
            Assert.Equal(1, ScoreCache.GetInstance().GetScore(UserId, "vernier"));
            Assert.Equal(1, StoredScore("vernier"));
            Assert.False(((ImageTextButton)Field<Accordion>(page, "_contentView").SelectedItem).GetChecked());
        }

        [Fact]
        public void AFullScoreChecksTheInstrumentAlsoOnTheScreenMadeAnew()
        {
            LessonListPage page = OpenPage();
            QuizPanel quiz = StartQuiz(page);
            ActionButton next = Field<ActionButton>(quiz, "_nextButn");

            // The last right answer opens the closing dialog: a timer in its modal loop presses "Close".
            bool closed = false;
            System.Windows.Forms.Timer timer = new System.Windows.Forms.Timer { Interval = 50 };
            timer.Tick += (s, e) =>
            {
                ModalDialog dialog = Application.OpenForms.OfType<ModalDialog>().LastOrDefault();
                ActionButton close = dialog?.Controls.Cast<Control>().SelectMany(Descendants).OfType<ActionButton>().FirstOrDefault(b => b.Text == "Close");
                if (close == null || closed) return;
                closed = true;
                Click(close);
            };
            timer.Start();
            for (int step = 0; step < 15; step++)
            {
                Assert.Equal(step, Field<ReadingSession>(quiz, "_smallBeeds").StepIndex);
                Answer(quiz, Reading(quiz));
                Assert.EndsWith("right", Field<SuffixTextField>(quiz, "_smallBeedsScn").HelperText());
                if (step < 14) Click(next);
            }
            timer.Stop();
            Assert.True(closed);
            Assert.Equal(15, StoredScore("vernier"));
            Assert.True(((ImageTextButton)Field<Accordion>(page, "_contentView").SelectedItem).GetChecked());

            // The screen made anew (scores read again from the database): the vernier row has its check mark.
            ScoreCache.ResetInstance();
            LessonListPage again = OpenPage();
            List<ImageTextButton> rows = Field<Accordion>(again, "_contentView").Sections.SelectMany(s => s.Items).Cast<ImageTextButton>().ToList();
            Assert.Equal(new[] { "vernier" }, rows.Where(r => r.GetChecked()).Select(r => r.Key));
        }

        private static IEnumerable<Control> Descendants(Control control)
        {
            yield return control;
            foreach (Control child in control.Controls)
                foreach (Control c in Descendants(child)) yield return c;
        }

        [Fact]
        public void QuizOnALockedInstrumentCannotBeStarted()
        {
            LessonListPage page = OpenPage();
            ChooseInstrument(page, 5, 0);
            ChooseTab(page, 2);
            QuizPanel quiz = Field<QuizPanel>(page, "_scn2");
            Assert.Equal("ammeter", quiz.GetCurrentItem().Name);
            Assert.False(Field<ActionButton>(quiz, "_startButn").Enabled);
        }

        // The vernier's readings are multiples of its least count (0.05 mm): every one typed as read is right.
        [Fact]
        public void EveryVernierReadingTypedAsReadIsRight()
        {
            ScaleBase vernier = ApparatusDefinition.CreateInstrument("vernier");
            for (int run = 0; run < 40; run++)
            {
                ReadingSession session = new ReadingSession(vernier);
                for (int step = 0; step < 15; step++, session.NextStep())
                {
                    string typed = session.CurrentReading.ToString("0.00", CultureInfo.CurrentCulture);
                    Assert.True(session.IsWithinTolerance(typed), typed + " for " + session.CurrentReading.ToString("R"));
                    Assert.False(session.IsWithinTolerance((session.CurrentReading + 1f).ToString("0.00")));
                }
            }
        }
    }
}
