/*
 * Exposes every user-facing text as a static property backed by one lazily created instance that
 * holds a string provider chosen from the UI culture. The first read of any property builds that
 * instance under a lock. This runs RefreshLocale on the reading thread, which picks one of the
 * four derived providers and falls back to the US one. Each property then asks the current
 * provider for a fixed key and returns its text, or an empty string when the key is absent.
 * Nothing is cached per property, so after the caller changes CurrentUICulture and calls
 * ReloadLocale, the next read returns text from the newly chosen provider.
 */
using System.Threading;
using ValvaVex.BusinessSytem.Localization;


namespace ValvaVex.BusinessSytem
{
    public class LocalizedStringTable
    {
        /// <summary>
        /// Stays null until the first read of Instance succeeds. Once set it is never cleared, so
        /// every later call shares this object.
        /// </summary>
        static volatile LocalizedStringTable _instance = null;
        static object _syncRoot = new object();

        /// <summary>
        /// Current provider read by every property. Only RefreshLocale replaces it, and it is never
        /// set back to null after the first load.
        /// </summary>
        IStringProvider _stringProvider;
        /// <summary>
        /// Creates the table lazily. Because the null check sits inside the lock, each property
        /// read takes the lock once before its dictionary lookup.
        /// </summary>
        static LocalizedStringTable Instance
        {
            get
            {
                // Taken on every access, not only the first, so concurrent first reads cannot
                // create two instances.
                lock (_syncRoot)
                {
                    if (_instance == null)
                    {
                        _instance = new LocalizedStringTable();
                    }
                }

	            return _instance;
            }
        }

        /// <summary>
        /// Private, so Instance is the only way to create the table. The locale is detected here,
        /// from the UI culture of whichever thread first reads Instance.
        /// </summary>
        LocalizedStringTable()
        {
            // If the chosen provider's constructor throws, the exception leaves this constructor
            // and _instance is never assigned. The next read of Instance then tries again from
            // scratch.
            RefreshLocale();
        }

        /// <summary>
        /// Chooses the provider by plain substring tests on the upper-cased culture name, not by
        /// parsing language and region. The tests are separate ifs, not else-ifs, so every matching
        /// test creates a provider and the last match wins. For "es-US" the US test matches first,
        /// and then the ES test replaces it with the Spanish provider.
        /// </summary>
        void RefreshLocale()
        {
            // Reads the calling thread's UI culture, so ReloadLocale only sees a new culture on a
            // thread whose CurrentUICulture was changed. The invariant culture has an empty name,
            // which matches no test.
            string Locale = Thread.CurrentThread.CurrentUICulture.Name;

            // "en-GB" upper-cases to "EN-GB" and matches here only. The test looks for the two
            // letters anywhere in the name, not only at the region position.
            if (Locale.ToUpper().Contains("GB"))
            {
                _stringProvider = new GBStringProvider();
            }
            
            // "en-US" matches here. A name that also matched the GB test ends on this provider or
            // a later one, since these tests are not exclusive.
            if (Locale.ToUpper().Contains("US"))
            {
                _stringProvider = new USStringProvider();
            }

            // Matches either part of the name, so "es-MX" (through its language) and "ca-ES"
            // (through its region) both select the Spanish provider, unless the Japanese test
            // below also matches.
            if (Locale.ToUpper().Contains("ES"))
            {
                _stringProvider = new SPStringProvider();
            }

            // Matches "ja-JP" by either part. As the last test, it overrides any earlier match.
            if (Locale.ToUpper().Contains("JP") || Locale.ToUpper().Contains("JA"))
            {
                _stringProvider = new JPStringProvider();
            }

            // Fires only when no provider has ever been assigned. On the first load a culture such
            // as "de-DE" gets the US provider. On a later refresh the field still holds the
            // earlier provider, so an unmatched culture keeps the language already in use.
            if(_stringProvider == null)
            {
                // By default, return English localization
                _stringProvider = new USStringProvider();
            }
        }

