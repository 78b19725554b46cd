/*
 * Provider whose constructor loads labels from the embedded "en_US" JSON, falling back to the "en"
 * file.
 */
using System.Collections.Generic;

namespace ValvaVex.BusinessSytem.Localization
{
    public class USStringProvider : LocalizedStringProvider
    {
        public USStringProvider()
        {
            _labels = new Dictionary<string, string>();
            LoadLabelsFromJson("en_US");
        }
    }
}
