/*
 * Code-behind for the NPC overview window, which lists loaded characters and lets the user filter,
 * sort, inspect, validate and export them. When the window loads it binds the list to the shared
 * RuntimeData NPCs, subscribes to RuntimeData.Event for load, action and progress notifications,
 * and optionally starts a load at once. Loading and validation run off the UI thread and report
 * back through events, so every control update from them goes through Dispatcher.Invoke. Button
 * and menu states follow those events: during a load they are disabled, and they are enabled again
 * once loading ends.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using CsvHelper;
using static DaedalusParser;
using GothicQuestVerwaltung.Helper;
using GothicQuestVerwaltung.Interface;
using GothicQuestVerwaltung.Model;
using GothicQuestVerwaltung.View;
using Settings = GothicQuestVerwaltung.Model.Settings;
using GothicQuestVerwaltung.UI.Parts;

namespace GothicQuestVerwaltung.UI
{
    public partial class NPCOverview : Window, IHasRuntimeData
    {
        public RuntimeData RuntimeData { get; set; }

        /// <summary>
        /// Character whose details and routines are currently shown, set when a not-yet-selected
        /// row is clicked.
        /// </summary>
        GothicCharacter CurrentlySelected;
        /// <summary>
        /// Sort state for the NPC list: the header clicked last and its direction, so a second
        /// click on the same header flips the order.
        /// </summary>
        private ListSortDirection _sortDirection;
        private GridViewColumnHeader _sortColumn;

        public NPCOverview(RuntimeData inData)
        {
            RuntimeData = inData;
            InitializeComponent();
            // Setup waits for Loaded, which fires after the window is initialized and shown, so
            // the named controls exist before the handler touches them.
            Loaded += NPCOverview_Loaded;
        }

        private void NPCOverview_Loaded(object sender, RoutedEventArgs e)
        {
            InitializeData();
            InitializeEvents();
            // The source is a deferred LINQ query over RuntimeData.NPCs sorted by CharacterId, so
            // refreshing the default view re-runs it and picks up NPCs added by a later load,
            // wrapping each in a fresh GothicCharacterView.
            lvUsers.ItemsSource = RuntimeData.NPCs.Select(inItem => inItem.Value).OrderBy(inItem => inItem.CharacterId).Select(inItem => new GothicCharacterView(inItem));
            // The filter is attached to the default view of this source and is evaluated again
            // whenever that view is refreshed.
            CollectionViewSource.GetDefaultView(lvUsers.ItemsSource).Filter = UserFilter;
            Closing += ProgrammEnded;
            RuntimeData.Event.ProgressBarUpdated += Event_UpdateProgressBar;

            // InitializeData has already run, so an automatic load uses the saved Gothic path.
            if(Settings.Instance().Autoload)
            {
                LoadData_Clicked(sender, e);
            }
        }

        private void InitializeEvents()
        {
            RuntimeData.Event.DataLoading += DataLoadingStarted;
            RuntimeData.Event.DataLoaded += DataLoadingEnded;
            RuntimeData.Event.ActionRunningStarted += ActionStarted;
            RuntimeData.Event.AllRunningActionsEnded += ActionEnded;
        }

        private void DataLoadingStarted()
        {
            DataLoadingEventCalled(false);
        }

        private void DataLoadingEnded()
        {
            DataLoadingEventCalled(true);
        }

        private void ActionStarted()
        {
            ActionChanged(false);
        }

        private void ActionEnded()
        {
            ActionChanged(true);
        }

        /// <summary>
        /// Only the Load button follows running actions: it is disabled when an action starts and
        /// enabled again when all of them have ended.
        /// </summary>
        private void ActionChanged(bool inActionEnded)
        {
            DispatcherInvoke(() => 
            {
                Load.IsEnabled = inActionEnded;
            });
        }

        /// <summary>
        /// Called with false when loading starts and true when it ends, so validation, loading, the
        /// item window and dialog export are unavailable while data is incomplete.
        /// </summary>
        private void DataLoadingEventCalled(bool inDataLoaded)
        {
            DispatcherInvoke(() => 
            {
                Validate.IsEnabled = inDataLoaded;
                Load.IsEnabled = inDataLoaded;
                OpenItemMenu.IsEnabled = inDataLoaded;
                ExportDialogsMenu.IsEnabled = inDataLoaded;
            });
        }

        private void DispatcherInvoke(Action inAction)
        {
            Dispatcher.Invoke(inAction);
        }

        /// <summary>
        /// Progress events are shared across windows; only those tagged with PrototypeData.NPC
        /// update this window's bar. This method is also called directly from worker tasks, so the
        /// control updates are marshalled to the UI thread.
        /// </summary>
        private void Event_UpdateProgressBar(string inProgressBarIdentifier, int inCurrent, int inMax, string inDescription)
        {
            if (inProgressBarIdentifier != PrototypeData.NPC)
            {
                return;
            }

            Dispatcher.Invoke(() =>
            {
                Progress.Maximum = inMax;
                Progress.Value = inCurrent;
                ProgressLabel.Content = inDescription;
            });
        }

        protected void NpcListHeaderClicked(object sender, RoutedEventArgs e)
        {
            // OriginalSource is not always a header, so anything else is ignored.
            GridViewColumnHeader columnHeader = e.OriginalSource as GridViewColumnHeader;

            if (columnHeader is null)
            {
                return;
            }
            
            if (_sortColumn == columnHeader)
            {
                _sortDirection = _sortDirection == ListSortDirection.Descending ? ListSortDirection.Ascending : ListSortDirection.Descending;
            }
            else
            {
                _sortColumn = columnHeader;
                _sortDirection = ListSortDirection.Ascending;
                // A newly chosen column starts ascending and is widened by 20 pixels beyond its
                // current rendered width.
                columnHeader.Column.Width = columnHeader.ActualWidth + 20;
            }

            // The sort property comes from the column's DisplayMemberBinding path; columns bound
            // another way leave it empty.
            string sortBy = string.Empty;

            if (_sortColumn.Column.DisplayMemberBinding is Binding bind)
            {
                sortBy = bind.Path.Path;
            }

            CollectionView dataView = (CollectionView)CollectionViewSource.GetDefaultView(lvUsers.ItemsSource);
            // Clearing first keeps a single sort key, so the list is ordered only by the last
            // clicked column.
            dataView.SortDescriptions.Clear();
            dataView.SortDescriptions.Add(new SortDescription(sortBy, _sortDirection));
        }

        /// <summary>
        /// With filter text, a row is kept when CharacterId or Name contains it, ignoring case; for
        /// example, "bau" keeps an NPC whose id contains "BAU". Empty filter text keeps every row.
        /// </summary>
        private bool UserFilter(object item)
        {
            if (string.IsNullOrEmpty(txtFilter.Text))
            {
                return true;
            }

            GothicCharacter tmpCharacter = (item as GothicCharacterView)?.Character;

            if (string.IsNullOrEmpty(tmpCharacter.Name + tmpCharacter.CharacterId))
            {
                return false;
            }

            if (tmpCharacter.CharacterId?.IndexOf(txtFilter.Text, StringComparison.OrdinalIgnoreCase) >= 0)
            {
                return true;
            }

            return tmpCharacter.Name?.IndexOf(txtFilter.Text, StringComparison.OrdinalIgnoreCase) >= 0;
        }

        /// <summary>
        /// Refresh re-applies UserFilter to every row on each keystroke.
        /// </summary>
        private void txtFilter_TextChanged(object sender, TextChangedEventArgs e)
        {
            CollectionViewSource.GetDefaultView(lvUsers.ItemsSource).Refresh();
        }

        /// <summary>
        /// Binds the path picker to the saved Gothic path, with the user's Personal folder as its
        /// default, and saves the settings each time the user changes the path.
        /// </summary>
        public void InitializeData()
        {
            LoadingPath.DefaultPath = ()=> Environment.GetFolderPath(Environment.SpecialFolder.Personal);
            LoadingPath.Path = Settings.Instance().GothicPath;
            LoadingPath.PathChangedEvent += _ =>
            {
                Settings.Instance().GothicPath = LoadingPath.Path;
                Settings.Instance().Save();
            };
        }

        private void ProgrammEnded(object sender, CancelEventArgs e)
        {
            Settings.Instance().Save();
        }

        /// <summary>
        /// Settings are saved and the shared data cleared before reloading, so the load starts from
        /// an empty RuntimeData using the current path; GothicDataLoaded is the callback once
        /// loading has finished.
        /// </summary>
        private void LoadData_Clicked(object sender, EventArgs e)
        {
            ProgrammEnded(null, null);
            RuntimeData.Clear();
            InitializeData();
            LoadGothicDataHelper.LoadGothicData(RuntimeData, GothicDataLoaded);
        }

        private void GothicDataLoaded(object sender, EventArgs e)
        {
            // Resets this window's progress bar to 0 of 10 with no text after loading.
            Event_UpdateProgressBar(PrototypeData.NPC, 0, 10, "");
            Dispatcher.Invoke(() =>
            {
                CollectionViewSource.GetDefaultView(lvUsers.ItemsSource).Refresh();
            });
        }

        public void ListViewItem_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // The preview event fires before selection changes, so a click on the row that is
            // already selected skips rebuilding the details.
            if (!(sender is ListViewItem content) ||  content.IsSelected)
            {
                return;
            }

            CurrentlySelected = (content.Content as GothicCharacterView)?.Character;

            if(CurrentlySelected == null)
            {
                return;
            }

            // The details list is built from the name/value dictionary that FunctionCaller.Create
            // returns for the character's instance.
            Dictionary<string, object> tmpInfos = FunctionCaller.Create(CurrentlySelected._instance, RuntimeData);
            userDetails.ItemsSource = tmpInfos.ToList();

            RoutinePanel.Children.Clear();
            RoutinePanel.RowDefinitions.Clear();

            List<FullDayRoutine> tmpRoutineList = GothicCharacterHelper.GetAllDayRoutine(CurrentlySelected, RuntimeData).OrderBy(inItem => inItem.Routine.Count).ToList();
            // Routines are laid out in a grid three columns wide. With 7 routines the loop adds
            // rows 0 to 2, and the seventh routine (j = 6) goes to row 2, column 0.
            int tmpMax = 3;
            for (int i = 0; i <= (tmpRoutineList.Count/tmpMax); i++)
            {
                RoutinePanel.RowDefinitions.Add(new RowDefinition {Height = GridLength.Auto});
            }

            int j = 0;
            // Routines with the most entries are placed first, filling the grid left to right and
            // then top to bottom.
            foreach (FullDayRoutine routine in tmpRoutineList.OrderByDescending(inItem => inItem.Routine.Count))
            {
                Grid grid = UIHelper.CreateNamesList(routine.Routine, routine.FunctionName);
                Grid.SetColumn(grid, j%tmpMax);
                Grid.SetRow(grid, j/tmpMax);
                j++;

                RoutinePanel.Children.Add(grid);
            }
        }

        private void Validation_Clicked(object sender, RoutedEventArgs e)
        {
            // ActionStarted disables Load; each validator task below calls ActionFinished when it
            // completes.
            RuntimeData.Event.ActionStarted();
            List<Message> tmpFullList = new List<Message>();

            Event_UpdateProgressBar(PrototypeData.NPC, 5, 100, "Validatoren Laden");
            // Validator settings are read from the data store each time, so activation changes
            // apply to the next run.
            List<ValidatorSettings> tmpValidatorList = new DataAccess.DataCollection<ValidatorSettings>().ToList();

            Event_UpdateProgressBar(PrototypeData.NPC, 5, 100, "Validieren");

            foreach (ValidatorSettings tmpValidator in tmpValidatorList)
            {
                if(tmpValidator.IsActive)
                {
                    // Each active validator runs on its own task and collects its messages locally
                    // before merging them.
                    Task.Run(() =>
                    {
                        List<Message> tmpList = new List<Message>();

                        foreach (var tmpMessage in tmpValidator.Instance.Validate(RuntimeData))
                        {
                            tmpList.Add(tmpMessage);
                            // A log entry is written for every 1000 messages collected, reporting
                            // the running total.
                            if (tmpList.Count % 1000 == 0)
                            {
                                new LogEntry($"{tmpList.Count} Validierungsfehler gefunden").Save();
                            }
                        }

                        // The shared list is only modified inside Dispatcher.Invoke, so merges
                        // from parallel tasks happen one at a time on the UI thread. A new copy is
                        // assigned as ItemsSource so the list control shows the merged results.
                        Dispatcher.Invoke(() =>
                        {
                            tmpFullList.AddRange(tmpList);
                            ValidationResult.ItemsSource = tmpFullList.ToList();
                        });

                        // After each validator finishes, the progress bar is reset to 0 of 5 with
                        // no text.
                        Event_UpdateProgressBar(PrototypeData.NPC, 0, 5, "");
                        RuntimeData.Event.ActionFinished();
                    });
                }
            }
        }

        private void ShowSettingsEvent(object sender, RoutedEventArgs e)
        {
            new SettingsUI(RuntimeData).Show();
        }

        private void ExportNPCDialog(object sender, RoutedEventArgs e)
        {
            // The menu item's CommandParameter picks the NPC: the first entry whose key contains
            // the parameter in upper case.
            object tmpParameter = (sender as MenuItem).CommandParameter;
            GothicCharacter tmpCharacter = RuntimeData.NPCs.FirstOrDefault(inItem => inItem.Key.Contains(tmpParameter?.ToString().ToUpper())).Value;

            if (tmpCharacter == null)
            {
                MessageBox.Show("Bitte zuerst einen Character auswählen");
                return;
            }

            // The exported HTML file is opened with its associated application.
            Process.Start(ExportSpeechData(tmpCharacter));
        }

        /// <summary>
        /// Writes the character's HTML export to SpeechExportPath as "&lt;CharacterId&gt;.html",
        /// replacing any existing file, and returns the path.
        /// </summary>
        private string ExportSpeechData(GothicCharacter tmpCharacter)
        {
            string tmpHTML = ExportHelper.GetHTML(tmpCharacter, RuntimeData);
            var tmpPath = Path.Combine(Settings.Instance().SpeechExportPath, tmpCharacter.CharacterId + ".html");
            File.WriteAllText(tmpPath, tmpHTML);
            return tmpPath;
        }

        private void ShowItemWindow(object sender, RoutedEventArgs e)
        {
            new ItemOverview(RuntimeData).Show();
        }

        /// <summary>
        /// Opens the script file that defines the message's base object. Instance definitions are
        /// searched first by lowercased name; otherwise the function whose name matches is looked
        /// up, and its lowercased path is mapped through FileList to the stored path. If both fail,
        /// null is passed on.
        /// </summary>
        private void OpenFileOfValidation_Event(object sender, MouseButtonEventArgs e)
        {
            if (!(sender is ListViewItem item))
            {
                return;
            }

            Message tmpMessage = item.Content as Message;
            string tmpPath = null;

            foreach (KeyValuePair<string, List<InstanceDefContext>> tmpPair in RuntimeData.InstanceDefinitionList)
            {
                // GetName() is lowercased but BaseObjectName is compared as it is, so this only
                // matches when BaseObjectName is lowercase.
                if (tmpPair.Value.Any(inItem => inItem.GetName().ToLower() == tmpMessage.BaseObjectName))
                {
                    tmpPath = tmpPair.Key;
                    break;
                }
            }

            if (string.IsNullOrEmpty(tmpPath))
            {
                var tmpPosition = RuntimeData.FunctionPosition.FirstOrDefault(inItem => inItem.Value == tmpMessage.BaseObjectName);
                tmpPath = tmpPosition.Key;

                if(tmpPath != null && RuntimeData.FileList.TryGetValue(tmpPath.ToLower(), out string tmpRealPath))
                {
                    tmpPath = tmpRealPath;
                }
                else
                {
                    tmpPath = null;
                }
            }

            FileHelper.OpenDaedalusFileInEditor(tmpPath);
        }

        /// <summary>
        /// Opens the button's context menu directly below the button on a normal click.
        /// </summary>
        private void NpcDropDownMenuButton_Clicked(object sender, RoutedEventArgs e)
        {
            (sender as Button).ContextMenu.IsEnabled = true;
            (sender as Button).ContextMenu.PlacementTarget = (sender as Button);
            (sender as Button).ContextMenu.Placement = System.Windows.Controls.Primitives.PlacementMode.Bottom;
            (sender as Button).ContextMenu.IsOpen = true;
        }

        /// <summary>
        /// Finds the NPC the same way as ExportNPCDialog, then opens the file whose instance
        /// definitions contain its CharacterId, compared case-insensitively. If none matches, an
        /// empty path is passed.
        /// </summary>
        private void OpenNpcFile(object sender, RoutedEventArgs e)
        {
            object tmpParameter = (sender as MenuItem).CommandParameter;
            KeyValuePair<string, GothicCharacter> tmpCharacter = RuntimeData.NPCs.FirstOrDefault(inItem => inItem.Key.Contains(tmpParameter?.ToString().ToUpper()));

            if (tmpCharacter.Value == null)
            {
                MessageBox.Show("Bitte zuerst einen Character auswählen");
                return;
            }

            string tmpPath = "";
            foreach (KeyValuePair<string, List<InstanceDefContext>> tmpPair in RuntimeData.InstanceDefinitionList)
            {
                if (tmpPair.Value.Any(inItem => inItem.GetName().ToLower() == tmpCharacter.Value.CharacterId.ToLower()))
                {
                    tmpPath = tmpPair.Key;
                    break;
                }
            }

            FileHelper.OpenDaedalusFileInEditor(tmpPath);
        }

        private void CopyAllButtonClicked(object sender, RoutedEventArgs e)
        {
            // Validate is enabled only once data has loaded, so this guard prevents exporting
            // before then.
            if(Validate.IsEnabled == false)
            {
                return;
            }

            // The CSV is built from the view rather than the raw data, so only rows that pass the
            // filter are written, in the current sort order.
            CollectionView tmpView = (CollectionView)CollectionViewSource.GetDefaultView(lvUsers.ItemsSource);

            // The CSV is written into an in-memory stream, which FileHelper then saves under the
            // name "NPCList" and opens.
            StreamWriter tmpWriter = new StreamWriter(new MemoryStream());
            var tmpCsv = new CsvWriter(tmpWriter);
            tmpCsv.WriteField("Name");
            tmpCsv.WriteField("Id");
            tmpCsv.WriteField("Level");
            tmpCsv.NextRecord();

            foreach (object tmpItem in tmpView)
            {
                GothicCharacter tmpCharacter = (GothicCharacterView)tmpItem;
                tmpCsv.WriteField(tmpCharacter.Name);
                tmpCsv.WriteField(tmpCharacter.CharacterId);
                tmpCsv.WriteField(tmpCharacter.Level);
                tmpCsv.NextRecord();
            }

            FileHelper.WriteAndOpenCsvFile(tmpWriter, "NPCList");
        }

        private void FileDroppedEvent(object sender, DragEventArgs e)
        {
            // Dropped files ending in "wav", ignoring case, are copied into the speech folder
            // found under the Gothic path; other files are skipped.
            var tmpFiles = (string[])e.Data.GetData(DataFormats.FileDrop);
            string tmpPath = Settings.Instance().GothicPath;
            tmpPath = FileHelper.FindPath(tmpPath, "data\\SOUND\\SPEECH", false);
            bool tmpCopy = false;
            bool tmpAsked = false;

            foreach (string tmpFile in tmpFiles)
            {
                if (!tmpFile.EndsWith("wav", StringComparison.InvariantCultureIgnoreCase))
                {
                    continue;
                }

                // The target name is the file name in upper case; for example, "hello.wav" becomes
                // "HELLO.WAV".
                string tmpName = (Path.GetFileNameWithoutExtension(tmpFile) + Path.GetExtension(tmpFile)).ToUpper();
                string tmpOutput = Path.Combine(tmpPath, tmpName);

                if (File.Exists(tmpOutput))
                {
                    // The overwrite question is asked only once per drop, and the answer applies
                    // to every later file that already exists; new files are copied without
                    // asking.
                    if (tmpAsked == false)
                    {
                        if (System.Windows.Forms.MessageBox.Show("Einige der Audio-Dateien Existieren bereits. Sollen diese überschrieben werden?", "Überschreiben", System.Windows.Forms.MessageBoxButtons.YesNo) == System.Windows.Forms.DialogResult.Yes)
                        {
                            tmpCopy = true;
                        }
                        tmpAsked = true;
                    }

                    if (tmpCopy == true)
                    {
                        File.Copy(tmpFile, tmpOutput, true);
                    }
                    continue;
                }

                File.Copy(tmpFile, tmpOutput);
            }
        }

        private void OpenFaqClicked(object sender, RoutedEventArgs e)
        {
            // Opens the FAQ page stored next to the running assembly.
            Process.Start(Path.Combine(Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location), "FAQ\\NPCOverview.html"));
        }

        private void ExportAllNPCDialog(object sender, RoutedEventArgs e)
        {
            // The NPCs are copied to a list before the background task starts, so the task exports
            // from that snapshot.
            List<KeyValuePair<string, GothicCharacter>> tmpCharacterList = RuntimeData.NPCs.ToList();

            Task.Run(() =>
            {
                for (int i = 0; i < tmpCharacterList.Count; i++)
                {
                    ExportSpeechData(tmpCharacterList[i].Value);

                    // Progress is reported every 20 exports in steps of 20. With 100 NPCs, it
                    // reports steps 0 to 4 of 5 at i = 0, 20, 40, 60 and 80.
                    if(i%20 == 0)
                    {
                        RuntimeData.Event.UpdatedProgressBar(PrototypeData.NPC, i / 20, tmpCharacterList.Count / 20, "Sprachdateien Exportieren");
                    }
                }

                // The bar is cleared once every NPC has been written.
                RuntimeData.Event.UpdatedProgressBar(PrototypeData.NPC, 0, 100, "");
            });
        }

        private void HelpClicked(object sender, RoutedEventArgs e)
        {
            // Toggles the shared help state, and RuntimeData.Event reports the change to any
            // listeners.
            RuntimeData.Event.HelpChanged(!RuntimeData.Event.CurrentHelpState);
        }
    }
}
