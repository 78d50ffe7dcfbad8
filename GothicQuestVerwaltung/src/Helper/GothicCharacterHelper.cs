/*
 * Reads an NPC's daily routines by running its instance body through FunctionCaller.Create, then
 * running routine functions with the resulting field dictionary bound as self. After each run, the
 * DayRoutinePart list found under FrameworkFunctionDefinitions.DailyRoutineFixString in that
 * dictionary becomes a FullDayRoutine. GetMainDayRoutine follows the daily_routine field to a
 * single function, and GetAllDayRoutine runs every day-routine function whose name ends with the
 * NPC's number.
 */
using GothicQuestVerwaltung.Model;
using System;
using System.Collections.Generic;

namespace GothicQuestVerwaltung.Helper
{
    public static class GothicCharacterHelper
    {
        public static FullDayRoutine GetMainDayRoutine(this GothicCharacter inChar, RuntimeData inData)
        {
            // Parse Gothic Char but only daily_routine
            var tmpInstancePublicFields = FunctionCaller.Create(inChar._instance, inData);
            // The field holds the source text of the assigned value, which is used here as a
            // function name.
            if (tmpInstancePublicFields.TryGetValue("daily_routine", out object tmpFunctionName))
            {
                if (inData.Functions.TryGetValue(tmpFunctionName?.ToString().ToLower(), out var tmpFunction))
                {
                    // Self is passed both as an argument and as an additional name, so nested
                    // calls inside the routine still see the NPC's fields.
                    FunctionCaller.CallFunction(tmpFunction, inData, new FunctionBaseData(new string[] { FunctionCaller.Self }), new FunctionParameterSettings().Add(FunctionCaller.Self, tmpInstancePublicFields));
                    if (tmpInstancePublicFields.ContainsKey(FrameworkFunctionDefinitions.DailyRoutineFixString))
                    {
                        var tmpResult = new FullDayRoutine { FunctionName = tmpFunctionName?.ToString() };
                        tmpResult.Routine.AddRange(tmpInstancePublicFields[FrameworkFunctionDefinitions.DailyRoutineFixString] as List<DayRoutinePart>);
                        return tmpResult;
                    }
                }
            }
            // When the field, the function or the list is missing, an empty routine without a
            // FunctionName is returned.
            return new FullDayRoutine();
        }

        public static List<FullDayRoutine> GetAllDayRoutine(this GothicCharacter inChar, RuntimeData inData)
        {
            // Parse Gothic Char but only daily_routine
            var tmpInstancePublicFields = FunctionCaller.Create(inChar._instance, inData);
            // For example, CharacterNumber 305 selects function names ending in _305.
            var tmpPseudoCharacterNumber = "_" + inChar.CharacterNumber;
            var tmpReturn = new List<FullDayRoutine>();
            foreach (var tmpName in inData.Functions.Keys)
            {
                if (tmpName.EndsWith(tmpPseudoCharacterNumber) == false)
                {
                    continue;
                }

                if (inData.Functions.TryGetValue(tmpName, out var tmpFunction))
                {
                    // Only functions for which IsDayRoutine returns true are run.
                    if (tmpFunction.IsDayRoutine() == false)
                    {

                        continue;
                    }

                    // The same field dictionary is reused for every routine.
                    FunctionCaller.CallFunction(tmpFunction, inData, new FunctionBaseData(new string[] { FunctionCaller.Self }), new FunctionParameterSettings().Add(FunctionCaller.Self, tmpInstancePublicFields));
                    // Because the key is removed after each match, this check only sees a list
                    // produced by the current routine.
                    if (tmpInstancePublicFields.ContainsKey(FrameworkFunctionDefinitions.DailyRoutineFixString))
                    {
                        var tmpResultObject = new FullDayRoutine { FunctionName = tmpName };
                        tmpResultObject.Routine.AddRange(tmpInstancePublicFields[FrameworkFunctionDefinitions.DailyRoutineFixString] as List<DayRoutinePart>);
                        tmpReturn.Add(tmpResultObject);
                        // Cut off Members afterwards
                        tmpInstancePublicFields.Remove(FrameworkFunctionDefinitions.DailyRoutineFixString);
                    }
                }
            }
            return tmpReturn;
        }
    }
}
