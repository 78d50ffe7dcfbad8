/*
 * Runs script functions through CallFunction on data parsed from inline script text, checking that
 * a return ends the function, that called functions see the caller's scopes and get their
 * arguments by position, and that assigned values reach self.
 */
using System.Collections.Generic;
using System.Linq;
using GothicQuestVerwaltung.Helper;
using GothicQuestVerwaltung.Model;
using Xunit;

namespace GothicQuestVerwaltung.Tests
{
    public class FunctionCallerTests
    {
        /// <summary>
        /// Goes through StringToParse, so no file is read; Test.d only names the source.
        /// </summary>
        private static RuntimeData Parse(string inScript)
        {
            var tmpData = new RuntimeData();
            FrameworkFunctionDefinitions.Initialize(tmpData);
            new LoadDaedalusFile(tmpData, "Test.d") { StringToParse = inScript }.Run();
            return tmpData;
        }

        /// <summary>
        /// Wraps a plain value in a one-entry dictionary, the form every argument takes.
        /// </summary>
        private static Dictionary<string, object> Value(string inValue)
        {
            return new Dictionary<string, object> { { "", inValue } };
        }

        [Fact]
        public void AReturnInsideAnIfBodyEndsTheFunction()
        {
            var tmpData = Parse(@"
func int F_Check (var int x)
{
    if (x == 1)
    {
        return TRUE;
    };
    return FALSE;
};");

            // x = 1 takes the if branch; getting TRUE shows that the return there did not fall
            // through to return FALSE.
            Assert.Equal("TRUE", tmpData.GetFunction("F_Check").CallFunction(tmpData, null, new FunctionParameterSettings().Add("x", Value("1"))));
        }

        [Fact]
        public void CallsGetTheCallersScopesTheirArgumentsInOrderAndAssignTheirValue()
        {
            var tmpData = Parse(@"
instance BAU_1_Test (Npc_Default)
{
    name = ""Test""; npctype = NPCTYPE_MAIN;
};
func int F_Two ()
{
    return 2;
};
func void TA_Test (var int start_h)
{
    TA_Min (self, start_h, 00, 22, 00, ZS_Test, ""WP_TEST"");
};
func void F_Call (var int x, var C_NPC slf)
{
    if (x == 1)
    {
        TA_Test (08);
    };
    if (slf == other)
    {
        zwei = 0;
    };
    zwei = F_Two ();
    TA_Min (BAU_1_Test, 22, 00, 08, 00, ZS_Npc, ""WP_NPC"");
};");
            // Parse only queues the NPC in CharsToLoad, so it is registered here by hand under the
            // upper-cased name that TA_Min (BAU_1_Test, ...) uses.
            tmpData.NPCs["BAU_1_TEST"] = new GothicCharacter { _instance = tmpData.CharsToLoad.Single().Item2 };
            var tmpSelf = new Dictionary<string, object>();

            // Self is named as an additional scope and passed first, then x and slf; TA_Test (08)
            // passes only start_h, so its self has to come from the caller.
            tmpData.GetFunction("F_Call").CallFunction(tmpData, new FunctionBaseData(FunctionCaller.Self),
                new FunctionParameterSettings().Add(FunctionCaller.Self, tmpSelf).Add("x", Value("1")).Add("slf", new Dictionary<string, object>()));

            // Both parts land in tmpSelf's list in call order: 08:00-22:00 from TA_Test (08) with
            // the fixed minutes and end, then 22:00-08:00 from the direct TA_Min.
            Assert.Equal(new[] { "08:00-22:00 ZS_Test \"WP_TEST\"", "22:00-08:00 ZS_Npc \"WP_NPC\"" },
                tmpSelf.GetOrCreateListFromDict<DayRoutinePart>(FrameworkFunctionDefinitions.DailyRoutineFixString).Select(inPart => inPart.Start + "-" + inPart.End + " " + inPart.FunctionName + " " + inPart.Location));
            // The later zwei = F_Two () overwrites any earlier value, and the returned 2 is stored
            // as the string "2".
            Assert.Equal("2", tmpSelf["zwei"]);
        }
    }
}
