// What the test classes share: the namespaces, the stub servers, a fresh database, the WinForms driving (messages
// pumped, controls clicked, modal dialogs answered from a timer), private fields by reflection, the browser stand-in.
global using System;
global using System.Collections.Generic;
global using System.Drawing;
global using System.IO;
global using System.Linq;
global using System.Reflection;
global using System.Threading;
global using System.Windows.Forms;
global using Acoustics.Charting;
global using App.Controls;
global using App.Text;
global using Controls;
global using Xunit;
global using static ScienceVirtualLab.Tests.TestSupport;
using System.Collections.Specialized;
using System.Diagnostics;
using System.Net;
using System.Runtime.Remoting.Messaging;
using System.Runtime.Remoting.Proxies;
using System.Text;
using System.Text.RegularExpressions;
using Newtonsoft.Json.Linq;

namespace ScienceVirtualLab.Tests
{
    internal static class TestSupport
    {
        // The program's folder (the tests run from it): plab/ and the database copies are here.
        public static readonly string Folder = AppDomain.CurrentDomain.BaseDirectory;

        // The scene of an experiment, in plab/experiment/svgs/TOPIC beside the program.
        public static string Scene(string topic, string title) => Path.Combine(Folder, "plab", "experiment", "svgs", topic, title + ".svg");

        // As AppConfig.InitializeConfiguration does: plab/svldb.db copied to svldb.NAME.db and the context pointed at the copy.
        public static string FreshDatabase(string name)
        {
            string copy = Path.Combine(Folder, "svldb." + name + ".db");
            // The copy is overwritten each time, so a test starts from plab/svldb.db whatever an
            // earlier run wrote to its copy.
            File.Copy(Path.Combine(Folder, "plab", "svldb.db"), copy, true);
            AppDbContext.dataSource = copy;
            return copy;
        }

        // A user added to the user cache and signed in.
        public static TELNOTIA.User SignIn(string first, string last, string email, string country = "Ghana")
        {
            TELNOTIA.User user = UserCache.GetInstance().AddUser(first, last, email, country);
            AppConfig.SetUserId(user.Id);
            return user;
        }

        // A field of the object (declared by its class or a base class), private or not.
        public static T Field<T>(object owner, string name)
        {
            // GetField with Instance does not return private fields declared by a base class, so
            // each class up the chain is asked in turn.
            for (Type type = owner.GetType(); type != null; type = type.BaseType)
            {
                FieldInfo field = type.GetField(name, BindingFlags.NonPublic | BindingFlags.Public | BindingFlags.Instance);
                if (field != null) return (T)field.GetValue(owner);
            }
            // This is reached only when no class in the chain declares the field.
            throw new MissingFieldException(owner.GetType().Name, name);
        }

        // A private method of the object's class, called.
        public static object Call(object owner, string method, params object[] args)
        {
            // Only the runtime type is searched. An exception thrown by the method arrives wrapped
            // in TargetInvocationException.
            return owner.GetType().GetMethod(method, BindingFlags.NonPublic | BindingFlags.Instance).Invoke(owner, args);
        }

        // The control's event method (OnClick, OnMouseClick...) run as Windows runs it, then its messages pumped (unless not).
        public static void Raise(Control control, string method, EventArgs args, bool pump = true)
        {
            // The method is looked up on Control so that protected OnX methods resolve for any
            // subclass. Invoke still dispatches to a subclass's override.
            typeof(Control).GetMethod(method, BindingFlags.NonPublic | BindingFlags.Instance).Invoke(control, new object[] { args });
            // Callers already inside a timer tick pass pump false, so they do not pump messages
            // from within that tick.
            if (pump) Application.DoEvents();
        }

        public static void Click(Control control, bool pump = true) => Raise(control, "OnClick", EventArgs.Empty, pump);

        /// <summary>
        /// This is depth first, each child before its own children. The parent itself is not
        /// yielded.
        /// </summary>
        public static IEnumerable<Control> All(Control parent)
        {
            foreach (Control child in parent.Controls)
            {
                yield return child;
                foreach (Control grandChild in All(child)) yield return grandChild;
            }
        }

