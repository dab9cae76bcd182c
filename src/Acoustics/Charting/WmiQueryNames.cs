/*
 * Gathers, as public string constants, the names of Windows Management Instrumentation (WMI)
 * classes and properties, a set of short lowercase tags, and two disk interface type values.
 * Holding them in one place lets other code refer to these names through a constant rather than a
 * repeated literal.
 */
namespace Acoustics.Charting
{

    public class WmiQueryNames
    {
        /// <summary>
        /// Each value is a WMI class name from the Win32 provider, so it must keep its exact
        /// spelling to name an existing class.
        /// </summary>
        public const string ProcessorClass = "Win32_Processor";
        public const string BaseBoardClass = "Win32_BaseBoard";
        public const string VideoControllerClass = "Win32_VideoController";
        public const string DiskDriveClass = "Win32_DiskDrive";
        public const string BiosClass = "Win32_BIOS";
        public const string UsbControllerClass = "Win32_USBController";
        public const string SoundDeviceClass = "Win32_SoundDevice";
        public const string BatteryClass = "Win32_Battery";
        public const string NetworkAdapterConfigurationClass = "Win32_NetworkAdapterConfiguration";
        public const string OperatingSystemClass = "Win32_OperatingSystem";
        public const string PhysicalMediaClass = "Win32_PhysicalMedia";
        public const string ComputerSystemProductClass = "Win32_ComputerSystemProduct";
        public const string LogicalDiskClass = "Win32_LogicalDisk";

        /// <summary>
        /// WMI property names on the classes above; the unusual casing of values such as
        /// "SMBIOSBIOSVersion", "PNPDeviceID" and "OSArchitecture" comes from the WMI schema and
        /// must be kept.
        /// </summary>
        public const string ProcessorIdKey = "ProcessorId";
        public const string NameKey = "Name";
        public const string ManufacturerKey = "Manufacturer";
        public const string MaxClockSpeedKey = "MaxClockSpeed";
        public const string SmbiosBiosVersionKey = "SMBIOSBIOSVersion";
        public const string IdentificationCodeKey = "IdentificationCode";
        public const string SerialNumberKey = "SerialNumber";
        public const string ModelKey = "Model";
        public const string DriverVersionKey = "DriverVersion";
        public const string SignatureKey = "Signature";
        public const string TotalHeadsKey = "TotalHeads";
        public const string DeviceIdKey = "DeviceID";
        public const string PnpDeviceIdKey = "PNPDeviceID";
        public const string AddressWidthKey = "AddressWidth";
        public const string InterfaceTypeKey = "InterfaceType";
        public const string MacAddressKey = "MacAddress";
        public const string CaptionKey = "Caption";
        public const string OsArchitectureKey = "OSArchitecture";
        public const string UuidKey = "UUID";
        public const string VolumeSerialNumberKey = "VolumeSerialNumber";
        /// <summary>
        /// Short lowercase labels that are not WMI class or property names.
        /// </summary>
        public const string BiosTag = "bios";
        public const string CpuTag = "cpu";
        public const string HardDiskTag = "hd";
        public const string VideoControllerTag = "vc";
        public const string MotherboardTag = "mb";
        public const string SoundTag = "sound";
        public const string BatteryTag = "battery";
        public const string UsbTag = "usb";
        public const string AddressWidthTag = "aw";
        /// <summary>
        /// Values that the InterfaceType property of Win32_DiskDrive can report, comparable against
        /// what is read through InterfaceTypeKey.
        /// </summary>
        public const string IdeInterface = "IDE";
        public const string ScsiInterface = "SCSI";

    }
}