        /// <summary>
        /// Runs RefreshLocale again with the calling thread's UI culture, and each match constructs
        /// a new provider that re-reads its embedded JSON. If this is the first use of the table,
        /// Instance builds it first, so RefreshLocale runs twice and the files load twice. If a new
        /// provider fails to load, the exception leaves here and the field keeps the last provider
        /// that was successfully assigned.
        /// </summary>
        public static void ReloadLocale()
        {
            Instance.RefreshLocale();
        }


        /// <summary>
        /// Every property follows this pattern: it reads Instance under the lock, and the current
        /// provider looks up a fixed key. The result is that key's text, or an empty string when
        /// the key is in neither embedded file. The first such read anywhere builds the instance,
        /// so a label-loading failure surfaces as an InvalidOperationException from whichever
        /// property is read first.
        /// </summary>
        public static string GenericMessageBoxCaption   { get { return Instance._stringProvider.GetLocalizedString("GenericMessageBoxCaption"); } }
        public static string OfflineModeWarning         { get { return Instance._stringProvider.GetLocalizedString("OfflineModeWarning");       } }
        public static string ErrorSettingLocale         { get { return Instance._stringProvider.GetLocalizedString("ErrorSettingLocale");       } }

        public static string GetGenericErrorMessage(string error)
        {
            // Fills the {0} placeholder of the "GenericErrorMsgFormat" template with error. If the
            // template were "Error: {0}" and error were "timeout", the result would be "Error:
            // timeout". A null error formats as empty text, and a missing template gives an empty
            // result. A template using a placeholder index above {0} throws FormatException.
            return string.Format(Instance._stringProvider.GetLocalizedString("GenericErrorMsgFormat"), error);
        }

        /// <summary>
        /// The property name and the key are spelled differently. The lookup uses the key literal
        /// "UniqueInstanceAllowed", so renaming the property does not change which text is read.
        /// </summary>
        public static string UniqueInstaneAllowed                   { get { return Instance._stringProvider.GetLocalizedString("UniqueInstanceAllowed"); } }
        public static string ValvaVexSyncNotRunningNonAdmin        { get { return Instance._stringProvider.GetLocalizedString("ValvaVexSyncNotRunningNonAdmin"); } }
        public static string ValvaVexSyncNotRunningAdmin           { get { return Instance._stringProvider.GetLocalizedString("ValvaVexSyncNotRunningAdmin"); } }

        /// <summary>
        /// Looks up "ServiceNotRunningFormat" rather than the property name and returns that text
        /// as stored. Unlike GetGenericErrorMessage it does no formatting, so the caller fills any
        /// placeholders.
        /// </summary>
        public static string ServiceNotRunning                      { get { return Instance._stringProvider.GetLocalizedString("ServiceNotRunningFormat"); } }

        #region Patient selection page labels

        /// <summary>
        /// Keys in this region equal the property names, and lookups are exact and case-sensitive.
        /// With an "en-GB" UI culture, ZipCodeLabel comes from the en_GB file if that file has
        /// "ZipCodeLabel", otherwise from the en file, otherwise it is empty.
        /// </summary>
        public static string ZipCodeLabel                   { get { return Instance._stringProvider.GetLocalizedString("ZipCodeLabel");                }}
        public static string DobLabel                       { get { return Instance._stringProvider.GetLocalizedString("DobLabel");                    }}
        public static string Address1Label                  { get { return Instance._stringProvider.GetLocalizedString("Address1Label");               }}
        public static string Address2Label                  { get { return Instance._stringProvider.GetLocalizedString("Address2Label");               }}
        public static string EmailAddressLabel              { get { return Instance._stringProvider.GetLocalizedString("EmailAddressLabel");           }}
        public static string PhysicianLabel                 { get { return Instance._stringProvider.GetLocalizedString("PhysicianLabel");              }}
        public static string ReferralLabel                  { get { return Instance._stringProvider.GetLocalizedString("ReferralLabel");               }}
        public static string StateLabel                     { get { return Instance._stringProvider.GetLocalizedString("StateLabel");                  }}
        public static string CityLabel                      { get { return Instance._stringProvider.GetLocalizedString("CityLabel");                   }}
        public static string LicenseLabel                   { get { return Instance._stringProvider.GetLocalizedString("LicenseLabel");                }}
		public static string UpdateAvailableLabel           { get { return Instance._stringProvider.GetLocalizedString("UpdateAvailableLabel");        }}
        public static string LastSessionLabel               { get { return Instance._stringProvider.GetLocalizedString("LastSessionLabel");            }}
        public static string LastAudiogramLabel             { get { return Instance._stringProvider.GetLocalizedString("LastAudiogramLabel");          }}
        public static string PatientSummaryLabel            { get { return Instance._stringProvider.GetLocalizedString("PatientSummaryLabel");         }}
        public static string InstalledModulesLabel          { get { return Instance._stringProvider.GetLocalizedString("InstalledModulesLabel");       }}
        public static string EditPatientLabel               { get { return Instance._stringProvider.GetLocalizedString("EditPatientLabel");            }}
        public static string AllSessionsLabel               { get { return Instance._stringProvider.GetLocalizedString("AllSessionsLabel");            }}
        public static string CloseLabel                     { get { return Instance._stringProvider.GetLocalizedString("CloseLabel");                  }}


