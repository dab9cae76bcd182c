// The study groups: the groups screen (ResultsScreen) and its group, members and tasks panels, driven as a user drives
// them, against the lab service's replacement (stubs/labservice.py on a free port). Two users, each on a fresh copy of
// the template database (as on two computers). The program's dialogs are answered from a background thread through the
// UI thread's message queue, which runs inside every modal loop (also a context menu's, where timers do not tick).
using App.Experiments;
using ClosedXML.Excel;
using Experiments;
using TELNOTIA;

namespace ScienceVirtualLab.Tests
{
    /// <summary>
    /// xUnit builds a new instance for each test. The constructor sets the synchronization context,
    /// starts the stub service, points AppConfig at it and starts the dialog answerer. Dispose
    /// stops these and closes every open form.
    /// </summary>
    public class StudyGroupTests : IDisposable
    {
        /// <summary>
        /// Saved before the constructor replaces it, so Dispose can put it back.
        /// </summary>
        private readonly SynchronizationContext oldContext = SynchronizationContext.Current;
        private readonly Stub service;
        private readonly Dialogs dialogs;

        public StudyGroupTests()
        {
            // A WindowsFormsSynchronizationContext posts work to this thread's message loop, where
            // the forms under test live.
            SynchronizationContext.SetSynchronizationContext(new WindowsFormsSynchronizationContext());
            service = new Stub("labservice.py");
            // Every service call the program makes in these tests goes to the stub's address.
            AppConfig.LabServiceUrl = service.Url;
            dialogs = new Dialogs();
        }

        public void Dispose()
        {
            // Stops the answering thread before the service and the forms go away.
            dialogs.Dispose();
            service.Dispose();
            // The forms are closed rather than disposed, so their closing handlers run.
            foreach (Form form in Application.OpenForms.Cast<Form>().ToList())
                form.Close();
            SynchronizationContext.SetSynchronizationContext(oldContext);
        }

        // ---- the dialogs' answers ----

        private sealed class Dialogs : IDisposable
        {
            public readonly List<string> Seen = new List<string>();   // "title: texts" of every dialog shown
            public ContextMenu Menu;                                   // a context menu to answer, and the item to pick
            public string MenuItem;
            /// <summary>
            /// Queued answers, each made of a dialog title, a button text or null, and an optional
            /// fill action. Tick takes the first one that fits the dialog on screen.
            /// </summary>
            private readonly List<Tuple<string, string, Action<Form>>> steps = new List<Tuple<string, string, Action<Form>>>();
            /// <summary>
            /// Counts how many ticks each dialog has been seen for; a dialog is answered only on
            /// its third.
            /// </summary>
            private readonly Dictionary<Form, int> ages = new Dictionary<Form, int>();
            /// <summary>
            /// The handle of this hidden control lets the background thread post Tick onto the UI
            /// thread's message queue with BeginInvoke.
            /// </summary>
            private readonly Control ui = new Control();
            /// <summary>
            /// Marked volatile so the background loop reads the value Dispose writes.
            /// </summary>
            private volatile bool running = true;

            public Dialogs()
            {
                // The handle must exist before the thread's first BeginInvoke, which throws on a
                // control without one.
                ui.CreateControl();
                new Thread(() =>
                {
                    while (running)
                    {
                        // One Tick is posted every 100 ms. With the third-tick rule, a dialog is
                        // answered about 300 ms after it first shows.
                        Thread.Sleep(100);
                        // Posting can throw, for example once the control's handle is gone; the
                        // exception is swallowed and the loop goes on until running is false.
                        try { ui.BeginInvoke((Action)Tick); } catch (Exception) { }
                    }
                }) { IsBackground = true }.Start();
            }

            // The next dialog with this title and a button with this text: fill it, then press the button (no button: fill does all).
            public void On(string title, string button, Action<Form> fill = null)
            {
                // Steps are only queued here. Tick removes a step when a matching dialog shows, so
                // several answers can wait in line ahead of their dialogs.
                steps.Add(Tuple.Create(title, button, fill));
            }

            /// <summary>
            /// Idle means nothing is queued, no menu is pending and no dialog is visible. Settle
            /// waits on this.
            /// </summary>
            public bool Idle => steps.Count == 0 && Menu == null && Open() == null;

            private static Form Open()
            {
                // A dialog is a visible ModalDialog or a form whose type is named DialogForm. The
                // last such form in the open-forms list is the one answered.
                return Application.OpenForms.Cast<Form>().LastOrDefault(f => f.Visible && (f is ModalDialog || f.GetType().Name == "DialogForm"));
            }

