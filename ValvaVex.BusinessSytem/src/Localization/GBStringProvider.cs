/*
 * Provider whose constructor loads labels from the embedded "en_GB" JSON, falling back to the "en"
 * file.
 */
using System.Collections.Generic;

namespace ValvaVex.BusinessSytem.Localization
{
    public class GBStringProvider : LocalizedStringProvider
    {
        public GBStringProvider()
        {
            _labels = new Dictionary<string, string>();
            LoadLabelsFromJson("en_GB");
        }
    }
}
