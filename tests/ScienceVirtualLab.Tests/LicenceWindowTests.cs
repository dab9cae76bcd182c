// The licence window (AccountDialog) driven as a user drives it, against the licence server's replacement
// (stubs/licenceserver.py, which refuses everything) and a fresh database. The window is built by its own
// buildMainPanel and shown modeless (ShowAccountForm would block in ShowDialog); its tabs, fields and buttons are clicked.
namespace ScienceVirtualLab.Tests
{
    /// <summary>
    /// Dispose closes the window, stops the stub server and puts the old synchronization context
    /// back after every test.
    /// </summary>
    public class LicenceWindowTests : IDisposable
    {
        private readonly Stub server;
        private readonly SynchronizationContext oldContext = SynchronizationContext.Current;
        private Form form;
        private AccountDialog window;

        public LicenceWindowTests()
        {
            AppConfig.InitializeConfiguration();
            FreshDatabase("licence");
            UserCache.Initialize();
            // With a WinForms context, the activator's answer is posted to this thread, and Pump
            // then delivers it.
            SynchronizationContext.SetSynchronizationContext(new WindowsFormsSynchronizationContext());
            server = new Stub("licenceserver.py");   // its request log shows every call
            // The program is pointed at the stub before any window is built, so no request can
            // reach another server.
            AppConfig.LicenseServerUrl = server.Url;
        }

        public void Dispose()
        {
            // form stays null in a test that never opened a window.
            form?.Close();
            server.Dispose();
            SynchronizationContext.SetSynchronizationContext(oldContext);
        }

