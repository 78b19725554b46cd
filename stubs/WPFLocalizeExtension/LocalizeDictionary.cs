// Stand-in for WPFLocalizeExtension's LocalizeDictionary (the package is not served by any registry here):
// only the members the code base calls, without WPF. It holds the culture that texts are looked up in.
using System.Globalization;

namespace WPFLocalizeExtension.Engine
{
    public class LocalizeDictionary
    {
        public static LocalizeDictionary Instance { get; } = new LocalizeDictionary();

        public CultureInfo Culture { get; set; } = CultureInfo.CurrentUICulture;
    }
}
