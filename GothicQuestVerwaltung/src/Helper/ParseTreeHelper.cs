/*
 * Extension helpers that search an ANTLR Daedalus parse tree and classify its instance and
 * function definitions. Everything rests on two depth-first, pre-order walkers. FindTreeElement
 * returns the first non-null value its searcher produces. FindTreeElements yields the nodes for
 * which the searcher says true, and a null answer also stops descent into that subtree. The
 * classifiers for NPCs, dialogs and day routines combine these walks with text prefixes of nodes
 * and with values read from assignment statements.
 */
using Antlr4.Runtime.Tree;
using System;
using System.Collections.Generic;
using System.Linq;

namespace GothicQuestVerwaltung.Helper
{
    public static class ParseTreeHelper
    {
        /// <summary>
        /// Collects every instance definition under the given node, nested ones included, because
        /// the searcher never prunes.
        /// </summary>
        public static List<DaedalusParser.InstanceDefContext> TryGetInstances(this IParseTree inTreeElement)
        {
            IEnumerable<IParseTree> instances = ParseTreeHelper.FindTreeElements(inItem =>
            {
                if (inItem is DaedalusParser.InstanceDefContext)
                {
                    return true;
                }
                return false;
            }, inTreeElement);

            return instances.Cast<DaedalusParser.InstanceDefContext>().ToList();
        }
        /// <summary>
        /// Same walk as TryGetInstances, collecting every function definition in the subtree.
        /// </summary>
        public static List<DaedalusParser.FunctionDefContext> TryGetFunctions(this IParseTree inTreeElement)
        {
            IEnumerable<IParseTree> functions = ParseTreeHelper.FindTreeElements(inItem =>
            {
                if (inItem is DaedalusParser.FunctionDefContext)
                {
                    return true;
                }
                return false;
            }, inTreeElement);

            return functions.Cast<DaedalusParser.FunctionDefContext>().ToList();
        }

        /// <summary>
        /// Matches are judged by lowercased node text, which ANTLR GetText builds from the tokens
        /// without whitespace, so "npctype = X;" is tested as "npctype=x;". A function definition
        /// node never matches itself, but FindTreeElement still searches its children.
        /// </summary>
        public static bool IsInstanceNPC(this DaedalusParser.InstanceDefContext inTreeElement)
        {
            IParseTree NPCType = FindTreeElement(inItem =>
            {
                if (inItem is DaedalusParser.FunctionDefContext)
                {
                    return null;
                }
                if (inItem.GetText().ToLower().StartsWith("npctype"))
                {
                    return inItem;
                }
                return null;
            }, inTreeElement);
            // Without an npctype node, the instance still counts as an NPC when some node starts
            // with "name" and no node starts with "mainflag" or "damagetotal".
            if (NPCType == null)
            {
                return FindTreeElement(inItem =>
                {
                    if (inItem is DaedalusParser.FunctionDefContext)
                    {
                        return null;
                    }

                    if (inItem.GetText().ToLower().StartsWith("name"))
                    {
                        return inItem;
                    }
                    return null;
                }, inTreeElement) != null
                &&
                FindTreeElement(inItem =>
                {
                    if (inItem is DaedalusParser.FunctionDefContext)
                    {
                        return null;
                    }
                    if (inItem.GetText().ToLower().StartsWith("mainflag"))
                    {
                        return inItem;
                    }
                    return null;
                }, inTreeElement) == null
                &&
                   FindTreeElement(inItem =>
                   {
                       if (inItem is DaedalusParser.FunctionDefContext)
                       {
                           return null;
                       }
                       if (inItem.GetText().ToLower().StartsWith("damagetotal"))
                       {
                           return inItem;
                       }
                       return null;
                   }, inTreeElement) == null;
            }
            return NPCType != null;
        }

