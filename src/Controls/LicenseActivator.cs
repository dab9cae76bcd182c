/*
 * Handles license entry, periodic license checks and machine identification. LicenseActivator
 * takes a typed code and classifies it by length and alphabet. It settles a 12-symbol key locally
 * against LicenseKeys.ExpectedKey and sends a 10-symbol key to the server, then reports through
 * its completion handler. LicenseMonitor activates an account code with the server, then polls the
 * stored key on a 30-second WinForms timer and calls back when licensing state changes. SystemInfo
 * reads hardware and user identifiers once per process, derives a device hash from some of them,
 * and supplies the dictionaries that registration requests serialize.
 */
using System;
using System.Linq;
using System.Management;
using System.Collections.Generic;
using System.Windows.Forms;
using Acoustics.Charting;
using App.Text;

namespace Controls
{
    internal class LicenseActivator{

        /// <summary>
        /// Invoked at the end of each path through Start, or straight from the constructor when the
        /// code is empty; the sender is always this object.
        /// </summary>
        private EventHandler completed = null;

        public bool IsActivated() { return isActivated; }
        private bool isActivated = false;

        public bool IsPending() { return isPending; }
        private bool isPending = false;

        private string licenseCode = StringTable.GetString0();

        public string StatusMessage() { return statusMessage; }
        private string statusMessage = StringTable.GetString0();

        public bool IsBlocked() { return isBlocked; }
        private bool isBlocked = false;
        private bool needsRemoteCheck = false;

        public LicenseActivator(string code, EventHandler onCompleted) {
            completed = onCompleted;
            // A null or empty code reports failure from inside the constructor, so the handler
            // runs before the new object has even been assigned by the caller.
            if (string.IsNullOrEmpty(code)) {
                statusMessage = StringTable.GetString309();
                onCompleted.Invoke(this, null);
                return;
            }

            // Uppercasing lets lowercase input pass the uppercase-symbol checks in
            // HardwareQueries.
            licenseCode = code.ToUpper();
        }

        public void Start() {
            // ValidateLocally sets needsRemoteCheck, which VerifyRemotely reads, so the second
            // delegate depends on the first having run.
            TaskRunner.dvs(ValidateLocally, VerifyRemotely);
        }

        private void NotifyCompleted() {
            completed.Invoke(this, null);
        }

        private void ValidateLocally() {
            string code = licenseCode;
            // A 12-symbol key is settled locally. It activates only when it equals ExpectedKey,
            // and in both outcomes no server call follows.
            if (HardwareQueries.IsValidKey(code)) {
                if (code.Equals(LicenseKeys.ExpectedKey)) {
                    // Persists the key and machine id under the same preference keys that
                    // OnVerificationResponse and LicenseKeys.IsValidKey write.
                    ResultRepository.SetPreference(StringTable.GetString310(), code);
                    ResultRepository.SetPreference(StringTable.GetString262(), AppConfig.MachineId);

                    isActivated = true;
                    statusMessage = StringTable.GetString311();
                }
                else
                    statusMessage = StringTable.GetString309();

                needsRemoteCheck = false;
                return;
            }

            // A 10-symbol code cannot be checked locally, so the server decides. Nothing in this
            // class resets isBlocked, so it stays true even after that check succeeds.
            if (HardwareQueries.IsValidShortKey(code)) {
                isBlocked = true;
                needsRemoteCheck = true;
                return;
            }

            // Any other shape gets a message built from the two accepted lengths, 12 and 10, and
            // ends without a server call.
            statusMessage = string.Format(StringTable.GetString312(), 
                                string.Format(StringTable.GetString313(),
                                              12, StringTable.GetString314(), 10));
            needsRemoteCheck = false;
        }

        private void VerifyRemotely() {
            // For codes settled locally, completion is signalled here, so each path through Start
            // signals once.
            if (!needsRemoteCheck) {
                NotifyCompleted();
                return;
            }

            ApiClient client = new ApiClient();
            // The primary label from AppConfig is sent with the code. Completion then comes from
            // OnVerificationResponse, not from this method.
            client.PostCredentials(licenseCode, AppConfig.GetPrimaryLabel(), OnVerificationResponse);
        }