        #endregion

        #region Edit/Add Pat forms labels

        /// <summary>
        /// Renaming one of these properties is harmless. Changing a key literal, however, needs the
        /// same key in every embedded translation file, or that language shows empty text once the
        /// language-file fallback also misses.
        /// </summary>
        public static string FormPatientID                  { get { return Instance._stringProvider.GetLocalizedString("FormPatientID");               }}
        public static string FormFirstName                  { get { return Instance._stringProvider.GetLocalizedString("FormFirstName");               }}
        public static string FormLastName                   { get { return Instance._stringProvider.GetLocalizedString("FormLastName");                }}
        public static string FormMiddleInitial              { get { return Instance._stringProvider.GetLocalizedString("FormMiddleInitial");           }}
        public static string FormGender                     { get { return Instance._stringProvider.GetLocalizedString("FormGender");                  }}
        public static string FormSecondaryInsurance         { get { return Instance._stringProvider.GetLocalizedString("FormSecondaryInsurance");      }}
        public static string FormHomePhone                  { get { return Instance._stringProvider.GetLocalizedString("FormHomePhone");               }}
        public static string FormWorkPhone                  { get { return Instance._stringProvider.GetLocalizedString("FormWorkPhone");               }}
        public static string FormPrimaryInsurance           { get { return Instance._stringProvider.GetLocalizedString("FormPrimaryInsurance");        }}
        public static string FormExportData                 { get { return Instance._stringProvider.GetLocalizedString("FormExportData");              }}

        #endregion

        #region Settings form labels

        public static string LicenseInfoHeader              { get { return Instance._stringProvider.GetLocalizedString("LicenseInfoHeader");           }}
        /// <summary>
        /// Comes back as the raw stored text, so any placeholders are left for the caller to fill
        /// with string.Format.
        /// </summary>
        public static string NoahLicenseInfoFormat          { get { return Instance._stringProvider.GetLocalizedString("NoahLicenseInfoFormat");       }}
        public static string PatientInfoHeader              { get { return Instance._stringProvider.GetLocalizedString("PatientInfoHeader");           }}
        public static string DataSubmitting                 { get { return Instance._stringProvider.GetLocalizedString("DataSubmitting");              }}
        public static string ProxyCredentialsLabel          { get { return Instance._stringProvider.GetLocalizedString("ProxyCredentialsLabel");       }}
        public static string EnterCredentialsLabel          { get { return Instance._stringProvider.GetLocalizedString("EnterCredentialsLabel");       }}
        public static string UserLabel                      { get { return Instance._stringProvider.GetLocalizedString("UserLabel");                   }}
        public static string PwdLabel                       { get { return Instance._stringProvider.GetLocalizedString("PwdLabel");                    }}

        #endregion

        #region WebUpdate Message strigns