            private void Tick()
            {
                // A pending menu comes before any dialog: it is handled and the tick ends there.
                if (Menu != null)
                {
                    ContextMenu menu = Menu;
                    string text = MenuItem;
                    // Cleared first so that the next tick does not handle the same menu again.
                    Menu = null;
                    // Ends the menu's popup loop by calling Deactivate on its private tracker
                    // field, reached by reflection.
                    object tracker = typeof(Menu).GetField("tracker", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(menu);
                    tracker.GetType().GetMethod("Deactivate", BindingFlags.NonPublic | BindingFlags.Public | BindingFlags.Instance).Invoke(tracker, null);
                    // The item is clicked in a later message, after the popup loop has returned.
                    // Single throws unless exactly one item has that text.
                    ui.BeginInvoke((Action)(() => menu.MenuItems.Cast<MenuItem>().Single(item => item.Text == text).PerformClick()));
                    return;
                }
                Form form = Open();
                if (form == null) return;
                // A form seen for the first time starts at 1 and gains one on each tick.
                ages[form] = ages.TryGetValue(form, out int age) ? age + 1 : 1;
                if (ages[form] != 3) return;   // once, after its fade-in
                ModalDialog dialog = form as ModalDialog;
                string title = dialog != null ? dialog.GetTitle() : form.Text;
                // Records the title followed by the non-empty label texts joined by " | ". Tests
                // search these entries with StartsWith and Contains.
                Seen.Add(title + ": " + string.Join(" | ", All(form).OfType<Label>().Select(label => label.Text).Where(t => t != "")));
                List<ActionButton> buttons = All(form).OfType<ActionButton>().ToList();
                // Takes the first queued step with this title whose named button is on the dialog.
                // A step with a null button matches on its title alone.
                Tuple<string, string, Action<Form>> step = steps.FirstOrDefault(s => s.Item1 == title && (s.Item2 == null || buttons.Any(b => b.Text == s.Item2)));
                if (step != null)
                {
                    steps.Remove(step);
                    // Fill runs before the click, so the fields are set when the button submits
                    // them.
                    step.Item3?.Invoke(form);
                    if (step.Item2 != null) Click(buttons.First(b => b.Text == step.Item2), pump: false);
                    return;
                }
                // a message, or a dialog nobody expected: its closing button
                ActionButton close = buttons.LastOrDefault(b => b.Text == StringTable.GetString456() || b.Text == StringTable.GetString470());
                // Presses the last button carrying either closing text; a dialog with neither is
                // closed directly.
                if (close != null) Click(close, pump: false);
                else form.Close();
            }

            public void Dispose()
            {
                running = false;
            }
        }

        // ---- helpers ----

        private void Settle()
        {
            // Blocks until the answerer is idle. The text describes what is being waited for.
            Until(() => dialogs.Idle, "the dialogs to close");
        }

        /// <summary>
        /// Index 0 is the first TextField in the order All returns them.
        /// </summary>
        private static TextField Field(Form dialog, int index) => All(dialog).OfType<TextField>().ElementAt(index);

        /// <summary>
        /// Exactly one ActionButton with this text must be under root, or Single throws.
        /// </summary>
        private static ActionButton Button(Control root, string text) => All(root).OfType<ActionButton>().Single(b => b.Text == text);

        // ---- the users, each on a computer of their own: an account on the service, a database, a groups screen ----

        private sealed class Person
        {
            /// <summary>
            /// Database holds this person's own database copy, which As switches the program to.
            /// </summary>
            public string First, Last, Database;
            public User User;
            public ResultsScreen Screen;
        }

        private Person NewPerson(string first, string last)
        {
            string email = first.ToLower() + "@lab.example.org";
            Dictionary<string, string> account = service.Account(first, last, email, "Ghana");

            // Each person gets a separate database copy, named from the lowercased first name.
            Person person = new Person { First = first, Last = last, Database = FreshDatabase("groups." + first.ToLower()) };
            UserCache.Initialize();
            person.User = UserCache.GetInstance().AddUser(first, last, email, "Ghana");
            // The local user takes the username and hash that the stub account returned, and is
            // marked verified below.
            person.User.Username = account["username"];
            person.User.Hash = account["hash"];
            person.User.Verified = 1;
            UserCache.GetInstance().RemoveUser(person.User);   // saves the verified account, as the verification does
            // Makes this person current before the screen is built.
            As(person);

            // A bare form with a top bar and a screen area stands in for the main window.
            Form window = new Form { Width = 1200, Height = 800, Text = first };
            Panel screens = new Panel { Dock = DockStyle.Fill };
            Panel menuBar = new Panel { Dock = DockStyle.Top, Height = 50 };
            window.Controls.Add(screens);
            // The Top panel is added after the Fill panel, so docking lays out the bar first and
            // the Fill panel takes what remains.
            window.Controls.Add(menuBar);
            PanelHost host = new PanelHost(screens, menuBar);
            window.Show();
            person.Screen = new ResultsScreen(host, ScreenBase.CreateSlideTransition(1));
            return person;
        }

