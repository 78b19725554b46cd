using System;
using System.Resources;
using WPFLocalizeExtension.Engine;
using WPFLocalizeExtension.Extensions;
using System.Globalization;
using System.Reflection;
using System.IO;
using System.Windows.Forms;
using static log4net.l;

namespace PRIVEVEX.Noah.CommonUtil
{
    public static class Text
    {
        // Declare the reousrce string
        static private LocTextExtension _locText = new LocTextExtension();
        /// <summary>
        /// Keys are built as "Noah4LocaleResource:&lt;id&gt;", and error texts as
        /// "Noah4LocaleResource:ErrorMessagesRes:&lt;id&gt;".
        /// </summary>
        private static string ResourceName = "Noah4LocaleResource";
        static string ErrorMessagesRes = "ErrorMessagesRes";

        /// <summary>
        /// Takes and returns a Windows LCID, for example 1030 for da-DK. The previous LCID is
        /// returned so the caller can restore it later.
        /// </summary>
        public static int SetLanguage(int Language)
        {
            int OldLanguage = LocalizeDictionary.Instance.Culture.LCID;
            CultureInfo newCI = new CultureInfo(Language);
            //http://stackoverflow.com/questions/32390139/wpflocalizeextension-change-culture-not-working-on-all-components
            // what LocalizeDictionary.SetCultureCommand does!
            // LocalizationManager.UpdateDictionary(override) is also sufficient and suggested, but not compatible with old WPFLocalizeExtension!            
            LocalizeDictionary.Instance.Culture = newCI;
            return OldLanguage;
        }

        public static int GetLanguage()
        {
            return LocalizeDictionary.Instance.Culture.LCID;
        }

        /// <summary>
        /// Gets the specified resource.
        /// </summary>
        /// <param name="ResNameResID">Name of the resource.</param>
        /// <returns></returns>
        public static string Get(string ResNameResID)
        {
            try
            {
                // The one shared _locText is reused for every lookup, so concurrent calls from
                // several threads can overwrite each other's key.
                _locText.ResourceIdentifierKey = ResourceName + ":" + ResNameResID;
                string sResult;
                _locText.ResolveLocalizedValue(out sResult);
                // A missing resource that resolves to null throws here. It then lands in the catch
                // and returns an error text instead of the requested text.
                return sResult.Trim();
            }
            catch (Exception e)
            {
                int ErrorID = 0;
                string sTitel = "";
                string sMsg = "";
                // The fallback is reported as "<id>: <title> <key>. <message> ". It comes from the
                // ErrorLoadingText entry, or from the hard-coded fatal text if that entry is also
                // unusable.
                if (GetError2("ErrorLoadingText", out ErrorID, out sTitel, out sMsg))
                {
                    sTitel = sTitel + " " + ResNameResID;
                }
                else
                {
                    // Gets the hard-coded fatal error text, used when the ErrorLoadingText entry
                    // cannot be loaded either.
                    FatalError(ResNameResID, out ErrorID, out sTitel, out sMsg);
                }
                string ret = string.Format("{0}: {1}. {2} ", ErrorID, sTitel, sMsg);
                log.Error("Text.Get: Exception caught: " + e);
                log.Error("Text.Get: Error text returned: " + ret);
                return ret;
            }
        }

