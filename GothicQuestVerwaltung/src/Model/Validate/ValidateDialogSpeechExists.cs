/*
 * Checks that every spoken line in a dialog's answer function has a matching wav file. Each dialog
 * entry with a speaker id is matched to an NPC by the upper-cased id, and a missing NPC is
 * reported. Otherwise ValidateSpeech runs each statement block containing AI_Output calls through
 * FunctionCaller, where the FrameworkFunctionDefinitions handlers record the outputs, then looks
 * up each recorded text in FileList. Every message carries the dialog id in lower case.
 */
using Antlr4.Runtime.Tree;
using CoRGEngine.Data;
using GothicQuestVerwaltung.Helper;
using GothicQuestVerwaltung.Interface;
using System;
using System.Collections.Generic;
using System.Linq;

namespace GothicQuestVerwaltung.Model.Validate
{
    public class ValidateDialogSpeechExists : IValidateData
    {
        public IEnumerable<Message> Validate(RuntimeData inRuntimeData)
        {
            foreach (var tmpDialog in inRuntimeData.DialogList)
            {
                foreach (var tmpQuest in tmpDialog.Value)
                {
                    if(string.IsNullOrEmpty(tmpQuest.CharacterId)) //No Sprecher
                    {
                        continue;
                    }
                    if(inRuntimeData.NPCs.TryGetValue(tmpQuest.CharacterId.ToUpper(), out var tmpOtherNpc))
                    {
                        foreach (var tmpMessage in ValidateSpeech(tmpQuest, tmpOtherNpc, inRuntimeData))
                        {
                            tmpMessage.BaseObjectName = tmpQuest.Id?.ToLower();
                            yield return tmpMessage;
                        }
                    }
                    else
                    {
                        yield return new Message("CharakterId nicht gefunden:" + tmpQuest.CharacterId + ". Func;" + tmpQuest.Id) { BaseObjectName = tmpQuest.Id?.ToLower() };
                    }
                }
            }
        }
        /// <summary>
        /// Only the first answer and the first requirement are checked. A missing answer function
        /// ends the check, since there is nothing to run; a missing requirement function is
        /// reported and the check goes on.
        /// </summary>
        public static IEnumerable<Message> ValidateSpeech(Quest inQuest, GothicCharacter inOther, RuntimeData inRuntimeData)
        {
            Dictionary<string, object> tmpSelfDict = new Dictionary<string, object>();
            Dictionary<string, object> tmpOtherDict = new Dictionary<string, object>();
            DaedalusParser.FunctionDefContext tmpAnswerFunction = inRuntimeData.GetFunction(inQuest.Answers.FirstOrDefault()?.TextId);
            if (tmpAnswerFunction == null)
            {
                yield return new Message() { Text = "Funktion " + inQuest.Answers.FirstOrDefault()?.TextId + " für den Dialog nicht gefunden" };
                yield break;
            }
            if(inRuntimeData.GetFunction(inQuest.Requirements.FirstOrDefault()?.Name) == null)
            {
                yield return new Message() { Text = "Funktion " + inQuest.Requirements.FirstOrDefault()?.Name + " für den Dialog nicht gefunden" };
            }
            // Matches statements named ai_output in any letter case anywhere in the answer
            // function. Taking their distinct parents groups several outputs in one block into a
            // single run.
            var tmpInformationContexts = ParseTreeHelper.FindTreeElements((inItem) =>
            {
                if (inItem is DaedalusParser.StatementContext)
                {
                    return (inItem as DaedalusParser.StatementContext).GetName().ToLower() == "ai_output";
                }
                return false;
            }, tmpAnswerFunction);
            foreach (var tmpItem in tmpInformationContexts.Select(inItem => inItem.Parent).Distinct())
            {
                // Wraps each statement block that holds such statements in an empty function node,
                // so every block is executed once, not the whole answer function.
                var tmpData = new DaedalusParser.FunctionDefContext(null, 0);
                tmpData.children = new List<IParseTree>() { tmpItem };
                // Clears the output list left by the previous block so each block is judged on its
                // own outputs.
                tmpOtherDict.Remove(FrameworkFunctionDefinitions.AIOutputString);
                // The two dictionaries are passed with tmpSelfDict as other and tmpOtherDict as
                // the self parameter, and the recorded outputs are then read from tmpOtherDict.
                FunctionCaller.CallFunction(tmpData, inRuntimeData, new FunctionBaseData(FunctionCaller.Self, "other"), new FunctionParameterSettings().Add("other", tmpSelfDict).Add(FunctionCaller.Self, tmpOtherDict));
                var tmpAIOutput = FrameworkFunctionDefinitions.GetOrCreateListFromDict<AIOutput>(tmpOtherDict, FrameworkFunctionDefinitions.AIOutputString);
                // Outputs are checked in order up to the first stop marker. The file name is the
                // text without quotes, lower-cased, plus .wav, so "\"Abc_01\"" looks up
                // abc_01.wav; FileList keys must be lower case to match.
                if (tmpAIOutput.Count > 0)
                {
                    foreach (var tmpOutput in tmpAIOutput)
                    {
                        if(tmpOutput.StopDialog)
                        {
                            break;
                        }
                        var tmpFilename = tmpOutput.Text.Trim('"').ToLower() + ".wav";
                        if (!inRuntimeData.FileList.TryGetValue(tmpFilename.ToLower(), out var tmpFile))
                        {
                            yield return new Message() { Text = "Fehlende wav. Datei " + tmpOutput.Text + " im Dialog " + inQuest.Answers.FirstOrDefault()?.TextId };
                        }
                    }
                }
                else
                {
                    // A block that ran but recorded no output at all is reported as having no
                    // content.
                    yield return new Message() { Text = "Dialog " + inQuest.Answers.FirstOrDefault()?.TextId + " hat keinen Inhalt." };
                }
            }
        }
    }
}