        /// <summary>
        /// The four lines are separate lookups, each taking the lock and reading the provider
        /// current at that moment. A ReloadLocale on another thread between reads can therefore
        /// yield lines from two languages.
        /// </summary>
        public static string WebUpdate_NewVersion_Line1     { get { return Instance._stringProvider.GetLocalizedString("WebUpdate_NewVersion_Line1");    }}
        public static string WebUpdate_NewVersion_Line2     { get { return Instance._stringProvider.GetLocalizedString("WebUpdate_NewVersion_Line2");    }}
        public static string WebUpdate_NewVersion_Line3     { get { return Instance._stringProvider.GetLocalizedString("WebUpdate_NewVersion_Line3");    }}
        public static string WebUpdate_NewVersion_Line4     { get { return Instance._stringProvider.GetLocalizedString("WebUpdate_NewVersion_Line4");    }}
        public static string WebUpdate_AdminRequired        { get { return Instance._stringProvider.GetLocalizedString("WebUpdate_AdminRequired");       }}
        public static string WebUpdate_RunNowBtn            { get { return Instance._stringProvider.GetLocalizedString("WebUpdate_RunNowBtn");           }}
        public static string WebUpdate_RemindMeAgainBtn     { get { return Instance._stringProvider.GetLocalizedString("WebUpdate_RemindMeAgainBtn");    }}
        public static string WebUpdate_ContactUsBtn         { get { return Instance._stringProvider.GetLocalizedString("WebUpdate_ContactUsBtn");        }}

        #endregion


        #region Messages for patient selection page

        /// <summary>
        /// A JSON entry with a null value makes these getters return null rather than empty text,
        /// since the provider hands back whatever value is stored.
        /// </summary>
        public static string Msg_MoreRecentInformation      { get { return Instance._stringProvider.GetLocalizedString("Msg_MoreRecentInformation");    }}
        /// <summary>
        /// Returned unformatted, so the caller supplies any values.
        /// </summary>
        public static string Msg_ErrorClosingBRIVAVIK_Format     { get { return Instance._stringProvider.GetLocalizedString("Msg_ErrorClosingBRIVAVIK_Format");   }}
        public static string Msg_DataNotSubmited            { get { return Instance._stringProvider.GetLocalizedString("Msg_DataNotSubmited");          }}
        public static string Msg_ModuleNotAvailable         { get { return Instance._stringProvider.GetLocalizedString("Msg_ModuleNotAvailable");       }}
        public static string Msg_ModuleNoOtherAvailable     { get { return Instance._stringProvider.GetLocalizedString("Msg_ModuleNoOtherAvailable");   }}
        public static string Msg_CantLaunchModule           { get { return Instance._stringProvider.GetLocalizedString("Msg_CantLaunchModule");         }}
        public static string Msg_CantLaunchModuleGeneric    { get { return Instance._stringProvider.GetLocalizedString("Msg_CantLaunchModuleGeneric");  }}
        public static string Msg_ModulesStillRunning        { get { return Instance._stringProvider.GetLocalizedString("Msg_ModulesStillRunning");      }}
        public static string Msg_ModulesStillRunning_Save   { get { return Instance._stringProvider.GetLocalizedString("Msg_ModulesStillRunning_Save"); }}
        public static string Msg_SclInvalid                 { get { return Instance._stringProvider.GetLocalizedString("Msg_SclInvalid");               }}
        public static string SvcNoahAnyServiceNotRunning    { get { return Instance._stringProvider.GetLocalizedString("SvcNoahAnyServiceNotRunning");  }}
        public static string Msg_ExportCompleted            { get { return Instance._stringProvider.GetLocalizedString("Msg_ExportCompleted");          }}
        public static string Msg_ExportError                { get { return Instance._stringProvider.GetLocalizedString("Msg_ExportError");              }}
        /// <summary>
        /// The key is spelled "SelectOutpuPathLabel", and the JSON files must use that exact
        /// spelling. Correcting only one side leaves the label empty.
        /// </summary>
        public static string SelectOutpuPathLabel           { get { return Instance._stringProvider.GetLocalizedString("SelectOutpuPathLabel");         }}
        public static string OfflineDataLabel               { get { return Instance._stringProvider.GetLocalizedString("OfflineDataLabel");             }}
        
