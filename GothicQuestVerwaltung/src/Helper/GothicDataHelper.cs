/*
 * Builds model objects from parsed script instances and functions. GetGothicChar runs an NPC
 * instance body through FunctionCaller.Create and maps the resulting fields onto a
 * GothicCharacter. GetDialog reads a dialog instance's fields straight from the parse tree without
 * running any code. ReturnAIOutputStrings runs the parts of a dialog function that speak and
 * collects the AIOutput list left in the NPC scope. Field values arrive as source text, so they
 * are trimmed or parsed here.
 */
using Antlr4.Runtime.Tree;
using CoRGEngine.Data;
using static DaedalusParser;
using GothicQuestVerwaltung.Model;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.CompilerServices;

namespace GothicQuestVerwaltung.Helper
{
    public static class GothicDataHelper
    {
        /// <summary>
        /// The encoding of the script files (Windows-1252).
        /// </summary>
        public static System.Text.Encoding Encoding { get; } = System.Text.Encoding.GetEncoding(1252);

        /// <summary>
        /// Runs each statement block of a dialog function that holds an AI_Output call once and
        /// yields its outputs. "self" is the NPC, marked by the key PrototypeData.NPCHuman, and
        /// "other" is the hero.
        /// </summary>
        public static IEnumerable<List<AIOutput>> ReturnAIOutputStrings(FunctionDefContext inFunction, RuntimeData inRuntimeData)
        {
            // Statements named ai_output, in any letter case, are found and their parents taken;
            // Distinct makes a block holding several calls run only once.
            var tmpBlocks = ParseTreeHelper.FindTreeElements(inItem => (inItem as StatementContext)?.GetName().ToLower() == "ai_output", inFunction).Select(inItem => inItem.Parent).Distinct();
            foreach (var tmpBlock in tmpBlocks)
            {
                // A new scope for each block keeps the outputs of different blocks apart.
                var tmpNpc = new Dictionary<string, object> { { PrototypeData.NPCHuman, true } };
                // The block becomes the only child of a new function node, so CallFunction runs
                // just this block.
                var tmpBlockFunction = new FunctionDefContext(null, 0) { children = new List<IParseTree> { tmpBlock } };
                tmpBlockFunction.CallFunction(inRuntimeData, new FunctionBaseData(FunctionCaller.Self, "other"), new FunctionParameterSettings().Add(FunctionCaller.Self, tmpNpc).Add("other", new Dictionary<string, object>()));
                yield return tmpNpc.GetOrCreateListFromDict<AIOutput>(FrameworkFunctionDefinitions.AIOutputString);
            }
        }

        public static GothicCharacter GetGothicChar(this InstanceDefContext inInstance, string inPath, RuntimeData inData)
        {
            var tmpInstancePublicFields = FunctionCaller.Create(inInstance, inData);

            var tmpNewChar = new GothicCharacter();
            tmpNewChar.CharacterId = inInstance.GetName();
            // Strings keep their quotes as source text, so "X" in quotes becomes X.
            tmpNewChar.Name = tryGet(tmpInstancePublicFields, "name")?.ToString().Trim(new char[] { '"' });
            tmpNewChar.InstanceName = tryGet(tmpInstancePublicFields, "npctype")?.ToString();
            tmpNewChar.InstanceName = tryGet(tmpInstancePublicFields, "guild")?.ToString();
            // A missing level gives 0, while text that is not a plain integer, such as a constant
            // name, makes int.Parse throw.
            tmpNewChar.Level = int.Parse(tryGet(tmpInstancePublicFields, "level")?.ToString() ?? "0");
            tmpNewChar.CharacterNumber = tryGet(tmpInstancePublicFields, "id")?.ToString() ?? "0";
            tmpNewChar.FileName = Path.GetFileName(inPath);

            return tmpNewChar;
        }

        /// <summary>
        /// Returns null for a missing key.
        /// </summary>
        private static object tryGet(this Dictionary<string, object> inFields, string inKey)
        {
            inFields.TryGetValue(inKey, out var outVal);
            return outVal;
        }


        public static Quest GetDialog(this InstanceDefContext inInstance)
        {
            // No code runs here; the fields are read from the instance's parse tree.
            var tmpInstancePublicFields = inInstance.GetAllInstancePublicFields().ToList();


            var tmpNewDialog = new Quest();
            tmpNewDialog.CharacterId = tmpInstancePublicFields.GetValueForContext("npc")?.ToString();
            tmpNewDialog.Id = inInstance.GetName();
            // Only true or false, in any letter case, parse; other text leaves IsPermanent at its
            // default.
            if (bool.TryParse(tmpInstancePublicFields.GetValueForContext("permanent"), out var tmpIsPermanent))
            {
                tmpNewDialog.IsPermanent = tmpIsPermanent;
            }
            tmpNewDialog.Dialog = new Dialog();
            tmpNewDialog.Dialog.ParentId = tmpNewDialog.Id;
            tmpNewDialog.Dialog.Title = tmpInstancePublicFields.GetValueForContext("description")?.ToString();
            // The condition field's text becomes the single requirement's name, and the
            // information field's text becomes the single answer's text id.
            tmpNewDialog.Requirements = new List<Requirement> { new Requirement { QuestId = tmpNewDialog.Id, Name = tmpInstancePublicFields.GetValueForContext("condition")?.ToString() } };
            tmpNewDialog.Answers = new List<Answer> { new Answer { QuestId = tmpNewDialog.Id, TextId = tmpInstancePublicFields.GetValueForContext("information")?.ToString() } };

            return tmpNewDialog;
        }
    }
}
