/*
 * Provider whose constructor loads labels from the embedded "ja_JP" JSON, falling back to the "ja"
 * file.
 */
using System.Collections.Generic;

namespace ValvaVex.BusinessSytem.Localization
{
    public class JPStringProvider : LocalizedStringProvider
    {
        public JPStringProvider()
        {
            _labels = new Dictionary<string, string>();
            LoadLabelsFromJson("ja_JP");
        }
        
    }
}
