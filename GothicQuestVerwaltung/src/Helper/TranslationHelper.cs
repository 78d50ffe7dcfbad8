/*
 * Provides one shared instance that turns lowercase data keys into German column labels. Lookup
 * ignores the case of the input and returns the input unchanged when no label exists.
 */
using System.Collections.Generic;

namespace GothicQuestVerwaltung.Helper
{
    public class TranslationHelper
    {
        private static TranslationHelper _instance;

        public static TranslationHelper Instance()
        {
            if (_instance == null)
            {
                _instance = new TranslationHelper();
            }
            return _instance;
        }

        /// <summary>
        /// Keys must be lowercase because Translate lowercases its input before the lookup.
        /// </summary>
        Dictionary<string, string> German = new Dictionary<string, string>()
        {
            {"id","Id" },
            {"name","Name" },
            {"description","Beschreibung" },
            {"value","Wert" },
            {"text[0]","Text 0" },
            {"text[1]","Text 1" },
            {"text[2]","Text 2" },
            {"text[3]","Text 3" },
            {"text[4]","Text 4" },
            {"text[5]","Text 5" },

            {"prot_edge","Klingenschutz" },
            {"prot_blunt","Hammerschutz" },
            {"prot_point","Pfeilschutz" },
            {"prot_fire","Feuerschutz" },
            {"prot_magic","Magieschutz" },
        };


        /// <summary>
        /// The private constructor forces callers to go through Instance().
        /// </summary>
        private TranslationHelper() { }

        public string Translate(string inBase)
        {
            // Null or empty input yields an empty label.
            if (string.IsNullOrEmpty(inBase))
            {
                return "";
            }
            string tmpResult;
            // For example, "Prot_Fire" finds "Feuerschutz", while an unknown key such as
            // "prot_other" is returned exactly as passed.
            if (German.TryGetValue(inBase.ToLower(), out tmpResult))
            {
                return tmpResult;
            }
            return inBase;
        }
    }
}
