using CoRGEngine.Data;
using DaedalusParser;
using GothicQuestVerwaltung.Model;
using GothicQuestVerwaltung.ViewModels.Main;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.CompilerServices;

namespace GothicQuestVerwaltung.Helper
{
    public static class GothicDataHelper
    {
        public static GothicCharacter GetGothiChar(this InstanceDefContext tmpInstance, string inPath, RuntimeData inData)
        {
            var tmpInstancePublicFields = FunctionCaller.Create(tmpInstance, inData);

            var tmpNewChar = new GothicCharacter();
            tmpNewChar.CharacterId = tmpInstance.GetName();
            // The quotes around the script string literal are removed.
            tmpNewChar.Name = tryGet(tmpInstancePublicFields, "name")?.ToString().Trim(new char[] { '"' });
            tmpNewChar.InstanceName = tryGet(tmpInstancePublicFields, "npctype")?.ToString();
            // This overwrites the npctype value set just above, so InstanceName ends up as the
            // guild.
            tmpNewChar.InstanceName = tryGet(tmpInstancePublicFields, "guild")?.ToString();
            // Throws FormatException when level is not a plain integer, such as an expression or a
            // constant name.
            tmpNewChar.Level = int.Parse(tryGet(tmpInstancePublicFields, "level")?.ToString() ?? "0");
            tmpNewChar.CharacterNumber = tryGet(tmpInstancePublicFields, "id")?.ToString() ?? "0";
            tmpNewChar.FileName = Path.GetFileName(inPath);

            return tmpNewChar;
        }

        private static object tryGet(this Dictionary<string, object> tmpInstancePublicFields, string inKey)
        {
            tmpInstancePublicFields.TryGetValue(inKey, out var outVal);
            return outVal;
        }


        public static Quest GetDialog(this InstanceDefContext tmpInstance)
        {
            var tmpInstancePublicFields = tmpInstance.GetAllInstancePublicFields().ToList();


            var tmpNewDialog = new Quest();
            tmpNewDialog.CharacterId = tmpInstancePublicFields.GetValueForContext("npc")?.ToString();
            tmpNewDialog.Id = tmpInstance.GetName();
            // A failed parse leaves IsPermanent at its default value.
            if (bool.TryParse(tmpInstancePublicFields.GetValueForContext("permanent"), out var tmpIsPermament))
            {
                tmpNewDialog.IsPermanent = tmpIsPermament;
            }
            tmpNewDialog.Dialog = new Dialog();
            tmpNewDialog.Dialog.ParentId = tmpNewDialog.Id;
            tmpNewDialog.Dialog.Title = tmpInstancePublicFields.GetValueForContext("description")?.ToString();
            tmpNewDialog.Requirements = new List<Requirement> { new Requirement { QuestId = tmpNewDialog.Id, Name = tmpInstancePublicFields.GetValueForContext("condition")?.ToString() } };
            tmpNewDialog.Answers = new List<Answer> { new Answer { QuestId = tmpNewDialog.Id, TextId = tmpInstancePublicFields.GetValueForContext("information")?.ToString() } };

            return tmpNewDialog;
        }
    }
}
