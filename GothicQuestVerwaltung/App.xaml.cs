/*
 * Builds one shared RuntimeData at startup, prepares it and the stored validator settings, then
 * opens the NPC overview window, which works on that data.
 */
using System.Windows;
using GothicQuestVerwaltung.Helper;
using GothicQuestVerwaltung.Model;

namespace GothicQuestVerwaltung
{
    public partial class App : Application
    {
        private void ApplicationStartup(object sender, StartupEventArgs e)
        {
            var tmpData = new RuntimeData();
            FrameworkFunctionDefinitions.Initialize(tmpData);
            AssemblyHelper.FillMissingValidatorSettings(Settings.Instance().ValidationList);
            new UI.NPCOverview(tmpData).Show();
        }
    }
}
