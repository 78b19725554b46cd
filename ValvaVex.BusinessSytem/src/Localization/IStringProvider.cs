/*
 * Contract for looking up display text by a label key.
 */
namespace ValvaVex.BusinessSytem.Localization
{
    public interface IStringProvider
    {
        string GetLocalizedString(string Label);
    }
}