        private static void As(Person person)
        {
            // dataSource is static, so every AppDbContext made after this reads this person's
            // database until the next call to As.
            AppDbContext.dataSource = person.Database;
            UserCache.Initialize();
            // The user id is looked up in the re-read cache, so it is this database's id for the
            // person.
            AppConfig.SetUserId(UserCache.GetInstance().GetByEmail(person.User.Email).Id);
        }

        // Opens the person's groups screen (it fetches the groups from the service) and waits for the fetch.
        private void OpenScreen(Person person)
        {
            As(person);
            // Cleared before Open so the wait ends only on this open's response and not on an
            // earlier one.
            SyncRequestHandler.lastResponse = "";
            person.Screen.Open();
            Until(() => SyncRequestHandler.lastResponse != "", "the groups fetch");
            Settle();
        }

        private static Control Root(ScreenBase screen) => Field<Control>(screen, "rootControl");

        private static List<string[]> Listed(Person person)
        {
            // Returns each row as a [name, id] pair taken from the grid's first two cells.
            DataGridView grid = Field<DataGridView>(person.Screen, "groupsGrid");
            return grid.Rows.Cast<DataGridViewRow>().Select(r => new[] { r.Cells[0].Value.ToString(), r.Cells[1].Value.ToString() }).ToList();
        }

        /// <summary>
        /// The screen's panels list must hold exactly one panel of type T.
        /// </summary>
        private static T Panel<T>(Person person) where T : GroupPanelBase => Field<List<GroupPanelBase>>(person.Screen, "panels").OfType<T>().Single();

        private string CreateGroup(Person person, string name, string mode)
        {
            OpenScreen(person);
            // Set inside the fill, which runs on a later tick, and asserted only after the new
            // group shows in the list.
            bool reached = false;
            dialogs.On(StringTable.CreateGroupText(), StringTable.GetString985(), d =>
            {
                Field(d, 0).InnerTextBox().Text = name;
                All(d).OfType<ComboBoxField>().Single().InnerComboBox().SelectedItem = mode;
                reached = Reachable(All(d).OfType<ComboBoxField>().Single());
            });
            Click(Button(Root(person.Screen), StringTable.CreateGroupText()));
            // Waits on the grid, which changes only after the service has replied to the create.
            Until(() => Listed(person).Any(row => row[0] == name), "the new group in the list");
            Assert.True(reached, "the mode field");
            Settle();
            // The group id is the second cell of the row with this name. Single fails if two
            // groups share the name.
            return Listed(person).Single(row => row[0] == name)[1];
        }

        private void JoinGroup(Person person, string groupId)
        {
            OpenScreen(person);
            // The join dialog's first text field takes the group id.
            dialogs.On(StringTable.JoinGroupText(), StringTable.GetString985(), d => Field(d, 0).InnerTextBox().Text = groupId);
            Click(Button(Root(person.Screen), StringTable.JoinGroupText()));
            Until(() => Listed(person).Any(row => row[1] == groupId), "the joined group in the list");
            Settle();
        }

        // Picks the group in the list, then the panel (0 group, 1 members, 2 tasks) on the bar above the panels.
        private void ShowPanel(Person person, string groupId, int index)
        {
            DataGridView grid = Field<DataGridView>(person.Screen, "groupsGrid");
            // FindIndex gives -1 when the id is not listed.
            int row = Listed(person).FindIndex(r => r[1] == groupId);
            // Calls the grid's protected OnCellClick as a click on that row's first cell would.
            Call(grid, "OnCellClick", new DataGridViewCellEventArgs(0, row));
            SegmentedBar bar = Field<SegmentedBar>(person.Screen, "panelSelector");
            // The bar's three segments share its width equally, and width * (2 * index + 1) / 6 is
            // the middle of segment index. On a 300-pixel bar, index 1 gives 150 and index 2 gives
            // 250.
            Raise(bar, "OnMouseClick", new MouseEventArgs(MouseButtons.Left, 1, bar.Width * (2 * index + 1) / 6, bar.Height / 2, 0), pump: false);
            // The panels list is indexed in the same order as the bar's segments.
            GroupPanelBase panel = Field<List<GroupPanelBase>>(person.Screen, "panels")[index];
            Until(() => panel.IsActive(), "the panel to open");
        }

