// The start as the program joins it: the splash's sign-in/main-window decision, MainForm's menu items, the home
// screen's bubbles, the lab service at start and Program.Main's reset switch. AppConfig's data root is a temporary
// folder (the local data the start copies and the reset clears); no test runs Application.Run, and every modal
// window is answered from a timer that runs inside its loop.
namespace ScienceVirtualLab.Tests
{
    /// <summary>
    /// xUnit builds one instance per test, so each test gets its own data root and disposes it.
    /// </summary>
    public class StartTests : IDisposable
    {
        private const BindingFlags Hidden = BindingFlags.NonPublic | BindingFlags.Instance;
        private static readonly FieldInfo DataRoot = typeof(AppConfig).GetField("AppDataRoot", BindingFlags.NonPublic | BindingFlags.Static);
        /// <summary>
        /// Field initialisers run before the constructor body, so this holds the root as it was
        /// before the swap.
        /// </summary>
        private readonly string oldRoot = (string)DataRoot.GetValue(null);
        /// <summary>
        /// A new folder for each instance, so no test sees another's database.
        /// </summary>
        private readonly string root = Path.Combine(Path.GetTempPath(), "svl_start_" + Guid.NewGuid().ToString("N"));

        public StartTests()
        {
            Pump(() => false, 1);   // slides still running finish first: a window disposed mid-slide leaves its timer to throw
            foreach (Form form in Application.OpenForms.Cast<Form>().ToList()) form.Dispose();   // other classes' windows
            // The root is swapped only after the other windows are gone.
            DataRoot.SetValue(null, root);
        }

        public void Dispose()
        {
            Pump(() => false, 1);
            foreach (Form form in Application.OpenForms.Cast<Form>().ToList()) form.Dispose();
            // The old root is restored first; the temporary folder is then deleted with all it
            // holds.
            DataRoot.SetValue(null, oldRoot);
            if (Directory.Exists(root)) Directory.Delete(root, true);
        }

        // A start as a new process makes it: no user read yet, the caches read from the data folder's database.
        private static SplashForm Splash()
        {
            // -1 is the value for "no user read yet", as opposed to the 0 that sign-out leaves.
            typeof(AppConfig).GetField("userId", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, -1);
            SplashForm splash = new SplashForm();
            // Building the splash copies the template database into the data folder, so the cache
            // is read only afterwards.
            UserCache.Initialize();
            return splash;
        }

        // The splash's own end (its timer calls it after the splash's time).
        private static void Decide(SplashForm splash)
        {
            // Calls the private "LoadApplication" by reflection; renaming it breaks every start
            // test.
            Call(splash, "LoadApplication");
        }

        private static Form SignInWindow()
        {
            // The sign-in window has no type of its own here. It is the last visible window with
            // the application title that is not MainForm.
            return Application.OpenForms.Cast<Form>().LastOrDefault(f => f.Visible && !(f is MainForm) && f.Text == AppConfig.ApplicationTitle);
        }

        private static MainForm MainWindow()
        {
            return Application.OpenForms.OfType<MainForm>().LastOrDefault(f => f.Visible);
        }

        private static HomeMenu Menu(MainForm main)
        {
            return Field<PanelHost>(main, "_frameControlManager").Menu;
        }

        // Calls act on each new visible form that matches, from a timer (so inside a modal loop too).
        private static System.Windows.Forms.Timer Answer(Func<Form, bool> match, Action<Form> act)
        {
            HashSet<Form> seen = new HashSet<Form>();
            // A WinForms timer ticks on the UI thread, so it also fires inside a modal ShowDialog
            // loop.
            System.Windows.Forms.Timer timer = new System.Windows.Forms.Timer { Interval = 50 };
            timer.Tick += (s, e) =>
            {
                // Each form is acted on once. A window that stays open after act is not acted on
                // again.
                Form form = Application.OpenForms.Cast<Form>().FirstOrDefault(f => f.Visible && match(f) && !seen.Contains(f));
                if (form == null) return;
                seen.Add(form);
                act(form);
            };
            timer.Start();
            // The caller disposes the returned timer, which stops it when the using block ends.
            return timer;
        }

        private static MainForm SignedInMainWindow()
        {
            // The first splash creates the database that the registration writes to.
            Splash();
            SignIn("Ada", "Lovelace", "ada@lab.example.org");
            // A second splash stands for the next start. With a user stored, it goes straight to
            // the main window.
            Decide(Splash());
            MainForm main = MainWindow();
            main.WindowState = FormWindowState.Normal;
            // A normal, fixed size gives the home scene a known scale for the hit tests below.
            main.ClientSize = new Size(1200, 800);
            Application.DoEvents();
            return main;
        }

