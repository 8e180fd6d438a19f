// Stand-in for I2 Localization (I2.Loc.LocalizationManager): English only, the terms read from the data file Resources/Localization/English.txt ("term=text" lines).
using System.Collections.Generic;
using UnityEngine;

namespace I2.Loc
{
    public static class LocalizationManager
    {
        static Dictionary<string, string> _terms;

        public static string CurrentLanguage { get; set; } = "English";

        /// <summary>The term's English text, or null for a term the file lacks. The RTL and parameter options do nothing here.</summary>
        public static string GetTranslation(string Term, bool FixForRTL = true, int maxLineLengthForRTL = 0, bool ignoreRTLnumbers = true, bool applyParameters = false, GameObject localParametersRoot = null, string overrideLanguage = null)
        {
            if (_terms == null)
                _terms = load();
            string text;
            return _terms != null && Term != null && _terms.TryGetValue(Term, out text) ? text : null;
        }

        /// <summary>The stand-in holds no fonts or other assets: nothing to remove.</summary>
        public static void RemoveAssetFromSource(string name)
        {
        }

        // Null while the file is missing, so a later call tries again. One term a line, "term=text"; "\n" in the text stands for a line break.
        static Dictionary<string, string> load()
        {
            TextAsset file = Resources.Load<TextAsset>("Localization/English");
            if (file == null)
                return null;
            var terms = new Dictionary<string, string>();
            foreach (string line in file.text.Split('\n'))
            {
                int eq = line.IndexOf('=');
                if (eq > 0)
                    terms[line.Substring(0, eq)] = line.Substring(eq + 1).TrimEnd('\r').Replace("\\n", "\n");
            }
            return terms;
        }
    }
}
