/*
 * Holds the RuntimeData passed at construction in a private field, and has no other members.
 */
using GothicQuestVerwaltung.Model;
using GothicQuestVerwaltung.Model.Runtime;

namespace GothicQuestVerwaltung.Model.Runtime
{
    public class GothicExe
    {
        private RuntimeData _data = null;

        public GothicExe(RuntimeData inRuntime)
        {
            _data = inRuntime;
        }
    }
}
