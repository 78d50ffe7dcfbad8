/*
 * Finds every loaded class that can be assigned to a given type by scanning all assemblies in the
 * current app domain. It then uses that scan to add a saved, active settings entry for each
 * IValidateData class that is not already in the supplied list.
 */
using GothicQuestVerwaltung.Interface;
using GothicQuestVerwaltung.Model;
using System;
using System.Collections.Generic;
using System.Linq;

namespace GothicQuestVerwaltung.Helper
{
    public static class AssemblyHelper
    {
        public static List<Type> GetAllTypes(Type inType)
        {
            return AppDomain.CurrentDomain.GetAssemblies().SelectMany(inItem =>
            {
                return inItem.GetTypes();
            }
            ).Where(inItem => inType.IsAssignableFrom(inItem) && inItem.IsClass).ToList();
        }


        public static void FillMissingValidatorSettings(List<ValidatorSettings> inValidatorSettings)
        {
            var tmpall = GetAllTypes(typeof(IValidateData));

            foreach (Type tmpType in tmpall)
            {
                // Entries are matched by the exact runtime type of their Instance, so a subclass
                // of a listed validator still gets its own entry.
                if (!inValidatorSettings.Any(inItem => inItem.Instance.GetType() == tmpType))
                {
                    var tmpSettings = new ValidatorSettings() { ClassName = tmpType.FullName, IsActive = true };
                    // The new entry is saved before the in-memory list receives it.
                    tmpSettings.Save();
                    inValidatorSettings.Add(tmpSettings);
                }
            }
        }
    }
}
