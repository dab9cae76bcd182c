/*
 * Holds application-wide settings in static fields. Each field starts from a built-in default and
 * is overwritten by LoadConfigFile from a JSON file under the startup folder. The loader reads the
 * file as a flat string-to-string map, copies required and optional entries into the fields and
 * sets Loaded. It then copies four of the loaded values into AppConfig, so it has to run before
 * code reads either place. The public constants hold key names as literal text.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Windows.Forms;
using App.Text;
using Controls;
using Newtonsoft.Json;

namespace Acoustics.Charting
{
    static class AppSettings
    {
        /// <summary>
        /// These defaults come from StringTable and stay in effect when no config file is found or
        /// its text cannot be read.
        /// </summary>
        public static string ProductTitle = StringTable.GetString0();
        public static string ProductShortTitle = StringTable.GetString0();
        public static string ProductVersionText = StringTable.GetString0();
        public static string AuthorIdentifier = StringTable.GetString0();
        public static string AdminPassword = StringTable.GetString0();
        public static string SupportEmail = StringTable.GetString0();
        public static string SupportPhone = StringTable.GetString0();
        public static string FacebookUrl = StringTable.GetString0();
        public static string PrimaryColorName = StringTable.GetString0();
        /// <summary>
        /// The four flags start enabled. A loaded file replaces each one with Convert.ToBoolean of
        /// its entry, so an entry of "False" turns the flag off and a value such as "no" throws
        /// FormatException.
        /// </summary>
        public static bool PinEnabled = true;
        public static bool BuyEnabled = true;
        public static bool SalesPointEnabled = true;
        public static bool CardEnabled = true;
        public static string OptionalValue = StringTable.GetString0();
        /// <summary>
        /// Stays 1 unless the file has an entry that int.TryParse accepts: "7" sets 7, while "x7"
        /// or an absent key leaves 1.
        /// </summary>
        public static int RevisionNumber = 1;
        /// <summary>
        /// Becomes true as soon as the file text is read, before parsing, so it is already true if
        /// the JSON parse or a later lookup throws.
        /// </summary>
        public static bool Loaded = false;

        public const string ProductName = "ProductName";
        public const string ProductShortName = "ProductShortName";
        public const string ProductVersion = "ProductVersion";
        public const string AuthorId = "AuthorID";
        public const string Password = "Password";
        public const string SupportEmailAddress = "SupportEmailAddress";
        public const string SupportPhoneNumber = "SupportPhoneNumber";
        public const string FacebookPage = "FacebookPage";
        public const string PrimaryColor = "PrimaryColor";
        public const string SecondaryColor = "SecondaryColor";
        public const string MenuColor = "MenuColor";
        public const string About = "About";
        public const string WebsitePages = "WebsitePages";
        public const string SmsParserNumber = "SMSParserNumber";
        public const string ExamName = "ExamName";
        public const string QuestionCount = "questioncount";
        public const string UnitPrice = "UnitPrice";
        public const string BankAccount = "BankAccount";
        public const string Office = "Office";
        public const string DownloadLink = "DownloadLink";
        public const string AllowPin = "AllowPin";
        public const string AllowBuy = "AllowBuy";
        public const string AllowSalesPointPay = "AllowSalesPointPay";
        public const string AllowCardPay = "AllowCardPay";
        public const string AllowBankPay = "AllowBankPay";
        public const string PcAppId = "PCAppID";
        public const string Revision = "Revision";

        /// <summary>
        /// Returns false without touching any field when the file is absent or the reader returns
        /// null, and true after a full load. A malformed file, a missing required key or an
        /// unreadable flag throws out of the method, and fields assigned before that point keep
        /// their new values.
        /// </summary>
        public static bool LoadConfigFile()
        {
            Dictionary<string, string> foo = null;
            // The path is the startup folder joined with three segments taken from StringTable.
            string path = Path.Combine(System.Windows.Forms.Application.StartupPath, StringTable.GetString410(), StringTable.GetString411(), StringTable.GetString412());

            if (!File.Exists(path))
            {
                return false;
            }
            // A null result from the reader is handled the same as an absent file.
            string bar = FileContentReader.ReadText(path, StringTable.GetString413(), null);
            if (bar == null)
            {
                return false;
            }
            Loaded = true;
            foo = JsonConvert.DeserializeObject<Dictionary<string, string>>(bar);
            // Each of these lookups uses the indexer, which throws KeyNotFoundException, so every
            // key from here down to the last flag must be present in the file.
            ProductTitle = foo[StringTable.GetString414()];
            ProductShortTitle = foo[StringTable.GetString415()];
            ProductVersionText = foo[StringTable.GetString416()];
            AuthorIdentifier = foo[StringTable.GetString417()];
            AdminPassword = foo[StringTable.GetString418()];
            SupportEmail = foo[StringTable.GetString419()];
            SupportPhone = foo[StringTable.GetString420()];
            FacebookUrl = foo[StringTable.GetString421()];
            PrimaryColorName = foo[StringTable.GetString422()];
            PinEnabled = Convert.ToBoolean(foo[StringTable.GetString423()]);
            BuyEnabled = Convert.ToBoolean(foo[StringTable.GetString424()]);
            SalesPointEnabled = Convert.ToBoolean(foo[StringTable.GetString425()]);
            CardEnabled = Convert.ToBoolean(foo[StringTable.GetString426()]);
            // This entry and the revision below are the only optional ones; when they are absent,
            // the current values stay.
            if (foo.ContainsKey(StringTable.GetString427())) OptionalValue = foo[StringTable.GetString427()];
            int x;
            if (foo.ContainsKey(StringTable.GetString428()) && int.TryParse(foo[StringTable.GetString428()], out x)) RevisionNumber = x;
            // These copies run only after every lookup above has succeeded, so AppConfig keeps its
            // earlier values whenever loading throws part-way.
            AppConfig.EnvironmentName = AdminPassword;
            AppConfig.ScreenLabels = SupportEmail;
            AppConfig.DimensionX = FacebookUrl;
            AppConfig.Region = PrimaryColorName;
            return true;
        }
    }
}
