// The lessons on the measuring instruments (LessonListPage with its theory, exploration and quiz tabs), driven as a
// user drives them: the accordion's rows and the tab bar are clicked, the slider is moved with the keys, readings are
// typed into the quiz's answer field and its buttons are clicked. No licence key: only "vernier" is fully open.
using System.ComponentModel;
using System.Globalization;
using App.Experiments;

namespace ScienceVirtualLab.Tests
{
    /// <summary>
    /// Each test gets a fresh database and score cache from the constructor, so scores stored by
    /// one test never reach another.
    /// </summary>
    public class LessonTests
    {
        private const int UserId = 1;

        // A fresh copy of plab/svldb.db for the context; the score cache read from it.
        public LessonTests()
        {
            AppConfig.InitializeConfiguration();
            FreshDatabase("test");
            AppConfig.SetUserId(UserId);
            // The cache is reset after the user is set, so it reads user 1's scores from the fresh
            // database and not a cache left by an earlier test.
            ScoreCache.ResetInstance();
            // Every test here relies on the unlicensed state, where only the vernier can be
            // explored or quizzed.
            Assert.False(AppConfig.IsGuestSession());
        }

        // The page opened on a window as MainForm builds it.
        private static LessonListPage OpenPage()
        {
            LessonListPage page = new LessonListPage(Host(out _), ScreenBase.CreateSlideTransition(1));
            BrowserStandIn.Attach((WebBrowser)Field<Control>(Field<object>(page, "_scn0"), "rootControl"));
            page.Open();
            SlideDone();
            return page;
        }

        // Pumps past the page's 200-ms slide, as a user's next click comes after it (two slides at once share the host's
        // one slide effect, and the first one's timer then throws).
        private static void SlideDone()
        {
            // 300 ms leaves 100 ms of margin over the 200-ms slide.
            DateTime end = DateTime.Now.AddMilliseconds(300);
            Pump(() => DateTime.Now > end);
        }

        private static string Theory(LessonListPage page) => ((WebBrowser)Field<Control>(Field<object>(page, "_scn0"), "rootControl")).DocumentText;

        private static void ChooseInstrument(LessonListPage page, int section, int row)
        {
            ChooseRow(Field<Accordion>(page, "_contentView"), section, row);
            SlideDone();
        }

        private static void ChooseTab(LessonListPage page, int tab)
        {
            SegmentedBar bar = Field<SegmentedBar>(page, "_contentTypePanel");
            // Clicks the middle of the tab's third of the bar, assuming three equal tabs. For
            // example, a 300-pixel bar and tab 2 give x = 300 * 5 / 6 = 250.
            Raise(bar, "OnMouseClick", new MouseEventArgs(MouseButtons.Left, 1, bar.Width * (2 * tab + 1) / 6, bar.Height / 2, 0));
            SlideDone();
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
            // Tab 2, the third one, is the quiz.
            ChooseTab(page, 2);
            QuizPanel quiz = Field<QuizPanel>(page, "_scn2");
            Click(Field<ActionButton>(quiz, "_startButn"));
            return quiz;
        }

        private static int StoredScore(string apparatus)
        {
            using (AppDbContext db = new AppDbContext())
            {
                // Single throws when no row exists, so this is only called after a quiz run has
                // stored a score for that apparatus.
                return db.ApparatusQuizResult.Where(r => r.UserId == UserId && r.ApparatusId == apparatus).Select(r => r.Score).Single();
            }
        }

