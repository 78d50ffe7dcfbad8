/*
 * Checks every NPC's day routines and yields a German message for each routine that is too short,
 * has a gap or has parts left over. Each message is tagged with the character id in lower case.
 */
using GothicQuestVerwaltung.Helper;
using GothicQuestVerwaltung.Interface;
using System;
using System.Collections.Generic;
using System.Linq;

namespace GothicQuestVerwaltung.Model.Validate
{
    public class ValidateDayRoutine : IValidateData
    {
        public IEnumerable<Message> Validate(RuntimeData inRuntimeData)
        {
            foreach (var tmpCharacter in inRuntimeData.NPCs.Values)
            {
                var tmpRoutines = tmpCharacter.GetAllDayRoutine(inRuntimeData);
                foreach (var tmpRoutine in tmpRoutines)
                {
                    foreach (var tmpMessage in ValidateRoutine(tmpRoutine))
                    {
                        tmpMessage.BaseObjectName = tmpCharacter.CharacterId?.ToLower();
                        yield return tmpMessage;
                    }

                }
            }
        }
        /// <summary>
        /// Follows the chain from the first part, each time taking a part that starts where the
        /// current one ends, or any 0:00 start after a part ending at hour 24, until it returns to
        /// the first part. Parts A 8:00–22:00, B 22:00–24:00 and C 0:00–8:00 go A, B, C, A and
        /// leave nothing over. If B ended at 23:00, a gap is reported from 23:00, and the unvisited
        /// A and C are also counted as two surplus entries.
        /// </summary>
        public static IEnumerable<Message> ValidateRoutine(FullDayRoutine inFullDayRoutine)
        {
            if (inFullDayRoutine.Routine.Count < 2)
            {
                yield return new Message()
                {
                    Text = string.Format("Tagesroutine {0} ist nicht lang genug. Länge:{1}", inFullDayRoutine.FunctionName, inFullDayRoutine.Routine.Count)
                };
                yield break;
            }
            List<DayRoutinePart> tmpUsedList = new List<DayRoutinePart>();
            var tmpDayRoutine = inFullDayRoutine.Routine;
            DayRoutinePart tmpCurrent = tmpDayRoutine[0];
            var tmpOtherList = tmpDayRoutine.ToList();
            while (tmpOtherList.Count > 0)
            {
                var tmpNext = tmpOtherList.FirstOrDefault(inItem => inItem.Start == tmpCurrent.End || (tmpCurrent.TimeHourEnd == 24 && inItem.TimeHourStart == 0 && inItem.TimeMinuteStart == 0));
                if (tmpNext == null)
                {
                    yield return new Message() { Text = "Tagesroutine " + inFullDayRoutine.FunctionName + " hat ein Loch ab " + tmpCurrent.End };
                    break;
                }
                tmpCurrent = tmpNext;
                tmpOtherList.Remove(tmpNext);
                // Back at the first part the day is closed; what is left is surplus.
                if (tmpNext == tmpDayRoutine[0])
                {
                    break;
                }
            }
            if (tmpOtherList.Count > 0)
            {
                yield return new Message()
                {
                    Text = string.Format("Tagesroutine {0} hat {1} überzählige Einträge", inFullDayRoutine.FunctionName, tmpOtherList.Count)
                };
            }
        }
    }
}
