/*
 * Shows every item of the shared RuntimeData, sorted by id, and rebuilds that list whenever
 * ItemUpdated fires. Selecting an item fills the details view; editing opens an editor on a clone.
 */
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using GothicQuestVerwaltung.Helper;
using GothicQuestVerwaltung.Interface;
using GothicQuestVerwaltung.Model;

namespace GothicQuestVerwaltung.UI
{
    /// <summary>
    /// Lists the loaded items and shows the selected one.
    /// </summary>
    public partial class ItemOverview : Window, IHasRuntimeData
    {
        public RuntimeData RuntimeData { get; set; }

        public ItemOverview(RuntimeData inData)
        {
            RuntimeData = inData;
            InitializeComponent();
            ShowItems(null);
            RuntimeData.Event.ItemUpdated += ShowItems;
            // Unsubscribing on close stops the long-lived RuntimeData from holding and calling
            // into a closed window.
            Closed += (sender, e) => RuntimeData.Event.ItemUpdated -= ShowItems;
        }

        private void ShowItems(GothicItem inItem)
        {
            // The updated item is ignored and the whole list rebuilt; Invoke runs the ItemsSource
            // assignment on the window's thread even when the event is raised from another one.
            Dispatcher.Invoke(() => ItemList.ItemsSource = RuntimeData.Items.Values.OrderBy(inEntry => inEntry.Id).ToList());
        }

        private void ItemSelected(object sender, SelectionChangedEventArgs e)
        {
            if (ItemList.SelectedItem is GothicItem tmpItem)
            {
                Details.InsertItemDetails(RuntimeData, tmpItem);
            }
        }

        private void EditItemClicked(object sender, RoutedEventArgs e)
        {
            if (ItemList.SelectedItem is GothicItem tmpItem)
            {
                // The editor gets a copy, so its changes do not touch the object shown in the
                // list.
                new EditItemUI(RuntimeData, tmpItem.Clone(), true).Show();
            }
        }

        private void ExportItemsClicked(object sender, RoutedEventArgs e)
        {
            FileHelper.WriteAndOpenCsvFile(new StreamWriter(ExportItemListAsCsvHelper.Export(RuntimeData)), "ItemList");
        }
    }
}