        /// <summary>
        /// Gets the error2.
        /// </summary>
        /// <param name="ResID">The res identifier.</param>
        /// <param name="ErrorID">The error identifier.</param>
        /// <param name="Titel">The titel.</param>
        /// <param name="Msg">The MSG.</param>
        /// <returns></returns>
        private static bool GetError2(string ResID, out int ErrorID, out string Titel, out string Msg)
        {
            // The out values are cleared first so that a false result still leaves them defined.
            ErrorID = 0;
            Titel = "";
            Msg = "";
            try
            {
                char[] splitter = new char[1];
                _locText.ResourceIdentifierKey = ResourceName + ":" + ErrorMessagesRes + ":" + ResID;
                string sResult;
                _locText.ResolveLocalizedValue(out sResult);
                sResult = sResult.TrimStart();

                string[] sMsgParts;
                splitter[0] = ' ';
                // An error text must read "<number> <title>|<message>", for example "1204 Cannot
                // open file|Check the path" giving ID 1204, a title and a message. Only the first
                // space and the first '|' split the text, so later ones stay in the message.
                sMsgParts = sResult.Split(splitter, 2);
                // A text with no space at all, even if it is just a number, is treated as a format
                // error.
                if (sMsgParts.Length < 2)
                {
                    log.ErrorFormat("Text.GetError: Format error in error text when loading {0}. Format error in text loaded", _locText.ResourceIdentifierKey);
                    return false;
                }
                // If the part before the space is not an integer, Convert throws, the catch
                // handles it and the method returns false.
                ErrorID = Convert.ToInt32(sMsgParts[0]);

                splitter[0] = '|';
                sMsgParts = sMsgParts[1].Split(splitter, 2);
                Titel = sMsgParts[0];
                Titel = Titel.Trim();
                // If the text has no '|', the title is the whole rest of the text and the message
                // stays empty.
                if (sMsgParts.Length > 1)
                {
                    Msg = sMsgParts[1];
                    Msg = Msg.Trim();
                }
                return true;
            }
            catch (Exception e)
            {
                log.Error("Text.GetError: Exception caught: " + e);
                return false;
            }
        }

        /// <summary>
        /// Fatals the error.
        /// </summary>
        /// <param name="ResName">Name of the resource.</param>
        /// <param name="ErrorID">The error identifier.</param>
        /// <param name="Titel">The titel.</param>
        /// <param name="Msg">The MSG.</param>
        private static void FatalError(string ResName, out int ErrorID, out string Titel, out string Msg)
        {
            // Hard-coded so that it still works when no resource can be loaded.
            ErrorID = 50125; // STR_ERROR_LOAD2 (Fatal error loading %s.) + CL_ERR_SYS_FAILURE
            Titel = "Fatal error loading " + ResName + ".";
            Msg = "Fatal eror occured when trying to load the error text message from the resource file. Please contact your system administrator";
            log.ErrorFormat("Text.Fatal: ErrorID {0}, Titel {1}, Msg {2}", ErrorID, Titel, Msg);
        }

        /// <summary>
        /// Gets the error.
        /// </summary>
        /// <param name="ResID">The resource identifier.</param>
        /// <param name="ErrorID">The error identifier.</param>
        /// <param name="Titel">The titel.</param>
        /// <param name="Msg">The MSG.</param>
        public static void GetError(string ResID, out int ErrorID, out string Titel, out string Msg)
        {
            string WhatResource = ErrorMessagesRes + ":" + ResID;
            // The fallback order is: the requested entry first, then the ErrorLoadingText entry
            // with the failing key appended to its title, then the hard-coded fatal text. The out
            // values always end up filled.
            if (!GetError2(ResID, out ErrorID, out Titel, out Msg))
            {
                if (!GetError2("ErrorLoadingText", out ErrorID, out Titel, out Msg))
                {
                    FatalError(WhatResource, out ErrorID, out Titel, out Msg);
                }
                else
                {
                    Titel = Titel + " " + WhatResource + ".";
                }
            }
        }