        private static ParticipantTable Member(Person person, string groupId, Person member)
        {
            // Reads the database last chosen by As. Single throws unless exactly one row matches
            // both the group and the member's username.
            using (AppDbContext db = new AppDbContext())
                return db.ParticipantTable.Single(p => p.GroupId == groupId && p.Username == member.User.Username);
        }

        // Shares the free sample experiment with the group, as the share dialog's submit does (behind its licence check).
        private ExperimentDefinition ShareSample(Person person, string groupId, string title, bool shareRuns = true)
        {
            As(person);
            ExperimentDefinition sample = new ExperimentCatalog(AppConfig.DataFilePath, StringTable.GetString965()).FindExperiment("SimplePendulum_1");
            ExperimentBase lab = sample.LoadExperiment();
            // The sweep is set to run from 30 to 90 in steps of 30, with a 600 time limit. The lab
            // test later checks for these same settings.
            lab.GetTable().SetMinValue(30f);
            lab.GetTable().SetMaxValue(90f);
            lab.GetTable().SetStepValue(30f);
            lab.GetGraph().IsTimed = true;
            lab.GetGraph().TimeLimit = 600;
            Reply page = new Reply();
            // The deadline is two days from now, turned from a UTC file time into Unix seconds.
            long deadline = TextUtils.FileTimeToUnixSeconds(DateTime.Now.AddDays(2).ToFileTimeUtc());
            // shareRuns is passed on as the share flag. The private-results test passes false.
            AlvoToApi.SubmitPaymentRecord(AppConfig.GetCurrentUser(), sample, title, groupId, deadline, shareRuns, true, page, null);
            // Either a reply or an error ends the wait. The next assert then shows the raw JSON if
            // the reply did not succeed.
            Until(() => page.Json != null || page.Error != null, "the share reply");
            Assert.True(new JsonResponse(page.Json).Success, page.Json);
            return sample;
        }

        // A run of the task, sent as the task panel sends a finished run.
        private ExperimentReport SendResult(Person person, string groupId)
        {
            OpenScreen(person);
            string taskCode;
            // Exactly one group task must be in the person's database, namely the one shared
            // before.
            using (AppDbContext db = new AppDbContext())
                taskCode = db.GroupTaskTable.Single().Code;
            ExperimentDefinition sample = new ExperimentCatalog(AppConfig.DataFilePath, StringTable.GetString965()).FindExperiment("SimplePendulum_1");
            sample.LoadExperiment().LoadFile();
            // The experiment is loaded before its report is built. The report is returned so
            // callers can compare scores.
            ExperimentReport report = sample.BuildResult();
            Reply page = new Reply();
            // The task code read from the local database tells the service which task this result
            // belongs to.
            AlvoToApi.SubmitFeedback(AppConfig.GetCurrentUser(), groupId, taskCode, report, page, null);
            Until(() => page.Json != null, "the result reply");
            Assert.True(new JsonResponse(page.Json).Success, page.Json);
            return report;
        }

        // ---- the jobs ----

        [Fact]
        public void VerifiedUserCreatesAGroupASecondUserJoinsItByItsIdAndBothListIt()
        {
            Person ada = NewPerson("Ada", "Lovelace");
            Person bob = NewPerson("Bob", "Stone");

            // Created with GetString1034, the mode the check below treats as one a member is in at
            // once.
            string groupId = CreateGroup(ada, "Physics 1", StringTable.GetString1034());
            // The creation reply is expected to show the new group id among its texts.
            Assert.Contains(dialogs.Seen, text => text.StartsWith(StringTable.CreateGroupText() + ": ") && text.Contains(groupId));
            JoinGroup(bob, groupId);

            // Both screens are reopened so each list is fetched again from the service after the
            // join.
            OpenScreen(ada);
            OpenScreen(bob);
            Assert.Equal(new[] { "Physics 1", groupId }, Listed(ada).Single());
            Assert.Equal(new[] { "Physics 1", groupId }, Listed(bob).Single());
            As(bob);
            Assert.True(Member(bob, groupId, bob).IsInGroup());   // a public group: in at once
        }

