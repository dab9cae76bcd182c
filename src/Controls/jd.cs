using System.Management;
using Acoustics.Charting;
using App.Text;

namespace Controls
{
    // One drive of the machine: its volume serial number (empty where WMI is missing, as under Mono).
    class jd
    {
        public string dzy = StringTable.GetString0();

        // drive: "C:"
        public static jd eab(string drive) {
            jd result = new jd();
            try {
                // The key is built as class.key="drive", so drive must be the bare form like "C:".
                using (ManagementObject disk = new ManagementObject(WmiQueryNames.LogicalDiskClass + "." + WmiQueryNames.DeviceIdKey + "=\"" + drive + "\"")) {
                    // Get loads the properties; a missing drive or WMI failure throws and leaves
                    // dzy at its default.
                    disk.Get();
                    object serial = disk[WmiQueryNames.VolumeSerialNumberKey];
                    if (serial != null)
                        result.dzy = serial.ToString();
                }
            }
            catch {
            }
            return result;
        }
    }
}
