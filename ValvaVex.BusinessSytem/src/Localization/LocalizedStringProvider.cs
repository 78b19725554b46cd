/*
 * Base for the locale providers. A derived constructor calls LoadLabelsFromJson with a locale
 * name, which fills _labels from JSON resources embedded in this assembly. GetLocalizedString then
 * answers lookups from that dictionary. Entries from the locale-specific file go in first, and the
 * general-language file only supplies keys the first one lacked.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using Newtonsoft.Json;

namespace ValvaVex.BusinessSytem.Localization
{
    public abstract class LocalizedStringProvider : IStringProvider
    {
        /// <summary>
        /// Stays null until LoadLabelsFromJson runs, so a lookup before that throws
        /// NullReferenceException. Keys compare with exact case.
        /// </summary>
        protected Dictionary<string, string> _labels;

        /// <summary>
        /// Returns the stored text for an exact-case key match and an empty string otherwise, so a
        /// missing key and an empty translation look the same. A key stored with a JSON null value
        /// returns null.
        /// </summary>
        public string GetLocalizedString(string Label)
        {
            if (_labels.Keys.Contains(Label))
            {
                return _labels[Label];
            }
            else
            {
                return "";
            }
        }

        /// <summary>
        /// Reads "&lt;assembly&gt;.Translations.&lt;localeDirectory&gt;.brivavik.json" and then the
        /// general-language file named by the part before the underscore. For example, "en_GB"
        /// reads "...Translations.en_GB.brivavik.json" and then "...Translations.en.brivavik.json".
        /// </summary>
        protected void LoadLabelsFromJson(string localeDirectory)
        {
            try
            {
                Assembly assembly = typeof(LocalizedStringProvider).Assembly;
                string assemblyName = assembly.GetName().Name;

                // Split always yields at least one part. For "en_GB" this gives "en", and a name
                // with no underscore gives the whole name lower-cased. For "_x" it gives an empty
                // string, which skips the second file.
                string languageCode = localeDirectory
                    .Split('_')
                    .FirstOrDefault()?
                    .ToLowerInvariant();

                string localeResource = $"{assemblyName}.Translations.{localeDirectory}.brivavik.json";
                string baseResource = null;

                var resourceNamesToTry = new List<string>
                {
                    localeResource
                };

                if (!string.IsNullOrEmpty(languageCode))
                {
                    baseResource = $"{assemblyName}.Translations.{languageCode}.brivavik.json";
                    resourceNamesToTry.Add(baseResource);
                }

                // Replaces any dictionary assigned earlier, so each call starts empty and keeps no
                // labels from a previous call.
                _labels = new Dictionary<string, string>();

                foreach (string resourceName in resourceNamesToTry)
                {
                    using (Stream stream = assembly.GetManifestResourceStream(resourceName))
                    {
                        if (stream == null)
                        {
                            // Skips a resource that is not found and moves on to the next one, so
                            // a missing locale-specific file still lets the general-language file
                            // be read.
                            continue;
                        }

                        using (StreamReader reader = new StreamReader(stream))
                        {
                            var jsonLabels = JsonConvert.DeserializeObject<Dictionary<string, string>>(reader.ReadToEnd());

                            if (jsonLabels != null)
                            {
                                foreach (var kvp in jsonLabels)
                                {
                                    // The first file wins, so a key already taken from the locale
                                    // file keeps that value. If both names are the same (locale
                                    // "en"), the file is read twice and the second pass adds
                                    // nothing.
                                    if (!_labels.ContainsKey(kvp.Key))
                                    {
                                        _labels.Add(kvp.Key, kvp.Value);
                                    }
                                }
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // Wraps any failure, such as malformed JSON, so the derived constructor throws and
                // no provider object is produced.
                throw new InvalidOperationException($"Failed to load labels from embedded resource for locale: {localeDirectory}", ex);
            }
        }

        protected LocalizedStringProvider()
        {
        }
    }
}
