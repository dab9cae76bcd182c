// The user menu (UserMenuControl: profile, edit profile, account verification) and the help window (SupportForm)
// against the lab-service stub (stubs/labservice.py on a free port, its state written to a JSON file) with a fresh
// database. The windows are opened as MainForm opens them; their modal dialogs are answered from a timer that runs
// in whatever modal loop is open, so no test waits on a dialog.
using System.Text.RegularExpressions;
using Newtonsoft.Json.Linq;

namespace ScienceVirtualLab.Tests
{
    public class UserMenuHelpTests : IDisposable
    {
        // Steps run one after another from a timer: each waits for its window, then acts on it (an act may open a
        // modal dialog: the next steps run inside its loop). A dialog is handled by one step only.
        private sealed class Robot : IDisposable
        {
            /// <summary>
            /// A step takes its window and advances next only once that window is there; until then
            /// it returns without acting, and the same step is tried again on the next tick.
            /// </summary>
            private readonly List<Func<bool>> steps = new List<Func<bool>>();
            /// <summary>
            /// Dialogs already given to a step, so that a dialog still visible under a newer one is
            /// not taken again by a later OnDialog step.
            /// </summary>
            private readonly HashSet<Form> handled = new HashSet<Form>();
            private readonly System.Windows.Forms.Timer timer = new System.Windows.Forms.Timer { Interval = 50 };
            /// <summary>
            /// Index of the step to run next; it equals steps.Count once all steps have run or
            /// after a failure, which is what Done reports.
            /// </summary>
            private int next;

            public Robot()
            {
                timer.Tick += (s, e) =>
                {
                    // Only the step at next runs on a tick, and its return value is not looked at.
                    // A tick that comes while a step's act is blocked inside a modal loop runs
                    // whatever step next points to by then.
                    try { if (next < steps.Count) steps[next](); }
                    catch (Exception failure)
                    {
                        Failure = failure;   // ends the test: every window closes
                        // Setting next to steps.Count makes Done true and stops any later step, so
                        // waits on Done end too.
                        next = steps.Count;
                        // The open forms are copied first, since closing a form removes it from
                        // Application.OpenForms while it is being walked; closing them unwinds the
                        // modal loops so the test's blocking call returns.
                        foreach (Form window in Application.OpenForms.Cast<Form>().ToList()) window.Close();
                    }
                };
                timer.Start();
            }

            /// <summary>
            /// Only the first exception is kept, because no step runs after it; Dispose asserts it
            /// is null.
            /// </summary>
            public Exception Failure;

            public bool Done { get { return next == steps.Count; } }

            /// <summary>
            /// Adds a step that takes the last visible ModalDialog in Application.OpenForms not yet
            /// handled. The optional ready test lets the step keep waiting until that dialog, or
            /// the stub, has reached a state. Returns the robot so that steps chain in order.
            /// </summary>
            public Robot OnDialog(Action<ModalDialog> act, Func<ModalDialog, bool> ready = null)
            {
                steps.Add(() =>
                {
                    ModalDialog dialog = Application.OpenForms.OfType<ModalDialog>().LastOrDefault(d => d.Visible && !handled.Contains(d));
                    if (dialog == null || (ready != null && !ready(dialog))) return false;
                    handled.Add(dialog);
                    dialog.SetFadeOutOnClose(false);   // else, under Mono, a dialog whose fade-out ends while the
                    next++;                            // reply's dialog is open never returns (the stub answers at once)
                    // act runs after next++ because act may open a modal dialog whose loop keeps
                    // the timer ticking; that nested tick must run the following step, not this
                    // one again.
                    act(dialog);
                    return true;
                });
                return this;
            }

            /// <summary>
            /// Adds a step that takes the visible window whose title is StringTable.imy(). The step
            /// waits while any ModalDialog is open, so a step after a dialog's step runs only once
            /// that dialog has closed.
            /// </summary>
            public Robot OnHelpWindow(Action<Form> act)
            {
                steps.Add(() =>
                {
                    Form help = Application.OpenForms.Cast<Form>().FirstOrDefault(f => f.Visible && f.Text == StringTable.imy());
                    if (help == null || Application.OpenForms.OfType<ModalDialog>().Any()) return false;
                    // Advanced before act for the same reason as in OnDialog: act may open a modal
                    // dialog whose loop runs the next step.
                    next++;
                    act(help);
                    return true;
                });
                return this;
            }

