/*
 * Provider whose constructor loads labels from the embedded "es_ES" JSON, falling back to the "es"
 * file.
 */
using System.Collections.Generic;

namespace ValvaVex.BusinessSytem.Localization
{
    public class SPStringProvider : LocalizedStringProvider
    {
        public SPStringProvider()
        {
            _labels = new Dictionary<string, string>();
            LoadLabelsFromJson("es_ES");
        }
    }
}