        #endregion

        #region Messages for Edit forms

        public static string Save                           { get { return Instance._stringProvider.GetLocalizedString("Save");  } }
        /// <summary>
        /// Returns the stored text unformatted, so any placeholder is filled by the caller. A
        /// FormatException from a placeholder mismatch would arise in the caller's string.Format,
        /// not here.
        /// </summary>
        public static string MsgFieldIsRequiredFormat       { get { return Instance._stringProvider.GetLocalizedString("MsgFieldIsRequiredFormat"); } }
        public static string FormReference                  { get { return Instance._stringProvider.GetLocalizedString("FormReference"); } }
        public static string MsgFieldIsInvalidDateFormat    { get { return Instance._stringProvider.GetLocalizedString("MsgFieldIsInvalidDateFormat"); } }
        public static string MsgFieldIsInvalidDateRange     { get { return Instance._stringProvider.GetLocalizedString("MsgFieldIsInvalidDateRange"); } }
        public static string Msg_InvalidData                { get { return Instance._stringProvider.GetLocalizedString("Msg_InvalidData"); } }
        public static string Msg_FillInPatientData          { get { return Instance._stringProvider.GetLocalizedString("Msg_FillInPatientData"); } }
        public static string Msg_UnsavedData                { get { return Instance._stringProvider.GetLocalizedString("Msg_UnsavedData"); } }
        public static string Msg_SaveNotification           { get { return Instance._stringProvider.GetLocalizedString("Msg_SaveNotification"); } }
        public static string Msg_SaveOK                     { get { return Instance._stringProvider.GetLocalizedString("Msg_SaveOK"); } }
        public static string Msg_ParentCoNotSet             { get { return Instance._stringProvider.GetLocalizedString("Msg_ParentCoNotSet"); } }

        #endregion
		
		/// <summary>
		/// Sits outside any region but reads through the same singleton and returns empty text when
		/// the key is absent.
		/// </summary>
		public static string NoahMobileRequest { get { return Instance._stringProvider.GetLocalizedString("NoahMobileRequest"); } }

        #region Installer (WPF based)
        /// <summary>
        /// Installer texts share the singleton, so their language follows the UI culture of the
        /// thread that first read any property. After that it follows the last ReloadLocale whose
        /// culture matched a provider.
        /// </summary>
        public static string Installer_InstallationFinished           { get { return Instance._stringProvider.GetLocalizedString("Installer_InstallationFinished"); } }
        public static string Installer_InstallationFinishedWithErrors { get { return Instance._stringProvider.GetLocalizedString("Installer_InstallationFinishedWithErrors"); } }
        public static string Installer_Close                          { get { return Instance._stringProvider.GetLocalizedString("Installer_Close"); } }
        public static string Installer_Cancel                         { get { return Instance._stringProvider.GetLocalizedString("Installer_Cancel"); } }
        public static string Installer_Proceed                        { get { return Instance._stringProvider.GetLocalizedString("Installer_Proceed"); } }
        public static string Installer_Welcome1                       { get { return Instance._stringProvider.GetLocalizedString("Installer_Welcome1"); } }
        public static string Installer_Welcome2                       { get { return Instance._stringProvider.GetLocalizedString("Installer_Welcome2"); } }
        // Installer Column Headers
        public static string Installer_Status_Column                  { get { return Instance._stringProvider.GetLocalizedString("Installer_Status_Column"); } }
        public static string Installer_Component_Column               { get { return Instance._stringProvider.GetLocalizedString("Installer_Component_Column"); } }
        public static string Installer_Description_Column             { get { return Instance._stringProvider.GetLocalizedString("Installer_Description_Column"); } }
        public static string Installer_Error_Column                   { get { return Instance._stringProvider.GetLocalizedString("Installer_Error_Column"); } }
        /// <summary>
        /// The key literal is spelled "Installer_Error_Ocurred", which is the spelling the JSON
        /// files need.
        /// </summary>
        public static string Installer_Error_Ocurred                  { get { return Instance._stringProvider.GetLocalizedString("Installer_Error_Ocurred"); } }
        