            public void Dispose()
            {
                // The timer is stopped before the assertion, so no step runs once the test's using
                // block has ended.
                timer.Stop();
                timer.Dispose();
                // A step's exception fails the test here, at the end of the using block, not
                // inside the timer's tick.
                Assert.Null(Failure);
            }
        }

        private readonly Stub service;
        /// <summary>
        /// The context in place before the test, put back in Dispose.
        /// </summary>
        private readonly SynchronizationContext oldContext = SynchronizationContext.Current;
        /// <summary>
        /// Counts calls of the first handler given to UserMenuControl: 1 right after the menu is
        /// made, 3 after a verification.
        /// </summary>
        private int userChanged;

        public UserMenuHelpTests()
        {
            AppConfig.InitializeConfiguration();   // the settings' texts and the machine id, as at the program's start
            FreshDatabase("usermenu");
            // The cache is built after FreshDatabase, so it holds only what this test signs in.
            UserCache.Initialize();
            service = new Stub("labservice.py");   // its state file shows what reached it
            // Set after InitializeConfiguration, so the stub's URL is the one in force for the
            // windows.
            AppConfig.LabServiceUrl = service.Url;
            // Work posted to the current synchronization context then runs on this thread's
            // message loop, the same loop the timer ticks in.
            SynchronizationContext.SetSynchronizationContext(new WindowsFormsSynchronizationContext());
        }

        public void Dispose()
        {
            SynchronizationContext.SetSynchronizationContext(oldContext);
            service.Dispose();
        }

        // Clicks the button (or label) with that text; the robot's steps run in the timer's tick: no pumping there.
        private static void Press(Control window, string text)
        {
            // Single throws when no control, or more than one, has that text; inside a step that
            // becomes the robot's Failure.
            Click(All(window).Single(c => (c is ActionButton || c is Label) && c.Text == text), pump: false);
        }

        private static string Labels(ModalDialog dialog)
        {
            // Empty labels are dropped, so the result holds only shown text, joined with "|".
            return string.Join("|", All(dialog).OfType<Label>().Select(label => label.Text).Where(text => text != ""));
        }

        private UserMenuControl OpenMenu()
        {
            // The first handler counts user changes into userChanged; the second does nothing.
            return new UserMenuControl((s, e) => userChanged++, (s, e) => { });
        }

        // Opens "Edit" of the user menu; the robot answers the dialogs that follow.
        private void EditProfile(Robot robot)
        {
            // Item 1 is Edit. Dialogs after the first may open later, after the service answers,
            // so the test waits until every step has run, not only for the click to return.
            OpenMenu().Menu.MenuItems[1].PerformClick();
            Until(() => robot.Done);
        }

        private static TELNOTIA.User Stored(int id)
        {
            // Rebuilding the cache reads the user back, so assertions see what was stored, not the
            // object in memory.
            UserCache.Initialize();   // read back from the database
            return UserCache.GetInstance().GetById(id);
        }

        [Fact]
        public void HelpWindowSendsTheMessageToTheServiceAndSaysSo()
        {
            SignIn("Ada", "Lovelace", "ada@lab.example.org");
            string said = null, title = null, left = null;
            using (Robot robot = new Robot()
                .OnHelpWindow(help =>
                {
                    // Pressing the StringTable.jgc() button brings up the page with the message
                    // field.
                    Press(help, StringTable.jgc());
                    All(help).OfType<TextField>().Single().InnerTextBox().Text = "The pendulum lab does not open.";
                    Press(help, StringTable.jfw());
                })
                .OnDialog(dialog => { said = Labels(dialog); title = dialog.GetTitle(); Press(dialog, StringTable.GetString456()); })
                .OnHelpWindow(help => { left = All(help).OfType<TextField>().Single().GetInnerText(); help.Close(); }))
            {
                // Returns when the last step closes the help window.
                new SupportForm().ShowSupportForm();
                Assert.True(robot.Done);
            }

            // Exactly one message reached the stub, with the signed-in user's name and e-mail.
            JObject message = (JObject)service.Table("feedbacks").Single();
            Assert.Equal(new[] { "Ada Lovelace", "ada@lab.example.org", "The pendulum lab does not open." },
                new[] { (string)message["name"], (string)message["email"], (string)message["message"] });
            Assert.Equal("Your message was sent. We will answer by e-mail.", said);   // the service's reply, shown
            Assert.Equal(StringTable.jgh(), title);
            // After a sent message the field is emptied; compare the kept text when the service is
            // down.
            Assert.Equal("", left);
        }

