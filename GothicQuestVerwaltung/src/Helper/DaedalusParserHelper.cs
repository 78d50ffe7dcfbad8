/*
 * Extension lookups on a parsed function definition: the first statement-block child, or null when
 * the node has no children, and the parameter list, with a new empty context returned when none
 * was parsed so callers can use it without a null check.
 */
using System.Linq;

namespace GothicQuestVerwaltung.Helper
{
    public static class DaedalusParserHelper
    {
        public static DaedalusParser.StatementBlockContext StatementBlock(this DaedalusParser.FunctionDefContext inFunction)
        {
            if(inFunction.children == null)
            {
                return null;
            }
            return inFunction.children.FirstOrDefault(inItem => inItem is DaedalusParser.StatementBlockContext) as DaedalusParser.StatementBlockContext;
        }
        public static DaedalusParser.ParameterListContext ParameterList(this DaedalusParser.FunctionDefContext inFunction)
        {
            if(inFunction.parameterList() == null)
            {
                return new DaedalusParser.ParameterListContext(null,0);
            }
            return inFunction.parameterList();
        }
    }
}