        private void OnVerificationResponse(ApiResponse response) {
            // A successful reply must also carry a key equal to the locally derived ExpectedKey.
            // On a mismatch the server's message is shown and nothing is activated.
            if (response.IsSuccess()) {
                string key = response.GetValue(StringTable.GetString315(), StringTable.GetString0()).ToString();
                if (key.Equals(LicenseKeys.ExpectedKey)) {
                    ResultRepository.SetPreference(StringTable.GetString310(), key);
                    ResultRepository.SetPreference(StringTable.GetString262(), AppConfig.MachineId);

                    isActivated = true;
                    statusMessage = StringTable.GetString311();
                }
                else
                    statusMessage = response.GetMessage();

                NotifyCompleted();
                return;
            }
            statusMessage = response.GetMessage();
            NotifyCompleted();
        }
    }

    /// <summary>
    /// With System.Windows.Forms imported, Timer here is the WinForms timer, so Tick runs on the UI
    /// thread. It is disabled inside each tick and re-enabled only by the response handlers, so a
    /// check never starts while another is pending.
    /// </summary>
    internal class LicenseMonitor {

        /// <summary>
        /// 30 * 1000 milliseconds gives 30 seconds between checks.
        /// </summary>
        private const int CheckInterval = 30 * 1000;

        private Action callback   = null;
        private Timer  timer   = null;

        // Public properties
        public string LicenseKey() { return licenseKey; }
        private string licenseKey = StringTable.GetString0();

        public string ProductName() { return productName; }
        private string productName = StringTable.GetString0();

        public bool IsLicensed() { return isLicensed; }
        private bool isLicensed = false;

        public string StatusText() { return statusText; }
        private string statusText = StringTable.GetString0();

        public bool IsVerified() { return isVerified; }
        private bool isVerified = false;


        // Constructor
        public LicenseMonitor(Action onChanged) {
            callback = onChanged;
            timer = new Timer()
            {
                Interval = LicenseMonitor.CheckInterval
            };
            timer.Tick += this.OnTimerTick;
        }

        // Public methods
        public void Start() {
            timer.Enabled = true;
        }


        // Private methods
        private void OnTimerTick(object sender, EventArgs e) {
            // Disabling the timer first stops further ticks while the request is outstanding.
            timer.Enabled = false;
            CheckLicense();
        }

        private void CheckLicense() {
            // Not initialized yet
            if (string.IsNullOrEmpty(licenseKey)) {
                if(timer != null)
                    timer.Enabled = false;

                return;
            }


            ApiClient client = new ApiClient();
            client.PostValue(licenseKey, OnCheckResponse);
        }


        // Registration
        public void Activate(string account, string code) {
            // State is cleared before the request, so readers see an unlicensed, unverified
            // monitor until the response arrives.
            isLicensed = false;
            isVerified = false;
            statusText = StringTable.GetString0();

            ApiClient client = new ApiClient();
            client.PostWithDetails(code, account,
                                   StringTable.GetString0(),
                                   StringTable.GetString0(),
                                   OnActivationResponse);
        }

        /// <summary>
        /// Each outcome that reports a change ends here. The enableTimer argument decides whether
        /// polling continues, and then the onChanged callback runs.
        /// </summary>
        private void Complete(bool enableTimer) {
            if (timer != null)
                timer.Enabled = enableTimer;

            callback.Invoke();
        }

        public void Stop() {
            if (timer != null)
                timer.Dispose();
        }


        /// <summary>
        /// Stores the product name and license key from the response, then restarts polling with
        /// Complete(true), so the first check of the new key runs 30 seconds later.
        /// </summary>
        public void OnActivationSucceeded(ApiResponse response) {
            productName = response.GetValue(StringTable.GetString212(), StringTable.GetString0()).ToString();
            licenseKey = response.GetValue(StringTable.GetString316(), StringTable.GetString0()).ToString();
            isLicensed = true;

            statusText = StringTable.GetString317() + licenseKey;
            Complete(true);
        }

        /// <summary>
        /// The timer stays off after a failure, so no polling happens until an activation succeeds
        /// or Start is called again.
        /// </summary>
        public void OnActivationFailed(ApiResponse response) {
            statusText = response.GetMessage();
            isLicensed = false;
            Complete(false);
        }

        private void OnCheckResponse(ApiResponse response) {
            if (response.IsSuccess()) {
                statusText = response.GetMessage();

                string key = response.GetValue(StringTable.GetString315(), StringTable.GetString0()).ToString();
                response.GetValue(StringTable.GetString318(), StringTable.GetString0()).ToString();

                // A successful reply without a key returns without re-enabling the timer or
                // calling back, so polling stops quietly.
                if (string.IsNullOrEmpty(key))
                    return;


                // LicenseKeys.IsValidKey also writes the key and device code to preferences when
                // it matches. A key that does not match still reaches Complete, so the callback
                // fires with the flags unchanged.
                if (LicenseKeys.IsValidKey(key)) {
                    isLicensed = true;
                    isVerified = true;
                }

                // After a successful check the timer is left off, so a key is verified once rather
                // than on every interval.
                Complete(false);
                return;
            }

            // A failed request re-enables the timer and retries on the next tick without calling
            // back.
            if(timer != null)
                timer.Enabled = true;
        }