        // Opens the members panel's menu on the member's row and picks the item; the confirmation is answered with its button.
        private void Manage(Person admin, Person member, string item, string title)
        {
            ParticipantsPanel panel = Panel<ParticipantsPanel>(admin);
            DataGridView grid = Field<DataGridView>(panel, "gridView");
            int row = grid.Rows.Cast<DataGridViewRow>().Single(r => r.Cells[1].Value.ToString() == member.User.Username).Index;
            // The column at index columnsCount is expected to be the admin's button column, and
            // the menu opens from its cell.
            Assert.Equal(StringTable.GetString1558(), grid.Columns[Field<int>(panel, "columnsCount")].Name);   // the admin's button column
            // Queued before the click: the menu item to pick, then the confirmation to answer with
            // GetString467.
            dialogs.Menu = Field<ContextMenu>(panel, "menu");
            dialogs.MenuItem = item;
            dialogs.On(title, StringTable.GetString467());
            Rectangle cell = grid.GetCellDisplayRectangle(Field<int>(panel, "columnsCount"), row, false);   // the button clicked: it becomes the current cell
            MouseEventArgs at = new MouseEventArgs(MouseButtons.Left, 1, cell.X + cell.Width / 2, cell.Y + cell.Height / 2, 0);
            // Mouse down then up on the centre of the cell, as a real click delivers them.
            Raise(grid, "OnMouseDown", at, pump: false);
            Raise(grid, "OnMouseUp", at, pump: false);
            Until(() => dialogs.Seen.Count(t => t.StartsWith(title + ": ")) >= 2, "the answer to " + item);   // the question, then the reply
            Settle();
        }

        private static string Status(Person admin, Person member)
        {
            DataGridView grid = Field<DataGridView>(Panel<ParticipantsPanel>(admin), "gridView");
            DataGridViewRow row = grid.Rows.Cast<DataGridViewRow>().SingleOrDefault(r => r.Cells[1].Value.ToString() == member.User.Username);
            // Null when the member has no row, as after removal; otherwise the text of the third
            // cell.
            return row == null ? null : row.Cells[2].Value.ToString();
        }

        [Fact]
        public void AdminEditsTheGroupAndApprovesBlocksGivesShareAccessToAndRemovesAMember()
        {
            Person ada = NewPerson("Ada", "Lovelace");
            Person bob = NewPerson("Bob", "Stone");
            // Created with GetString1033, so Bob's join below stays a request until Ada approves
            // it.
            string groupId = CreateGroup(ada, "Physics 1", StringTable.GetString1033());
            JoinGroup(bob, groupId);

            OpenScreen(ada);
            ShowPanel(ada, groupId, 0);
            dialogs.On(StringTable.GetString1615(), StringTable.GetString985(), d =>
            {
                Field(d, 0).InnerTextBox().Text = "Physics 2";
                // The edit also switches the mode. The info panel is checked for it once the list
                // shows the new name.
                All(d).OfType<ComboBoxField>().Single().InnerComboBox().SelectedItem = StringTable.GetString1034();
            });
            Click(Button(Root(Panel<GroupInfoPanel>(ada)), StringTable.GetString947()));
            Until(() => Listed(ada).Single()[0] == "Physics 2", "the new name in the list");
            Settle();
            Assert.Equal("Physics 2", Field<TextField>(Panel<GroupInfoPanel>(ada), "groupKeyTextInput").GetInnerText());
            Assert.Equal(StringTable.GetString1034(), Field<TextField>(Panel<GroupInfoPanel>(ada), "groupModeTextInput").GetInnerText());

            ShowPanel(ada, groupId, 1);
            Assert.Equal(StringTable.GetString1599(), Status(ada, bob));   // he asked while the group was private
            // After each Manage, the member's row is checked both in Ada's local database and in
            // the members grid.
            Manage(ada, bob, StringTable.GetString1604(), StringTable.GetString1611());
            Assert.True(Member(ada, groupId, bob).IsInGroup());
            Assert.Equal(StringTable.GetString1596(), Status(ada, bob));

            Manage(ada, bob, StringTable.GetString1605(), StringTable.GetString1734());
            Assert.True(Member(ada, groupId, bob).IsBlocked());
            Assert.Equal(StringTable.GetString1598(), Status(ada, bob));
            // Unblocking is checked only in the database.
            Manage(ada, bob, StringTable.GetString1603(), StringTable.GetString1732());
            Assert.False(Member(ada, groupId, bob).IsBlocked());

            Manage(ada, bob, StringTable.GetString1608(), StringTable.GetString1608());
            Assert.True(Member(ada, groupId, bob).CanShareTask());
            Assert.Equal(StringTable.GetString1600(), Status(ada, bob));

            // After removal the member has exited in the local table and has no row in the grid.
            Manage(ada, bob, StringTable.GetString1609(), StringTable.GetString1613());
            Assert.True(Member(ada, groupId, bob).Exited());
            Assert.Null(Status(ada, bob));

            OpenScreen(bob);   // the service has it too: the group is gone from Bob's list
            Assert.Empty(Listed(bob));
        }