        [Fact]
        public void HelpWindowShowsTheRefusalOfAnEmptyMessage()
        {
            SignIn("Ada", "Lovelace", "ada@lab.example.org");
            string said = null;
            bool enabled = false;
            using (Robot robot = new Robot()
                .OnHelpWindow(help => { Press(help, StringTable.jgc()); Press(help, StringTable.jfw()); })
                .OnDialog(dialog => { said = Labels(dialog); Press(dialog, StringTable.GetString456()); })
                .OnHelpWindow(help => { enabled = All(help).Single(c => c.Text == StringTable.jfw()).Enabled; help.Close(); }))
            {
                // The stub refuses the empty message and its reply is shown; nothing is stored.
                new SupportForm().ShowSupportForm();
                Assert.True(robot.Done);
            }

            Assert.Equal("Please write a message.", said);
            Assert.Empty(service.Table("feedbacks"));
            Assert.True(enabled);   // the send button is given back after the reply
        }

        [Fact]
        public void HelpWindowSaysSoWhenTheServiceIsDown()
        {
            SignIn("Ada", "Lovelace", "ada@lab.example.org");
            // With the stub stopped, nothing answers at its URL, so sending fails and the window
            // shows StringTable.jfb().
            service.Dispose();
            string said = null, left = null;
            using (Robot robot = new Robot()
                .OnHelpWindow(help =>
                {
                    Press(help, StringTable.jgc());
                    All(help).OfType<TextField>().Single().InnerTextBox().Text = "Hello";
                    Press(help, StringTable.jfw());
                })
                .OnDialog(dialog => { said = Labels(dialog); Press(dialog, StringTable.GetString456()); })
                .OnHelpWindow(help => { left = All(help).OfType<TextField>().Single().GetInnerText(); help.Close(); }))
            {
                new SupportForm().ShowSupportForm();
                Assert.True(robot.Done);
            }

            Assert.Equal(StringTable.jfb(), said);
            Assert.Equal("Hello", left);   // the message is kept to send again
        }