        private void OnActivationResponse(ApiResponse response) {
            if (response.IsSuccess()) {
                OnActivationSucceeded(response);
                return;
            }

            OnActivationFailed(response);
        }
    }

    /// <summary>
    /// Identifiers are read once in the constructor and exposed through getters. GetInstance caches
    /// one instance for the whole process.
    /// </summary>
    public class SystemInfo
    {
        public string AppName() { return appName; }
        private string appName = StringTable.GetString369();


        public string CpuId() { return cpuId; }
        private string deviceHash = StringTable.GetString0();

        public string BiosSerial() { return biosSerial; }
        private string cpuId = StringTable.GetString0();

        public string DiskId() { return diskId; }
        private string biosSerial = StringTable.GetString0();

        public string MachineName() { return machineName; }
        private string diskId = StringTable.GetString0();

        public string BoardSerial() { return boardSerial; }
        private string machineName = StringTable.GetString0();

        public string Region() { return region; }
        private string boardSerial = StringTable.GetString0();

        public string GpuId() { return gpuId; }
        private string region = StringTable.GetString0();

        public string UserName() { return userName; }
        private string gpuId = StringTable.GetString0();

        public string DeviceHash() { return deviceHash; }
        private string userName = StringTable.GetString0();

        public string DeviceKey() { return deviceKey; }
        private string deviceKey = StringTable.GetString0();

        public SystemInfo() {
            // Only the root of the startup path is passed, with its trailing backslash removed, so
            // C:\ becomes C:.
            jd drive = jd.eab(System.IO.Path.GetPathRoot(Application.StartupPath).TrimEnd('\\'));

            // Values from ja are trimmed, while the machine and user names from Environment are
            // stored as returned.
            cpuId = ja.dxm().Trim();
            biosSerial = ja.dxj().Trim();
            diskId = ja.dxh().Trim();
            machineName = Environment.MachineName;
            boardSerial = ja.dxn().Trim();
            region = drive.dzy.Trim();
            gpuId = ja.dxo().Trim();
            userName = Environment.UserName;

            deviceHash = StringTable.GetString0();


            // A candidate counts only if it is non-empty, at least 4 characters long and not on
            // its ignore list. For example, a kept region, an ignored GPU and a 2-character disk
            // id leave one part, so the machine name is added next and the hash uses those two.
            List<string> parts = new List<string>();
            int minLength = 4;
            int minParts = 2;
            if (!string.IsNullOrEmpty(region) && region.Length >= minLength && !SystemInfo.IgnoredRegions.Contains(region)) {
                parts.Add(region);
            }
            if (!string.IsNullOrEmpty(gpuId) && gpuId.Length >= minLength && !SystemInfo.IgnoredGpuIds.Contains(gpuId)) {
                parts.Add(gpuId);
            }
            if (!string.IsNullOrEmpty(diskId) && diskId.Length >= minLength && !SystemInfo.IgnoredDiskModels.Contains(diskId)) {
                parts.Add(diskId);
            }
            // Two or more accepted hardware values are enough, and the machine name is not added.
            if (parts.Count >= minParts) {
                this.ComputeHashes(parts);
                return;
            }
            parts.Add(machineName);

            if (parts.Count >= minParts) {
                this.ComputeHashes(parts);
                return;
            }
            // When none of the three candidates is accepted, the hash comes from the machine name
            // and the BIOS serial.
            parts.Add(biosSerial);
            this.ComputeHashes(parts);
        }

        private void ComputeHashes(List<string> parts) {
            // The parts are joined with a StringTable separator before CryptoHelper.ot. deviceKey
            // reuses the finished deviceHash plus the machine name, so it changes whenever
            // deviceHash does.
            deviceHash = CryptoHelper.ot(string.Join(StringTable.GetString56(), parts)).ToUpper();
            deviceKey = CryptoHelper.ot(deviceHash + Environment.MachineName);
        }

