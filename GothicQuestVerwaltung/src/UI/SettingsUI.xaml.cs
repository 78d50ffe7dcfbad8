/*
 * Settings window that connects three path selectors and a validation grid to the shared Settings
 * instance, and saves that instance whenever one of them changes. Initing blocks saving until the
 * data constructor has set the grid source, so a window built with the parameterless constructor
 * never saves through SaveSettingsEvent.
 */
using System.IO;
using System.Windows;
using System.Windows.Controls;
using GothicQuestVerwaltung.Interface;
using GothicQuestVerwaltung.Model;
using GothicQuestVerwaltung.UI.Parts;

namespace GothicQuestVerwaltung.UI
{
  /// <summary>
  /// Interaktionslogik für SettingsUI.xaml
  /// </summary>
  public partial class SettingsUI : Window, IHasRuntimeData
  {
    public RuntimeData RuntimeData { get; set; }

    public SettingsUI()
    {
      InitializeComponent();
    }

    public SettingsUI(RuntimeData inRuntimeData)
    {
      RuntimeData = inRuntimeData;
      InitializeComponent();
      ValidationGrid.ItemsSource = Settings.Instance().ValidationList;
      // Initing is cleared before the path controls are set, so a stored path that is empty and
      // gets replaced by its default is saved right away.
      Initing    = false;
      SetPathControls();
    }

    private void SetPathControls()
    {
      DialogSavePath.DefaultPath =  () => Path.GetTempPath();
      // Each handler is attached before Path is assigned, so a default filled in by that
      // assignment already reaches the settings.
      DialogSavePath.PathChangedEvent += sender =>
                                         {
                                           Settings.Instance().SpeechExportPath = DialogSavePath.Path;
                                           SaveSettingsEvent(null, null);
                                         };
      DialogSavePath.Path = Settings.Instance().SpeechExportPath;

      GothicItemSavePath.DefaultPath = () => @"C:\Temp";
      GothicItemSavePath.PathChangedEvent += sender =>
                                             {
                                               Settings.Instance().GothicItemPath = GothicItemSavePath.Path;
                                               SaveSettingsEvent(null, null);
                                             };
      GothicItemSavePath.Path = Settings.Instance().GothicItemPath;

      DefaultEditorPath.DefaultPath = () =>
                                      {
                                        // The default editor is the executable inside the folder
                                        // stored as the default value of this registry key.
                                        // Without that value the default is an empty string.
                                        var tmpResult = Microsoft.Win32.Registry.GetValue(@"HKEY_LOCAL_MACHINE\SOFTWARE\Notepad++", null,
                                                                                          null)?.ToString();
                                        if (tmpResult == null)
                                          return "";
                                        return Path.Combine(tmpResult, "Notepad++.exe");
                                      };
      DefaultEditorPath.PathChangedEvent += sender =>
                                            {
                                              Settings.Instance().DefaultDeadalusEditor = DefaultEditorPath.Path;
                                              SaveSettingsEvent(null, null);
                                            };
      DefaultEditorPath.Path = Settings.Instance().DefaultDeadalusEditor;
    }

    public Settings Settings => Settings.Instance();

    private void CheckBox_Checked(object sender, RoutedEventArgs e)
    {
      var tmpCheckBox = sender as CheckBox;
      foreach (ValidatorSettings tmpValidatorSettings in ValidationGrid.ItemsSource)
        if ((object) tmpValidatorSettings.Text == tmpCheckBox.Tag)
          tmpValidatorSettings.Save();
    }

    private bool Initing = true;

    private void SaveSettingsEvent(object sender, RoutedEventArgs e)
    {
      if (Initing)
        return;
      Settings.Instance().Save();
    }
  }
}
