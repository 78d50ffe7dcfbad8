/*
 * Parses script text piece by piece with the ANTLR-generated Daedalus lexer and parser and files
 * what it finds into the shared RuntimeData. Run reads StringToParse when it is set, else the file
 * at the constructor's path; either way that path keys the instance list and the dialog paths, and
 * its bare file name is stored with each function. Every function of a chunk is added first, then
 * the chunk's instances are kept per path and sorted by kind into items, queued NPCs or dialogs.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using Antlr4.Runtime;
using GothicQuestVerwaltung.Model;

namespace GothicQuestVerwaltung.Helper
{
    /// <summary>
    /// Parses one script file, or StringToParse when it is set, into the runtime data: its
    /// functions, instances, NPCs, dialogs and items.
    /// </summary>
    public class LoadDaedalusFile
    {
        private readonly RuntimeData _data;
        private readonly string _filePath;

        public LoadDaedalusFile(RuntimeData inData, string inFilePath)
        {
            _data = inData;
            _filePath = inFilePath;
        }

        public string StringToParse { get; set; }

        public void Run()
        {
            // StringToParse takes precedence, as FunctionCallerTests.Parse uses it; _filePath is
            // still used below for names and keys even then.
            var tmpText = StringToParse ?? FileHelper.LoadTextFile(_filePath);
            var tmpFileName = Path.GetFileName(_filePath);
            // Each chunk gets its own lexer, parser and tree; LoadTests shows chunks end at
            // top-level semicolons, so no definition is cut in two.
            foreach (var tmpChunk in FileSplitHelper.FileDataSplitter(tmpText))
            {
                var tmpTree = new DaedalusParser(new CommonTokenStream(new DaedalusLexer(new AntlrInputStream(tmpChunk)))).daedalusFile();
                foreach (var tmpFunction in tmpTree.TryGetFunctions())
                {
                    _data.AddFunction(tmpFunction.nameNode().GetText(), tmpFunction, tmpFileName);
                }

                var tmpInstances = tmpTree.TryGetInstances();
                // One list per path, filled under a lock on itself, so two Runs for the same path
                // cannot interleave their AddRange calls.
                var tmpFileInstances = _data.InstanceDefinitionList.GetOrAdd(_filePath, inKey => new List<DaedalusParser.InstanceDefContext>());
                lock (tmpFileInstances)
                {
                    tmpFileInstances.AddRange(tmpInstances);
                }

                foreach (var tmpInstance in tmpInstances)
                {
                    // The parent name is compared ignoring case, since scripts also write C_ITEM,
                    // as IT_Misc.d in the tests does.
                    if (string.Equals(tmpInstance.parentReference().GetText(), PrototypeData.Item, StringComparison.OrdinalIgnoreCase))
                    {
                        AddItem(tmpInstance);
                    }
                    else if (tmpInstance.IsInstanceNPC())
                    {
                        // NPCs are not built here, only queued together with their path.
                        _data.CharsToLoad.Add(Tuple.Create(_filePath, tmpInstance));
                    }
                    else if (tmpInstance.IsInstanceDialog())
                    {
                        var tmpQuest = tmpInstance.GetDialog();
                        _data.AddDialog(tmpQuest);
                        // Keyed by the Quest object itself, which has no own equality, so a lookup
                        // needs the same object, such as one returned by GetQuests.
                        _data.QuestPathList[tmpQuest] = _filePath;
                    }
                }
            }
        }

        /// <summary>
        /// Stores the item's fields as Definitions: string literals as String, numbers as Int or
        /// Float, anything else as Const.
        /// </summary>
        private void AddItem(DaedalusParser.InstanceDefContext inInstance)
        {
            var tmpFields = new Dictionary<string, object>();
            foreach (var tmpField in inInstance.Create(_data))
            {
                // A null value falls through every check below and is stored as Const.
                var tmpValue = tmpField.Value?.ToString();
                var tmpType = DefinitionEnum.Const;
                // Order matters: "Gold" in quotes is String; 1 parses as Int before Float is
                // tried; 1.5 fails Int and is Float under the invariant culture; 1,5 and names
                // such as ITEM_MULTI stay Const.
                if (tmpValue?.StartsWith("\"") == true)
                    tmpType = DefinitionEnum.String;
                else if (int.TryParse(tmpValue, out _))
                    tmpType = DefinitionEnum.Int;
                else if (float.TryParse(tmpValue, NumberStyles.Float, CultureInfo.InvariantCulture, out _))
                    tmpType = DefinitionEnum.Float;
                // SetData lower-cases the key, so a field is found as "name" however the script
                // spelled it.
                tmpFields.SetData(tmpField.Key, tmpValue, tmpType);
            }

            var tmpItem = new GothicItem(tmpFields) { Id = inInstance.GetName() };
            // Indexer assignment, so an item id defined again replaces the earlier item instead of
            // throwing.
            _data.Items[tmpItem.Id] = tmpItem;
        }
    }
}
