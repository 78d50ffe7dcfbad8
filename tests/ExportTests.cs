/*
 * Checks the exports against the shared ScriptFolder data: the HTML table of an NPC's dialog
 * lines, saving an item either by rewriting its block in its script file or by appending a new id
 * to gsa_Items.d, and the CSV item list.
 */
using System;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using GothicQuestVerwaltung.Helper;
using GothicQuestVerwaltung.Model;
using Xunit;

namespace GothicQuestVerwaltung.Tests
{
    public class ExportTests
    {
        [Fact]
        public void TheDialogExportListsEachSpokenLineWithSpeakerRecordingTextAndStatus()
        {
            var tmpHtml = ExportHelper.GetHTML(ScriptFolder.Data.NPCs["BAU_900_BAUER"], ScriptFolder.Data);

            // The listener other and self become Held and the NPC's name; a line whose wav exists
            // under Sound/Speech is done, while 17_01 has none and is open.
            Assert.Contains("<tr><td>Held</td><td>Bäuerin Anna</td><td>dia_bauer_hallo_15_00</td><td>Grüß dich.</td><td class=\"done\"></td></tr>", tmpHtml);
            Assert.Contains("<tr><td>Bäuerin Anna</td><td>Held</td><td>dia_bauer_hallo_17_01</td><td>Was willst du?</td><td class=\"open\"></td></tr>", tmpHtml);
            // A speaker that is no scope: the hero speaks.
            Assert.Contains("<tr><td>Held</td><td>Bäuerin Anna</td><td>dia_bauer_hallo_15_04</td><td>Und tschüss.</td><td class=\"done\"></td></tr>", tmpHtml);
            // Five rows for the five AI_Output calls, the one inside the if included; B_Say adds
            // none.
            Assert.Equal(5, Regex.Matches(tmpHtml, "<tr><td>").Count);
        }

        [Fact]
        public void SavingAnItemRewritesOnlyItsBlockAndANewIdGoesToGsaItems()
        {
            var tmpData = ScriptFolder.Data;
            // Changed on a clone, so Items keeps the old object until AddReplaceInstance stores
            // the new one.
            var tmpItem = tmpData.Items["ItMi_Zweite"].Clone();
            tmpItem.Name = "Zweite neu";
            var tmpOld = ScriptFolder.Files["Items/IT_Misc.d"];
            var tmpStart = tmpOld.IndexOf("INSTANCE ItMi_Zweite");

            ExportHelper.AddReplaceInstance(tmpData, tmpItem.Id, tmpItem.ToString());

            // Expected file: the old text up to the header, the new block, then everything after
            // the block's first "};", so the block comment inside the old block is dropped with
            // it.
            Assert.Equal(tmpOld.Substring(0, tmpStart) + tmpItem.ToString() + tmpOld.Substring(tmpOld.IndexOf("};", tmpStart) + 2),
                File.ReadAllText(Path.Combine(ScriptFolder.Root, "Items", "IT_Misc.d"), GothicDataHelper.Encoding));
            Assert.Equal("Zweite neu", tmpData.Items["ItMi_Zweite"].Name);

            // A header written without a space before the parenthesis.
            var tmpThird = tmpData.Items["ItMi_Dritte"].Clone();
            tmpThird.Name = "Dritte neu";
            // ItMi_Dritte is the last block, so the file must now end with the new block and the
            // old header must be gone.
            ExportHelper.AddReplaceInstance(tmpData, tmpThird.Id, tmpThird.ToString());

            var tmpFile = File.ReadAllText(Path.Combine(ScriptFolder.Root, "Items", "IT_Misc.d"), GothicDataHelper.Encoding);
            Assert.EndsWith(tmpThird.ToString(), tmpFile);
            Assert.DoesNotContain("ItMi_Dritte(", tmpFile);

            var tmpNew = tmpData.Items["ItMi_Gold"].Clone();
            tmpNew.Id = "ItMi_Neu";
            // An id that no script file defines is appended, with a line break, to gsa_Items.d in
            // GothicItemPath, which ScriptFolder set to its Neu folder.
            ExportHelper.AddReplaceInstance(tmpData, tmpNew.Id, tmpNew.ToString());

            Assert.Equal(tmpNew.ToString() + Environment.NewLine, File.ReadAllText(Path.Combine(Settings.Instance().GothicItemPath, "gsa_Items.d"), GothicDataHelper.Encoding));
            Assert.Equal("Gold", tmpData.Items["ItMi_Neu"].Name);
        }

        [Fact]
        public void TheItemListIsExportedWithTranslatedHeadersAndOneRowPerItem()
        {
            var tmpData = ScriptFolder.Data;

            // Split on CRLF with empty entries dropped, so a trailing line break adds no row.
            var tmpLines = new StreamReader(ExportItemListAsCsvHelper.Export(tmpData)).ReadToEnd().Split(new[] { "\r\n" }, StringSplitOptions.RemoveEmptyEntries);

            // Id and Name, then German labels for description and value, then the other fields,
            // text[5] shown as Text 5.
            Assert.Equal("Id,Name,Beschreibung,Wert,count[5],flags,mainflag,material,Text 5,visual", tmpLines[0]);
            // Values stay as written: description = name gives name, count[5] = value gives value.
            Assert.Contains("ItMi_Gold,Gold,name,1,value,ITEM_MULTI,ITEM_KAT_NONE,MAT_METAL,NAME_Value,ItMi_Gold.3DS", tmpLines);
            Assert.Equal(tmpData.Items.Count + 1, tmpLines.Length);
        }
    }
}
