/*
 * Builds the one test fixture that all test classes share. On first access of Data it writes Files
 * into a fresh temp folder, points the global Settings at that folder, and runs the full load with
 * handlers that record the start, the finish and the NPC progress. It then waits for the load's
 * callback, so tests get fully loaded data or a timeout. All tests see the same RuntimeData and
 * the same files, so changes made by one, such as the items ExportTests rewrites and adds, stay
 * visible to the others.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Threading;
using GothicQuestVerwaltung.Helper;
using GothicQuestVerwaltung.Model;

namespace GothicQuestVerwaltung.Tests
{
    /// <summary>
    /// A small script folder, written once in Windows-1252 and loaded as "Laden" loads it.
    /// </summary>
    public static class ScriptFolder
    {
        /// <summary>
        /// A new GUID per run keeps a run from reading files left by an earlier one.
        /// </summary>
        public static readonly string Root = Path.Combine(Path.GetTempPath(), "GothicQuestVerwaltungTests_" + Guid.NewGuid().ToString("N"));
        /// <summary>
        /// Filled under a lock in the handler, since progress events may be raised on other
        /// threads.
        /// </summary>
        public static readonly List<Tuple<int, int>> Progress = new List<Tuple<int, int>>();
        public static bool LoadingStarted;
        public static bool LoadingFinished;

        /// <summary>
        /// Lazy's default mode runs Load only once, even when tests of several classes ask for Data
        /// at the same time.
        /// </summary>
        private static readonly Lazy<RuntimeData> _data = new Lazy<RuntimeData>(Load);
        public static RuntimeData Data => _data.Value;

        /// <summary>
        /// Keys are paths relative to Root; the two wav entries only need to exist, marking
        /// DIA_Bauer_Hallo_15_00 and 15_04 as recorded.
        /// </summary>
        public static readonly Dictionary<string, string> Files = new Dictionary<string, string>
        {
            [@"AI/TA.d"] = @"
func void TA_Sit_Bench (var int start_h, var int start_m, var int stop_h, var int stop_m, var string waypoint)
{
    TA_Min (self, start_h, start_m, stop_h, stop_m, ZS_Sit_Bench, waypoint);
};
FUNC VOID TA_Sleep (VAR INT start_h, VAR INT start_m, VAR INT stop_h, VAR INT stop_m, VAR STRING waypoint)
{
    TA_Min (self, start_h, start_m, stop_h, stop_m, ZS_Sleep, waypoint);
};",
            [@"Story/NPC/BAU_900_Bauer.d"] = @"
instance BAU_900_Bauer (Npc_Default)
{
    // ------ NSC ------
    name        = ""Bäuerin Anna"";
    guild       = GIL_BAU;
    id          = 900;
    npctype     = NPCTYPE_MAIN;
    level       = 5;
    B_SetNpcVisual (self, FEMALE, ""Hum_Head_Babe"", FaceBabe_N_Anne, BodyTex_N, NO_ARMOR);
    daily_routine = Rtn_Start_900;
};
FUNC VOID Rtn_Start_900 ()
{
    TA_Sit_Bench (08,00,22,00,""NW_FARM1_BENCH"");
    TA_Sleep     (22,00,08,00,""NW_FARM1_BED"");
};
instance BAU_901_Knecht (Npc_Default)
{
    name = ""Knecht""; id = 901; npctype = NPCTYPE_AMBIENT; level = 3;
    daily_routine = Rtn_Start_901;
};
FUNC VOID Rtn_Start_901 ()
{
    TA_Sit_Bench (08,00,20,00,""NW_FARM1_BENCH"");
    TA_Sleep     (22,00,08,00,""NW_FARM1_BED"");
};",
            [@"Story/Dialoge/DIA_BAU_900_Bauer.d"] = @"
instance DIA_Bauer_Hallo (C_INFO)
{
    npc         = BAU_900_Bauer;
    nr          = 1;
    condition   = DIA_Bauer_Hallo_Condition;
    information = DIA_Bauer_Hallo_Info;
    permanent   = FALSE;
    description = ""Hallo!"";
};
func int DIA_Bauer_Hallo_Condition ()
{
    return TRUE;
};
func void DIA_Bauer_Hallo_Info ()
{
    AI_Output (other, self, ""DIA_Bauer_Hallo_15_00""); //Grüß dich.
    AI_Output (self, other, ""DIA_Bauer_Hallo_17_01""); //Was willst du?
    AI_Output (self, other, ""DIA_Bauer_Hallo_17_02""); //Geh weiter.
    if (hero.guild == GIL_BAU)
    {
        AI_Output (self, other, ""DIA_Bauer_Hallo_17_03""); //Du bist einer von uns.
    }
    else
    {
        B_Say (self, other, ""$NOTNOW"");
    };
    AI_Output (hero, self, ""DIA_Bauer_Hallo_15_04""); //Und tschüss.
    AI_StopProcessInfos (self);
};
instance DIA_Fremder_Hallo (C_INFO)
{
    npc         = XYZ_999_Fremder;
    nr          = 1;
    condition   = DIA_Fremder_Hallo_Condition;
    information = DIA_Fremder_Hallo_Info;
};",
            [@"Items/IT_Misc.d"] = @"
instance ItMi_Gold (C_Item)
{
    name        = ""Gold"";
    mainflag    = ITEM_KAT_NONE;
    flags       = ITEM_MULTI;
    value       = 1;
    visual      = ""ItMi_Gold.3DS"";
    material    = MAT_METAL;
    description = name;
    text[5]     = NAME_Value;
    count[5]    = value;
};
INSTANCE ItMi_Erste (C_ITEM)
{
    name = ""Erste""; mainflag = ITEM_KAT_NONE; value = 2;
};
INSTANCE ItMi_Zweite (C_ITEM)
{
    name = ""Zweite""; mainflag = ITEM_KAT_NONE; value = 3; /* Preis; alt */
};
INSTANCE ItMi_Dritte(C_ITEM)
{
    name = ""Dritte""; mainflag = ITEM_KAT_NONE; value = 4;
};",
            [@"Sound/Speech/DIA_Bauer_Hallo_15_00.wav"] = "RIFF",
            [@"Sound/Speech/DIA_Bauer_Hallo_15_04.wav"] = "RIFF",
        };

        private static RuntimeData Load()
        {
            foreach (var tmpFile in Files)
            {
                var tmpPath = Path.Combine(Root, tmpFile.Key);
                Directory.CreateDirectory(Path.GetDirectoryName(tmpPath));
                // Written as Windows-1252, so reading them back must use the same code page to
                // keep names such as Bäuerin intact.
                File.WriteAllText(tmpPath, tmpFile.Value, Encoding.GetEncoding(1252));
            }
            // Settings is a single global instance, so these paths hold for every later test.
            Settings.Instance().GothicPath = Root;
            // New items without a script file of their own go to this Neu folder, as gsa_Items.d
            // in ExportTests shows.
            Settings.Instance().GothicItemPath = Directory.CreateDirectory(Path.Combine(Root, "Neu")).FullName;

            var tmpData = new RuntimeData();
            // The same preparation App does before loading.
            FrameworkFunctionDefinitions.Initialize(tmpData);
            tmpData.Event.DataLoading += () => LoadingStarted = true;
            tmpData.Event.DataLoaded += () => LoadingFinished = true;
            tmpData.Event.ProgressBarUpdated += (inId, inCurrent, inMax, inText) =>
            {
                // Only NPC progress is kept, as current and max pairs; LoadTests checks that some
                // arrived.
                if (inId == PrototypeData.NPC)
                    lock (Progress) Progress.Add(Tuple.Create(inCurrent, inMax));
            };
            // The callback signals completion, so waiting turns the load into a blocking call, and
            // the timeout fails a hung load instead of blocking the test run.
            var tmpDone = new ManualResetEventSlim();
            LoadGothicDataHelper.LoadGothicData(tmpData, (inSender, inArgs) => tmpDone.Set());
            if (!tmpDone.Wait(TimeSpan.FromSeconds(120)))
                throw new TimeoutException("Laden hat nicht geantwortet");
            return tmpData;
        }
    }
}
