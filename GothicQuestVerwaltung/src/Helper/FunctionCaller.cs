/*
 * Interprets parsed Daedalus code by walking its parse tree: Create runs an instance body and
 * returns the fields it set, and CallFunction binds each parameter to a scope of its own before
 * running the function body. A scope is a dictionary of field name to value, and scopes are kept
 * by name, with Self as the scope for unprefixed names and for declarations. RunCodeBlock executes
 * statements in order and recurses into if branches whose condition is met.
 * FuncCallContextResolver evaluates calls, either handing the arguments to a registered core
 * function or recursing into CallFunction. Values are kept as source text rather than computed.
 */
using Antlr4.Runtime.Misc;
using Antlr4.Runtime.Tree;
using static DaedalusParser;
using GothicQuestVerwaltung.Model;
using System;
using System.Collections.Generic;
using System.Linq;

namespace GothicQuestVerwaltung.Helper
{
    public static partial class FunctionCaller
    {
        /// <summary>
        /// Name of the default scope; declarations and assignments without a scope prefix go there,
        /// and the other helpers pass an NPC's field dictionary under this name.
        /// </summary>
        public static string Self = "self";

        /// <summary>
        /// Runs the instance body against a new Self scope and returns that scope, so each field
        /// the body declares or assigns becomes a key, e.g. name = "X" gives name → "X" with the
        /// quotes kept, since values are source text; each call returns a new dictionary.
        /// </summary>
        public static Dictionary<string, object> Create(this InstanceDefContext inFunction, RuntimeData inRuntimeData)
        {
            // Local var stack for all function calls
            var tmpVarStorage = new Dictionary<string, object>();
            var tmpVarDictionary = new Dictionary<string, Dictionary<string, object>>();
            tmpVarDictionary.Add(Self, tmpVarStorage);
            // The type dictionary starts empty and only collects declared types.
            RunCodeBlock(inFunction.statementBlock(), inRuntimeData, tmpVarDictionary, new Dictionary<string, string>());

            return tmpVarStorage;
        }

        public static object CallFunction(this FunctionDefContext inFunction, RuntimeData inRuntimeData, FunctionBaseData inAdditionalParams, FunctionParameterSettings inParams)
        {
            // Each parameter becomes a scope of its own, named after it; no Self scope exists
            // until a parameter, an additional name or the first declaration creates one.
            var tmpVarDictionary = new Dictionary<string, Dictionary<string, object>>();
            var tmpTypeDict = new Dictionary<string, string>();
            var tmpParams = DaedalusParserHelper.ParameterList(inFunction);
            var tmpCounter = 0;
            foreach (var tmpParam in tmpParams.parameterDecl())
            {
                var tmpName = tmpParam.nameNode().GetText();
                var tmpTypeName = tmpParam.typeReference().GetText();

                // The argument is looked up by name and position through the
                // FunctionParameterSettings indexer; Dictionary.Add throws if two parameters share
                // a name.
                tmpVarDictionary.Add(tmpName, inParams[tmpName, tmpCounter]);
                tmpTypeDict.Add(tmpName, tmpTypeName);

                tmpCounter++;
            }

            if (inAdditionalParams != null)
            {
                // Additional names, such as self and other, are bound only when no parameter
                // already uses the name, which carries them through to nested calls.
                foreach (var tmpVar in inAdditionalParams.AdditionalFunctionParamsList)
                {
                    if (tmpVarDictionary.ContainsKey(tmpVar) == false)
                    {

                        tmpVarDictionary.Add(tmpVar, inParams[tmpVar]);
                    }
                }
            }
            var tmpStatement = DaedalusParserHelper.StatementBlock(inFunction);
            return RunCodeBlock(tmpStatement, inRuntimeData, tmpVarDictionary, tmpTypeDict, inAdditionalParams);

        }


        /// <summary>
        /// Runs the block's children in order and returns the first non-null value from a return
        /// statement, or null when the block ends without one or returns no value. A statement node
        /// without exactly one child throws, as does any statement other than a declaration,
        /// expression, assignment, constant or return.
        /// </summary>
        private static object RunCodeBlock(StatementBlockContext inBlockStatement, RuntimeData inRuntimeData, Dictionary<string, Dictionary<string, object>> inVarDictionary, Dictionary<string, string> inTypeDict, FunctionBaseData inFunctionBaseData = null)
        {
            if (inBlockStatement.ChildCount == 0)
            {
                return null;
            }