        [Fact]
        public void HelpWindowShowsTheAboutTextTheMachineIdAndTheContacts()
        {
            SignIn("Ada", "Lovelace", "ada@lab.example.org");
            JObject settings = JObject.Parse(File.ReadAllText(AppConfig.SettingsJsonPath));
            List<string> about = null, account = null, contact = null;
            string copied = null;
            bool whole = false;
            using (Robot robot = new Robot()
                .OnHelpWindow(help =>
                {
                    about = All(help).OfType<Label>().Select(l => l.Text).ToList();
                    // whole is and-ed with the second check, so both texts must be shown in full.
                    whole = ShowsAllText(All(help).OfType<Label>().Single(l => l.Text == AppConfig.ResourcePath));
                    Press(help, StringTable.jgb());
                    account = All(help).Select(c => c.Text).ToList();
                    whole &= ShowsAllText(All(help).OfType<Label>().Single(l => l.Text == AppConfig.ApiEndpoint));
                    // The machine id button's text is StringTable.ilo() followed by the id;
                    // pressing it copies the id.
                    Press(help, StringTable.ilo() + AppConfig.MachineId);
                    Thread.Sleep(500);   // the copy runs on its own STA thread
                    // Clipboard calls need an STA thread, so the read runs on a new one; Join
                    // makes copied set before the step goes on.
                    Thread reader = new Thread(() => copied = Clipboard.GetText());
                    reader.SetApartmentState(ApartmentState.STA);
                    reader.Start();
                    reader.Join();
                    Press(help, StringTable.jgc());
                    contact = All(help).OfType<Label>().Select(l => l.Text).ToList();
                    help.Close();
                }))
            {
                new SupportForm().ShowSupportForm();
                Assert.True(robot.Done);
            }

            Assert.Contains(AppConfig.ExpandPlaceholders((string)settings["about"]), about);
            Assert.True(whole);   // the about and account texts, wrapped
            // These check the settings themselves: the about text begins with the product name,
            // and the expanded account text holds the machine id.
            Assert.StartsWith((string)settings["product_name"], AppConfig.ExpandPlaceholders((string)settings["about"]));
            Assert.NotEqual("", AppConfig.MachineId);
            Assert.Contains(StringTable.ilo() + AppConfig.MachineId, account);
            Assert.Contains(AppConfig.ExpandPlaceholders((string)settings["account_info"]), account);
            Assert.Contains(AppConfig.MachineId, AppConfig.ExpandPlaceholders((string)settings["account_info"]));
            Assert.Equal(AppConfig.MachineId, copied);
            Assert.Contains((string)settings["phone"], contact);
            Assert.Contains((string)settings["email"], contact);
            Assert.Contains((string)settings["website"], contact);
        }

        [Fact]
        public void UserMenuShowsTheProfile()
        {
            SignIn("Ada", "Lovelace", "ada@lab.example.org");
            string shown = null;
            using (Robot robot = new Robot().OnDialog(dialog => { shown = Labels(dialog); Press(dialog, StringTable.GetString456()); }))
            {
                UserMenuControl menu = OpenMenu();
                Assert.Equal(1, userChanged);   // the menu bar is told the user at once
                // Item 0 is the profile; its dialog shows name, surname, e-mail and country, each
                // label followed by StringTable.GetString409().
                menu.Menu.MenuItems[0].PerformClick();
                Assert.True(robot.Done);
            }
            Assert.Equal(StringTable.GetString950() + "Ada" + StringTable.GetString409() + StringTable.GetString951() + "Lovelace"
                + StringTable.GetString409() + StringTable.GetString952() + "ada@lab.example.org" + StringTable.GetString409()
                + StringTable.GetString953() + "Ghana", shown);
        }

        [Fact]
        public void EditedProfileIsSavedLocallyAndSentToTheService()
        {
            // an account the service knows (registered and verified on it), stored as verified on this computer
            Dictionary<string, string> data = service.Account("Ada", "Lovelace", "ada@lab.example.org", "Ghana");
            TELNOTIA.User ada = SignIn("Ada", "Lovelace", "ada@lab.example.org");
            // Marked verified with the stub's username and hash, so saving an edit sends it
            // instead of starting a verification.
            ada.Verified = 1;
            ada.Username = data["username"];
            ada.Hash = data["hash"];
            UserCache.GetInstance().RemoveUser(ada);   // (the cache's save)

            string refused = null, said = null;
            bool stayed = false, reached = false;
            using (Robot robot = new Robot()
                .OnDialog(edit =>
                {
                    // Four inputs, each of them Reachable.
                    reached = All(edit).OfType<BaseInputControl>().Count() == 4 && All(edit).OfType<BaseInputControl>().All(Reachable);
                    TextField first = All(edit).OfType<TextField>().First();
                    // An empty first name: the save is refused with helper text
                    // StringTable.GetString487(), the dialog stays and the database keeps "Ada".
                    first.InnerTextBox().Text = "";
                    Press(edit, StringTable.GetString947());
                    refused = first.HelperText();
                    stayed = edit.Visible && Stored(ada.Id).FirstName == "Ada";
                    // The second save goes through, and its reply is the next dialog.
                    first.InnerTextBox().Text = "Augusta";
                    Press(edit, StringTable.GetString947());
                })
                .OnDialog(reply => { said = Labels(reply); Press(reply, StringTable.GetString456()); }))
            {
                EditProfile(robot);
            }

            Assert.True(reached);   // first and last name, country and e-mail
            Assert.Equal(StringTable.GetString487(), refused);
            Assert.True(stayed);
            TELNOTIA.User stored = Stored(ada.Id);
            Assert.Equal("Augusta", stored.FirstName);
            // Edited is 0 once the change has reached the service.
            Assert.Equal(0, stored.Edited);   // sent: no longer waiting to be sent
            Assert.Equal("Augusta", (string)service.Table("accounts").Single()["first_name"]);
            Assert.Equal(StringTable.GetString963(), said);
        }

