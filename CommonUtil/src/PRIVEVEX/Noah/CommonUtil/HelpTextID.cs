namespace PRIVEVEX.Noah.CommonUtil
{
    /// <summary>
    /// Topic IDs of the Noah help file (Text.LoadHelpText shows topic (int)id). The topics of the
    /// help files are not in this repository; the default (0) is "no topic", for which HelpProvider
    /// offers no help.
    /// </summary>
    public enum HelpTextID
    {
    }
}
