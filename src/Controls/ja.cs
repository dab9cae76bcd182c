using System.Management;
using App.Text;

namespace Controls
{
    // The hardware readers of SystemInfo: one WMI value a part (HardwareQueries names the classes and properties).
    // Where WMI is missing or refuses (Mono, a locked-down machine) a reader gives an empty text.
    static class ja
    {
        // processor
        public static string dxm() {
            // Tries three processor properties in turn, so a value is still returned where the
            // unique id and processor id are both absent.
            string value = Read(HardwareQueries.ProcessorClass, HardwareQueries.UniqueIdProperty);
            if (value.Length == 0)
                value = Read(HardwareQueries.ProcessorClass, HardwareQueries.ProcessorIdProperty);
            // Name and clock speed are joined with no separator.
            if (value.Length == 0)
                value = Read(HardwareQueries.ProcessorClass, HardwareQueries.NameProperty) + Read(HardwareQueries.ProcessorClass, HardwareQueries.MaxClockSpeedProperty);
            return value;
        }

        // BIOS
        public static string dxj() {
            return Read(HardwareQueries.BiosClass, HardwareQueries.SerialNumberProperty);
        }

        // first hard disk
        public static string dxh() {
            return Read(HardwareQueries.DiskDriveClass, HardwareQueries.SerialNumberProperty);
        }

        // motherboard
        public static string dxn() {
            return Read(HardwareQueries.BaseBoardClass, HardwareQueries.SerialNumberProperty);
        }

        // graphics adapter
        public static string dxo() {
            return Read(HardwareQueries.VideoControllerClass, HardwareQueries.NameProperty);
        }

        private static string Read(string wmiClass, string property) {
            try {
                using (ManagementClass management = new ManagementClass(wmiClass)) {
                    // Only the first instance with a non-null value counts, so with several disks
                    // or adapters the result follows WMI's enumeration order.
                    foreach (ManagementObject item in management.GetInstances()) {
                        object value = item[property];
                        if (value != null)
                            return value.ToString();
                    }
                }
            }
            catch {
            }
            // Reached both when no instance holds the property and when WMI throws.
            return StringTable.GetString0();
        }
    }
}
