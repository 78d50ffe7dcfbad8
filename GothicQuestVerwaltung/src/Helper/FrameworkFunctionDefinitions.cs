/*
 * Registers handlers in the runtime's CoreFunctions table under upper-cased script function names;
 * each handler records a call as data. A handler receives an object dictionary and the argument
 * list, and appends either a DayRoutinePart under DailyRoutineFixString or an AIOutput under
 * AIOutputString, creating the list on first use. The dialog validator reads the AIOutputString
 * list after running script code. Because TryAdd is used, a handler already registered under a
 * name is kept.
 */
using GothicQuestVerwaltung.Model;
using System.Collections.Generic;
using System.Linq;

namespace GothicQuestVerwaltung.Helper
{
    public static class FrameworkFunctionDefinitions
    {
        /// <summary>
        /// Dictionary keys under which the handlers store their lists in the object dictionary.
        /// </summary>
        public static string DailyRoutineFixString = "DailyRoutineFixString";
        public static string AIOutputString = "AIOutputString";
        public static void Initialize(RuntimeData inRuntimeData)
        {
            CreateDayRoutineEntry(inRuntimeData, "TA_Min");
            CreateAIOutputEntry(inRuntimeData);
            CreateAI_StopProcessInfos(inRuntimeData);
            CreateInfo_ClearChoices(inRuntimeData);
        }
        private static void CreateInfo_ClearChoices(RuntimeData inRuntimeData)
        {
            string tmpRoutineName = "Info_ClearChoices".ToUpper();
            inRuntimeData.CoreFunctions.TryAdd(tmpRoutineName, (Dictionary<string, object> inObject, List<object> inData) =>
            {
                // A marker output built from the first argument only. The dialog check stops
                // reading outputs at the first entry with StopDialog set.
                var tmpAIOutput = new AIOutput(inData[0] as Dictionary<string, object>, null, null);
                tmpAIOutput.StopDialog = true;
                inObject.GetOrCreateListFromDict<AIOutput>(AIOutputString).Add(tmpAIOutput);
            });
        }
        private static void CreateAI_StopProcessInfos(RuntimeData inRuntimeData)
        {
            string tmpRoutineName = "AI_StopProcessInfos".ToUpper();
            inRuntimeData.CoreFunctions.TryAdd(tmpRoutineName, (Dictionary<string, object> inObject, List<object> inData) =>
            {
                var tmpAIOutput = new AIOutput(inData[0] as Dictionary<string, object>, null, null);
                tmpAIOutput.StopDialog = true;
                inObject.GetOrCreateListFromDict<AIOutput>(AIOutputString).Add(tmpAIOutput);
            });
        }
        private static void CreateAIOutputEntry(RuntimeData inRuntimeData)
        {
            string tmpRoutineName = "AI_Output".ToUpper();
            inRuntimeData.CoreFunctions.TryAdd(tmpRoutineName, (Dictionary<string, object> inObject, List<object> inData) =>
            {
                // Takes the first two arguments as dictionaries and the third as text; a call with
                // fewer than three arguments throws.
                var tmpAIOutput = new AIOutput(inData[0] as Dictionary<string, object>, inData[1] as Dictionary<string, object>, inData[2].ToString());
                inObject.GetOrCreateListFromDict<AIOutput>(AIOutputString).Add(tmpAIOutput);
            });
        }
        private static void CreateDayRoutineEntry(RuntimeData inRuntimeData, string inRoutineName)
        {
            inRoutineName = inRoutineName.ToUpper();
            inRuntimeData.CoreFunctions.TryAdd(inRoutineName, (Dictionary<string, object> inObject, List<object> inData) =>
            {
                AddRoutineToObject(inRoutineName, inObject, inData);
            });
        }
        /// <summary>
        /// Reads arguments by position: 1 to 4 are start hour, start minute, end hour and end
        /// minute, 5 is the function name and the last is the location; argument 0 is not read. For
        /// (n, 8, 0, 22, 0, f, w) the part runs from 8:00 to 22:00 with function f at w. A missing
        /// number becomes an empty string, which int.Parse rejects with a FormatException.
        /// </summary>
        private static void AddRoutineToObject(string inRoutineName, Dictionary<string, object> inObject, List<object> inData)
        {
            var tmpNew = new DayRoutinePart();
            tmpNew.Location = GetEmptyFromDict(inData.Last()).ToString();
            tmpNew.TimeHourStart = int.Parse(GetEmptyFromDict(inData[1]).ToString());
            tmpNew.TimeMinuteStart = int.Parse(GetEmptyFromDict(inData[2]).ToString());
            tmpNew.TimeHourEnd = int.Parse(GetEmptyFromDict(inData[3]).ToString());
            tmpNew.TimeMinuteEnd = int.Parse(GetEmptyFromDict(inData[4]).ToString());
            tmpNew.FunctionName = GetEmptyFromDict(inData[5]).ToString();
            inObject.GetOrCreateListFromDict<DayRoutinePart>(DailyRoutineFixString).Add(tmpNew);
        }
        /// <summary>
        /// Creates and stores an empty List&lt;T&gt; on the key's first use. If the key holds some
        /// other type, the as-cast returns null.
        /// </summary>
        public static List<T> GetOrCreateListFromDict<T>(this Dictionary<string, object> inObject, string inIdentifier)
        {
            if (!inObject.TryGetValue(inIdentifier, out var tmpList))
            {
                tmpList = new List<T>();
                inObject.Add(inIdentifier, tmpList);
            }
            return tmpList as List<T>;
        }
        /// <summary>
        /// A dictionary yields its entry under the empty key, or an empty string if there is none.
        /// Null yields an empty string, and any other value is returned as is.
        /// </summary>
        private static object GetEmptyFromDict(object inDict)
        {
            if(inDict is Dictionary<string, object>)
            {
                if((inDict as Dictionary<string, object>).TryGetValue("", out var tmpValue))
                {
                    return tmpValue;
                }
                return "";
            }
            return inDict ?? "";
        }
    }
}