        [Fact]
        public void SplashOpensTheSignInWindowAndANewUserLandsOnTheHomeScreen()
        {
            SplashForm splash = Splash();
            Assert.True(File.Exists(Path.Combine(root, AppConfig.ApplicationTitle, AppConfig.DatabaseFileName)));   // the template copied
            // Nothing is signed in yet, so the splash leaves a sign-in window and no main window.
            Decide(splash);

            Form window = SignInWindow();
            Assert.NotNull(window);
            Assert.Null(MainWindow());
            Assert.False(splash.Visible);
            Click(MainButton(ToRegister(window, "Ada", "Lovelace", "ada@lab.example.org")));   // as SignInTests registers

            MainForm main = MainWindow();
            Assert.NotNull(main);
            // Registering closes the sign-in window and opens the main window on the home screen.
            Assert.True(window.IsDisposed);
            Assert.True(Field<HomeScreen>(main, "_nUnitLogin").IsActive());
            Assert.Equal("ada@lab.example.org", AppConfig.GetCurrentUser().Email);
        }

        [Fact]
        public void AfterARestartTheUserGoesStraightInSignsOutAndSignsInByEmail()
        {
            Splash();
            TELNOTIA.User ada = SignIn("Ada", "Lovelace", "ada@lab.example.org");

            Decide(Splash());   // the next start
            MainForm main = MainWindow();
            Assert.NotNull(main);
            Assert.Null(SignInWindow());

            // MenuItems[2] is sign-out, so reordering the user menu breaks this.
            Field<UserMenuControl>(main, "_menuTitle").Menu.MenuItems[2].PerformClick();   // sign out
            Assert.False(main.Visible);
            // After sign-out the user id is 0, not the -1 of a fresh start.
            Assert.Equal(0, AppConfig.GetUserId());
            Form window = SignInWindow();
            EnterEmail(window, "ada@lab.example.org");

            Assert.True(window.IsDisposed);
            // Signing in again shows the same main window rather than a new one.
            Assert.Same(main, MainWindow());
            Assert.Equal(ada.Id, AppConfig.GetUserId());
        }

        [Fact]
        public void HomeBubblesOpenTheirScreensAndTheHomeItemComesBack()
        {
            MainForm main = SignedInMainWindow();
            HomeScreen home = Field<HomeScreen>(main, "_nUnitLogin");
            PictureBox scene = Field<PictureBox>(home, "scene");
            SvgDocument svg = Field<SvgDocument>(home, "svg");
            var screens = new Dictionary<string, string>
            {
                { "apparatus", "lessonListPage" }, { "experiment", "experimentView" }, { "assessment", "progressScreen" }, { "progress", "resultsScreen" }
            };
            foreach (var pair in screens)
            {
                // the mouse over the bubble's centre, as the scene's MouseMove gives it; a redraw hit-tests; a click opens
                home.RedrawScene(true);
                float scale = home.GetScale();
                RectangleF bounds = svg.GetElementById(pair.Key + "_overlay").GetBounds2();
                // The scene image is centred in the picture box. For example, an SVG 1000 wide at
                // scale 0.8 is 800; in a 1000-wide box the offset is −100, so a centre at 500 maps
                // to 400 + 100 = 500.
                float offsetX = (Convert.ToInt32(svg.GetWidth() * scale) - scene.ClientRectangle.Width) / 2f;
                float offsetY = (Convert.ToInt32(svg.GetHeight() * scale) - scene.ClientRectangle.Height) / 2f;
                int x = (int)((bounds.X + bounds.Width / 2) * scale - offsetX), y = (int)((bounds.Y + bounds.Height / 2) * scale - offsetY);
                Raise(scene, "OnMouseMove", new MouseEventArgs(MouseButtons.None, 0, x, y, 0), pump: false);
                home.RedrawScene();
                Assert.Equal(pair.Key + "_menu", home.FindHoveredMenu().FirstText);
                Click(scene);

                ScreenBase screen = Field<ScreenBase>(home, pair.Value);
                Assert.NotNull(screen);
                // The screen switch is not immediate, so the test waits until the screen is
                // active.
                Until(() => screen.IsActive());
                Assert.False(home.IsActive());
                Click(Menu(main).HomeItem.GetControl());
                Until(() => home.IsActive());
            }
        }

