/*
 * Derives and checks the license key tied to this machine. Initialize gets DeviceCode from
 * HardwareQueries.BuildLicenseKey, which combines the device hash with application identity. It
 * then encodes DeviceCode with a seed into the 12-symbol ExpectedKey that LicenseActivator and
 * LicenseMonitor compare against. Encode turns each input character into bit strings, repeats,
 * reorders and flips them, and reads the result back as alphabet symbols. HardwareQueries also
 * checks key shapes and maps codes onto the key alphabet, and StringExtensions supplies the
 * reordering helpers that Encode uses.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Management;
using System.Windows.Forms;
using Acoustics.Charting;
using App.Text;

namespace Controls
{
    class LicenseKeys
    {

        public static bool IsValidKey(string key) {
            // Only the trimmed length must be 12, but the untrimmed key is what gets compared, so
            // a key with surrounding spaces passes this check and then fails the equality test.
            if (key.Trim().Length != 12 || key.Length == 0)
                return false;

            if (key.Equals(LicenseKeys.ExpectedKey)) {
                // On a match, the key and DeviceCode are persisted as a side effect of validating.
                ResultRepository.SetPreference(StringTable.GetString310(), key);
                ResultRepository.SetPreference(StringTable.GetString262(), LicenseKeys.DeviceCode);
                return true;
            }
            return false;
        }


        /// <summary>
        /// Must run before any validation. Until it does, ExpectedKey is null, string.Equals(null)
        /// returns false, and so no key matches. Any failure is rethrown as a bare Exception, and
        /// the original message is lost.
        /// </summary>
        public static void Initialize(string seed) {
            try {
                LicenseKeys.DeviceCode = HardwareQueries.BuildLicenseKey();
                // Encode already returns 12 symbols, so this Substring keeps the whole result.
                LicenseKeys.ExpectedKey = LicenseKeys.Encode(LicenseKeys.DeviceCode + seed).Substring(0, 12);
            }
            catch {
                throw new Exception();
            }
        }

        public static string Encode(string value) {
            string result = StringTable.GetString0();
            int alphabetLength = LicenseKeys.KeyAlphabet.Length;
            // bitWidth is the binary length of the alphabet size. For 32 symbols,
            // Convert.ToString(32, 2) is 100000, so each symbol uses 6 bits.
            int bitWidth = Convert.ToString(alphabetLength, 2).Length;
            string bits = StringTable.GetString0();
            int length = value.Length;
            string table = StringTable.GetString359();
            int code;
            for (int i = 0; i < length; i++) {
                code = Char.ConvertToUtf32(value, i);
                // The table character chosen by the code point modulo the table length adds its
                // own binary digits, so chunk lengths vary from one character to the next.
                string tableBits = Convert.ToString(Char.ConvertToUtf32(table, code % table.Length), 2);
                int index = LicenseKeys.KeyAlphabet.IndexOf(value[i]);
                // A character missing from KeyAlphabet takes the last index, so every input
                // character still adds a full index group of bitWidth bits.
                if (index < 0)
                    index = alphabetLength - 1;

                bits = bits + tableBits + Convert.ToString(code, 2) + StringExtensions.Shuffle(Convert.ToString(index, 2).PadLeft(bitWidth, LicenseKeys.padChar));
            }
            string repeated = StringTable.GetString0();
            // repeatCount is 3, so the bit string appears three times in a row.
            for (int i = 0; i < LicenseKeys.repeatCount; i++) {
                repeated += bits;
            }
            string shuffled = StringExtensions.Shuffle(repeated);
            string original = repeated;
            int half = repeated.Length / 2;
            // Only the first half comes from the shuffled copy; the second half is the repeated
            // string as it was.
            string mixed = shuffled.Substring(0, half) + original.Substring(half);

            mixed = StringExtensions.Collapse(mixed);
            int mixedLength = mixed.Length;
            // Reads fixed groups of bitWidth bits and drops any trailing partial group. Each value
            // is reduced modulo the alphabet size, so 111111 (63) with 32 symbols gives symbol 31.
            for (int position = 0; position < mixedLength; position += bitWidth) {
                if (position + bitWidth > mixedLength)
                    break;

                int symbol = Convert.ToInt32(mixed.Substring(position, bitWidth), 2) % alphabetLength;
                result += LicenseKeys.KeyAlphabet[symbol].ToString();
            }

            // At least 12 symbols must have been produced here, or Substring throws
            // ArgumentOutOfRangeException.
            return StringExtensions.Shuffle(result).Substring(0, 12);
        }

        public static string CachedKey = StringTable.GetString0(),
                                    ExpectedKey,
                                    DeviceCode,
                                    CachedCode = StringTable.GetString0(),
                                    KeyAlphabet;

        private static char padChar = Convert.ToChar(StringTable.GetString105());
        private static int repeatCount = 3;
        private static int mixMode = 100;
    }
    static class HardwareQueries
    {
        /// <summary>
        /// These constants name WMI classes and properties. KeyLength and ShortKeyLength are the 12
        /// and 10 that LicenseActivator tells apart.
        /// </summary>
        public const string ProcessorClass = "Win32_Processor",
                                    UniqueIdProperty = "UniqueId",
                                    ProcessorIdProperty = "ProcessorId",
                                    NameProperty = "Name",
                                    ManufacturerProperty = "Manufacturer",
                                    MaxClockSpeedProperty = "MaxClockSpeed",
                                    SmbiosBiosVersionProperty = "SMBIOSBIOSVersion",
                                    IdentificationCodeProperty = "IdentificationCode",
                                    SerialNumberProperty = "SerialNumber";

        public const string BaseBoardClass = "Win32_BaseBoard",
                                    ModelProperty = "Model";

        public const string VideoControllerClass = "Win32_VideoController",
                                    DriverVersionProperty = "DriverVersion";

        public const string DiskDriveClass = "Win32_DiskDrive",
                                    SignatureProperty = "Signature",
                                    TotalHeadsProperty = "TotalHeads";

        public const string CodeAlphabet = "23456789ABCDEFGHJKLMNPQRSTUVWXYZ";

        public const string BiosClass = "Win32_BIOS",
                                    UsbControllerClass = "Win32_USBController",
                                    DeviceIdProperty = "DeviceId";

        public const string BiosPrefix = "bios",
                                    CpuPrefix = "cpu",
                                    DiskPrefix = "hd",
                                    VideoPrefix = "vc",
                                    BoardPrefix = "mb",
                                    RamPrefix = "ram",
                                    UsbPrefix = "usb";
        public const int KeyLength = 12,
                                  ShortKeyLength = 10,
                                  CodeLength = 10,
                                  MaxCodeLength = 15;

        /// <summary>
        /// Accepts only non-empty strings of exactly 12 characters, all from the StringTable
        /// alphabet. Case is not folded here, which is why LicenseActivator uppercases the code
        /// first.
        /// </summary>
        public static bool IsValidKey(string key) 
        {
            if (string.IsNullOrEmpty(key))
                return false;

            if (key.Length != KeyLength)
                return false;

            foreach (char symbol in key) {
                if (!StringTable.GetString360().Contains(symbol))
                    return false;
            }
            return true;
        }

        public static bool IsValidShortKey(string key) 
        {
            if (string.IsNullOrEmpty(key))
                return false;

            if (key.Length != ShortKeyLength)
                return false;

            foreach (char symbol in key) {
                if (!StringTable.GetString360().Contains(symbol))
                    return false;
            }
            return true;
        }

        public static string BuildSeedPart() {
            int versionLength = AppConfig.AppVersion.Length;
            // Takes the last character of AppVersion, so an empty version string makes Substring
            // throw.
            return AppConfig.AppId + AppConfig.AppVersion.Substring(versionLength - 1, 1) + AppConfig.SecondaryTitle;
        }

        public static string NormalizeCode(string code) {
            // Uppercasing comes first, so lowercase letters can match the alphabet before any
            // remapping.
            code = code.ToUpper();
            string result = StringTable.GetString0();
            int alphabetLength = StringTable.GetString360().Length;
            foreach (char symbol in code) {
                if (StringTable.GetString360().Contains(symbol))
                    result += symbol.ToString();


                else {
                    // A character outside the alphabet maps by its code point minus 48, modulo the
                    // alphabet size. With 32 symbols, '1' (49) gives index 1, while characters
                    // below '0' give a negative remainder and the index lookup throws.
                    int index = (Char.ConvertToUtf32(symbol.ToString(), 0) - 48) % alphabetLength;
                    result += StringTable.GetString360()[index].ToString();
                }
            }

            return result;
        }

        /// <summary>
        /// Maps the last character of AppVersion through a fixed table. A character not in the
        /// table falls back to the value that the first entry maps to.
        /// </summary>
        public static string GetSuffixCode() {
            var dict = new Dictionary<string, string>();
            dict[StringTable.GetString105()] = StringTable.GetString361();
            dict[StringTable.GetString335()] = StringTable.GetString362();
            dict[StringTable.GetString361()] = StringTable.GetString363();
            dict[StringTable.GetString362()] = StringTable.GetString364();
            dict[StringTable.GetString363()] = StringTable.GetString365();
            dict[StringTable.GetString364()] = StringTable.GetString366();
            dict[StringTable.GetString365()] = StringTable.GetString367();
            dict[StringTable.GetString366()] = StringTable.GetString368();
            dict[StringTable.GetString367()] = StringTable.GetString369();
            dict[StringTable.GetString368()] = StringTable.GetString370();
            string lastDigit = AppConfig.AppVersion.Substring(AppConfig.AppVersion.Length - 1);
            if (!dict.ContainsKey(lastDigit)) {
                return StringTable.GetString361();
            }
            return dict[lastDigit];
        }

        public static string BuildLicenseKey() {
            string deviceHash = SystemInfo.GetInstance().DeviceHash();
            if (deviceHash.Length == 0) {
                // With no device hash, a random 12-character value is used, so the resulting key
                // differs from one run to the next on that machine.
                deviceHash = CollectionExtensions.RandomString(12);
            }

            string hash = CryptoHelper.ot(AppConfig.AppId + AppConfig.AppVersion + deviceHash);

            // Encode yields 12 symbols, and dropping the first two leaves 10. Then the normalized
            // tail is appended: the first three AppId characters, the suffix code and the first
            // SecondaryTitle character.
            hash = LicenseKeys.Encode(hash.ToUpper()).Substring(2);
            hash = hash + NormalizeCode(AppConfig.AppId.Substring(0, 3) + HardwareQueries.GetSuffixCode() + (AppConfig.SecondaryTitle.Substring(0, 1)));
            return hash;
        }

        public static string GetExecutableName() {
            return System.IO.Path.GetFileNameWithoutExtension(Application.ExecutablePath);
        }
    }

    internal static class StringExtensions
    {
        /// <summary>
        /// Swaps each position i with generator.pc(i, length). The generator is built only from the
        /// weighted sums of the string and its reverse; for "abc" the first sum is 1*97 + 2*98 +
        /// 3*99 = 590. The characters are kept and only their positions change.
        /// </summary>
        public static string Shuffle(this string value) {
            char[] chars  = value.ToCharArray();
            Array.Reverse(chars);
            string reversed = new string(chars);

            // Convert.ToUInt32 throws OverflowException if a weighted sum is negative, which can
            // happen once a long string wraps the int sum.
            var generator = new h(Convert.ToUInt32(value.WeightedSum()), Convert.ToUInt32(reversed.WeightedSum()));

            var length = value.Length;
            var parts = value.ToCharStrings();
            for (var i = 0; i < length; i++) {
                var target = generator.pc(i, length);
                if (i != target) {
                    var swap = parts[i];
                    parts[i] = parts[target];
                    parts[target] = swap;
                }
            }

            return string.Concat(parts);
        }

        public static string[] ToCharStrings(this string value) {
            int length = value.Length;
            string[] parts = new string[length];
            for (int i = 0; i < length; i++) {
                parts[i] = value[i].ToString();
            }
            return parts;
        }

        public static string Collapse(this string value) {
            char[] chars = value.ToCharArray();
            Array.Reverse(chars);
            string reversed = new string(chars);

            var generator = new h(Convert.ToUInt32(value.WeightedSum()), Convert.ToUInt32(reversed.WeightedSum()));

            var length = value.Length;
            string result = StringTable.GetString0();
            for (var i = 0; i < length; i++) {
                // The length is kept. For each position, generator.pc(0, 2) decides whether to
                // keep the character or replace it: the padding-character value becomes a second
                // fixed value, and anything else becomes the padding-character value.
                var choice = generator.pc(0, 2);
                string symbol = value[i].ToString();
                if (choice == 0)
                    result += symbol;

                else {
                    if (symbol == StringTable.GetString105()) {
                        result += StringTable.GetString335();
                    }
                    else {
                        result += StringTable.GetString105();
                    }
                }
            }

            return result;
        }

        public static string Reverse(string value) {
            char[] chars = value.ToCharArray();
            Array.Reverse(chars);
            return new string(chars);
        }

        /// <summary>
        /// Sums code points weighted by position, starting at 1. The int sum is unchecked, so long
        /// strings can wrap it, and ConvertToUtf32 throws on an unpaired surrogate.
        /// </summary>
        public static int WeightedSum(this string value) {
            var length = value.Length;
            var sum = 0;
            for (var i = 0; i < length; i++) {
                sum += (i + 1) * Char.ConvertToUtf32(value, i);
            }

            return sum;
        }
    }
}