        [Fact]
        public void ListsTheInstrumentsByCategoryAndShowsTheChosenOneWithItsTheory()
        {
            LessonListPage page = OpenPage();
            ApparatusCatalog catalog = Field<ApparatusCatalog>(page, "_catalog");
            Accordion accordion = Field<Accordion>(page, "_contentView");
            Assert.Equal(new[] { "Length", "Mass and Weight", "Volume", "Time and Temperature", "Angles and Light", "Electricity" },
                catalog.ApparatusByCategory.Keys.ToArray());
            // The accordion rows follow the catalog's order, category by category, and are keyed
            // by the instrument's Name.
            Assert.Equal(catalog.ApparatusByCategory.Values.Select(list => list.Select(a => a.Name)),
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
            // Path.Combine makes the expected image path use the platform's separator.
            Assert.Contains(Path.Combine("plab", "apparatus", "imgs", "ammeter.png"), html);
            Assert.Contains("<p>The ammeter measures", html);
            Assert.Contains("<li>", html);
            // Choosing another instrument replaces the theory instead of appending to it.
            Assert.DoesNotContain("least count is 0.05 mm", html);
        }

        // The scene is drawn by a BackgroundWorker that reports to the window's thread: as in the program, a WinForms
        // synchronization context on this thread, whose messages are pumped until the drawing is done.
        private static void DrawScene(ImageSliderPanel panel)
        {
            BackgroundWorker worker = Field<BackgroundWorker>(panel, "_backWork");
            // Queued messages run first, so a drawing that was requested but not yet started is
            // not missed by the wait below.
            Application.DoEvents();
            // Waits until the worker is idle and _again is false.
            Pump(() => !worker.IsBusy && !Field<bool>(panel, "_again"));
        }

        [Fact]
        public void ExplorationSliderStepsTheOpenInstrumentAndIsDisabledForALockedOne()
        {
            SynchronizationContext old = SynchronizationContext.Current;
            // The old context is saved here and restored in finally, so later tests on this thread
            // do not inherit this one.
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
                // There is one slider step per tick of the instrument.
                Assert.Equal(vernier.TickCount(), (int)slider.Maximum);
                Assert.Equal("0 mm", slider.Text);

                // Seven presses give step 7, and 7 × 0.05 mm = 0.35 mm.
                for (int i = 0; i < 7; i++) Raise(slider, "OnKeyDown", new KeyEventArgs(Keys.Right));
                Assert.Equal(7, vernier.CurrentStep);
                Assert.Equal("0.35 mm", slider.Text);
                DrawScene(panel);
                Assert.NotNull(Field<PictureBox>(panel, "_picureBox").Image);

                ChooseInstrument(page, 5, 0);
                Assert.Equal("ammeter", panel.GetCurrentItem().Name);
                Assert.False(slider.Enabled);
                // Drawing is waited out here too, so the worker is done before finally restores
                // the old context.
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
            // Continue moves on to reading 2, turns the button back to Check and clears the field.
            Assert.Equal(1, Field<ReadingSession>(quiz, "_smallBeeds").StepIndex);
            Assert.Equal("Check", next.Text);
            Assert.Equal("", field.GetInnerText());

            string right = Reading(quiz);
            Answer(quiz, (float.Parse(right) + 5f).ToString("0.00"));
            Assert.True(field.HasError());
            // The helper text shows the reading in float's default form, not rounded to two
            // decimals.
            Assert.Equal("Reading: " + Field<ReadingSession>(quiz, "_smallBeeds").CurrentReading + " - wrong", field.HelperText());
            // A wrong answer ends the run, so Continue is hidden.
            Assert.False(next.Visible);
            Assert.Equal(1, ScoreCache.GetInstance().GetScore(UserId, "vernier"));
            // The score of 1 is stored as soon as the run ends, in both the cache and the
            // database.
            Assert.Equal(1, StoredScore("vernier"));

            // A later run that scores 0 keeps the best score, in the cache and in the database.
            Click(Field<ActionButton>(quiz, "_restartButn"));
            Assert.Equal("Best score: 1 / 15", Field<Label>(quiz, "_actionLbl").Text);
            Click(Field<ActionButton>(quiz, "_startButn"));
            // Text that cannot be read as a number counts as wrong, so this run scores 0.
            Answer(quiz, "not a number");
            Assert.True(field.HasError());
            Assert.Equal(1, ScoreCache.GetInstance().GetScore(UserId, "vernier"));
            ScoreCache.ResetInstance();
            // A reset cache reads the score again from the database, so this proves the best score
            // was stored and not only cached.
            Assert.Equal(1, ScoreCache.GetInstance().GetScore(UserId, "vernier"));
            Assert.Equal(1, StoredScore("vernier"));
            // A score below 15 / 15 leaves the row unchecked.
            Assert.False(((ImageTextButton)Field<Accordion>(page, "_contentView").SelectedItem).GetChecked());
        }

        [Fact]
        public void AFullScoreChecksTheInstrumentAlsoOnTheScreenMadeAnew()
        {
            LessonListPage page = OpenPage();
            QuizPanel quiz = StartQuiz(page);
            ActionButton next = Field<ActionButton>(quiz, "_nextButn");

            // The last right answer opens the closing dialog: a timer in its modal loop presses "Close".
            Assert.True(ShowAndPress(() =>
            {
                for (int step = 0; step < 15; step++)
                {
                    Assert.Equal(step, Field<ReadingSession>(quiz, "_smallBeeds").StepIndex);
                    Answer(quiz, Reading(quiz));
                    Assert.EndsWith("right", Field<SuffixTextField>(quiz, "_smallBeedsScn").HelperText());
                    // Continue is pressed only between readings; after the 15th right answer the
                    // closing dialog opens instead.
                    if (step < 14) Click(next);
                }
            }, "Close"));
            Assert.Equal(15, StoredScore("vernier"));
            Assert.True(((ImageTextButton)Field<Accordion>(page, "_contentView").SelectedItem).GetChecked());

            // A new attempt starts on "Check", at reading 1
            Click(Field<ActionButton>(quiz, "_restartButn"));
            Click(Field<ActionButton>(quiz, "_startButn"));
            Assert.Equal("Check", next.Text);
            // StepIndex 0 is reading 1.
            Assert.Equal(0, Field<ReadingSession>(quiz, "_smallBeeds").StepIndex);

            // The screen made anew (scores read again from the database): the vernier row has its check mark.
            ScoreCache.ResetInstance();
            LessonListPage again = OpenPage();
            List<ImageTextButton> rows = Field<Accordion>(again, "_contentView").Sections.SelectMany(s => s.Items).Cast<ImageTextButton>().ToList();
            // Only the vernier is checked, because the other instruments are locked and cannot be
            // quizzed.
            Assert.Equal(new[] { "vernier" }, rows.Where(r => r.GetChecked()).Select(r => r.Key));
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
            // Forty sessions of 15 readings each check 600 readings.
            for (int run = 0; run < 40; run++)
            {
                ReadingSession session = new ReadingSession(vernier);
                // NextStep sits in the loop's increment, so it runs after each reading has been
                // checked.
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