        [Fact]
        public void MenuOpensTheLicenceAndHelpWindowsAndTheUserMenu()
        {
            MainForm main = SignedInMainWindow();
            Assert.False(AppConfig.IsGuestSession());   // not activated: the Activate item is in the bar
            List<string> opened = new List<string>();
            // Every other window that opens is recorded by title and closed at once, in the order
            // it opened.
            using (Answer(f => f != main, f => { opened.Add(f.Text); f.Close(); }))
            {
                Click(Menu(main).ActivateItem.GetControl());
                Click(Menu(main).HelpItem.GetControl());
            }
            Assert.Equal(new[] { StringTable.ilu(), StringTable.imy() }, opened);

            // The user menu pops up under its item; Mono's popup loop runs no timer: it is closed from another thread.
            ContextMenu userMenu = Field<UserMenuControl>(main, "_menuTitle").Menu;
            bool shown = false;
            userMenu.Popup += (s, e) => shown = true;
            // "tracker" is the popup's private field in Mono's Menu. Its Deactivate ends the popup
            // loop.
            FieldInfo tracker = typeof(Menu).GetField("tracker", Hidden);
            new Thread(() =>
            {
                Thread.Sleep(300);
                // The call runs on the UI thread through BeginInvoke, because Click below blocks
                // in the popup loop until it ends.
                main.BeginInvoke((Action)(() => tracker.FieldType.GetMethod("Deactivate", BindingFlags.Public | Hidden, null, Type.EmptyTypes, null).Invoke(tracker.GetValue(userMenu), null)));
            }).Start();
            Click(Menu(main).UserItem.GetControl());
            // The Popup event proves the menu was shown before the loop was ended.
            Assert.True(shown);
        }

        [Fact]
        public void StartRegistersTheDeviceAndStartsWithTheServiceStopped()
        {
            using (Stub service = new Stub("labservice.py"))
            {
                SplashForm splash = Splash();
                AppConfig.LabServiceUrl = service.Url;
                splash.Show();   // its Load starts the preloading worker
                // The preloading worker registers this machine with the service under its
                // MachineId, sending the licence mode.
                Until(() => service.Devices()[AppConfig.MachineId] != null);
                Assert.Equal(AppConfig.LicenseMode, (string)service.Devices()[AppConfig.MachineId]["license"]);
                splash.Dispose();
            }

            string stopped;
            // The service is started and stopped at once, which leaves an address where nothing
            // answers.
            using (Stub service = new Stub("labservice.py")) stopped = service.Url;
            SplashForm next = Splash();
            AppConfig.LabServiceUrl = stopped;
            next.Show();
            // With no service, the start goes on to sign-in anyway.
            Until(() => SignInWindow() != null);   // the splash's own timer goes on to the sign-in window
            Assert.False(next.Visible);
        }

        [Fact]
        public void ResetSwitchShowsItsDialogAndResetClearsTheDataFolder()
        {
            Splash().Dispose();
            string folder = AppConfig.DataFolder;
            Assert.True(File.Exists(Path.Combine(folder, AppConfig.DatabaseFileName)));
            // Program.Main is private, so it is found by its full type name and invoked directly.
            MethodInfo main = typeof(AppConfig).Assembly.GetType("Acoustics.Charting.Program").GetMethod("Main", BindingFlags.NonPublic | BindingFlags.Static);
            List<string> answered = new List<string>();
            // The closure reads this variable when the dialog appears. Changing it between calls
            // picks the other button.
            string button = StringTable.GetString547();
            using (Answer(f => f is ModalDialog, f =>
            {
                answered.Add(((ModalDialog)f).GetTitle());
                Click(All(f).Single(c => c is ActionButton && c.Text == button));
            }))
            {
                // GetString510 is the reset switch. The first dialog is answered with
                // GetString547, and the data must survive.
                main.Invoke(null, new object[] { new[] { StringTable.GetString510() } });   // Cancel
                Assert.True(File.Exists(Path.Combine(folder, AppConfig.DatabaseFileName)));
                button = StringTable.GetString546();
                main.Invoke(null, new object[] { new[] { StringTable.GetString510() } });   // Reset
                Assert.False(Directory.Exists(folder));
                // With the folder gone, the switch shows no dialog, so only two titles are
                // recorded.
                main.Invoke(null, new object[] { new[] { StringTable.GetString510() } });   // nothing left: no dialog
            }
            Assert.Equal(new[] { StringTable.GetString544(), StringTable.GetString544() }, answered);
        }
    }
}