        // Seen and reached by a user: the control lies wholly inside its parent, and that inside its own, up to a panel
        // that scrolls (or the window), within whose width it lies (such a panel scrolls up and down).
        public static bool Reachable(Control control)
        {
            Control c = control;
            // The walk stops at the first parent that auto-scrolls. Past it, only the horizontal
            // extent matters.
            for (; c.Parent != null && !(c.Parent is ScrollableControl && ((ScrollableControl)c.Parent).AutoScroll); c = c.Parent)
            {
                // Bounds are in the parent's client coordinates, so the control must fit wholly
                // inside the parent's client area.
                if (!c.Parent.ClientRectangle.Contains(c.Bounds)) return false;
            }
            return c.Parent == null || c.Right <= c.Parent.ClientSize.Width;
        }

        // The label is as high as its whole text needs, wrapped at its width.
        public static bool ShowsAllText(Label label)
        {
            // A height of 0 leaves the height free, so this gives the height the text needs when
            // wrapped at the label's width.
            return label.GetPreferredSize(new Size(label.Width, 0)).Height <= label.Height;
        }

        // Pumps the windows' messages until done holds or the time is up; gives done.
        public static bool Pump(Func<bool> done, int seconds = 30)
        {
            DateTime end = DateTime.Now.AddSeconds(seconds);
            while (!done() && DateTime.Now < end) { Application.DoEvents(); Thread.Sleep(10); }
            // done is asked once more, so a condition met on the last pass still counts.
            return done();
        }

        // Pumps until done holds; the test fails if it does not within 30 s.
        public static void Until(Func<bool> done, string what = "")
        {
            Assert.True(Pump(done), "timed out waiting: " + what);
        }

        // Runs show, which opens a modal dialog (at once or later); a timer in the dialog's modal loop gives it to act,
        // after three ticks (its fade-in), until act says it is done; a dialog still not done after 100 ticks is closed.
        // Gives whether act was done (and no dialog closed).
        public static bool AnswerDialog(Action show, Func<ModalDialog, bool> act)
        {
            bool acting = false, done = false, forced = false;
            int ticks = 0;
            System.Windows.Forms.Timer timer = new System.Windows.Forms.Timer { Interval = 50 };
            timer.Tick += (s, e) =>
            {
                ModalDialog dialog = Application.OpenForms.OfType<ModalDialog>().LastOrDefault();
                // ticks counts only ticks that find a dialog. Acting waits for the third such
                // tick, at least 100 ms after the dialog appears. A tick arriving while act runs
                // returns at once.
                if (dialog == null || ++ticks < 3 || acting) return;
                acting = true;   // act may run a modal loop of its own, where the timer ticks too
                if (act(dialog))
                {
                    done = true;
                    // Stopping the timer leaves later dialogs unanswered.
                    timer.Stop();
                    return;
                }
                acting = false;
                // After 100 counted ticks (about 5 s), the newest dialog is closed so that show
                // can return.
                if (ticks > 100)
                {
                    forced = true;
                    dialog.Close();
                }
            };
            timer.Start();
            // show blocks in the modal loop, where the timer keeps ticking. finally stops the
            // timer even if show throws.
            try { show(); }
            finally { timer.Stop(); }
            return done && !forced;
        }

        // As AnswerDialog: presses the dialog's button with that text.
        public static bool ShowAndPress(Action show, string buttonText)
        {
            return AnswerDialog(show, dialog =>
            {
                // Only the newest open dialog is searched, and it is searched for its ActionButton
                // with exactly that text.
                ActionButton button = All(dialog).OfType<ActionButton>().FirstOrDefault(b => b.Text == buttonText);
                if (button != null) Click(button);
                return button != null;
            });
        }

        // The row clicked as a user clicks it, its section's header first if the section is closed (a section's view
        // holds its divider, its header and the panel of its rows).
        public static void ChooseRow(Accordion accordion, int section, int row)
        {
            Control panel = Field<Control>(accordion, "panel");
            // Controls[1] of a section's view is its header and Controls[2] is its rows' panel.
            if (!accordion.Sections[section].IsExpanded) Click(panel.Controls[section].Controls[1]);
            // A row that is not reachable fails the test rather than being clicked through code a
            // user could not reach.
            Assert.True(Reachable(panel.Controls[section].Controls[2].Controls[row]), "row " + row + " of section " + section);
            Click(panel.Controls[section].Controls[2].Controls[row]);
        }