            foreach (var tmpBlockCodeElement in inBlockStatement.children)
            {
                if (tmpBlockCodeElement is IfBlockStatementContext tmpIfBlock)
                {
                    // Only the if blocks themselves are tested; else-if and else branches are
                    // never run, so code inside them has no effect on the scopes.
                    foreach (var tmpIfElement in tmpIfBlock.children)
                    {
                        if (tmpIfElement is IfBlockContext tmpIfCondition)
                        {
                            var tmpCondition = tmpIfCondition.ifCondition().expressionBlock().expression();
                            var tmpConditionMeet = false;

                            // Only children of the condition that are equality expressions are
                            // tested, and one match is enough; a condition without any counts as
                            // not met.
                            foreach (var tmpExpressionElement in tmpCondition.children)
                            {
                                if (tmpExpressionElement is EqExpressionContext tmpEqExpression)
                                {
                                    var tmpCompareTwoSides = tmpEqExpression.expression();
                                    //Always only two elements
                                    var tmpLeftExpr = GetActualValueForExpression(inVarDictionary, tmpCompareTwoSides[0]);
                                    var tmpRightExpr = GetActualValueForExpression(inVarDictionary, tmpCompareTwoSides[1]);
                                    var tmpOperator = tmpEqExpression.eqOperator();
                                    // Both sides are compared as text after scope values are
                                    // resolved, e.g. a parameter scope holding "" → "5" makes x ==
                                    // 5 true; any operator other than "==" never meets the
                                    // condition.
                                    if (tmpOperator.GetText() == "==" && tmpLeftExpr?.ToString() == tmpRightExpr?.ToString())
                                    {
                                        tmpConditionMeet = true;
                                    }
                                    // Go on otherwise
                                }
                            }

                            if (tmpConditionMeet)
                            {
                                // A value returned inside the if body ends the enclosing function.
                                var tmpBranchReturn = RunCodeBlock(tmpIfCondition.statementBlock(), inRuntimeData, inVarDictionary, inTypeDict, inFunctionBaseData);
                                // A branch that ends without returning a value lets the loop
                                // continue with the next element of the outer block.
                                if (tmpBranchReturn != null)
                                {
                                    return tmpBranchReturn;
                                }
                            }
                        }
                        else if (tmpIfElement is ElseIfBlockContext tmpElseIfBlock)
                        {
                            //Ignore because due to model Else { If } = Else If.

                        }
                        else if (tmpIfElement is ElseBlockContext tmpElseBlock)
                        {
                            //No testings needed
                        }
                    }
                }

                if (tmpBlockCodeElement is StatementContext tmpStatement)
                {
                    var tmpCount = tmpStatement.ChildCount;
                    // Exactly one child is expected, the node of the statement's kind, which the
                    // branches below dispatch on.
                    if (tmpCount == 0 || tmpCount > 1)
                    {
                        throw new Exception("Child Count");
                    }

                    if (tmpStatement.varDecl() != null)
                    {
                        // Var declaration
                        var tmpType = tmpStatement.varDecl().typeReference().GetText();
                        var tmpVarArrayDecl = tmpStatement.varDecl().varArrayDecl();
                        var tmpVarValueMultipleDecl = tmpStatement.varDecl().varValueDecl();

                        Dictionary<string, object> tmpCurrentProp;
                        // Declarations land in Self, which is created here for function calls that
                        // were not given one.
                        if (inVarDictionary.TryGetValue(Self, out tmpCurrentProp) == false)
                        {
                            tmpCurrentProp = new Dictionary<string, object>();
                            inVarDictionary.Add(Self, tmpCurrentProp);
                        }

                        foreach (var tmpVarDecl in tmpVarValueMultipleDecl)
                        {
                            // A name already present keeps its value and type, so running a body
                            // against an existing scope, as the routine helpers do, does not reset
                            // fields set earlier.
                            if (tmpCurrentProp.ContainsKey(tmpVarDecl.GetName()))
                            {
                                // No declaration as prop already exists
                            }
                            else
                            {
                                tmpCurrentProp.Add(tmpVarDecl.GetName(), null);
                                inTypeDict.Add(tmpVarDecl.GetName(), tmpType);
                            }
                        }

                        // Array names skip the existence check, so an array name already in Self
                        // or in inTypeDict makes Dictionary.Add throw.
                        foreach (var tmpVarDecl in tmpVarArrayDecl)
                        {
                            tmpCurrentProp.Add(tmpVarDecl.GetName(), null);
                            inTypeDict.Add(tmpVarDecl.GetName(), tmpType);
                        }
                    }
                    else if (tmpStatement.expression() != null)
                    {
                        // Only the first child of the expression is looked at; it runs only when
                        // it is a function call, and the call's result is dropped.
                        var tmpExpressionBlock = tmpStatement.expression().children[0];

                        Dictionary<string, object> tmpCurrentProp;
                        if (inVarDictionary.TryGetValue(Self, out tmpCurrentProp) == false)
                        {
                            tmpCurrentProp = new Dictionary<string, object>();
                            inVarDictionary.Add(Self, tmpCurrentProp);
                        }

                        if (tmpExpressionBlock is FuncCallValueContext tmpFunctionCall)
                        {
                            // Variable as full function call ?
                            FuncCallContextResolver(inRuntimeData, inVarDictionary, tmpExpressionBlock, inFunctionBaseData);
                        }
                    }
                    else if (tmpStatement.assignment() != null)
                    {
                        var tmpAssignment = tmpStatement.assignment();
                        var tmpOperator = tmpAssignment.assigmentOperator().GetText();
                        // Stays "" only when none of the branches below matches.
                        object tmpRightSide = "";

                        // Right side is a function call ?
                        if (tmpAssignment.expressionBlock().GetChild(0) is BracketExpressionContext tmpFunctionExpression)
                        {
                            // A bracketed right side is stored as its text, not evaluated.
                            tmpRightSide = tmpFunctionExpression.GetText();
                        }
                        else if (tmpAssignment.expressionBlock().expression().children[0] is FuncCallValueContext tmpFunctionExpr)
                        {
                            var tmpExpressionBlock = tmpAssignment.expressionBlock().expression().children[0];

                            // Variable as full function call ?
                            if (tmpExpressionBlock is FuncCallValueContext tmpFunctionCall)
                            {
                                tmpRightSide = FuncCallContextResolver(inRuntimeData, inVarDictionary, tmpExpressionBlock, inFunctionBaseData);
                            }
                            // A call that returns no value, such as a core function, only acts
                            // through side effects on the scopes and leaves the left side as it is.
                            if (tmpRightSide == null)
                            {
                                continue;
                            }
                        }
                        else if (tmpAssignment.expressionBlock() != null)
                        {
                            // Right side Value direct or term
                            var tmpRightSideExecute = tmpAssignment.expressionBlock().children[0];
                            // The value is the source text, e.g. level = 5 stores "5", and a term
                            // is stored unevaluated.
                            tmpRightSide = ExpressionBlockHandling(tmpRightSideExecute);
                        }

                        var tmpLeftSide = tmpAssignment.complexReferenceLeftSide().complexReferenceNode();
                        var tmpLeftSideStack = Self;


                        // Detect Stack
                        if (tmpLeftSide.Length > 1)
                        {
                            // With several reference nodes the first one names the scope and the
                            // last one the field, e.g. other.x = 1 writes x in scope other; a
                            // single node writes into Self.
                            tmpLeftSideStack = tmpLeftSide[0].GetText();
                        }

                        Dictionary<string, object> tmpLeftStack;
                        // A scope named on the left that does not exist yet is created, so an
                        // assignment to an unknown prefix never fails.
                        if (inVarDictionary.TryGetValue(tmpLeftSideStack, out tmpLeftStack) == false)
                        {
                            tmpLeftStack = new Dictionary<string, object>();
                            inVarDictionary.Add(tmpLeftSideStack, tmpLeftStack);
                        }

                        // Any other assignment operator leaves the left side unchanged.
                        if (tmpOperator == "=")
                        {
                            // Set or change value - According to instance field
                            tmpLeftStack[tmpLeftSide.Last().GetText()] = tmpRightSide;
                        }
                    }
                    else if (tmpStatement.constDef() != null)
                    {
                        // Constants, names get resolved by the grammar
                    }
                    else if (tmpStatement.returnStatement() != null)
                    {
                        var tmpReturn = tmpStatement.returnStatement();

                        var tmpReturnValue = tmpReturn.expressionBlock();
                        if (tmpReturnValue == null)
                        {
                            return null;
                        }

                        // The value is the expression's source text, so CallFunction yields a
                        // string or null.
                        return ExpressionBlockHandling(tmpReturnValue);
                    }
                    else
                    {
                        throw new Exception("unknown Expression");
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// The value of an expression is its raw source text, as GetValueForContext gives it.
        /// </summary>
        private static object ExpressionBlockHandling(IParseTree inExpression)
        {
            return inExpression.GetText();
        }

        /// <summary>
        /// A name that matches a scope resolves to that scope's "" entry. This is where literal
        /// arguments are wrapped, see FuncCallContextResolver. Otherwise, and for a scope without
        /// that entry such as an NPC, the source text itself is the value.
        /// </summary>
        private static object GetActualValueForExpression(Dictionary<string, Dictionary<string, object>> inVarDictionary, ExpressionContext inExpression)
        {
            object tmpValue;
            var tmpVarname = inExpression.GetText();

            if (inVarDictionary.ContainsKey(tmpVarname) && inVarDictionary[tmpVarname].TryGetValue("", out tmpValue))
            {
                // Var value
            }
            else
            {
                tmpValue = tmpVarname;
            }

            return tmpValue;
        }

        /// <summary>
        /// Evaluates one call: each argument is resolved to a scope, an NPC field dictionary or a
        /// literal, then the uppercased name is looked up first among core functions and then among
        /// script functions. Core functions and unknown names give null, which makes an enclosing
        /// assignment keep its old left side, while script functions give whatever CallFunction
        /// returns.
        /// </summary>
        private static object FuncCallContextResolver(RuntimeData inRuntimeData, Dictionary<string, Dictionary<string, object>> inVarDictionary, IParseTree inExpressionBlock, FunctionBaseData inFunctionBaseData)
        {
            var tmpStatement = ((FuncCallValueContext)inExpressionBlock).funcCall();
            var FunctionName = tmpStatement.nameNode().GetText()?.ToUpper();
            var tmpParam = new FunctionParameterSettings();
            // Only vars to dict when vars are present;
            var tmpvars = new List<object>();
            var tmpCount = -1;

            // For each argument the lookup order is a caller scope of that name, then an NPC whose
            // id matches the uppercased text, then the text itself as a literal.
            foreach (var tmpArgument in tmpStatement.funcArgExpression().Select(inItem => inItem.expressionBlock()))
            {
                tmpCount++;
                var tmpArgumentName = tmpArgument.GetText();
                Dictionary<string, object> tmpVarProp;
                //Var
                if (inVarDictionary.TryGetValue(tmpArgumentName, out tmpVarProp))
                {
                    tmpParam.Add(tmpArgumentName, tmpVarProp);
                    // The scope dictionary itself goes into the list, so a core function that
                    // writes into it changes the caller's scope.
                    tmpvars.Add(tmpVarProp);
                }
                else if (inRuntimeData.NPCs.TryGetValue(tmpArgumentName?.ToUpper(), out var outValue))
                {
                    // Gothic Character 
                    var tmpNpcProp = Create(outValue._instance, inRuntimeData);
                    tmpParam.Add(tmpArgumentName, tmpNpcProp);
                    tmpvars.Add(tmpNpcProp);
                }
                else
                {
                    // Value - assume it is string as only string as another way around is not possible
                    tmpParam.Add(tmpArgumentName, new Dictionary<string, object> { { "", tmpArgumentName } });
                    tmpvars.Add(tmpArgumentName);
                }
            }

            // Function
            if (inRuntimeData.CoreFunctions.TryGetValue(FunctionName, out var tmpCoreFunction))
            {
                // Core functions receive the caller's Self scope and the argument values in order,
                // so inVarDictionary must hold Self at this point.
                tmpCoreFunction(inVarDictionary[Self], tmpvars);
                return default;
            }
            else if (inRuntimeData.Functions.TryGetValue(FunctionName, out var tmpFunction))
            {
                if (inFunctionBaseData != null)
                {
                    // Additional names are forwarded from the caller's scopes, which lets self and
                    // other reach nested calls; a name the caller lacks is skipped.
                    foreach (var tmpVar in inFunctionBaseData.AdditionalFunctionParamsList)
                    {
                        if (inVarDictionary.ContainsKey(tmpVar))
                        {
                            tmpParam.Add(tmpVar, inVarDictionary[tmpVar]);
                        }
                        // No variable with this name available at this time
                    }
                }
                // The callee builds its own scope table from tmpParam.
                var tmpReturn = CallFunction(tmpFunction, inRuntimeData, inFunctionBaseData, tmpParam);

                return tmpReturn;
            }

            // Not valid function 
            return default;
        }
    }
}
