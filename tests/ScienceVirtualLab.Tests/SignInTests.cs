// The sign-in window (LoginForm), driven as a user drives it: its form is shown, the fields its panel holds are
// typed into (their TextChanged runs the window's checks), its link and buttons are clicked.
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using Acoustics.Charting;
using App.Controls;
using App.Text;
using Controls;
using Xunit;

namespace ScienceVirtualLab.Tests
{
    public class SignInTests
    {
        private bool signedIn;

        // As DatabaseTests: a fresh copy of plab/svldb.db for the context, the user cache read from it.
        public SignInTests()
        {
            string folder = AppDomain.CurrentDomain.BaseDirectory;
            string copy = Path.Combine(folder, "svldb.test.db");
            File.Copy(Path.Combine(folder, "plab", "svldb.db"), copy, true);
            AppDbContext.dataSource = copy;
            UserCache.Initialize();
        }

        private Form Open()
        {
            LoginForm window = new LoginForm((sender, e) => { }, (sender, e) => signedIn = true);
            window.Show();
            return (Form)typeof(LoginForm).GetField("form", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(window);
        }

        // The controls of the window's panel, in the order the window adds them.
        private static Control[] PanelControls(Form form)
        {
            return form.Controls[0].Controls.Cast<Control>().ToArray();
        }

        private static void Click(Control control)
        {
            typeof(Control).GetMethod("OnClick", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(control, new object[] { EventArgs.Empty });
            Application.DoEvents();
        }

        private static Control MainButton(Form form)
        {
            return PanelControls(form).Single(c => !(c is BaseInputControl) && !(c is LinkLabel));
        }

        // Register panel: first name, last name, country, e-mail.
        private static Form ToRegister(Form form, string first, string last, string email)
        {
            Click(PanelControls(form).OfType<LinkLabel>().Single());
            TextField[] fields = PanelControls(form).OfType<TextField>().ToArray();
            fields[0].InnerTextBox().Text = first;
            fields[1].InnerTextBox().Text = last;
            fields[2].InnerTextBox().Text = email;
            PanelControls(form).OfType<ComboBoxField>().Single().InnerComboBox().SelectedItem = "Ghana";
            return form;
        }

        private Form SignIn(string email)
        {
            Form form = Open();
            PanelControls(form).OfType<TextField>().Single().InnerTextBox().Text = email;
            Click(MainButton(form));
            return form;
        }

        [Fact]
        public void NewUserRegistersAndIsSignedIn()
        {
            Form form = ToRegister(Open(), "Ada", "Lovelace", "ada@lab.example.org");
            Click(MainButton(form));

            Assert.True(signedIn);
            UserCache.Initialize(); // read back from the database
            TELNOTIA.User user = UserCache.GetInstance().GetByEmail("ada@lab.example.org");
            Assert.Equal(new[] { "Ada", "Lovelace", "Ghana" }, new[] { user.FirstName, user.LastName, user.Country });
            Assert.Equal(user.Id, AppConfig.GetUserId());
            Assert.Equal(user.Id.ToString(), ResultRepository.GetPreferenceValue(StringTable.GetString532(), "0"));
        }

        [Fact]
        public void NameOrEmailTheChecksRefuseIsNotRegistered()
        {
            Form form = ToRegister(Open(), "", "Lovelace", "ada@lab.example.org");
            TextField first = PanelControls(form).OfType<TextField>().First();
            Click(MainButton(form));
            Assert.Equal(StringTable.GetString487(), first.HelperText());

            first.InnerTextBox().Text = "<Ada>";
            Assert.True(first.HasError());
            Assert.Equal(StringTable.GetString486(), first.HelperText());
            Click(MainButton(form));

            first.InnerTextBox().Text = "Ada"; // the error clears as the name is corrected
            Assert.False(first.HasError());
            TextField email = PanelControls(form).OfType<TextField>().Last();
            email.InnerTextBox().Text = "ada lab";
            Assert.Equal(StringTable.GetString485(), email.HelperText());
            Click(MainButton(form));

            Assert.False(signedIn);
            UserCache.Initialize();
            Assert.False(UserCache.GetInstance().ContainsEmail("ada@lab.example.org"));
            Assert.False(UserCache.GetInstance().ContainsEmail("ada lab"));
        }

        [Fact]
        public void EmailAlreadyRegisteredIsRefusedAtRegistration()
        {
            UserCache.GetInstance().AddUser("Bob", "Stone", "bob@lab.example.org", "Ghana");
            Form form = ToRegister(Open(), "Robert", "Stone", "bob@lab.example.org");
            Click(MainButton(form));

            Assert.False(signedIn);
            Assert.Equal(StringTable.GetString489(), PanelControls(form).OfType<TextField>().Last().HelperText());
            UserCache.Initialize();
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
            Assert.False(form.IsDisposed);
            TextField field = PanelControls(form).OfType<TextField>().Single();
            Assert.True(field.HasError());
            Assert.Equal(StringTable.GetString488(), field.HelperText());
            form.Close();
        }
    }
}