        // The window as MainForm builds it: a menu panel and a content panel joined by a PanelHost; shown.
        public static PanelHost Host(out Form window)
        {
            window = new Form { Width = 1280, Height = 800 };
            Panel menuPanel = new Panel { Width = 1280, Height = SideMenu.GetMenuHeight() };
            Panel contentPanel = new Panel { Width = 1280, Height = 700, Top = menuPanel.Height };
            window.Controls.Add(menuPanel);
            window.Controls.Add(contentPanel);
            PanelHost host = new PanelHost(contentPanel, menuPanel);
            window.Show();
            return host;
        }

        // The sign-in window's (LoginForm's) panel: its controls in the order the window adds them.
        public static Control[] PanelControls(Form form) => form.Controls[0].Controls.Cast<Control>().ToArray();

        /// <summary>
        /// The main button is taken as the only panel control that is neither an input field nor a
        /// link.
        /// </summary>
        public static Control MainButton(Form form) => PanelControls(form).Single(c => !(c is BaseInputControl) && !(c is LinkLabel));

        // To the sign-in window's register panel, its fields filled: first name, last name, e-mail, country Ghana.
        public static Form ToRegister(Form form, string first, string last, string email)
        {
            Click(PanelControls(form).OfType<LinkLabel>().Single());
            // The controls are read again after the click, because the panel now holds the
            // register fields: first name, last name, e-mail.
            TextField[] fields = PanelControls(form).OfType<TextField>().ToArray();
            fields[0].InnerTextBox().Text = first;
            fields[1].InnerTextBox().Text = last;
            fields[2].InnerTextBox().Text = email;
            // The value must equal one of the combo box's items to be selected.
            PanelControls(form).OfType<ComboBoxField>().Single().InnerComboBox().SelectedItem = "Ghana";
            return form;
        }

        // The e-mail typed into the sign-in window and its button pressed.
        public static void EnterEmail(Form form, string email)
        {
            PanelControls(form).OfType<TextField>().Single().InnerTextBox().Text = email;
            Click(MainButton(form));
        }

        // A meter of the experiment, read.
        public static float Meter(ExperimentBase lab, string field) => Field<ScaleBase>(lab, field).CurrentValue;
    }

    // A stub server from stubs/ (found above the tests' folder), started on a free port of 127.0.0.1. What it prints is
    // kept (its request log too); the lab service keeps its state in a JSON file, which shows what reached it.
    internal sealed class Stub : IDisposable
    {
        public readonly string Url;
        private readonly List<string> output = new List<string>();
        /// <summary>
        /// A state file per stub, under a fresh GUID, keeps stubs from sharing state.
        /// </summary>
        private readonly string stateFile = Path.Combine(Path.GetTempPath(), "labservice_" + Guid.NewGuid().ToString("N") + ".json");
        private readonly Process process;

        public Stub(string script)
        {
            string root = Folder;
            // The search climbs from the program's folder until a stubs/ folder holds the script.
            while (!File.Exists(Path.Combine(root, "stubs", script)))
                root = Path.GetDirectoryName(root.TrimEnd(Path.DirectorySeparatorChar));
            ProcessStartInfo start = new ProcessStartInfo("python3", "\"" + Path.Combine(root, "stubs", script) + "\" 0")
            {
                UseShellExecute = false, RedirectStandardOutput = true, RedirectStandardError = true
            };
            start.EnvironmentVariables["LABSERVICE_STATE"] = stateFile;
            process = Process.Start(start);
            // Output arrives on other threads, hence the lock. A null at the stream's end is kept
            // as "".
            process.OutputDataReceived += (s, e) => { lock (output) output.Add(e.Data ?? ""); };
            process.ErrorDataReceived += (s, e) => { lock (output) output.Add(e.Data ?? ""); };
            process.BeginOutputReadLine();
            process.BeginErrorReadLine();
            // The server's address is only known once it prints its "listening" line, and that
            // line is waited for up to 20 s.
            Assert.True(SpinWait.SpinUntil(() => Line("listening") != null, 20000));
            Url = Regex.Match(Line("listening"), @"http://\S+").Value;
        }

        // The last line printed that holds the text.
        public string Line(string text)
        {
            lock (output) return output.LastOrDefault(line => line.Contains(text));
        }

        // How many lines printed hold the text.
        public int Calls(string text)
        {
            lock (output) return output.Count(line => line.Contains(text));
        }

