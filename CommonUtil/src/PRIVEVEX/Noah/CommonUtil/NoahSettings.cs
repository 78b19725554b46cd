/*
 * Keeps process-wide settings in a SettingsCollection stored as NoahSettings.xml under the common
 * application data folder, and exposes them through static properties. The static constructor
 * creates the collection. LoadSettings then runs UpdateSettings to migrate the stored data step by
 * step up to SettingsVersion. Next it reads each value with a default, writing the default when
 * the key is missing, and saves once. While InLoadSettings is set, SetSetting and RemoveSetting
 * change the collection without saving. String lists are kept Base64-encoded in the file and
 * decoded into cached fields.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Privevex.Utility;
using log4net;

namespace PRIVEVEX.Noah.CommonUtil  // NOTE: Assembly is "CommonUtil" because Settings.cs in ClientCommon also uses namespace CommonUtil
{
    public partial class NoahSettings
    {
        #region Core
        // Core
        private const string FILE_NAME = "NoahSettings.xml";
        /// <summary>
        /// The Global\ prefix names a kernel object visible from every session; the name is handed
        /// to SettingsCollection together with the file path.
        /// </summary>
        private const string _mutexName = @"Global\PRIVEVEX_NOAH_Settings_GlobalLock";
        private const string registryValueVersion = "Version";
        /// <summary>
        /// True only during LoadSettings, so the many writes there end in one Save instead of one
        /// per change.
        /// </summary>
        private static bool InLoadSettings = false;

        #endregion

        #region Settings file
        // ProgramData version. Used to store global settings
        private static string SettingsPath = System.IO.Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), @"PRIVEVEX\Noah");
        private static string SettingsFileName = FILE_NAME;
        private static string SettingsFilePath = Path.Combine(SettingsPath, SettingsFileName);
        #endregion


        // Keys
        private static string keyVersion = registryValueVersion;
        private static string keyNoahInstallationGuid = "NoahInstallationGuid";


        static NoahSettings()
        {
            // Settings

            // Constructor
            Settings = new SettingsCollection(SettingsFilePath, _mutexName);

            SettingsVersion = 4;

            _legacyValidationUncheckedDT = "";
            _notValidatedDataTypes = "";

            // Do the reading
            LoadSettings();
        }

        private static void UpdateSettings()
        {
            int iVersion;

            // Check if version key is a string (ProtocolVersion for version < 14 in HC) if so, remove it.
            if (Settings.KeyExists(keyVersion))
            {
                // A version stored as a string is replaced by the integer 0. The loop below then
                // starts at 0, where no step applies, and then runs every step from 1.
                string iVer = Settings[keyVersion] as string;
                if (iVer != null)
                {
                    if (l.log.IsDebugEnabled) l.log.DebugFormat("NoahSettings.UpdateSettings: Version type changed from string to int in NoahSettings.xml");
                    RemoveSetting(keyVersion);
                    SetSetting(keyVersion, (int)0);
                }
            }

            // Get settings version
            iVersion = 1;
            // With no version key, all steps from 1 run. A stored value that is neither a string
            // nor an int makes this cast throw.
            if (Settings.KeyExists(keyVersion))
                iVersion = (int)Settings[keyVersion];

            // Update from version
            for (int v = iVersion; v <= SettingsVersion; v++)
            {
                // The version is written after each pass. A stored version of 2 runs steps 2 and 3
                // and then writes 4. A stored 4 only rewrites 4.
                if (v == 1)
                {
                    // Remove this particular key
                    if (Settings.KeyExists(keyLegacyValidation))
                       Settings.Remove(keyLegacyValidation);

                    // Add new
                    Settings[keyLegacyValidationUncheckedDT] = "";

                    l.log.InfoFormat("NoahSettings.UpdateSettings: Key {0} removed", keyLegacyValidation);
                    l.log.InfoFormat("NoahSettings.UpdateSettings: Value of key {0} changed", keyLegacyValidationUncheckedDT);
                }
                // The property setter stores the value Base64-encoded and also updates the cached
                // field; step 3 then overwrites the stored value.
                if (v == 2)
                {
                    // Set validation of all known dt off
                    LegacyValidationUncheckedDT = DefaultLegacyValidationUncheckedDTVersion2;
                        l.log.InfoFormat("NoahSettings.UpdateSettings (2): Value of key {0} changed", keyLegacyValidationUncheckedDT);
                }
                if (v == 3)
                {
                    // Clear (set all dt should be validated when using for example ?legacy_test_data_validation=off)
                    // Used with HC version 2.2.2.1
                    Settings[keyLegacyValidationUncheckedDT] = "";
                    l.log.InfoFormat("NoahSettings.UpdateSettings: Value of key {0} changed", keyLegacyValidationUncheckedDT);
                }
                // Set new version
                if (l.log.IsDebugEnabled) l.log.DebugFormat("NoahSettings.UpdateSettings: Version updated to {0}", v);
                // SetSetting skips the write when the same value is already stored, and during
                // loading it defers the save.
                SetSetting(keyVersion, v);
            }
        }

        private static void LoadSettings()
        {
            // Set flag to stop multiple saves
            InLoadSettings = true;

            // Migration must run before the reads below, because they expect the key layout of the
            // current version.
            UpdateSettings();

            // A new GUID is made on every load but stored only when the key is missing. The first
            // run therefore fixes the installation GUID, and later runs read it back.
            _NoahInstallationGuid = (string)GetSetting(keyNoahInstallationGuid, Guid.NewGuid().ToString());
            // Defaults are encoded before GetSetting, so a missing key is stored in the same
            // Base64 form that is decoded here.
            _legacyValidationUncheckedDT = Util.Base64Decode((string)GetSetting(keyLegacyValidationUncheckedDT, Util.Base64Encode(DefaultLegacyValidationUncheckedDT)));
            _notValidatedDataTypes = Util.Base64Decode((string)GetSetting(keyNotValidatedDataTypes, Util.Base64Encode(DefaultNotValidatedDateTypes)));

            // Save all
            Settings.Save();

            // Clear flag
            InLoadSettings = false;
        }

        private static void RemoveSetting(String key)
        {
            if (Settings.KeyExists(key))
            {
                Settings.Remove(key);
                if (!InLoadSettings) Settings.Save();
            }
        }

        private static object GetSetting(String key, object defaultval)
        {
            if (Settings.KeyExists(key))
            {
                return Settings[key];
            }
            else
            {
                SetSetting(key, defaultval);
                return defaultval;
            }
        }

        private static void SetSetting(String key, object val)
        {
            // Writes only when Settings.KeyValueExists reports that the key and value are not
            // already present, which avoids saving unchanged data.
            if (!Settings.KeyValueExists<object>(key, val))
            {
                Settings[key] = val;
                if (!InLoadSettings) Settings.Save();
            }
        }

        // Noah installation GUID
        private static string _NoahInstallationGuid = "";
        public static string NoahInstallationGuid
        {
            get { return _NoahInstallationGuid; }
            set
            {
                _NoahInstallationGuid = value;
                SetSetting(keyNoahInstallationGuid, value);
            }

        }

    }


    public partial class NoahSettings
    {
        // Keys
        private const string keyLegacyValidation = "LV";
        private const string keyLegacyValidationUncheckedDT = "WSIDTB";
        private const string keyNotValidatedDataTypes = "WSIXDT";
        private const string keyUseCOMConverters = "UseCOMConverters";

        /// <summary>
        /// Comma-separated integer lists used when the keys are missing, in the form
        /// GetLegacyValidationUncheckedDT parses.
        /// </summary>
        public const string DefaultLegacyValidationUncheckedDT = "5,6,15,16";
        public const string DefaultLegacyValidationUncheckedDTVersion2 = "5,6,15,16";
        public const string DefaultNotValidatedDateTypes = "259,260,261,262,300,301,302";


        /// <summary>
        /// Highest version UpdateSettings migrates to; raising it requires a matching step in its
        /// loop.
        /// </summary>
        private static int SettingsVersion = 4;

        private static SettingsCollection Settings
        {
            get;
            set;
        }

        // Legacy Validation List for Datatypes, false return keeps 10 year validation
        private static string _legacyValidationUncheckedDT;
        public static string LegacyValidationUncheckedDT
        {
            get { return _legacyValidationUncheckedDT; }
            set
            {
                _legacyValidationUncheckedDT = value;
                // Stored Base64-encoded, while the field and the getter hold the plain text.
                SetSetting(keyLegacyValidationUncheckedDT, Util.Base64Encode(_legacyValidationUncheckedDT));
            }
            
        }

        private static string _notValidatedDataTypes;
        public static string NotValidatedDataTypes
        {
            get { return _notValidatedDataTypes; }
            set 
            { 
                _notValidatedDataTypes = value;
                SetSetting(keyNotValidatedDataTypes, Util.Base64Encode(_notValidatedDataTypes));
            }
        }

        public static List<int> GetLegacyValidationUncheckedDT()
        {
            var dt = new List<int>();

            String[] dtList = LegacyValidationUncheckedDT.Split(',');

            if (dtList == null || dtList.Length == 0) return dt;

            for (int i = 0; i < dtList.Length; i++)
            {
                // Empty entries are skipped, and unparsable ones are reported and dropped. For
                // example, "5,,x,16" yields [5, 16].
                if (dtList[i].Length == 0) continue;
                    int v;
                    if (int.TryParse(dtList[i], out v))
                        dt.Add(v);
                    else
                    {
                        if (l.log.IsDebugEnabled) l.log.DebugFormat("NoahSettings.LegacyValidationUncheckedDTList: ");
                        l.log.ErrorFormat("NoahSettings.LegacyValidationUncheckedDTList:: Illegal input {0}", dtList[i]);
                    }
            }
            return dt;
        }


        // Must be ?UseCOMConverters=false if the application needs run in a more secure environment = UserData not accessible
        public static bool UseCOMConverters
        {
            get
            {
                // Read from the collection on every call rather than cached. A missing key means
                // true, and a stored value that is not a bool makes the cast throw.
                if (Settings.KeyExists(keyUseCOMConverters))
                    return (bool)Settings[keyUseCOMConverters];
                else
                    return true;
            }
        }



    }

}
