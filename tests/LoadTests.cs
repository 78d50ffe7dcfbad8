/*
 * Checks loading against the shared ScriptFolder data and a few loader parts on their own: NPC,
 * dialog, function and item results and load events, an NPC's routine run from its script, dialogs
 * added concurrently, leaving the read-ahead enumerator early, and the file splitter.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using CoRGEngine.Data;
using GothicQuestVerwaltung.Helper;
using GothicQuestVerwaltung.Model;
using Xunit;

namespace GothicQuestVerwaltung.Tests
{
    public class LoadTests
    {
        [Fact]
        public void LadenReadsNpcsDialogsFunctionsAndItemsOfTheScriptFolder()
        {
            var tmpData = ScriptFolder.Data;

            // Only the two Npc_Default instances become NPCs, keyed by their upper-cased instance
            // names.
            Assert.Equal(new[] { "BAU_900_BAUER", "BAU_901_KNECHT" }, tmpData.NPCs.Keys.OrderBy(inKey => inKey));
            var tmpBauer = tmpData.NPCs["BAU_900_BAUER"];
            Assert.Equal("Bäuerin Anna", tmpBauer.Name);
            Assert.Equal(5, tmpBauer.Level);
            // Number from id = 900; FileName is the bare file name, not the path.
            Assert.Equal("900", tmpBauer.CharacterNumber);
            Assert.Equal("BAU_900_Bauer.d", tmpBauer.FileName);
            // DIA_Fremder_Hallo names XYZ_999_Fremder, so only DIA_Bauer_Hallo belongs to her.
            var tmpQuest = Assert.Single(tmpData.GetQuests(tmpBauer));
            Assert.Equal("DIA_Bauer_Hallo_Info", tmpQuest.Answers.Single().TextId);
            Assert.EndsWith("DIA_BAU_900_Bauer.d", tmpData.QuestPathList[tmpQuest]);
            // Function lookup ignores the case of the name.
            Assert.NotNull(tmpData.GetFunction("dia_bauer_hallo_info"));
            Assert.Equal("Gold", tmpData.Items["ItMi_Gold"].Name);
            // Mainflag keeps the constant's name as written.
            Assert.Equal("ITEM_KAT_NONE", tmpData.Items["ItMi_Gold"].Mainflag);
            // Set by the handlers for DataLoading, DataLoaded and NPC progress in
            // ScriptFolder.Load.
            Assert.True(ScriptFolder.LoadingStarted);
            Assert.True(ScriptFolder.LoadingFinished);
            Assert.NotEmpty(ScriptFolder.Progress);
        }

        [Fact]
        public void AnNpcsInstanceAndDayRoutineRunFromItsScript()
        {
            var tmpBauer = ScriptFolder.Data.NPCs["BAU_900_BAUER"];

            // Create evaluates the instance's fields; daily_routine keeps the function name as
            // written.
            var tmpFields = tmpBauer._instance.Create(ScriptFolder.Data);
            Assert.Equal("Rtn_Start_900", tmpFields["daily_routine"]);

            var tmpRoutine = Assert.Single(tmpBauer.GetAllDayRoutine(ScriptFolder.Data));
            // The routine's function name is upper-cased; TA_Sit_Bench and TA_Sleep forward their
            // arguments to TA_Min, which builds each part.
            Assert.Equal("RTN_START_900", tmpRoutine.FunctionName);
            Assert.Equal(new[] { "08:00-22:00 ZS_Sit_Bench \"NW_FARM1_BENCH\"", "22:00-08:00 ZS_Sleep \"NW_FARM1_BED\"" },
                tmpRoutine.Routine.Select(inPart => inPart.Start + "-" + inPart.End + " " + inPart.FunctionName + " " + inPart.Location));
        }

        [Fact]
        public void DialogsAddedFromSeveralThreadsAtOnceAreAllKept()
        {
            for (int tmpRound = 0; tmpRound < 20; tmpRound++)
            {
                var tmpData = new RuntimeData();

                // 2000 parallel AddDialog calls for one character, repeated 20 times to give a
                // race a chance to show; each round must keep all 2000 quests.
                Parallel.For(0, 2000, inIndex => tmpData.AddDialog(new Quest { Id = "DIA_" + inIndex, CharacterId = "BAU_900_Bauer" }));

                Assert.Equal(2000, tmpData.GetQuests(new GothicCharacter { CharacterId = "BAU_900_Bauer" }).Distinct().Count());
            }
        }

        [Fact]
        public void ReadingAheadStopsCleanlyWhenTheCallerLeavesEarly()
        {
            // FileList maps a lower-cased file name to its path.
            var tmpPath = ScriptFolder.Data.FileList["it_misc.d"];
            var tmpRead = new List<byte[]>();

            // Twenty reads of one path with 5 read ahead; break disposes the enumerator while
            // reads are pending, and the test fails if that throws.
            foreach (var tmpBytes in new FilePreloadEnumerator(Enumerable.Repeat(tmpPath, 20).ToList(), 5))
            {
                tmpRead.Add(tmpBytes);
                break;
            }

            Assert.Equal(File.ReadAllBytes(Path.Combine(ScriptFolder.Root, "Items", "IT_Misc.d")), Assert.Single(tmpRead));
        }

        [Fact]
        public void TheSplitterCutsOnlyAtTopLevelSemicolons()
        {
            // Semicolons and braces inside strings, after an escaped quote, in a block comment and
            // in a line comment must not cut; only the final "};" is at top level.
            var tmpBlock = "instance A (C_Item) { name = \"a;}\\\"x\"; /* b; */ text[0] = \"(\"; // c;}\n value = 1; };\n";
            var tmpText = string.Concat(Enumerable.Repeat(tmpBlock, 4));

            // Four blocks give five chunks: one per block and a last one holding only the final
            // newline.
            var tmpChunks = FileSplitHelper.FileDataSplitter(tmpText, 5).ToList();

            // No text is lost or doubled between chunks.
            Assert.Equal(tmpText, string.Concat(tmpChunks));
            Assert.Equal(5, tmpChunks.Count);
            // The newline after each cut starts the next chunk, hence the trims.
            Assert.All(tmpChunks.Take(4), inChunk => Assert.Equal(tmpBlock.TrimEnd('\n'), inChunk.TrimStart('\n')));
        }
    }
}
