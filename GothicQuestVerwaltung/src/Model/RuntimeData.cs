/*
 * Holds the parsed script state in shared collections: characters, functions, dialogs grouped by
 * speaker id, items, instance definitions and file mappings. Most members are concurrent
 * dictionaries or bags, so several threads can add to them at once. AddDialog also locks each
 * per-speaker list, because the lists themselves are not thread-safe. AddFunction stores names
 * upper-cased and GetFunction upper-cases its input the same way, so function lookup ignores case.
 * Clear resets only the characters and the two function tables; dialogs, items, instances and file
 * lists are kept.
 */
using System;
using System.Collections.Generic;
using System.Collections.Concurrent;
using System.Linq;
using CoRGEngine.Data;

namespace GothicQuestVerwaltung.Model
{
    public class RuntimeData
    {
        public ConcurrentDictionary<string, GothicCharacter> NPCs { get; } = new ConcurrentDictionary<string, GothicCharacter>();

        /// <summary>
        /// Keyed by file name with the function name as value; because TryAdd keeps an existing
        /// key, only the first function added for a file is recorded.
        /// </summary>
        public ConcurrentDictionary<string, string> FunctionPosition { get; } = new ConcurrentDictionary<string, string>();
        public ConcurrentDictionary<string, DaedalusParser.FunctionDefContext> Functions { get; } = new ConcurrentDictionary<string, DaedalusParser.FunctionDefContext>();
        public ConcurrentDictionary<string, Action<Dictionary<string, object>, List<object>>> CoreFunctions { get; } = new ConcurrentDictionary<string, Action<Dictionary<string, object>, List<object>>>();
        public ConcurrentDictionary<string, List<Quest>> DialogList { get; } = new ConcurrentDictionary<string, List<Quest>>();

        public List<DaedalusParser.InstanceDefContext> InstanceList = new List<DaedalusParser.InstanceDefContext>();

        public Dictionary<string, string> FileList
        {
            get;
        } = new Dictionary<string, string>();

        public ConcurrentBag<Tuple<string, DaedalusParser.InstanceDefContext>> CharsToLoad { get; } = new ConcurrentBag<Tuple<string, DaedalusParser.InstanceDefContext>>();

        public ConcurrentDictionary<string, GothicItem> Items { get; } = new ConcurrentDictionary<string, GothicItem>();

        public Events Event { get; } = new Events();

        /// <summary>
        /// The script path, relative to the Gothic path, that each quest was read from.
        /// </summary>
        public ConcurrentDictionary<Quest, string> QuestPathList { get; } = new ConcurrentDictionary<Quest, string>();

        /// <summary>
        /// The instances defined in each script path.
        /// </summary>
        public ConcurrentDictionary<string, List<DaedalusParser.InstanceDefContext>> InstanceDefinitionList { get; } = new ConcurrentDictionary<string, List<DaedalusParser.InstanceDefContext>>();

        /// <summary>
        /// The quests whose speaker is the character, matched by id ignoring case.
        /// </summary>
        public IEnumerable<Quest> GetQuests(GothicCharacter inCharacter)
        {
            // Scans every key with a case-insensitive compare, so it is linear in the number of
            // speakers; quests filed under "ALL" are returned only for a character whose id is
            // "ALL".
            return DialogList.Where(inItem => string.Equals(inItem.Key, inCharacter.CharacterId, StringComparison.OrdinalIgnoreCase)).SelectMany(inItem => inItem.Value);
        }

        [STAThread]
        public void AddDialog(Quest inQuest)
        {
            List<Quest> list;
            // Quests without a character id are grouped under the "ALL" key.
            if (!DialogList.TryGetValue(inQuest.CharacterId ?? "ALL", out list))
            {
                // If another thread adds the key first, its list is taken instead of a new one.
                list = DialogList.GetOrAdd(inQuest.CharacterId ?? "ALL", new List<Quest>());
            }

            // List<Quest> is not thread-safe, so adds to the same character's list are locked.
            lock (list)
            {
                list.Add(inQuest);
            }
        }

        public void AddFunction(string inIdentifierName, DaedalusParser.FunctionDefContext inFunction, string inFileName)
        {
            FunctionPosition.TryAdd(inFileName, inIdentifierName);
            // The key is upper-cased, so a duplicate name in any casing keeps the first
            // definition; a null name yields a null key, which ConcurrentDictionary rejects with
            // ArgumentNullException.
            Functions.TryAdd(inIdentifierName?.ToUpper(), inFunction);
        }

        /// <summary>
        /// Dialogs, items, instances, files and queued characters are not cleared here, so they
        /// accumulate across reloads unless cleared elsewhere.
        /// </summary>
        public void Clear()
        {
            NPCs.Clear();
            Functions.Clear();
            FunctionPosition.Clear();
        }

        public DaedalusParser.FunctionDefContext GetFunction(string inName)
        {
            if (String.IsNullOrEmpty(inName))
                return null;
            DaedalusParser.FunctionDefContext context;
            // Upper-casing matches the stored form, e.g. "Quest_Start" finds the entry added as
            // "QUEST_START"; a missing name returns null rather than throwing.
            if (!Functions.TryGetValue(inName.ToUpper(), out context))
            {
                return null;
            }

            return context;
        }
    }
}