        public Dictionary<string,string> GetDeviceInfo() {
            Dictionary<string, string> dict = new Dictionary<string, string>();
            string root = System.IO.Path.GetPathRoot(Application.StartupPath);
            // Keeps the first two characters, so C:\ gives C:. The device key is not put in this
            // dictionary.
            root = root.Substring(0, 2);
            dict[SystemInfo.PathRootKey] = root;
            dict[SystemInfo.AppNameKey] = appName;
            dict[SystemInfo.CpuIdKey] = cpuId;
            dict[SystemInfo.BiosSerialKey] = biosSerial;
            dict[SystemInfo.DiskIdKey] = diskId;
            dict[SystemInfo.MachineNameKey] = machineName;
            dict[SystemInfo.BoardSerialKey] = boardSerial;
            dict[SystemInfo.RegionKey] = region;
            dict[SystemInfo.GpuIdKey] = gpuId;
            dict[SystemInfo.UserNameKey] = userName;
            dict[SystemInfo.DeviceHashKey] = deviceHash;
            return dict;
        }

        public Dictionary<string, string> GetIdentityFields() {
            return new Dictionary<string, string>(){
                [SystemInfo.BiosSerialKey] = biosSerial,
                [SystemInfo.DiskIdKey] = diskId,
                [SystemInfo.MachineNameKey] = machineName,
                [SystemInfo.BoardSerialKey] = boardSerial,
                [SystemInfo.RegionKey] = region,
                [SystemInfo.GpuIdKey] = gpuId,
            };
        }

        /// <summary>
        /// The identity fields are nested as one JSON string under a single key, the same way
        /// AlvoToApi flattens nested data.
        /// </summary>
        public Dictionary<string, string> GetRegistrationFields() {
            return new Dictionary<string, string>(){
                [StringTable.GetString264()] = appName,
                [StringTable.GetString319()] = cpuId,
                [StringTable.GetString320()] = deviceHash,
                [StringTable.GetString321()] = Newtonsoft.Json.JsonConvert.SerializeObject(this.GetIdentityFields()),
            };
        }

        public Dictionary<string, string> GetUserFields() {
            return new Dictionary<string, string>(){
                [StringTable.GetString148()] = userName
            };
        }

        public static SystemInfo GetInstance() 
        {
            // The instance is built on the first call. Later callers, including RegisterDevice and
            // BuildLicenseKey, share it, so the hardware is read only once.
            if (instance == null)
                instance = new SystemInfo();

            return instance;
        }

        /// <summary>
        /// These keys are shared by GetDeviceInfo and GetIdentityFields. AppNameKey, CpuIdKey and
        /// DeviceHashKey use the same StringTable entries as GetRegistrationFields.
        /// </summary>
        public static string AppNameKey = StringTable.GetString264(),
                                   CpuIdKey = StringTable.GetString319(),
                                   BiosSerialKey = StringTable.GetString322(),
                                   DiskIdKey = StringTable.GetString323(),
                                   MachineNameKey = StringTable.GetString324(),
                                   BoardSerialKey = StringTable.GetString325(),
                                   RegionKey = StringTable.GetString326(),
                                   GpuIdKey = StringTable.GetString327(),
                                   UserNameKey = StringTable.GetString328(),
                                   DeviceHashKey = StringTable.GetString320(),
                                   PathRootKey = StringTable.GetString329(),
                                   ReservedKey = StringTable.GetString330();

        /// <summary>
        /// Disk, region and GPU values found in these lists are left out of the device hash in the
        /// constructor.
        /// </summary>
        public static string[] IgnoredDiskModels = new string[] {
            StringTable.GetString331(),
            StringTable.GetString332(),
            StringTable.GetString333(),
            StringTable.GetString334(),
            StringTable.GetString335(),
            StringTable.GetString336(),
            StringTable.GetString337(),
            StringTable.GetString338(),
            StringTable.GetString339(),
            StringTable.GetString340(),
            StringTable.GetString341(),
            StringTable.GetString342(),
            StringTable.GetString343(),
            StringTable.GetString344(),
            StringTable.GetString345(),
            StringTable.GetString346(),
            StringTable.GetString347(),
            StringTable.GetString348(),
        };

        public static string[] IgnoredRegions = new string[] {
            StringTable.GetString349(),
            StringTable.GetString350(),
            StringTable.GetString351(),
            StringTable.GetString352(),
        };

        public static string[] IgnoredGpuIds = new string[] {
            StringTable.GetString353(),
            StringTable.GetString354(),
            StringTable.GetString355(),
            StringTable.GetString356(),
            StringTable.GetString357(),
            StringTable.GetString358(),
            StringTable.GetString0(),
        };

        private static SystemInfo instance = null;
    }
}
