// Stand-in for WPFLocalizeExtension's LocTextExtension (the package is not served by any registry here):
// only the members the code base calls, without WPF. It resolves a key "[Assembly:]Dictionary:Key" from
// the .resources dictionary of that assembly (the entry assembly when none is named) in
// LocalizeDictionary.Instance.Culture.
using System.IO;
using System.Linq;
using System.Reflection;
using System.Resources;
using WPFLocalizeExtension.Engine;

namespace WPFLocalizeExtension.Extensions
{
    public class LocTextExtension
    {
        private const string ResourcesExtension = ".resources";

        public string ResourceIdentifierKey { get; set; }

        /// <summary>
        /// Returns false, with a null value, when the assembly, the dictionary or the key is not found.
        /// </summary>
        public bool ResolveLocalizedValue(out string resolvedValue)
        {
            resolvedValue = null;
            string[] parts = (ResourceIdentifierKey ?? "").Split(':');
            if (parts.Length < 2 || parts.Length > 3) return false;

            Assembly assembly;
            try
            {
                assembly = parts.Length == 3 ? Assembly.Load(parts[0]) : Assembly.GetEntryAssembly();
            }
            catch (IOException)
            {
                return false;
            }
            if (assembly == null) return false;

            string dictionary = parts[parts.Length - 2];
            string baseName = assembly.GetManifestResourceNames()
                .Where(n => n.EndsWith(ResourcesExtension))
                .Select(n => n.Substring(0, n.Length - ResourcesExtension.Length))
                .FirstOrDefault(n => n == dictionary || n.EndsWith("." + dictionary));
            if (baseName == null) return false;

            resolvedValue = new ResourceManager(baseName, assembly).GetString(parts[parts.Length - 1], LocalizeDictionary.Instance.Culture);
            return resolvedValue != null;
        }
    }
}