        // A table of the lab service's state.
        public JArray Table(string name)
        {
            // Before the service first writes its state there is no file, which reads as an empty
            // table.
            return File.Exists(stateFile) ? (JArray)JObject.Parse(File.ReadAllText(stateFile))[name] : new JArray();
        }

        public JObject Devices()
        {
            return File.Exists(stateFile) ? (JObject)JObject.Parse(File.ReadAllText(stateFile))["devices"] : new JObject();
        }

        // Posts the form fields (name, value, name, value...) straight to the server; gives its answer.
        public string Post(string path, params string[] fields)
        {
            NameValueCollection values = new NameValueCollection();
            // Fields are taken two at a time, as name then value.
            for (int i = 0; i < fields.Length; i += 2)
                values.Add(fields[i], fields[i + 1]);
            using (WebClient client = new WebClient())
                return Encoding.UTF8.GetString(client.UploadValues(Url + path, values));
        }

        // An account set up straight on the lab service: registered, then verified with the code it "e-mails" (prints);
        // gives the account's data (username, hash).
        public Dictionary<string, string> Account(string first, string last, string email, string country)
        {
            Post("/v1/registration", "first_name", first, "last_name", last, "email", email, "country", country);
            Assert.True(SpinWait.SpinUntil(() => Line("Verification code for " + email) != null, 10000));
            // The code is the six digits that end the printed line.
            string code = Regex.Match(Line("Verification code for " + email), @"\d{6}$").Value;
            return new JsonResponse(Post("/v1/registration/verify",
                "code", code, "first_name", first, "last_name", last, "email", email, "country", country)).GetDictionary("data");
        }

        public void Dispose()
        {
            // A test may dispose the stub itself before the class does. The exit check, and
            // File.Delete not throwing for a missing file, let Dispose run twice.
            if (!process.HasExited) process.Kill();
            process.WaitForExit();
            File.Delete(stateFile);
        }
    }

    // The page a call to the lab service answers: its reply or error, its state and the thread it was called on.
    internal sealed class Reply : IPage
    {
        public string Json, Error;
        public object State;
        public int Thread;

        /// <summary>
        /// The thread id is recorded so a test can check which thread the answer ran on.
        /// </summary>
        public void HandleResponse(string json, object state) { Json = json; State = state; Thread = System.Threading.Thread.CurrentThread.ManagedThreadId; }
        public void HandleError(string error, object state) { Error = error; State = state; Thread = System.Threading.Thread.CurrentThread.ManagedThreadId; }
    }

    // Mono's WebBrowser writes the HTML it is given into its engine's document (Document.DocumentElement.OuterHTML) and
    // reads DocumentText back from there; the null engine it has here has no document, so the HTML is dropped. This
    // stand-in, put in front of the engine, gives it a document whose root element keeps the last HTML written.
    internal sealed class BrowserStandIn : RealProxy
    {
        public string Html = "";
        private readonly object engine;   // null for the stand-in document and its nodes
        private readonly BrowserStandIn root;
        private object document, element;

        private BrowserStandIn(Type type, object engine, BrowserStandIn root) : base(type)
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
                result = root.document ?? (root.document = new BrowserStandIn(returns, null, root).GetTransparentProxy());
            else if (call.MethodName == "get_DocumentElement")
                result = root.element ?? (root.element = new BrowserStandIn(returns, null, root).GetTransparentProxy());
            else if (call.MethodName == "set_OuterHTML")
                root.Html = (string)call.Args[0];
            else if (call.MethodName == "get_OuterHTML")
                result = root.Html;
            else if (engine != null)
                result = call.MethodBase.Invoke(engine, call.Args);
            else if (returns.IsInterface)
                result = new BrowserStandIn(returns, null, root).GetTransparentProxy();
            else if (returns.IsValueType && returns != typeof(void))
                result = Activator.CreateInstance(returns);
            return new ReturnMessage(result, null, 0, call.LogicalCallContext, call);
        }

        public static BrowserStandIn Attach(WebBrowser browser)
        {
            FieldInfo host = typeof(WebBrowserBase).GetField("webHost", BindingFlags.NonPublic | BindingFlags.Instance);
            // The proxy takes the webHost field's type and forwards to the current host, which it
            // then replaces.
            BrowserStandIn standIn = new BrowserStandIn(host.FieldType, host.GetValue(browser), null);
            host.SetValue(browser, standIn.GetTransparentProxy());
            return standIn;
        }
    }
}