        private static LabWindow LabOf(Form form)
        {
            // Finds the LabWindow behind a form by reading the form's FormClosed handlers from the
            // private Events list. Exactly one handler target may be a LabWindow.
            System.ComponentModel.EventHandlerList events = (System.ComponentModel.EventHandlerList)typeof(System.ComponentModel.Component).GetProperty("Events", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(form);
            Delegate closed = events[typeof(Form).GetField("FormClosedEvent", BindingFlags.NonPublic | BindingFlags.Static).GetValue(null)];
            return closed.GetInvocationList().Select(d => d.Target).OfType<LabWindow>().Single();
        }

        private static GroupTaskResultTable Result(Person person, Person member)
        {
            // All rows are loaded before the filter runs. SingleOrDefault gives null until the
            // result arrives.
            using (AppDbContext db = new AppDbContext())
                return db.GroupTaskResultTable.ToList().SingleOrDefault(r => r.Username == member.User.Username);
        }

        [Fact]
        public void SharedSampleIsEditedThenRunInTheLabWithItsSettingsAndTheResultIsUploaded()
        {
            Person ada = NewPerson("Ada", "Lovelace");
            Person bob = NewPerson("Bob", "Stone");
            string groupId = CreateGroup(ada, "Physics 1", StringTable.GetString1034());
            JoinGroup(bob, groupId);
            ShareSample(ada, groupId, "Pendulum");

            OpenScreen(ada);
            ShowPanel(ada, groupId, 2);
            GroupTaskPanel adaTasks = Panel<GroupTaskPanel>(ada);
            // Waits until the panel shows the edit button to Ada.
            Until(() => Field<ActionButton>(adaTasks, "editButton").Visible, "the author's edit button");
            dialogs.On(StringTable.EditTaskTitle(), StringTable.SaveButtonText(), d => Field(d, 0).InnerTextBox().Text = "Pendulum: g from T");
            Click(Field<ActionButton>(adaTasks, "editButton"));
            Until(() => Field<ComboBoxField>(adaTasks, "taskSelector").GetInnerText() == "Pendulum: g from T", "the edited title");
            Settle();

            OpenScreen(bob);
            ShowPanel(bob, groupId, 2);
            GroupTaskPanel tasks = Panel<GroupTaskPanel>(bob);
            ActionButton start = Field<ActionButton>(tasks, "startButton");
            Until(() => start.Visible, "the start button");
            Assert.Equal("Pendulum: g from T", Field<ComboBoxField>(tasks, "taskSelector").GetInnerText());
            Assert.False(Field<ActionButton>(tasks, "editButton").Visible);   // only its author edits a task
            Click(start);
            // Lets the window opened by the start appear before it is searched for by title.
            Application.DoEvents();

            // The lab window is found by the edited task title.
            Form labForm = Application.OpenForms.Cast<Form>().Single(f => f.Text == "Pendulum: g from T");
            LabWindow lab = LabOf(labForm);
            ExperimentDefinition run = Field<ExperimentDefinition>(lab, "experiment");
            // The lab must run the same definition object held by the task panel's catalogue,
            // carrying the settings ShareSample gave it.
            Assert.Same(Field<ExperimentCatalog>(tasks, "experimentCatalog").FindExperiment("SimplePendulum_1"), run);
            Assert.Equal(new[] { 30f, 90f, 30f }, new[] { run.LoadExperiment().GetTable().GetMinValue(), run.LoadExperiment().GetTable().GetMaxValue(), run.LoadExperiment().GetTable().GetStepValue() });
            Assert.True(run.LoadExperiment().GetGraph().IsTimed);
            Assert.Equal(600, run.LoadExperiment().GetGraph().TimeLimit);
            Assert.False(Root(bob.Screen).FindForm().Visible);   // the lab window stands in for the main window

            // Queued before the submit: the GetString444 dialog is answered with GetString451.
            dialogs.On(StringTable.GetString444(), StringTable.GetString451());
            Click(Field<IMenuEntry>(lab, "submitItem").GetControl());
            // Waits until the result row exists and has a non-empty code.
            Until(() => Result(bob, bob) != null && Result(bob, bob).Code != "", "the uploaded result");
            Settle();
            Until(() => Field<List<BasePage>>(lab, "pages").Last().IsActive(), "the report page");   // its slide over
            labForm.Close();
            Application.DoEvents();
            Assert.True(Root(bob.Screen).FindForm().Visible);
            // After the upload, the start button is hidden and the results grid holds a single
            // row.
            Until(() => !start.Visible && Field<DataGridView>(tasks, "resultsGrid").Rows.Count == 1, "the task closed to Bob");

            OpenScreen(ada);   // the service holds it
            GroupTaskResultTable sent = Result(ada, bob);
            // The uploaded score and data must match a fresh report built from the same
            // definition, with the score compared to three decimal places.
            Assert.Equal(run.BuildResult().Score, sent.AggregateScore, 3);
            Assert.Equal(run.BuildResult().ToJson(), sent.Data);
        }

        private static Action<Form> SaveAs(string path)
        {
            return form =>
            {
                // The Save As form's owner member holds the file dialog. Its file name box and
                // save button are reached by reflection.
                object fileDialog = Field<object>(form, "owner");
                Field<ComboBox>(fileDialog, "fileNameComboBox").Text = path;
                Field<Button>(fileDialog, "openSaveButton").PerformClick();
            };
        }

        [Fact]
        public void AdminSeesTheMembersResultAndExportsTheResultsToExcelAndHtml()
        {
            Person ada = NewPerson("Ada", "Lovelace");
            Person bob = NewPerson("Bob", "Stone");
            string groupId = CreateGroup(ada, "Physics 1", StringTable.GetString1034());
            JoinGroup(bob, groupId);
            ShareSample(ada, groupId, "Pendulum");

            ExperimentReport report = SendResult(bob, groupId);

            OpenScreen(ada);
            ShowPanel(ada, groupId, 2);
            GroupTaskPanel tasks = Panel<GroupTaskPanel>(ada);
            DataGridView results = Field<DataGridView>(tasks, "resultsGrid");
            Until(() => results.Rows.Count == 1, "Bob's result in the grid");
            Assert.Equal(new object[] { "Bob Stone", bob.User.Username, report.Score }, results.Rows[0].Cells.Cast<DataGridViewCell>().Take(3).Select(c => c.Value).ToArray());
            Call(results, "OnCellClick", new DataGridViewCellEventArgs(Field<int>(tasks, "dataColumnCount"), 0));
            Settle();
            Assert.Contains(dialogs.Seen, text => text.StartsWith("Bob Stone: "));   // his report, opened

            string excel = Path.Combine(Folder, "groups.results.xlsx"), html = Path.Combine(Folder, "groups.results.html");
            // Old files are removed so the reads below can only see this run's exports.
            File.Delete(excel);
            File.Delete(html);
            dialogs.On("Save As", null, SaveAs(Path.Combine(Folder, "groups.results")));   // the extension comes from the panel
            Call(tasks, "ExportToExcel", null, EventArgs.Empty);
            Settle();
            using (XLWorkbook workbook = new XLWorkbook(excel))
            {
                IXLWorksheet sheet = workbook.Worksheet(1);
                // Row 1 must hold the three column headers; row 2 holds Bob's name, username and
                // score.
                Assert.Equal(new[] { StringTable.NameColumn(), StringTable.UsernameColumn(), StringTable.ScoreColumn() }, new[] { sheet.Cell(1, 1).GetString(), sheet.Cell(1, 2).GetString(), sheet.Cell(1, 3).GetString() });
                Assert.Equal(new[] { "Bob Stone", bob.User.Username }, new[] { sheet.Cell(2, 1).GetString(), sheet.Cell(2, 2).GetString() });
                Assert.Equal(report.Score, sheet.Cell(2, 3).GetDouble(), 3);
            }

            dialogs.On("Save As", null, SaveAs(html));
            // Writes the HTML page. Its saved message is looked for among the seen dialogs below.
            Call(tasks, "ExportStatistics", null, EventArgs.Empty);
            Settle();
            string page2 = File.ReadAllText(html);
            Assert.Contains("<h1>Pendulum</h1>", page2);
            Assert.Contains("Ada Lovelace" + StringTable.SharedOnSeparator(), page2);
            // The member's row is expected as adjacent td cells, with the score in its default
            // string form.
            Assert.Contains("<td>Bob Stone</td><td>" + bob.User.Username + "</td><td>" + report.Score + "</td>", page2);
            Assert.Contains(dialogs.Seen, text => text.StartsWith(StringTable.StatisticsSavedTitle() + ": "));
        }

        [Fact]
        public void MemberWhoLeavesTheGroupNoLongerListsIt()
        {
            Person ada = NewPerson("Ada", "Lovelace");
            Person bob = NewPerson("Bob", "Stone");
            string groupId = CreateGroup(ada, "Physics 1", StringTable.GetString1034());
            JoinGroup(bob, groupId);

            OpenScreen(bob);
            ShowPanel(bob, groupId, 1);
            // Queued before the click: the leave confirmation is answered with GetString1594.
            dialogs.On(StringTable.GetString1592(), StringTable.GetString1594());
            Click(Field<ActionButton>(Panel<ParticipantsPanel>(bob), "removeBtn"));
            Until(() => Listed(bob).Count == 0, "the group gone from Bob's list");
            Settle();
            // With no group left, the content panel is hidden.
            Assert.False(Field<Panel>(bob.Screen, "contentPanel").Visible);
            OpenScreen(bob);
            Assert.Empty(Listed(bob));

            OpenScreen(ada);
            ShowPanel(ada, groupId, 1);
            Assert.Null(Status(ada, bob));
        }

        [Fact]
        public void ACallWhileTheServiceIsDownShowsThePanelsError()
        {
            Person ada = NewPerson("Ada", "Lovelace");
            string groupId = CreateGroup(ada, "Physics 1", StringTable.GetString1034());
            ShowPanel(ada, groupId, 0);
            // The stub stops while the screen stays open, so the next call gets no service.
            service.Dispose();

            dialogs.On(StringTable.GetString1615(), StringTable.GetString985(), d => Field(d, 0).InnerTextBox().Text = "Physics 2");
            Click(Button(Root(Panel<GroupInfoPanel>(ada)), StringTable.GetString947()));
            // GetString964 is expected among the texts of the dialog that carries the edit title.
            Until(() => dialogs.Seen.Any(text => text.StartsWith(StringTable.GetString1615() + ": ") && text.Contains(StringTable.GetString964())), "the panel's error");
            Settle();
            // The list still shows the old name.
            Assert.Equal("Physics 1", Listed(ada).Single()[0]);
        }

        [Fact]
        public void WhereTheTaskKeepsResultsPrivateAMemberSeesOnlyHisOwnScore()
        {
            Person ada = NewPerson("Ada", "Lovelace");
            Person bob = NewPerson("Bob", "Stone");
            string groupId = CreateGroup(ada, "Physics 1", StringTable.GetString1034());
            JoinGroup(bob, groupId);
            // Passing false keeps members' results private within this task.
            ShareSample(ada, groupId, "Pendulum", false);
            // Both people send a result, Ada first; each call opens that person's screen first.
            ExperimentReport adas = SendResult(ada, groupId);
            ExperimentReport bobs = SendResult(bob, groupId);

            OpenScreen(bob);
            ShowPanel(bob, groupId, 2);
            GroupTaskPanel tasks = Panel<GroupTaskPanel>(bob);
            DataGridView results = Field<DataGridView>(tasks, "resultsGrid");
            Until(() => results.Rows.Count == 2, "both results in the grid");
            // Scores are keyed by username, taken from the second and third cells. A repeated
            // username would make ToDictionary throw.
            Dictionary<string, object> scores = results.Rows.Cast<DataGridViewRow>().ToDictionary(r => r.Cells[1].Value.ToString(), r => r.Cells[2].Value);
            // Bob sees Ada's score as the hidden text and his own as a string equal to
            // bobs.Score.ToString().
            Assert.Equal(StringTable.HiddenScoreText(), scores[ada.User.Username]);
            Assert.Equal(bobs.Score.ToString(), scores[bob.User.Username]);

            int adaRow = results.Rows.Cast<DataGridViewRow>().Single(r => r.Cells[1].Value.ToString() == ada.User.Username).Index;
            // Clicking the data column on Ada's row is expected to show the access message in
            // place of her report.
            Call(results, "OnCellClick", new DataGridViewCellEventArgs(Field<int>(tasks, "dataColumnCount"), adaRow));
            Settle();
            Assert.Contains(dialogs.Seen, text => text.StartsWith(StringTable.ResultAccessTitle() + ": ") && text.Contains(StringTable.ResultHiddenMessage()));

            OpenScreen(ada);   // the admin sees every score
            ShowPanel(ada, groupId, 2);
            DataGridView all = Field<DataGridView>(Panel<GroupTaskPanel>(ada), "resultsGrid");
            Until(() => all.Rows.Count == 2, "both results for the admin");
            // For the admin the cell holds the score value itself, so it is compared with no
            // conversion.
            Assert.Equal(bobs.Score, all.Rows.Cast<DataGridViewRow>().Single(r => r.Cells[1].Value.ToString() == bob.User.Username).Cells[2].Value);
        }
    }
}