        [Fact]
        public void VerificationRegistersTheProfileAndTheCodeMakesTheUserVerified()
        {
            TELNOTIA.User ada = SignIn("Ada", "Lovelace", "ada@lab.example.org");
            string said = null;
            bool reached = false;
            // The code dialog's step waits, through its ready test, until the dialog has a text
            // field and the stub has logged a code, so the code can be read.
            using (Robot robot = new Robot()
                .OnDialog(edit => Press(edit, StringTable.GetString947()))
                .OnDialog(codeDialog =>
                {
                    reached = Reachable(All(codeDialog).OfType<TextField>().Single());
                    // The last six digits of the stub's line for this address are the code.
                    string code = Regex.Match(service.Line("Verification code for ada@lab.example.org"), @"\d{6}$").Value;
                    All(codeDialog).OfType<TextField>().Single().InnerTextBox().Text = code;
                    Press(codeDialog, StringTable.GetString467());
                }, codeDialog => All(codeDialog).OfType<TextField>().Any() && service.Line("Verification code") != null)
                .OnDialog(reply => { said = Labels(reply); Press(reply, StringTable.GetString456()); }))
            {
                EditProfile(robot);
            }

            Assert.True(reached);
            Assert.Equal(StringTable.GetString962(), said);
            JObject account = (JObject)service.Table("accounts").Single();
            TELNOTIA.User stored = Stored(ada.Id);
            Assert.True(stored.IsVerified());
            Assert.False(stored.IsEdited());
            Assert.Equal((string)account["username"], stored.Username);
            Assert.Equal((string)account["hash"], stored.Hash);
            // Menu start, the save of the edit dialog and the verification make 3.
            Assert.Equal(3, userChanged);   // the menu bar is told at the menu's start, at the save and once verified
        }

        [Fact]
        public void AnEmptyOrWrongCodeIsRefused()
        {
            TELNOTIA.User ada = SignIn("Ada", "Lovelace", "ada@lab.example.org");
            string empty = null, said = null;
            using (Robot robot = new Robot()
                .OnDialog(edit => Press(edit, StringTable.GetString947()))
                .OnDialog(codeDialog =>
                {
                    TextField box = All(codeDialog).OfType<TextField>().Single();
                    // Pressed with the box empty: the helper text StringTable.GetString309() is
                    // shown and the dialog stays.
                    Press(codeDialog, StringTable.GetString467());
                    empty = box.HelperText();
                    string code = Regex.Match(service.Line("Verification code for ada@lab.example.org"), @"\d{6}$").Value;
                    // Each digit is raised by one modulo 10, e.g. 123459 becomes 234560, so the
                    // entry differs from the code in every place.
                    box.InnerTextBox().Text = new string(code.Select(c => (char)('0' + (c - '0' + 1) % 10)).ToArray());
                    Press(codeDialog, StringTable.GetString467());
                }, codeDialog => All(codeDialog).OfType<TextField>().Any() && service.Line("Verification code") != null)
                .OnDialog(reply => { said = Labels(reply); Press(reply, StringTable.GetString456()); }))
            {
                EditProfile(robot);
            }

            Assert.Equal(StringTable.GetString309(), empty);
            Assert.Equal("The verification code is not correct.", said);
            // The refused code leaves the stub with no account and the local user unverified, with
            // an empty username.
            Assert.Empty(service.Table("accounts"));
            TELNOTIA.User stored = Stored(ada.Id);
            Assert.False(stored.IsVerified());
            Assert.Equal("", stored.Username);
        }
    }
}
