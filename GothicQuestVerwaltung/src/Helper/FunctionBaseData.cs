using System.Collections.Generic;
using System.Linq;

namespace GothicQuestVerwaltung.Helper
{
    /// <summary>
    /// Names the scopes, such as "self", that a function call hands on besides its parameters.
    /// </summary>
    public class FunctionBaseData
    {
        public FunctionBaseData(params string[] inAdditionalFunctionParams)
        {
            AdditionalFunctionParamsList = inAdditionalFunctionParams.ToList();
        }

        public List<string> AdditionalFunctionParamsList { get; }
    }
}
