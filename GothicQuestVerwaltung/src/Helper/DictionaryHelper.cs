using System.Collections.Generic;
using GothicQuestVerwaltung.Model;

namespace GothicQuestVerwaltung.Helper
{
    public static class DictionaryHelper
    {
        /// <summary>
        /// The value under the key as T, or null when it is missing or of another type.
        /// </summary>
        public static T GetOrCreateFromDictStruct<T>(this Dictionary<string, object> inData, string inKey) where T : class
        {
            inData.TryGetValue(inKey, out var tmpValue);
            return tmpValue as T;
        }

        /// <summary>
        /// Stores the value as a Definition of the given type under the lower-cased key.
        /// </summary>
        public static void SetData(this Dictionary<string, object> inData, string inKey, string inValue, DefinitionEnum inType)
        {
            inData[inKey.ToLower()] = new Definition(inValue, inType);
        }
    }
}