        // Modules Migration Step
        public static string Installer_Status_Modules_Migration_Component  { get { return Instance._stringProvider.GetLocalizedString("Installer_Status_Modules_Migration_Component"); } }
        /// <summary>
        /// Nothing links a step's keys together, so adding a status means adding a getter here and
        /// the key to each embedded file.
        /// </summary>
        public static string Installer_Status_Modules_Migration_Migrating   { get { return Instance._stringProvider.GetLocalizedString("Installer_Status_Modules_Migration_Migrating"); } }
        public static string Installer_Status_Modules_Migration_Migrated    { get { return Instance._stringProvider.GetLocalizedString("Installer_Status_Modules_Migration_Migrated"); } }
        public static string Installer_Status_Modules_Migration_Aborted     { get { return Instance._stringProvider.GetLocalizedString("Installer_Status_Modules_Migration_Aborted"); } }

        // Noah 4 Uninstall step
        public static string Installer_Status_Noah4_Uninstall_Component     { get { return Instance._stringProvider.GetLocalizedString("Installer_Status_Noah4_Uninstall_Component"); } }
        public static string Installer_Status_Noah4_Uninstall_Uninstalling  { get { return Instance._stringProvider.GetLocalizedString("Installer_Status_Noah4_Uninstall_Uninstalling"); } }
        public static string Installer_Status_Noah4_Uninstall_Uninstalled   { get { return Instance._stringProvider.GetLocalizedString("Installer_Status_Noah4_Uninstall_Uninstalled"); } }
        public static string Installer_Status_Noah4_Uninstall_Aborted       { get { return Instance._stringProvider.GetLocalizedString("Installer_Status_Noah4_Uninstall_Aborted"); } }