        /// <summary>
        /// Statements inside nested function definitions are pruned because the searcher returns
        /// null there. The instance is a dialog only if both the "nr" and the "information"
        /// assignments exist with non-empty values.
        /// </summary>
        public static bool IsInstanceDialog(this DaedalusParser.InstanceDefContext inTreeElement)
        {
            List<DaedalusParser.StatementContext> subList = FindTreeElements(inItem =>
            {
                if (inItem is DaedalusParser.FunctionDefContext)
                {
                    return null;
                }
                if (inItem is DaedalusParser.StatementContext)
                {
                    return true;
                }
                return false;
            }, inTreeElement).Cast<DaedalusParser.StatementContext>().ToList();

            if (string.IsNullOrEmpty(subList.GetValueForContext("nr")))
            {
                return false;
            }
            if (string.IsNullOrEmpty(subList.GetValueForContext("information")))
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// Every statement in the function, nested ones included, must have a first name node that
        /// starts with the case-sensitive prefix "TA_". A statement without a name node yields ""
        /// and fails. A function with no statements counts as a routine, because All is true on an
        /// empty list.
        /// </summary>
        public static bool IsDayRoutine(this DaedalusParser.FunctionDefContext inTreeElement)
        {
            List<DaedalusParser.StatementContext> subList = FindTreeElements(inItem =>
            {
                if (inItem is DaedalusParser.StatementContext)
                {
                    return true;
                }
                return false;
            }, inTreeElement).Cast<DaedalusParser.StatementContext>().ToList();

            if (subList.All(inItem => inItem.GetName().StartsWith("TA_") == true))
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Returns the text of the first NameNodeContext in pre-order, or an empty string when the
        /// subtree has none.
        /// </summary>
        public static string GetName(this IParseTree inTreeElement)
        {
            return ParseTreeHelper.FindTreeElement(inItem =>
            {
                if (inItem is DaedalusParser.NameNodeContext)
                {
                    return inItem;
                }
                return null;
            }, inTreeElement)?.GetText() ?? "";
        }

        /// <summary>
        /// Checks the statements in list order and returns the first non-null value, so with
        /// duplicate assignments the earliest wins. Returns null if no statement assigns the
        /// variable.
        /// </summary>
        public static string GetValueForContext(this List<DaedalusParser.StatementContext> inTreeElement, string inVarName)
        {
            foreach (DaedalusParser.StatementContext context in inTreeElement)
            {
                string tmpValue = context.GetValueForContext(inVarName);
                if (tmpValue != null)
                {
                    return tmpValue;
                }
            }
            return null;
        }
        /// <summary>
        /// The left side must equal inVarName exactly, case included. The searcher returns the
        /// expression block rather than the statement, so the result is the text of the assigned
        /// expression, for example "5" when asking for "nr" in an assignment of 5 to nr.
        /// </summary>
        public static string GetValueForContext(this DaedalusParser.StatementContext inTreeElement, string inVarName)
        {
            IParseTree tmpValueNode = FindTreeElement(inItem =>
            {
                var castStatement = inItem as DaedalusParser.StatementContext;
                var castAssignment = castStatement?.assignment();
                if (castAssignment?.complexReferenceLeftSide()?.GetText() == inVarName)
                {
                    return castAssignment.expressionBlock();
                }
                return null;
            }, inTreeElement);

            return tmpValueNode?.GetText();
        }

        /// <summary>
        /// Lazily yields the instance's statements in source order, skipping those inside nested
        /// function definitions.
        /// </summary>
        public static IEnumerable<DaedalusParser.StatementContext> GetAllInstancePublicFields(this DaedalusParser.InstanceDefContext inTreeElement)
        {
            var tmpResult = FindTreeElements(inItem =>
            {
                if (inItem is DaedalusParser.FunctionDefContext)
                {
                    return null;
                }
                if (inItem is DaedalusParser.StatementContext)
                {
                    return true;
                }
                return false;
            }, inTreeElement);

            foreach (IParseTree parseTree in tmpResult)
            {
                if (parseTree is DaedalusParser.StatementContext context)
                {
                    yield return context;
                }
            }
        }

        /// <summary>
        /// Pre-order depth-first search. The searcher may return any node, not only the one it was
        /// given, and the first non-null result ends the whole search. A null parent returns null.
        /// </summary>
        public static IParseTree FindTreeElement(Func<IParseTree, IParseTree> inSearcher, IParseTree inParent)
        {
            if (inParent == null)
            {
                return inParent;
            }

            IParseTree searchResult = inSearcher(inParent);
            if (searchResult != null)
            {
                return searchResult;
            }

            for (int tmpI = 0; tmpI < inParent.ChildCount; tmpI++)
            {
                IParseTree tmpChild = inParent.GetChild(tmpI);
                searchResult = FindTreeElement(inSearcher, tmpChild);
                if (searchResult != null)
                {
                    return searchResult;
                }
            }

            return null;
        }
        /// <summary>
        /// The searcher has three answers: true yields the node and descends, false only descends,
        /// and null skips the node and its whole subtree. Results are produced lazily, so the tree
        /// is walked only as far as the caller enumerates.
        /// </summary>
        public static IEnumerable<IParseTree> FindTreeElements(Func<IParseTree, bool?> inSearcher, IParseTree inParent)
        {
            if (inParent == null)
            {
                yield break;
            }

            var tmpUseElement = inSearcher(inParent);
            if (tmpUseElement != null)
            {
                if (tmpUseElement == true)
                {
                    yield return inParent;
                }

                for (int tmpI = 0; tmpI < inParent.ChildCount; tmpI++)
                {
                    IParseTree tmpChild = inParent.GetChild(tmpI);
                    IEnumerable<IParseTree> tmpResult = FindTreeElements(inSearcher, tmpChild);
                    if (tmpResult != null)
                    {
                        foreach (IParseTree tmpData in tmpResult)
                        {
                            yield return tmpData;
                        }
                    }
                }
                
            }
        }
    }
}
