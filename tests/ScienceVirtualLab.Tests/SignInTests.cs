// The sign-in window (LoginForm), driven as a user drives it: its form is shown, the fields its panel holds are
// typed into (their TextChanged runs the window's checks), its link and buttons are clicked.
namespace ScienceVirtualLab.Tests
{
    /// <summary>
    /// xUnit builds a new instance for each test, so every test starts from its own fresh database
    /// copy and a user cache re-read from it.
    /// </summary>
    public class SignInTests
    {
        /// <summary>
        /// Set to true only by the second callback passed to LoginForm. Tests that expect a refusal
        /// assert that it stayed false.
        /// </summary>
        private bool signedIn;

        // A fresh copy of plab/svldb.db for the context, the user cache read from it.
        public SignInTests()
        {
            FreshDatabase("test");
            UserCache.Initialize();
        }

        private Form Open()
        {
            // The first callback does nothing and the second marks the user signed in. The window
            // is shown before its inner form is read.
            LoginForm window = new LoginForm((sender, e) => { }, (sender, e) => signedIn = true);
            window.Show();
            // The tests act on the LoginForm's member named form, not on the LoginForm object
            // itself.
            return Field<Form>(window, "form");
        }

        private Form SignIn(string email)
        {
            Form form = Open();
            // The form returned has already been through the sign-in attempt, as the tests check
            // signedIn straight after this call.
            EnterEmail(form, email);
            return form;
        }

        [Fact]
        public void NewUserRegistersAndIsSignedIn()
        {
            Form form = ToRegister(Open(), "Ada", "Lovelace", "ada@lab.example.org");
            // The country box is the panel's only ComboBoxField, so Single throws if the panel
            // holds none or more than one.
            ComboBox country = PanelControls(form).OfType<ComboBoxField>().Single().InnerComboBox();
            country.SelectedIndex = -1;   // first without the country and the e-mail: both are required
            // The e-mail box is taken as the panel's last TextField.
            TextBox email = PanelControls(form).OfType<TextField>().Last().InnerTextBox();
            email.Text = "";
            Click(MainButton(form));
            Assert.False(signedIn);
            // After the empty submit, the required-field message is expected on the e-mail field.
            Assert.Equal(StringTable.GetString487(), PanelControls(form).OfType<TextField>().Last().HelperText());
            country.SelectedItem = "Ghana";
            email.Text = "ada@lab.example.org";
            Click(MainButton(form));

            Assert.True(signedIn);
            UserCache.Initialize(); // read back from the database
            TELNOTIA.User user = UserCache.GetInstance().GetByEmail("ada@lab.example.org");
            Assert.Equal(new[] { "Ada", "Lovelace", "Ghana" }, new[] { user.FirstName, user.LastName, user.Country });
            // The new user's id must be both AppConfig's current user and the stored preference,
            // compared as a string, where 0 is the default if no preference is found.
            Assert.Equal(user.Id, AppConfig.GetUserId());
            Assert.Equal(user.Id.ToString(), ResultRepository.GetPreferenceValue(StringTable.GetString532(), "0"));
        }

        [Fact]
        public void NameOrEmailTheChecksRefuseIsNotRegistered()
        {
            Form form = ToRegister(Open(), "", "Lovelace", "ada@lab.example.org");
            TextField first = PanelControls(form).OfType<TextField>().First();
            Click(MainButton(form));
            // An empty first name gives the same required message as the empty e-mail in the first
            // test.
            Assert.Equal(StringTable.GetString487(), first.HelperText());

            // Typing alone, with no click, runs the field's check. Angle brackets give a different
            // message from the empty case.
            first.InnerTextBox().Text = "<Ada>";
            Assert.True(first.HasError());
            Assert.Equal(StringTable.GetString486(), first.HelperText());
            Click(MainButton(form));

            first.InnerTextBox().Text = "Ada"; // the error clears as the name is corrected
            Assert.False(first.HasError());
            TextField email = PanelControls(form).OfType<TextField>().Last();
            email.InnerTextBox().Text = "ada lab";
            // An address with a space and no at sign gets its own message, checked before the
            // click.
            Assert.Equal(StringTable.GetString485(), email.HelperText());
            Click(MainButton(form));

            Assert.False(signedIn);
            // The cache is re-read from the database so the checks see what was saved. Neither the
            // refused address nor the valid one may be stored.
            UserCache.Initialize();
            Assert.False(UserCache.GetInstance().ContainsEmail("ada@lab.example.org"));
            Assert.False(UserCache.GetInstance().ContainsEmail("ada lab"));
        }

        [Fact]
        public void EmailAlreadyRegisteredIsRefusedAtRegistration()
        {
            // Added before the window opens, so the registration below meets an address that is
            // already taken.
            UserCache.GetInstance().AddUser("Bob", "Stone", "bob@lab.example.org", "Ghana");
            Form form = ToRegister(Open(), "Robert", "Stone", "bob@lab.example.org");
            Click(MainButton(form));

            Assert.False(signedIn);
            Assert.Equal(StringTable.GetString489(), PanelControls(form).OfType<TextField>().Last().HelperText());
            UserCache.Initialize();
            // The existing record keeps its first name, so the second registration did not
            // overwrite it.
            Assert.Equal("Bob", UserCache.GetInstance().GetByEmail("bob@lab.example.org").FirstName);
        }

        [Fact]
        public void ExistingUserSignsInByEmail()
        {
            TELNOTIA.User bob = UserCache.GetInstance().AddUser("Bob", "Stone", "bob@lab.example.org", "Ghana");
            SignIn("bob@lab.example.org");

            Assert.True(signedIn);
            Assert.Equal(bob.Id, AppConfig.GetUserId());
        }

        [Fact]
        public void UnknownEmailIsRefused()
        {
            UserCache.GetInstance().AddUser("Bob", "Stone", "bob@lab.example.org", "Ghana");
            Form form = SignIn("eve@lab.example.org");

            Assert.False(signedIn);
            // A refused sign-in leaves the window open with its error on the single field. The
            // test closes the form itself.
            Assert.False(form.IsDisposed);
            TextField field = PanelControls(form).OfType<TextField>().Single();
            Assert.True(field.HasError());
            Assert.Equal(StringTable.GetString488(), field.HelperText());
            form.Close();
        }
    }
}
