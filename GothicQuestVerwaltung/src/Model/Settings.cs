/*
 * Provides a single settings object, loaded lazily from the stored records through DataCollection
 * and cached in a static field. The DataField properties are the persisted values. If no record
 * exists, a new unsaved instance is returned instead. Validator settings are loaded separately the
 * first time ValidationList is read.
 */
using System.Collections.Generic;
using System.Linq;
using DataAccess;

namespace GothicQuestVerwaltung.Model
{
    [DataClass("Setting")]
    public class Settings : DataObject
    {
        private static Settings _instance;
        public Settings()
        {
        }

        public static Settings Instance()
        {
            // The load runs only while the cache is empty, so later changes to the store are not
            // seen until the process restarts.
            if (_instance == null)
            {
                var details = new DataCollection<Settings>();
                {
                    // When several setting records exist, only the first one is used.
                    if (details.Count > 0)
                        _instance = details.First();
                    else
                    {
                        // This default object has all paths null and Autoload false, and nothing
                        // here writes it back to the store.
                        _instance = new Settings();
                    }
                }
            }
            return _instance;
        }

        [DataField]
        public string GothicPath { get; set; }

        [DataField]
        public string SpeechExportPath { get; set; }

        [DataField]
        public string GothicItemPath { get; set; }

        [DataField]
        public string DefaultDeadalusEditor { get; set; }

        [DataField]
        public bool Autoload { get; set; }

        private List<ValidatorSettings> _validationList;

        /// <summary>
        /// The stored validator settings, read on first use.
        /// </summary>
        public List<ValidatorSettings> ValidationList => _validationList ?? (_validationList = new DataCollection<ValidatorSettings>());
    }
}