        // The window for a signed-in user of that country, as ShowAccountForm builds it.
        private void Open(string country)
        {
            SignIn("Ada", "Okafor", "ada@lab.example.org", country);
            window = new AccountDialog();
            form = new Form();
            // buildMainPanel is called directly here, so the window's loginForm is set by
            // reflection to the form that hosts it.
            typeof(AccountDialog).GetField("loginForm", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(window, form);
            form.Controls.Add((Control)Call(window, "buildMainPanel"));
            form.Show();
        }

        private string[] TabNames()
        {
            // Tab labels are told apart by their non-empty text and their 50-pixel-high parent.
            return All(form).OfType<Label>().Where(label => label.Text != "" && label.Parent.Height == 50).Select(label => label.Text).ToArray();
        }

        // Clicks the tab with that name; gives what the content panel then shows.
        private Control Tab(string name)
        {
            Click(All(form).OfType<Label>().Single(label => label.Text == name && label.Parent.Height == 50));
            // The content panel holds exactly one control, the content of the tab that was
            // clicked.
            return Field<Panel>(window, "contentPanel").Controls.Cast<Control>().Single();
        }

        // What the server answers on this path (asked straight, not through the program).
        private string Refusal(string path) => new ApiResponse(server.Post(path)).GetMessage();

        // Types a key and presses Activate; gives the field's message once the activator has answered.
        private static string EnterKey(Control tab, string key)
        {
            TextField field = tab.Controls.OfType<TextField>().Single();
            ActionButton button = tab.Controls.OfType<ActionButton>().Single();
            // The old message is cleared so the wait below sees the new answer and not the
            // previous one.
            field.HelperText("");
            field.InnerTextBox().Text = key;
            Click(button);
            // The answer is in once the button is enabled again and a message is shown.
            Assert.True(Pump(() => button.Enabled && field.HelperText() != ""));
            Assert.True(field.HasError());
            return field.HelperText();
        }

        // Nothing was stored and the program is still locked: an experiment behind the licence stays closed.
        private static void AssertStillLocked()
        {
            Assert.Equal("", ResultRepository.GetPreferenceValue(StringTable.GetString310(), ""));
            Assert.Equal("", ResultRepository.GetPreferenceValue(StringTable.GetString262(), ""));
            Assert.False(AppConfig.IsGuestSession());
            ExperimentDefinition hookesLaw = new ExperimentCatalog(AppConfig.DataFilePath, StringTable.GetString965())
                .TopicGroups.Values.SelectMany(list => list).Single(experiment => experiment.Title == "HookesLaw_2");
            Assert.False(AppConfig.CanAccess(hookesLaw));
        }

        [Fact]
        public void KeysThatAreNotThisMachinesAreRefusedLocally()
        {
            Open("Ghana");
            Control tab = Tab(StringTable.ilp());

            Assert.Equal(StringTable.GetString309(), EnterKey(tab, "k7qx2m9plr4t"));
            Assert.Equal(string.Format(StringTable.GetString312(), string.Format(StringTable.GetString313(), 12, StringTable.GetString314(), 10)),
                EnterKey(tab, "K7QX2M9P"));

            // an empty key is refused at once (the activator's constructor answers before it starts)
            TextField field = tab.Controls.OfType<TextField>().Single();
            field.InnerTextBox().Text = "";
            // With pump: false, the error is checked before any message runs. The following Pump
            // lets queued messages run, and the error must survive them.
            Click(tab.Controls.OfType<ActionButton>().Single(), pump: false);
            Assert.True(field.HasError());
            Assert.Equal(StringTable.GetString309(), field.HelperText());
            Pump(() => false, 1);
            Assert.True(field.HasError());
            // None of the three keys reached the server; all were refused in the program.
            Assert.Equal(0, server.Calls("POST"));
            AssertStillLocked();
        }

        [Fact]
        public void ShortKeyGoesToTheServerAndIsRefused()
        {
            Open("Ghana");
            Control tab = Tab(StringTable.ilp());

            Assert.Equal(Refusal("/v1/licenses/pin"), EnterKey(tab, "K7QX2M9PLR"));
            // The stub logs calls asynchronously, so this waits up to 5 s for both.
            Assert.True(SpinWait.SpinUntil(() => server.Calls("POST /v1/licenses/pin") == 2, 5000));   // the window's call and Refusal's

            // With the server gone, the activation reports message 408 and re-enables the button.
            server.Dispose();   // server down: the window reports it and is usable again
            Assert.Equal(StringTable.GetString408(), EnterKey(tab, "K7QX2M9PLR"));
            AssertStillLocked();
        }

        [Fact]
        public void OnlinePurchaseIsCheckedThenSentAndRefused()
        {
            Open("Ghana");
            Control tab = Tab(StringTable.ilq());
            TextField[] fields = tab.Controls.OfType<TextField>().ToArray();   // price, account name, e-mail
            TextField account = fields[1], email = fields[2];
            ActionButton buy = tab.Controls.OfType<ActionButton>().Single();
            Assert.Equal(AppConfig.FormatDimensionY(), fields[0].InnerTextBox().Text);   // the foreign price

            account.InnerTextBox().Text = "Ada Okafor";
            email.InnerTextBox().Text = "ada@lab";
            Click(buy);
            // With a valid account name, the bad e-mail is the one flagged.
            Assert.Equal(StringTable.imq(), email.HelperText());
            account.InnerTextBox().Text = "<Ada>";
            email.InnerTextBox().Text = "ada@lab.example.org";
            Click(buy);
            Assert.Equal(StringTable.imr(), account.HelperText());
            // Fixing the e-mail clears its error, while the bad account name is flagged on its
            // own.
            Assert.False(email.HasError());
            Assert.True(buy.Enabled);
            // Queued messages run first, so a request already sent would show in the call count.
            Application.DoEvents();
            Assert.Equal(0, server.Calls("POST"));   // refused before any call

            // the refusal comes back in a message box: read it and close it from a timer in its modal loop
            string shown = null;
            account.InnerTextBox().Text = "Ada Okafor";
            AnswerDialog(() =>
            {
                Click(buy);
                // Waits until the box's text was read, the button is enabled again and no dialog
                // is left open.
                Assert.True(Pump(() => shown != null && buy.Enabled && !Application.OpenForms.OfType<ModalDialog>().Any()));
            }, dialog =>
            {
                shown = dialog.GetTitle() + "\n" + string.Join("\n", All(dialog).OfType<Label>().Select(label => label.Text));
                dialog.Close();
                return true;
            });

            Assert.True(SpinWait.SpinUntil(() => server.Calls("POST /v1/licenses/purchase") == 1, 5000));
            // The box shows the server's own refusal text under the tab's title.
            Assert.Contains(Refusal("/v1/licenses/purchase"), shown);
            Assert.Contains(StringTable.ilq(), shown);
            AssertStillLocked();
        }

        [Fact]
        public void BankTransferTabShowsOnlyForTheNamedCountry()
        {
            Open("Ghana");
            Assert.Equal(new[] { StringTable.ilp(), StringTable.ilq(), StringTable.ils() }, TabNames());
            form.Close();

            Open(StringTable.GetString540());
            // The bank-transfer tab is inserted third, before the terms.
            Assert.Equal(new[] { StringTable.ilp(), StringTable.ilq(), StringTable.ilr(), StringTable.ils() }, TabNames());
            Label[] labels = All(Tab(StringTable.ilr())).OfType<Label>().ToArray();
            // The settings file is read directly, to compare its values with what the tab shows.
            Dictionary<string, string> settings = Newtonsoft.Json.JsonConvert.DeserializeObject<Dictionary<string, string>>(File.ReadAllText(AppConfig.SettingsJsonPath));
            Assert.StartsWith(string.Format(StringTable.imc(), AppConfig.FormatDimensionX()), labels[0].Text);
            Assert.EndsWith(settings["bank_details"], labels[0].Text);
            Assert.Contains(AppConfig.MachineId, labels.Last().Text);   // the text message to send after paying
            Assert.Contains(settings["phone"], labels.Last().Text);
        }

        [Fact]
        public void TermsTabShowsTheTermsText()
        {
            Open("Ghana");
            Label terms = Assert.IsType<Label>(Tab(StringTable.ils()));
            Assert.Equal(AppConfig.ApiEndpoint, terms.Text);
            // The label is sized so all of its text shows.
            Assert.True(ShowsAllText(terms));
            Assert.Contains(AppConfig.MachineId, terms.Text);   // the settings' account_info with its placeholders filled
        }
    }
}
