using System.Collections.Generic;
using System.Linq;

namespace GothicQuestVerwaltung.Helper
{
    /// <summary>
    /// The argument scopes of a function call in call order. A name may be given more than once.
    /// </summary>
    public class FunctionParameterSettings
    {
        private readonly List<KeyValuePair<string, Dictionary<string, object>>> _params = new List<KeyValuePair<string, Dictionary<string, object>>>();

        public FunctionParameterSettings Add(string inName, Dictionary<string, object> inValue)
        {
            _params.Add(new KeyValuePair<string, Dictionary<string, object>>(inName, inValue));
            return this;
        }

        /// <summary>
        /// The first argument with this name, else the argument at this position, else null.
        /// </summary>
        public Dictionary<string, object> this[string inName, int inPosition]
        {
            get { return this[inName] ?? (inPosition < _params.Count ? _params[inPosition].Value : null); }
        }

        public Dictionary<string, object> this[string inName]
        {
            get { return _params.FirstOrDefault(inItem => inItem.Key == inName).Value; }
        }
    }
}
