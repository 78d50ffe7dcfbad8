/*
 * Shows the loaded NPCs in a filterable list and lets the user load game data, inspect one
 * character and run validations. On load the window fills the path box from saved settings or the
 * registry, binds the list to RuntimeData.NPCs and attaches a name filter. Closing the window and
 * each load write the path back to settings. Loading and validation report progress from worker
 * code, so the UI updates in their callbacks go through the Dispatcher. Clicking a row that is not
 * yet selected fills the detail table and the routine panel for that character.
 */
using GothicQuestVerwaltung.Helper;
using GothicQuestVerwaltung.Interface;
using GothicQuestVerwaltung.Model;
using GothicQuestVerwaltung.Model.Validate;
using Microsoft.Win32;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;

namespace GothicQuestVerwaltung.Formulare
{
    /// <summary>
    /// Interaction logic for NPCOverview.xaml
    /// </summary>
    public partial class NPCOverview : Window
    {
        /// <summary>
        /// Must be assigned before the window loads, because the Loaded handler reads
        /// RuntimeData.NPCs and every later action uses it.
        /// </summary>
        public RuntimeData RuntimeData;
        const string keyBase = @"SOFTWARE\Microsoft\Windows\CurrentVersion\App Paths";

        public NPCOverview()
        {
            InitializeComponent();
            Loaded += NPCOverview_Loaded;
        }
        private void NPCOverview_Loaded(object sender, RoutedEventArgs e)
        {
            InitializeData();

            // The list shows a lazy projection of the dictionary values; after data changes, the
            // handlers refresh the default view rather than rebinding the list.
            lvUsers.ItemsSource = RuntimeData.NPCs.Select(inItem => inItem.Value);

            CollectionView view = (CollectionView)CollectionViewSource.GetDefaultView(lvUsers.ItemsSource);
            view.Filter = UserFilter;

            // The save-on-close handler is attached only after loading, once the path box has been
            // filled.
            Closing += ProgrammEnded;
        }

        /// <summary>
        /// Empty filter text shows every character. Otherwise a case-insensitive substring match on
        /// Name decides, so the filter "uar" keeps "Guard", and characters without a name are
        /// hidden.
        /// </summary>
        private bool UserFilter(object item)
        {
            if (String.IsNullOrEmpty(txtFilter.Text))
            {
                return true;
            }
            if(String.IsNullOrEmpty((item as GothicCharacter).Name))
            {
                return false;
            }
            return ((item as GothicCharacter).Name.IndexOf(txtFilter.Text, StringComparison.OrdinalIgnoreCase) >= 0);
        }

        private void txtFilter_TextChanged(object sender, TextChangedEventArgs e)
        {
            CollectionViewSource.GetDefaultView(lvUsers.ItemsSource).Refresh();
        }

        public void InitializeData()
        {
            PathInput.Text = Settings.Instance().GothicPath;
            if (string.IsNullOrEmpty(PathInput.Text))
            {
                // Falls back to the registry only when no path was saved, taking the folder of the
                // exe found there; the result may be null if the key is absent.
                PathInput.Text = System.IO.Path.GetDirectoryName(GetPathForExe("Gothic2.exe"));
            }
        }

        /// <summary>
        /// Reads the default value of the exe's App Paths key under HKLM, which holds the exe path,
        /// and returns null when that key does not exist.
        /// </summary>
        private string GetPathForExe(string fileName)
        {
            RegistryKey key = Registry.LocalMachine;
            RegistryKey skey = key.OpenSubKey(string.Format("{0}\\{1}", keyBase, fileName));
            object val = null;

            if (skey != null)
            {
                val = skey.GetValue(string.Empty);
                skey.Close();
            }

            return (string)val;

        }

        private void ProgrammEnded(object sender, System.ComponentModel.CancelEventArgs e)
        {
            Settings.Instance().GothicPath = PathInput.Text;
            Settings.Instance().Save();
        }

        private void LoadData_Clicked(object sender, EventArgs e)
        {
            // Saves the current path box into settings first, because InitializeData then reloads
            // the box from the settings.
            ProgrammEnded(null, null);
            RuntimeData.Clear();
            InitializeData();
            
            // Both callbacks marshal their UI work through Dispatcher.Invoke, so the helper may
            // call them from any thread.
            LoadGothicDataHelper.LoadGothicData(RuntimeData, GothicDataLoaded, UpdateProgressBar);
        }

        private void GothicDataLoaded(object sender, EventArgs e)
        {
            Dispatcher.Invoke(() =>
            {
                CollectionViewSource.GetDefaultView(lvUsers.ItemsSource).Refresh();
                Progress.Value = 0;
            });
        }

        public void UpdateProgressBar(int inMax, int inCurrent)
        {
            Dispatcher.Invoke(() =>
            {
                Progress.Maximum = inMax;
                Progress.Value = inCurrent;
            });
        }

        public void ListViewItem_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            ListViewItem item = sender as ListViewItem;
            if (item == null)
            {
                return;
            }
            // Clicking the already selected row returns early, so details are rebuilt only when
            // another character is clicked.
            if (item.IsSelected)
            {
                return;
            }
            var character = item.Content as GothicCharacter;

            Dictionary<string, object> data = FunctionCaller.Create(character._instance, RuntimeData);

            // Each dictionary entry becomes one key/value row in the details list.
            userDetails.ItemsSource = data.ToList();

            // The panel is cleared first so routines of the previous character do not remain. Each
            // routine then gets its own titled table.
            RoutinePanel.Children.Clear();
            foreach (var routine in GothicCharacterHelper.GetAllDayRoutine(character, RuntimeData) )
            {
                RoutinePanel.Children.Add(UIHelper.CreateNamesList(routine.Routine, routine.FunctionName));
            }
        }

        private void Validation_Clicked(object sender, RoutedEventArgs e)
        {
            List<Message> tmpList = new List<Message>();

            UpdateProgressBar(100, 5);
            // Validation runs on a worker thread, and tmpList is handed to the UI only after both
            // validators finish.
            Task.Run(() =>
            {
                ValidateDayRoutine tmpDayProgram = new ValidateDayRoutine();
                foreach (Message message in tmpDayProgram.Validate(RuntimeData))
                {
                    tmpList.Add(message);
                }

                UpdateProgressBar(100, 35);

                ValidateDialogSpeechExists validateDialogSpeechExists = new ValidateDialogSpeechExists();
                foreach (Message message in validateDialogSpeechExists.Validate(RuntimeData))
                {
                    tmpList.Add(message);

                    // The cap also counts day-routine messages. With 290 of those, the speech
                    // checks stop after adding 11 more, leaving 301.
                    if (tmpList.Count > 300)
                    {
                        break;
                    }
                }

                Dispatcher.Invoke(() =>
                {
                    ValidationResult.ItemsSource = tmpList;
                });

                // A value of 0 resets the bar once the results are shown.
                UpdateProgressBar(100, 0);
            });

        }
    }
}
