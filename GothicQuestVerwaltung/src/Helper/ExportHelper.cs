/*
 * Builds an HTML overview of a character's spoken quest lines, and adds or replaces Daedalus
 * instance definitions in script files. GetHTML walks each quest of the character and finds the
 * function of its first answer. It reads that quest's script file and writes one table row per
 * dialogue output that has a speaker or listener and a text. AddReplaceInstance looks for a file
 * already defining the instance and either appends the new text to gsa_Items.d or overwrites the
 * old definition in place. Both branches then parse the new text into the runtime data.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.IO;
using System.Text.RegularExpressions;
using GothicQuestVerwaltung.Model;
using CoRGEngine.Data;

namespace GothicQuestVerwaltung.Helper
{
    /// <summary>
    /// Hilfsklasse überwacht die Erstellung bzw. den Zugriff auf Exportdateien.
    /// </summary>
    public static class ExportHelper
    {
        /// <summary>
        /// Erstellt ein Html-Dokument mit den im <paramref name="inChar" /> vorhandenen Sprachdateien.
        /// </summary>
        /// <param name="inRuntimeData">Aktuelle <see cref="RuntimeData" /></param>
        /// <param name="inChar">The in character.</param>
        public static string GetHTML(GothicCharacter inChar, RuntimeData inRuntimeData)
        {
            // Rows are appended in the order the quests come back from GetQuests, then in the
            // order of each quest's outputs.
            StringBuilder Output = new StringBuilder();

            Output.Append("<html>");

            // The done and open classes colour the status cell of each row.
            Output.Append("<head>\r\n" +
                          "<style>\r\n" +
                          ".done { background-color: green; }\r\n" +
                          ".open { background-color: red; }\r\n" +
                          "</style>\r\n" +
                          "</ head > ");

            Output.Append(@"<body><h1>Sprachfiles:</h1><br><table border='1' width='100%'>");

            // Header row with five columns, matching the five cells appended for each output
            // below.
            Output.Append("<tr><td bgcolor='green' align='center' width='200'><font color='#FFFFFF' size = '20'>Sprecher:</font></td><td bgcolor='green' align='center' width='200'><font color='#FFFFFF' size = '20'>Zuhörer:</font></td><td bgcolor='green' align='center' width='400'><font color='#FFFFFF' size = '20'>Dateiname:</font></td><td bgcolor='green' align='center'><font color='#FFFFFF' size = '20'>Text:</font></td><td bgcolor='green' align='center'><font color='#FFFFFF' size = '20'>Status:</font></td></tr>");

            // ToList materialises the quest sequence before any rows are built.
            foreach (Quest CurrentQuest in inRuntimeData.GetQuests(inChar).ToList())
            {

                DaedalusParser.FunctionDefContext functionDef;

                // Only the first answer's TextId selects the function, and a quest is skipped when
                // no function is returned for it.
                if ((functionDef = inRuntimeData.GetFunction(CurrentQuest.Answers.FirstOrDefault()?.TextId)) != null)
                {

                    // QuestPathList holds paths relative to GothicPath, and the whole script file
                    // is read once per quest for the text lookup below.
                    string relativeQuestPath = inRuntimeData.QuestPathList[CurrentQuest];

                    string[] gothicScriptLines = File.ReadAllLines(Path.Combine(Settings.Instance().GothicPath, relativeQuestPath), GothicDataHelper.Encoding);

                    // ReturnAIOutputStrings yields groups of outputs, and SelectMany flattens them
                    // into one sequence.
                    foreach (AIOutput tmpElement in GothicDataHelper.ReturnAIOutputStrings(functionDef, inRuntimeData).SelectMany(inItem => inItem))
                    {
                        // Outputs with neither From nor To, or without Text, produce no row.
                        if (tmpElement.From != null || tmpElement.To != null)
                        {
                            if (tmpElement.Text != null)
                            {
                                // Surrounding quotes are trimmed and the rest is lowercased, so
                                // "Info_Hello_15_00" with its quotes becomes info_hello_15_00,
                                // which is then used as the file-name key.
                                string  tmpFileName = tmpElement.Text?.Trim('"').ToLower();

                                // The status is done only when FileList has that name with .wav
                                // appended.
                                bool isWav = inRuntimeData.FileList.ContainsKey(tmpFileName + ".wav");

                                Output.Append("<tr>");
                                Output.Append("<td>");
                                // If From holds the NPCHuman key, the character speaks and the
                                // hero listens; otherwise, or without a known speaker, the hero
                                // speaks.
                                if (tmpElement.From?.ContainsKey(PrototypeData.NPCHuman) != true)
                                {
                                    Output.Append("Held");
                                }
                                else
                                {
                                    Output.Append(inChar.Name);
                                }

                                Output.Append("</td>");
                                Output.Append("<td>");
                                // The listener column mirrors the speaker test above, so each row
                                // names the hero exactly once.
                                if (tmpElement.From?.ContainsKey(PrototypeData.NPCHuman) == true)
                                {
                                    Output.Append("Held");
                                }
                                else
                                {
                                    Output.Append(inChar.Name);
                                }

                                Output.Append("</td>");
                                Output.Append("<td>");
                                Output.Append(tmpFileName);
                                Output.Append("</td>");
                                Output.Append("<td>");
                                // The text cell comes from the first script line that contains the
                                // output's raw text, quotes included.
                                var outputFromSkript = gothicScriptLines.FirstOrDefault(inItem => inItem.Contains(tmpElement.Text));

                                if (!string.IsNullOrWhiteSpace(outputFromSkript))
                                {
                                    // A line ending in "// Hallo" yields " Hallo", because
                                    // Substring keeps "// Hallo" and TrimStart removes the
                                    // slashes. A line without "//" gives an empty cell, and when
                                    // no line matches, appending null adds nothing.
                                    int commentPos = outputFromSkript.IndexOf("//");

                                    outputFromSkript = commentPos >= 0 ? outputFromSkript.Substring(commentPos).TrimStart('/') : "";

                                }
                                
                                Output.Append(outputFromSkript);
                                Output.Append("</td>");
                                Output.Append("<td class=\"" + (isWav ? "done" : "open") + "\">");
                                Output.Append("</td>");
                                Output.Append("</tr>");

                            }
                        }
                    }
                }
            }

            Output.Append("</html></body></table>");

            return Output.ToString();

        }

        /// <summary>
        /// Fügt eine neue Instanz/Verweis in die aktuelle Instanzenliste hinzu, wenn diese noch nicht vorhanden ist.
        /// </summary>
        /// <param name="inData">Aktuelle <see cref="RuntimeData" />.</param>
        /// <param name="inName">Name der geplanten Instanz.</param>
        /// <param name="inInstanceText">Der gesamte Instanzentext.</param>
        public static void AddReplaceInstance(RuntimeData inData, string inName, string inInstanceText)
        {
            // Matching is case-insensitive, so the name is lowercased, and a null name becomes
            // empty.
            inName = inName?.ToLower() ?? "";

            string filePath = "";

            // Keys of InstanceDefinitionList are file paths relative to GothicPath, and the first
            // file holding an instance with this name is chosen.
            foreach (var item in inData.InstanceDefinitionList)
            {
                if (item.Value.Any((inItem) => ParseTreeHelper.GetName(inItem).ToLower() == inName))
                {
                    filePath = item.Key;
                    break;
                }
            }

            if (string.IsNullOrEmpty(filePath))
            {

                // New instances go to gsa_Items.d under GothicItemPath, or under SpeechExportPath
                // when that setting is null.
                filePath = Settings.Instance().GothicItemPath ?? Settings.Instance().SpeechExportPath;

                filePath = Path.Combine(filePath, "gsa_Items.d");

                // The name is recorded for this file path only if the path has no entry yet.
                inData.FunctionPosition.TryAdd(filePath, inName);

                // The trailing newline keeps the next appended instance on its own line.
                var tmpStr = inInstanceText + Environment.NewLine;

                File.AppendAllText(filePath, tmpStr, GothicDataHelper.Encoding);
            }
            else
            {

                filePath = Path.Combine(Settings.Instance().GothicPath, filePath);

                var tmpFile = FileHelper.LoadTextFile(filePath);

                // The old definition is found by its "INSTANCE name (" header, ignoring case and
                // spacing.
                var tmpOldInstance = Regex.Match(tmpFile, @"INSTANCE\s+" + Regex.Escape(inName) + @"\s*\(", RegexOptions.IgnoreCase);
                var tmpOldInstancePos = tmpOldInstance.Success ? tmpOldInstance.Index : -1;

                var tmpList = FileSplitHelper.FileDataSplitter(tmpFile.Substring(tmpOldInstancePos), 5).ToList();

                // The loop adds the length of the first piece only and then breaks, so that piece
                // is taken as the whole old definition.
                int tmpLength = 0;

                int tmpCount = 0;

                while (tmpList.Count > tmpCount)
                {
                    tmpLength += tmpList[tmpCount].Length;
                    tmpCount++;
                    break;
                }

                // With the header at index 100 and a first piece of 250 characters, characters 100
                // to 349 are replaced by the new text.
                string tmpReplacedFile = tmpFile.Substring(0, tmpOldInstancePos)
                    + inInstanceText
                    + tmpFile.Substring(tmpOldInstancePos + tmpLength);

                File.WriteAllText(filePath, tmpReplacedFile, GothicDataHelper.Encoding);
            }

            // In both branches only the new instance text is parsed into inData, under the file
            // path that was written.
            var tmpLoader = new LoadDaedalusFile(inData, filePath);

            tmpLoader.StringToParse = inInstanceText;

            tmpLoader.Run();
        }
    }
}