        // Noah 4 upgrade/install steps
        public static string Installer_Status_Noah4_Upgrade_Component        { get { return Instance._stringProvider.GetLocalizedString("Installer_Status_Noah4_Upgrade_Component"); } }
        public static string Installer_Status_Noah4_Upgrade_Description      { get { return Instance._stringProvider.GetLocalizedString("Installer_Status_Noah4_Upgrade_Description"); } }
        /// <summary>
        /// Each getter does a full lookup, so code that refreshes many status texts pays for one
        /// lock and one dictionary read per text.
        /// </summary>
        public static string Installer_Status_Noah4_Install_Component        { get { return Instance._stringProvider.GetLocalizedString("Installer_Status_Noah4_Install_Component"); } }
        public static string Installer_Status_Noah4_Install_Installing       { get { return Instance._stringProvider.GetLocalizedString("Installer_Status_Noah4_Install_Installing"); } }
        public static string Installer_Status_Noah4_Install_Installed        { get { return Instance._stringProvider.GetLocalizedString("Installer_Status_Noah4_Install_Installed"); } }
        public static string Installer_Status_Noah4_Install_Aborted          { get { return Instance._stringProvider.GetLocalizedString("Installer_Status_Noah4_Install_Aborted"); } }
        public static string Installer_Status_Noah4_Install_Error            { get { return Instance._stringProvider.GetLocalizedString("Installer_Status_Noah4_Install_Error"); } }
        public static string Installer_Status_Noah4_Install_Timeout          { get { return Instance._stringProvider.GetLocalizedString("Installer_Status_Noah4_Install_Timeout"); } }
        public static string Installer_Status_Noah4_Install_AlreadyInstalled { get { return Instance._stringProvider.GetLocalizedString("Installer_Status_Noah4_Install_AlreadyInstalled"); } }
        // Noah 4 Packages related strings 
        public static string Installer_Status_Noah4_Pkg_Component         { get { return Instance._stringProvider.GetLocalizedString("Installer_Status_Noah4_Pkg_Component"); } }
        /// <summary>
        /// A missing key here shows as empty text rather than an error, because GetLocalizedString
        /// does not throw for an unknown key.
        /// </summary>
        public static string Installer_Status_Noah4_Pkg_Unzipping         { get { return Instance._stringProvider.GetLocalizedString("Installer_Status_Noah4_Pkg_Unzipping"); } }
        public static string Installer_Status_Noah4_Pkg_Unzipped          { get { return Instance._stringProvider.GetLocalizedString("Installer_Status_Noah4_Pkg_Unzipped"); } }
        public static string Installer_Status_Noah4_Pkg_Error             { get { return Instance._stringProvider.GetLocalizedString("Installer_Status_Noah4_Pkg_Error"); } }
        // Noah 4 basic modules related strings
        public static string Installer_Status_Noah4_BasicModules_Component  { get { return Instance._stringProvider.GetLocalizedString("Installer_Status_Noah4_BasicModules_Component"); } }
        public static string Installer_Status_Noah4_BasicModules_Installing { get { return Instance._stringProvider.GetLocalizedString("Installer_Status_Noah4_BasicModules_Installing"); } }
        public static string Installer_Status_Noah4_BasicModules_Installed  { get { return Instance._stringProvider.GetLocalizedString("Installer_Status_Noah4_BasicModules_Installed"); } }
        public static string Installer_Status_Noah4_BasicModules_Error      { get { return Instance._stringProvider.GetLocalizedString("Installer_Status_Noah4_BasicModules_Error"); } }
        public static string Installer_Status_Noah4_BasicModules_Timeout    { get { return Instance._stringProvider.GetLocalizedString("Installer_Status_Noah4_BasicModules_Timeout"); } }
        public static string Installer_Status_Noah4_BasicModules_Aborted    { get { return Instance._stringProvider.GetLocalizedString("Installer_Status_Noah4_BasicModules_Aborted"); } }

        
        // BRIVAVIK Install strings
        public static string Installer_Status_BRIVAVIK_Install_Component         { get { return Instance._stringProvider.GetLocalizedString("Installer_Status_BRIVAVIK_Install_Component"); } }
        /// <summary>
        /// With a Japanese UI culture these come from the ja_JP file and then the ja file. Keys
        /// absent from both stay empty rather than falling back to English.
        /// </summary>
        public static string Installer_Status_BRIVAVIK_Install_Installing        { get { return Instance._stringProvider.GetLocalizedString("Installer_Status_BRIVAVIK_Install_Installing"); } }
        public static string Installer_Status_BRIVAVIK_Install_Installed         { get { return Instance._stringProvider.GetLocalizedString("Installer_Status_BRIVAVIK_Install_Installed"); } }
        public static string Installer_Status_BRIVAVIK_Install_Aborted           { get { return Instance._stringProvider.GetLocalizedString("Installer_Status_BRIVAVIK_Install_Aborted"); } }

        // BRIVAVIK Uninstall strings
        public static string Installer_Status_BRIVAVIK_Uninstall_Component     { get { return Instance._stringProvider.GetLocalizedString("Installer_Status_BRIVAVIK_Uninstall_Component"); } }
        /// <summary>
        /// Keys are matched with exact case, so a JSON key that differs only in letter case is not
        /// found and the text comes back empty.
        /// </summary>
        public static string Installer_Status_BRIVAVIK_Uninstall_Uninstalling  { get { return Instance._stringProvider.GetLocalizedString("Installer_Status_BRIVAVIK_Uninstall_Uninstalling"); } }
        public static string Installer_Status_BRIVAVIK_Uninstall_Uninstalled   { get { return Instance._stringProvider.GetLocalizedString("Installer_Status_BRIVAVIK_Uninstall_Uninstalled"); } }
        public static string Installer_Status_BRIVAVIK_Uninstall_Aborted       { get { return Instance._stringProvider.GetLocalizedString("Installer_Status_BRIVAVIK_Uninstall_Aborted"); } }


        #endregion

    }
}