        /// <summary>
        /// Builds the file path to the help file that matches LocalizeDictionary.Culture.
        /// if exact match is not found then neutral culture is used.
        /// if netral culture is not found then english is used
        /// if english is not found then "" is returnd.
        /// </summary>
        /// <param name="applicationDir">Full path to where the help file is located..</param>
        /// <param name="fileName">Name of the file withoyt .chm</param>
        /// <returns>The help file</returns>
        private static string BuildHelpFileName(string applicationDir, string fileName = "NoahHelp")
        {
            //NoahHelp_en-US.chm
            string twoLetterISOLanguageName = LocalizeDictionary.Instance.Culture.TwoLetterISOLanguageName.ToLower(CultureInfo.InvariantCulture); //da
            // RegionInfo(LCID) throws for neutral cultures such as "da" and for the invariant
            // culture, which have no region.
            string twoLetterISORegionName = string.Empty;
            try
            {
                twoLetterISORegionName = new RegionInfo(LocalizeDictionary.Instance.Culture.LCID).TwoLetterISORegionName.ToUpper(CultureInfo.InvariantCulture); //US
            }
            catch (ArgumentException)
            {
                // no region, the neutral and English fallbacks below are used
            }

            string helpFileName = string.Format("{0}_{1}-{2}.chm",
                                    fileName,
                                    twoLetterISOLanguageName,
                                    twoLetterISORegionName);

            string helpFile = Path.Combine(applicationDir, "HelpFiles", helpFileName);
            // Candidates are tried in this order: NoahHelp_da-DK.chm, then NoahHelp_da.chm, then
            // NoahHelp_dk.chm for Danish only, then Noahhelp_en.chm, and an empty string if none
            // exists. The given fileName is not used for the English fallback.
            if (!File.Exists(helpFile))
            {
                // try the netral culture instead
                helpFileName = string.Format("{0}_{1}.chm",
                                     fileName,
                                     twoLetterISOLanguageName);
                helpFile = Path.Combine(applicationDir, "HelpFiles", helpFileName);
                if (!File.Exists(helpFile))
                {
                    // fallback to old style directory that identifies the language
                    if (twoLetterISOLanguageName == "da")
                    {
                        //the default language name for Danish is da. The old style help files use dk
                        twoLetterISOLanguageName = "dk";
                    }

                    helpFileName = string.Format("{0}_{1}.chm",
                                     fileName,
                                     twoLetterISOLanguageName);
                    helpFile = Path.Combine(applicationDir, "HelpFiles", helpFileName);
                    if (!File.Exists(helpFile))
                    {
                        // all else failes use english
                        helpFile = Path.Combine(applicationDir, "HelpFiles", "Noahhelp_en.chm");
                        if (!File.Exists(helpFile))
                        {
                            return string.Empty;
                        }
                    }
                }
            }
            return helpFile;
        }

        /// <summary>
        /// Shows the help text to the topic specified.
        /// Using the cultureinfo.currentUICulture to determin the help file to show
        /// </summary>
        /// <param name="ht">The help text identifier.</param>
        public static bool LoadHelpText(HelpTextID ht)
        {
            return LoadHelpText(ht, Path.GetDirectoryName((Assembly.GetEntryAssembly()).Location));
        }


        /// <summary>
        /// Shows the help text to the topic specified.
        /// Using the cultureinfo.currentUICulture to determin the help file to show
        /// </summary>
        /// <param name="ht">The help text identifier.</param>
        /// <param name="LocationToNoahInst">The location to the noah install directory.</param>
        public static bool LoadHelpText(HelpTextID ht, string LocationToNoahInst)
        {
            string helpPath = BuildHelpFileName(LocationToNoahInst, "NoahHelp");
            // An empty path from BuildHelpFileName is still passed to ShowHelp, and true is
            // returned regardless of what ShowHelp does. The topic is the numeric value of the
            // enum.
            Help.ShowHelp(null, helpPath, HelpNavigator.TopicId, ((int)ht).ToString());
            return true;
        }

        /// <summary>
        /// Shows the help text to the topic specified.
        /// Using the cultureinfo.currentUICulture to determin the help file to show.
        /// first look in "LocationToNoahInst\\CultureInfo.Currentculture.Name\\helpFileName then in LocationToNoahInst"
        /// </summary>
        /// <param name="ht">The help text identifier.</param>
        /// <param name="LocationToNoahInst">The location to the noah install directory.</param>
        /// <param name="helpFileName">The help file name.</param>
        public static bool LoadHelpText(HelpTextID ht, string LocationToNoahInst, string helpFileName)
        {
            string helpPath = Path.Combine(LocationToNoahInst, LocalizeDictionary.Instance.Culture.Name);
            helpPath = Path.Combine(helpPath, helpFileName);
            if (!File.Exists(helpPath))
            {
                // The second try is the install directory itself. There is no English fallback,
                // and false is returned without showing any help.
                helpPath = Path.Combine(LocationToNoahInst, helpFileName);
                if (!File.Exists(helpPath))
                {
                    return false;
                }
            }
            Help.ShowHelp(null, helpPath, HelpNavigator.TopicId, ((int)ht).ToString());
            return true;
        }
    }
}
