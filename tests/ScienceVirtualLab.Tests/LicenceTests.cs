/*
 * Checks the licence rules with no stored key. Only the free experiments and apparatus open, wrong
 * keys are refused without storing anything, and the machine id is stable. Each test calls
 * AppConfig.InitializeConfiguration first. Activate starts a LicenseActivator and blocks on a
 * ManualResetEvent that its completion callback sets, so assertions run only after the activator
 * has answered.
 */
using System.Xml.Linq;

namespace ScienceVirtualLab.Tests
{
    public class LicenceTests
    {
        // Activates a key as the licence window does and waits for the activator's answer.
        private static LicenseActivator Activate(string key)
        {
            // Starts unsignalled; the callback passed to the activator sets it, whichever thread
            // the answer arrives on.
            ManualResetEvent done = new ManualResetEvent(false);
            LicenseActivator activator = new LicenseActivator(key, (sender, e) => done.Set());
            activator.Start();
            // WaitOne returns false after 10000 ms, so an activator that never answers fails the
            // test instead of hanging it.
            Assert.True(done.WaitOne(10000));
            return activator;
        }

        [Fact]
        public void WithoutAKeyOnlyTheFreeSamplesOpen()
        {
            AppConfig.InitializeConfiguration();
            Assert.False(AppConfig.IsGuestSession());

            ExperimentCatalog experiments = new ExperimentCatalog(AppConfig.DataFilePath, StringTable.GetString965());
            // All experiments from every topic group are flattened, filtered by
            // AppConfig.CanAccess and sorted by title, so the comparison does not depend on
            // catalogue order.
            string[] open = experiments.TopicGroups.Values.SelectMany(list => list).Where(AppConfig.CanAccess)
                .Select(experiment => experiment.Title).OrderBy(title => title).ToArray();
            // the rule is "mechanics, title ends with 1": experiment 11 passes as well as experiment 1
            Assert.Equal(new[] { "MomentOfInertia_11", "SimplePendulum_1" }, open);

            XDocument apparatus = XDocument.Load(Path.Combine(AppConfig.SettingsFilePath, StringTable.GetString965()));
            // Each second-level element of the apparatus file becomes an ApparatusDefinition with
            // an empty third argument, and only those passing HasFullAccess are kept.
            string[] full = apparatus.Root.Elements().SelectMany(category => category.Elements())
                .Select(item => new ApparatusDefinition(AppConfig.SettingsFilePath, item, ""))
                .Where(AppConfig.HasFullAccess).Select(instrument => instrument.Name).ToArray();
            Assert.Equal(new[] { "vernier" }, full);
        }

        [Fact]
        public void AWrongTwelveCharacterKeyIsRefusedAndNothingIsStored()
        {
            AppConfig.InitializeConfiguration();
            LicenseActivator activator = Activate("abcdefghjkmn");

            Assert.False(activator.IsActivated());
            Assert.Equal(StringTable.GetString309(), activator.StatusMessage());
            // Neither preference key may hold a value after a refusal; the empty default is what
            // an absent key returns.
            Assert.Equal("", ResultRepository.GetPreferenceValue(StringTable.GetString310(), ""));
            Assert.Equal("", ResultRepository.GetPreferenceValue(StringTable.GetString262(), ""));
            Assert.False(AppConfig.IsGuestSession());
        }

        [Fact]
        public void AKeyOfTheWrongFormIsRefusedWithTheFormatMessage()
        {
            AppConfig.InitializeConfiguration();
            LicenseActivator activator = Activate("ABCDEFGHJKM0"); // 12 characters, but 0 is not a key character

            Assert.False(activator.IsActivated());
            // The expected text is the GetString312 format filled with the GetString313 format,
            // which is given 12, GetString314 and 10.
            Assert.Equal(string.Format(StringTable.GetString312(), string.Format(StringTable.GetString313(), 12, StringTable.GetString314(), 10)),
                activator.StatusMessage());
        }

        [Fact]
        public void TheMachineIdIsTheSameOnTwoComputations()
        {
            AppConfig.InitializeConfiguration();

            // a new start reads the hardware again: the device hash must not depend on chance
            Assert.NotEqual("", new SystemInfo().DeviceHash());
            // The shared instance and a freshly built one must agree, so the hash is computed the
            // same way each time.
            Assert.Equal(SystemInfo.GetInstance().DeviceHash(), new SystemInfo().DeviceHash());
            Assert.Equal(AppConfig.MachineId, HardwareQueries.BuildLicenseKey());
            // The key built from the hardware queries is the machine id itself, 15 characters
            // long.
            Assert.Equal(15, AppConfig.MachineId.Length);
        }
    }
}
