/*
 * Holds the application's process-wide configuration in static fields and offers path, image, URL
 * and access-check helpers built on them. The values come from a JSON settings file in a resource
 * folder under the startup path. InitializeConfiguration is the full startup path. It reads the
 * settings and prepares a per-user data folder under local application data. It copies the bundled
 * database there on first run and points AppDbContext at that copy. It then sets up license keys
 * and a machine id, and builds the Placeholders map that ExpandPlaceholders uses.
 * LoadConfiguration reads only the settings and DataFolder, which is all ShowLaunchDialog needs to
 * find and offer to delete that folder. ApplicationTitle, the access checks and ExpandPlaceholders
 * read fields that stay at their defaults until one of these methods has run.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;
using System.Windows.Forms;
using System.Drawing;
using NiceViews;
using App.Controls;
using App.Text;
using Controls;

namespace Acoustics.Charting
{
	static class AppConfig
	{
		public const string ProjectFolderName = "plab";
		public const string ManifestFileName = "mfest.svl";
		public const string SplashFileName = "splash.svg";
		public const string HomePageFileName = "home_page.svg";
		public const string ApparatusFolderName = "apparatus";
		public const string SettingsFileName = "settings.xml";
		public const string ExperimentFolderName = "experiment";
		public const string DatabaseFileName = "svldb.db";
		public const string LoadingImageFileName = "loading.gif";
		public const string CongratsImageFileName = "congrats.gif";
		/// <summary>
		/// These key names are looked up directly in the settings dictionary by
		/// InitializeConfiguration; if either key is absent, the dictionary indexer throws
		/// KeyNotFoundException.
		/// </summary>
		public const string LicenseServerUrlKey = "license_server_url";
		public const string LabServiceUrlKey = "lab_service_url";

		/// <summary>
		/// Like the other path properties below, this recomputes Path.Combine(startup folder,
		/// resource subfolder, file name) on every read and stores nothing.
		/// </summary>
		public static string SettingsFilePath
		{
			get
			{
				return Path.Combine(Application.StartupPath, StringTable.GetString511(), StringTable.GetString512());
			}
		}
		
		public static string DataFilePath
		{
			get
			{
				return Path.Combine(Application.StartupPath, StringTable.GetString511(), StringTable.GetString513());
			}
		}
		
		/// <summary>
		/// Concatenates ProductName, a separator string and AppVersion. DataFolder is named after
		/// this title, so a different product name or version in settings leads to a separate data
		/// folder and a fresh database copy.
		/// </summary>
		public static string ApplicationTitle
		{
			get
			{
				return ProductName + StringTable.GetString45() + AppVersion;
			}
		}
		
		public static string SplashSvgPath
		{
			get
			{
				return Path.Combine(Application.StartupPath, StringTable.GetString511(), StringTable.GetString515());
			}
		}

		public static string HomePagePath
		{
			get
			{
				return Path.Combine(Application.StartupPath, StringTable.GetString511(), StringTable.GetString516());
			}
		}

		public static Image LogoImage
		{
			get
			{
				return ScienceVirtualLab.Properties.Resources.logo;
			}
		}

		public static Icon GetIcon()
		{
			return ScienceVirtualLab.Properties.Resources.logo_icon;
		}

		/// <summary>
		/// The resize to 30x30 runs on every call rather than reusing a stored image.
		/// </summary>
		public static Image CheckMarkImage()
		{
			return ImageExtensions.ResizeImage(ScienceVirtualLab.Properties.Resources.check, new Size(30, 30), true);
		}

		/// <summary>
		/// Tints the arrow to Theme.TextColor before scaling, so the result matches the theme text
		/// colour at the moment of the call.
		/// </summary>
		public static Image ArrowUpImage()
		{
			return ImageExtensions.ResizeImage(ImageExtensions.ApplyColorTint(ScienceVirtualLab.Properties.Resources.arrow_up, Theme.TextColor), new Size(30, 30), true);
		}

		public static Image ArrowDownImage()
		{
			return ImageExtensions.ResizeImage(ImageExtensions.ApplyColorTint(ScienceVirtualLab.Properties.Resources.arrow_down, Theme.TextColor), new Size(30, 30), true);
		}
		
		public static string SettingsJsonPath
		{
			get
			{
				return Path.Combine(Application.StartupPath, StringTable.GetString511(), StringTable.GetString517());
			}
		}
		
		/// <summary>
		/// Deserializes the settings JSON into a flat string-to-string dictionary, copies eight
		/// values into the static fields and derives DataFolder. Unlike InitializeConfiguration, it
		/// creates no folders, touches no database and builds no placeholders. Any missing key
		/// throws KeyNotFoundException from the indexer.
		/// </summary>
		public static void LoadConfiguration()
		{
			Dictionary<string, string> settings = Newtonsoft.Json.JsonConvert.DeserializeObject<Dictionary<string, string>>(FileContentReader.ReadText(SettingsJsonPath, StringTable.GetString0(), null));
			ProductName = settings[StringTable.GetString263()];
			DimensionX = settings[StringTable.GetString518()];
			DimensionY = settings[StringTable.GetString519()];
			ResourcePath = settings[StringTable.GetString520()];
			ScreenLabels = settings[StringTable.GetString254()];
			EnvironmentName = settings[StringTable.GetString256()];
			Locale = settings[StringTable.GetString521()];
			Region = settings[StringTable.GetString522()];
			DataFolder = Path.Combine(AppDataRoot, ApplicationTitle);
		}
		
		/// <summary>
		/// SplashForm calls this from its constructor, before anything reads ApiEndpoint,
		/// ResourcePath, Placeholders, MachineId or LicenseMode.
		/// </summary>
		public static void InitializeConfiguration()
		{
			Dictionary<string, string> settings = Newtonsoft.Json.JsonConvert.DeserializeObject<Dictionary<string, string>>(FileContentReader.ReadText(SettingsJsonPath, StringTable.GetString0(), null));
			ProductName = settings[StringTable.GetString263()];
			DimensionX = settings[StringTable.GetString518()];
			DimensionY = settings[StringTable.GetString519()];
			ResourcePath = settings[StringTable.GetString520()];
			ScreenLabels = settings[StringTable.GetString254()];
			EnvironmentName = settings[StringTable.GetString256()];
			Locale = settings[StringTable.GetString521()];
			Region = settings[StringTable.GetString522()];
			AppSettings.LoadConfigFile();
			
			// AppDataRoot is local application data plus a fixed subfolder. DataFolder is that
			// root plus ApplicationTitle, and each level is created only when it does not exist
			// yet.
			if (!Directory.Exists(AppDataRoot))
			{
				Directory.CreateDirectory(AppDataRoot);
			}
			DataFolder = Path.Combine(AppDataRoot, ApplicationTitle);
			if (!Directory.Exists(DataFolder))
			{
				Directory.CreateDirectory(DataFolder);
			}
			string databasePath = Path.Combine(DataFolder, StringTable.GetString523());
			string sourceDatabasePath = Path.Combine(Application.StartupPath, StringTable.GetString511(), StringTable.GetString523());
			// The bundled database is copied only when no copy exists, so user data survives
			// restarts. After ClearDataFolder deletes the folder, the next start copies a fresh
			// database.
			if (!File.Exists(databasePath))
			{
				File.Copy(sourceDatabasePath, databasePath, true);
			}
			// Points AppDbContext at the per-user copy, not the bundled file, before the
			// preference lookups further down.
			AppDbContext.dataSource = databasePath;
			ApiEndpoint = settings[StringTable.GetString524()];
			LicenseServerUrl = settings[LicenseServerUrlKey];
			LabServiceUrl = settings[LabServiceUrlKey];
			LicenseKeys.KeyAlphabet = StringTable.GetString360();
			LicenseKeys.Initialize(AppId);
			MachineId = HardwareQueries.BuildLicenseKey();
			LicenseMode = ResultRepository.GetPreferenceValue(StringTable.GetString310(), StringTable.GetString0());
			// Placeholders is replaced with a new dictionary on each call. ExpandPlaceholders
			// wraps every key between two marker strings when matching text.
			Placeholders = new Dictionary<string, string>();
			Placeholders[StringTable.GetString414()] = ProductName;
			Placeholders[StringTable.GetString525()] = MachineId;
			Placeholders[StringTable.GetString526()] = AppId;
			Placeholders[StringTable.GetString416()] = AppVersion;
			Placeholders[StringTable.GetString527()] = DimensionX;
			Placeholders[StringTable.GetString528()] = DimensionY;
			Placeholders[StringTable.GetString529()] = ScreenLabels;
			Placeholders[StringTable.GetString530()] = EnvironmentName;
			Placeholders[StringTable.GetString531()] = Locale;
			// Only ResourcePath and ApiEndpoint are expanded, and only after all nine placeholders
			// are registered, so every key can be substituted.
			ResourcePath = ExpandPlaceholders(ResourcePath);
			ApiEndpoint = ExpandPlaceholders(ApiEndpoint);
		}
		/// <summary>
		/// Reads the stored id from preferences on the first call, using a default string when none
		/// is stored. The -1 initial value marks "not yet read". Convert.ToInt32 throws
		/// FormatException on a non-numeric stored value. A 0 set by logout is cached like any
		/// other id, so LoadApplication's greater-than-zero test sends that user to login.
		/// </summary>
		public static int GetUserId()
		{
			if ((userId < 0))
			{
				userId = Convert.ToInt32(ResultRepository.GetPreferenceValue(StringTable.GetString532(), StringTable.GetString105()));
			}
			return userId;
		}
		
		/// <summary>
		/// Updates the cached value and persists it, so the next start reads the same id.
		/// </summary>
		public static void SetUserId(int id)
		{
			userId = id;
			ResultRepository.SetPreference(StringTable.GetString532(), id.ToString());
		}

		public static TELNOTIA.User GetCurrentUser()
		{
			int id = GetUserId();
			return UserCache.GetInstance().GetById(id);
		}

		/// <summary>
		/// Replaces every occurrence of open marker + key + close marker with the mapped value, one
		/// key at a time in dictionary enumeration order. A null text throws NullReferenceException
		/// at Replace.
		/// </summary>
		public static string ExpandPlaceholders(string text)
		{
			foreach (string key in Placeholders.Keys)
			{
				text = text.Replace(StringTable.GetString72() + key + StringTable.GetString73(), Placeholders[key]);
			}
			return text;
		}
		
		/// <summary>
		/// Compares the stored preference value to LicenseKeys.ExpectedKey. LicenseMode is filled
		/// only by InitializeConfiguration, so before that call the comparison uses the field's
		/// initial value.
		/// </summary>
		public static bool IsGuestSession()
		{
			return LicenseMode.Equals(LicenseKeys.ExpectedKey);
		}

		/// <summary>
		/// The Subject test ignores case through ToLower. The Title suffix test uses EndsWith with
		/// the current culture and is case-sensitive.
		/// </summary>
		public static bool IsMatchingFile(ExperimentDefinition experiment)
		{
			return experiment.Subject.ToLower().Equals(StringTable.GetString533()) && experiment.Title.EndsWith(StringTable.GetString335());
		}

		/// <summary>
		/// Access is granted when IsGuestSession is true or the experiment matches the fixed
		/// subject and title rule.
		/// </summary>
		public static bool CanAccess(ExperimentDefinition experiment)
		{
			return IsGuestSession() || IsMatchingFile(experiment);
		}

		public static bool HasFullAccess(ApparatusDefinition apparatus)
		{
			return IsGuestSession() || apparatus.Name.Equals(StringTable.GetString534());
		}
		
		/// <summary>
		/// Wraps an absolute path under the resource folder between a prefix string and a suffix
		/// string. The path keeps whatever separators Path.Combine produced.
		/// </summary>
		public static string GetLocalUrl()
		{
			string path = Path.Combine(Application.StartupPath, StringTable.GetString511(), StringTable.GetString535());
			return StringTable.GetString536() + path + StringTable.GetString537();
		}
		
		public static string GetHomePageUrl()
		{
			string path = Path.Combine(Application.StartupPath, StringTable.GetString511(), StringTable.GetString538());
			return StringTable.GetString536() + path + StringTable.GetString539();
		}

		/// <summary>
		/// Deserializes the embedded countries JSON again on every call. GetCountryCodes reads the
		/// keys of the same resource.
		/// </summary>
		public static string[] GetCountryNames()
		{
			return Newtonsoft.Json.JsonConvert.DeserializeObject<Dictionary<string, string>>(ScienceVirtualLab.Properties.Resources.countries).Values.ToArray();
		}
		public static string[] GetCountryCodes()
		{
			return Newtonsoft.Json.JsonConvert.DeserializeObject<Dictionary<string, string>>(ScienceVirtualLab.Properties.Resources.countries).Keys.ToArray();
		}
		
		/// <summary>
		/// Lower-cases both strings before comparing, so differences of case are ignored.
		/// </summary>
		public static bool IsDefaultCountry()
		{
			return GetCurrentUser().Country.ToLower().Equals(StringTable.GetString540().ToLower());
		}
		
		/// <summary>
		/// Convert.ToSingle parses the settings text with the current culture, so a value such as
		/// 1.5 is read differently where a comma is the decimal separator. The default empty value
		/// throws FormatException.
		/// </summary>
		public static string FormatDimensionX()
		{
			return StringTable.GetString541() + string.Format(StringTable.GetString542(), Convert.ToSingle(DimensionX));
		}
		
		public static string FormatDimensionY()
		{
			return StringTable.GetString543() + string.Format(StringTable.GetString542(), Convert.ToSingle(DimensionY));
		}

		/// <summary>
		/// Runs when the program is started with the special argument. It loads just enough
		/// settings to know DataFolder and returns quietly if that folder is absent. Otherwise it
		/// shows a small modal offering to delete the folder. Every exception inside is caught, so
		/// any failure ends the method without a dialog.
		/// </summary>
		public static void ShowLaunchDialog()
		{
			try
			{
				// The handler keeps the dialog reference so its click method can close the dialog
				// after clearing the folder.
				ResetDialogHandler handler = new ResetDialogHandler();
				LoadConfiguration();
				if (!Directory.Exists(DataFolder)){
					return;
				}

				handler.Dialog = ControlFactory.CreateDialog();
				handler.Dialog.SetWidthMode(ModalSize.SMALL);
				handler.Dialog.SetHeightMode(ModalSize.MEDIUM);
				handler.Dialog.SetTitle(StringTable.GetString544());
				handler.Dialog.AddLabel(string.Format(StringTable.GetString545(), ApplicationTitle), false, ContentAlignment.MiddleCenter, 1f, 1f, true, StringTable.GetString0());
				handler.Dialog.InsertButton(StringTable.GetString546(), null, new EventHandler(handler.OnResetClicked), ColorTranslator.ToHtml(Theme.WarmColor), StringTable.GetString0()).Width = 140;
				handler.Dialog.AddCancelButton(StringTable.GetString547()).Width = 140;
				handler.Dialog.ShowDialog();
			}
			catch
			{
				
			}
		}
		
		/// <summary>
		/// Deletes DataFolder recursively, including the copied database. On failure it shows a
		/// message instead of throwing.
		/// </summary>
		public static void ClearDataFolder()
		{
			try
			{
				if (Directory.Exists(DataFolder))
				{
					Directory.Delete(DataFolder, true);
				}
			}
			catch
			{
				ControlFactory.ShowMessage(StringTable.GetString548(), StringTable.GetString544());
			}
		}

		/// <summary>
		/// Splits ScreenLabels on a separator string, drops empty pieces and returns the first
		/// piece trimmed. A value made only of separators leaves an empty array, and indexing [0]
		/// then throws IndexOutOfRangeException.
		/// </summary>
		public static string GetPrimaryLabel()
		{
			if ((string.IsNullOrEmpty(ScreenLabels)))
			{
				return StringTable.GetString0();
			}

			return ScreenLabels.Split(new string[] {StringTable.GetString40()}, StringSplitOptions.RemoveEmptyEntries)[0].Trim();
		}

		/// <summary>
		/// Static field initializers run in textual order before the class is first used. The
		/// fields below keep these defaults until LoadConfiguration or InitializeConfiguration
		/// overwrites them.
		/// </summary>
		private static string AppDataRoot = TextUtils.JoinPaths(new string[] {Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), StringTable.GetString549()});
		public static string DataFolder = StringTable.GetString0();
		public static string SecondaryTitle = StringTable.GetString550();
		public static string ProductName = StringTable.GetString551();
		public static string AppId = StringTable.GetString552();
		public static string AppVersion = StringTable.GetString553();
		public static string DimensionX = StringTable.GetString0();
		public static string DimensionY = StringTable.GetString0();
		public static string ResourcePath = StringTable.GetString0();
		public static string ScreenLabels = StringTable.GetString0();
		public static string EnvironmentName = StringTable.GetString0();
		public static string Locale = StringTable.GetString0();
		public static string Region = StringTable.GetString0();
		public static string ApiEndpoint = StringTable.GetString0();
		public static string LicenseServerUrl = StringTable.GetString0();
		public static string LabServiceUrl = StringTable.GetString0();
		public static Dictionary<string, string> Placeholders = new Dictionary<string, string>();
		public static string MachineId = StringTable.GetString0();
		public static string LicenseMode = StringTable.GetString0();
		/// <summary>
		/// -1 means the id has not yet been read from preferences; see GetUserId.
		/// </summary>
		private static int userId = -1;
		/// <summary>
		/// Connects the reset button's click to ClearDataFolder and then closes the dialog stored
		/// in Dialog. ShowLaunchDialog assigns Dialog before the dialog is shown.
		/// </summary>
		private sealed class ResetDialogHandler 
		{
			public ModalDialog Dialog;

			public ResetDialogHandler()
			{
			}
			
			internal void OnResetClicked(object sender, EventArgs e)
			{
				AppConfig.ClearDataFolder();
				Dialog.BeginClose();
			}
		}
	}
}
