/*
 * Hosts an ItemDetails control and, on save, writes its item back into the shared item table, then
 * refreshes the exported instance text and raises an update event.
 */
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using GothicQuestVerwaltung.Helper;
using GothicQuestVerwaltung.Interface;
using GothicQuestVerwaltung.Model;

namespace GothicQuestVerwaltung.UI
{
    /// <summary>
    /// Interaction logic for EditItemUI.xaml
    /// </summary>
    public partial class EditItemUI : IHasRuntimeData
    {
        public RuntimeData RuntimeData { get; set; }
        public EditItemUI()
        {
            InitializeComponent();
        }
        
        /// <summary>
        /// inEnabled defaults to false, which leaves the fields disabled and makes ItemDetails skip
        /// reading them back, so a save then stores the item as it was inserted.
        /// </summary>
        public EditItemUI(RuntimeData inData, GothicItem inCurrentItem, bool inEnabled = false)
            : this()
        {
            RuntimeData = inData;
            Item.InsertItemDetails(inData, inCurrentItem, inEnabled);
        }

        private void SaveItem(object sender, RoutedEventArgs e)
        {
            // Pulls the control values into CurrentItem first, so the Id checked below is the one
            // the user typed.
            Item.SaveItem();
            
            if (string.IsNullOrWhiteSpace(Item.CurrentItem.Id))
            {
                MessageBox.Show("Um ein Item Speichern zu können, muss eine Id angegeben werden.");
                return;
            }

            // Removing an existing entry before adding replaces the item held under that Id; the
            // table then holds the result of Clone rather than the instance the form keeps
            // editing.
            if (Item.RuntimeData.Items.ContainsKey(Item.CurrentItem.Id))
            {
                GothicItem tmpOut;
                Item.RuntimeData.Items.TryRemove(Item.CurrentItem.Id, out tmpOut);
            }
            Item.RuntimeData.Items.TryAdd(Item.CurrentItem.Id, Item.CurrentItem.Clone());
            string tmpInstanceString = Item.CurrentItem.ToString();
            ExportHelper.AddReplaceInstance(Item.RuntimeData, Item.CurrentItem.Id, tmpInstanceString);
            Item.RuntimeData.Event.UpdateItem(Item.CurrentItem);
        }
    }
}
