/*
 * Runs validators against the script data in ScriptFolder.Data and checks each message by its Text
 * and its BaseObjectName. The tests also store ValidatorSettings and Settings with Save and read
 * them back through DataCollection.
 */
using System.Linq;
using DataAccess;
using GothicQuestVerwaltung.Model;
using GothicQuestVerwaltung.Model.Validate;
using Xunit;

namespace GothicQuestVerwaltung.Tests
{
    public class ValidationTests
    {
        [Fact]
        public void ADayRoutineWithAGapIsReportedForItsNpc()
        {
            var tmpMessages = new ValidateDayRoutine().Validate(ScriptFolder.Data).ToList();

            // Sequence equality compares in order, so the gap message must come before the surplus
            // message.
            Assert.Equal(new[] { "Tagesroutine RTN_START_901 hat ein Loch ab 20:00", "Tagesroutine RTN_START_901 hat 2 überzählige Einträge" }, tmpMessages.Select(inItem => inItem.Text));
            // BaseObjectName carries the lower-case name, not the routine name.
            Assert.All(tmpMessages, inItem => Assert.Equal("bau_901_knecht", inItem.BaseObjectName));
        }

        [Fact]
        public void MissingRecordingsAndUnknownSpeakersAreReportedOnceForTheirDialog()
        {
            var tmpMessages = new ValidateDialogSpeechExists().Validate(ScriptFolder.Data).ToList();

            // The actual texts are sorted, so the three expected recordings (suffixes 01 to 03)
            // match whatever order the validator emits them in.
            Assert.Equal(new[] { "01", "02", "03" }.Select(inItem => "Fehlende wav. Datei \"DIA_Bauer_Hallo_17_" + inItem + "\" im Dialog DIA_Bauer_Hallo_Info"),
                tmpMessages.Where(inItem => inItem.BaseObjectName == "dia_bauer_hallo").Select(inItem => inItem.Text).OrderBy(inItem => inItem));
            // Assert.Single fails on zero matches and on several.
            var tmpUnknown = Assert.Single(tmpMessages, inItem => inItem.BaseObjectName == "dia_fremder_hallo");
            Assert.Equal("CharakterId nicht gefunden:XYZ_999_Fremder. Func;DIA_Fremder_Hallo", tmpUnknown.Text);
            // 4 is the three missing recordings plus the one unknown speaker, so no other message
            // is allowed.
            Assert.Equal(4, tmpMessages.Count);
        }

        [Fact]
        public void OnlyTheValidatorsSwitchedOnInTheStoredSettingsRun()
        {
            new ValidatorSettings { ClassName = typeof(ValidateDayRoutine).FullName, IsActive = true }.Save();
            new ValidatorSettings { ClassName = typeof(ValidateDialogSpeechExists).FullName, IsActive = false }.Save();

            // The query is lazy, so each assertion below runs the active validators again.
            var tmpMessages = new DataCollection<ValidatorSettings>().Where(inItem => inItem.IsActive).SelectMany(inItem => inItem.Instance.Validate(ScriptFolder.Data));

            Assert.All(tmpMessages, inItem => Assert.Equal("bau_901_knecht", inItem.BaseObjectName));
            // Only the two day-routine messages remain, because the dialog validator is stored as
            // inactive.
            Assert.Equal(2, tmpMessages.Count());
        }

        [Fact]
        public void TheSettingsAreKeptBetweenStarts()
        {
            var tmpSettings = Settings.Instance();
            tmpSettings.DefaultDeadalusEditor = "/usr/bin/editor";
            tmpSettings.Autoload = true;
            tmpSettings.Save();

            // Exactly one stored Settings record must exist after Save.
            var tmpStored = Assert.Single(new DataCollection<Settings>());
            Assert.Equal("/usr/bin/editor", tmpStored.DefaultDeadalusEditor);
            Assert.True(tmpStored.Autoload);
            Assert.Equal(tmpSettings.GothicPath, tmpStored.GothicPath);
        }
    }
}
