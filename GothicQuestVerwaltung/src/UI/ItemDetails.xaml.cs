/*
 * Shows one GothicItem in a form and copies edits back into it. Setting CurrentItem fills every
 * control from the item, while reading CurrentItem first copies the controls back, but only when
 * the form is enabled; the same Enabled flag switches the grid's controls on or off. The three
 * drop-down lists are filled with the distinct Mainflag, Material and Wear values found across all
 * items in RuntimeData. InsertItemDetails is the entry point and sets RuntimeData before the item,
 * because filling the lists reads it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using GothicQuestVerwaltung.Helper;
using GothicQuestVerwaltung.Model;

namespace GothicQuestVerwaltung.UI
{
    /// <summary>
    /// Interaction logic for ItemDetails.xaml
    /// </summary>
    public partial class ItemDetails
    {
        public RuntimeData RuntimeData;
        private GothicItem _item;

        /// <summary>
        /// Reading this property has a side effect: it overwrites the item's fields with the
        /// current control contents when Enabled is true.
        /// </summary>
        public GothicItem CurrentItem
        {
            get
            {
                GetControlValues();
                return _item;
            }
            set
            {
                _item = value;
                SetControlValues();
            }
        }

        private bool Enabled
        {
            get;
            set;
        }

        public ItemDetails()
        {
            InitializeComponent();
        }

        public ItemDetails(RuntimeData inData, GothicItem inCurrentItem, bool inEnabled = false)
            : this()
        {
            InsertItemDetails(inData, inCurrentItem, inEnabled);
        }

        /// <summary>
        /// Order matters: RuntimeData must be assigned before CurrentItem, since the setter fills
        /// the lists from RuntimeData.Items, and UpdateEnabled runs last so the controls reflect
        /// inEnabled.
        /// </summary>
        public void InsertItemDetails(RuntimeData inData, GothicItem inCurrentItem, bool inEnabled = false)
        {
            RuntimeData = inData;
            Enabled = inEnabled;
            CurrentItem = inCurrentItem;
            UpdateEnabled();
        }

        private void UpdateEnabled()
        {
            // Only direct children of MainGrid that derive from Control are switched, which
            // includes labels; controls nested inside other panels keep their state.
            foreach (UIElement tmpItem in MainGrid.Children)
            {
                if (tmpItem is Control)
                    (tmpItem as Control).IsEnabled = Enabled;
            }
        }

        private void SetControlValues()
        {
            // A null item leaves the controls with their previous contents.
            if (_item == null)
            {
                return;
            }

            TranslationHelper tmpTranslator = TranslationHelper.Instance();
          
            //base props
            TbxId.Text = _item.Id;
            TbxName.Text = _item.Name;
            TbxValue.Text = _item.Value;
            TbxDescription.Text = _item.Description;
            // Each list is rebuilt in sorted order before its value is assigned; a Mainflag or
            // Wear not present in the list leaves no selection, which reads back as null.
            SetItems(CbxMainflag.Items, AvailableMainFlags.OrderBy(inItem => inItem));
            CbxMainflag.SelectedValue = _item.Mainflag;
            TbxFlags.Text = _item.Flags;
            TbxVisual.Text = _item.Visual;
            SetItems(CbxMaterial.Items, AvailableMaterials.OrderBy(inItem => inItem));
            // Material is written and read through Text, unlike Mainflag and Wear, which use
            // SelectedValue.
            CbxMaterial.Text = _item.Material;
            TbxScemeName.Text = _item.ScemeName;
            SetItems(CbxWear.Items, AvailableWears.OrderBy(inItem => inItem));
            CbxWear.SelectedValue = _item.Wear;
            TbxEffect.Text = _item.Effect;
            TbxInv_rotx.Text = _item.Inv_rotx;
            TbxInv_roty.Text = _item.Inv_roty;
            TbxInv_rotz.Text = _item.Inv_rotz;
            //Item
            TbxText0.Text = _item.Text[0];
            TbxCount0.Text = _item.Count[0];
            TbxText1.Text = _item.Text[1];
            TbxCount1.Text = _item.Count[1];
            TbxText2.Text = _item.Text[2];
            TbxCount2.Text = _item.Count[2];
            TbxText3.Text = _item.Text[3];
            TbxCount3.Text = _item.Count[3];
            TbxText4.Text = _item.Text[4];
            TbxCount4.Text = _item.Count[4];
            TbxText5.Text = _item.Text[5];
            TbxCount5.Text = _item.Count[5];
            //Protection
            TbxProtection1.Text = _item.Protection["prot_edge"];
            TbxProtection2.Text = _item.Protection["prot_blunt"];
            TbxProtection3.Text = _item.Protection["prot_point"];
            TbxProtection4.Text = _item.Protection["prot_fire"];
            TbxProtection5.Text = _item.Protection["prot_magic"];
            Prot_edge.Content = tmpTranslator.Translate("prot_edge");
            Prot_blunt.Content = tmpTranslator.Translate("prot_blunt");
            Prot_point.Content = tmpTranslator.Translate("prot_point");
            Prot_fire.Content = tmpTranslator.Translate("prot_fire");
            Prot_magic.Content = tmpTranslator.Translate("prot_magic");
        }

        private void SetItems(ItemCollection items, IEnumerable<string> orderedEnumerable)
        {
            // The collection is cleared first so that repeated loads don't pile up duplicate
            // entries.
            items.Clear();
            foreach (string tmpItem in orderedEnumerable)
            {
                items.Add(tmpItem);
            }
        }

        public List<string> AvailableMainFlags
        {
            get
            {
                // Distinct runs before nulls are mapped, so if items carry both a null and an
                // empty Mainflag, the list contains two empty entries; the same holds for
                // materials and wears.
                return RuntimeData.Items.Values.Select(inItem => inItem.Mainflag).Distinct()
                    .Select(inItem => inItem ?? "")
                    .ToList();
            }
        }

        public List<string> AvailableMaterials
        {
            get
            {
                return RuntimeData.Items.Values.Select(inItem => inItem.Material).Distinct()
                    .Select(inItem => inItem ?? "")
                    .ToList();
            }
        }

        public List<string> AvailableWears
        {
            get
            {
                return RuntimeData.Items.Values.Select(inItem => inItem.Wear).Distinct()
                    .Select(inItem => inItem ?? "")
                    .ToList();
            }
        }
        
        public void SaveItem()
        {
            GetControlValues();
        }

        private void GetControlValues()
        {
            // When the form is disabled or holds no item, nothing is copied and the item keeps its
            // values.
            if (_item == null || !Enabled)
            {
                return;
            }

            _item.Id = TbxId.Text;
            _item.Name = TbxName.Text;
            _item.Value = TbxValue.Text;
            _item.Description = TbxDescription.Text;
            // SelectedValue is null when nothing is selected, and the null-conditional call then
            // stores null.
            _item.Mainflag = CbxMainflag.SelectedValue?.ToString();
            _item.Flags = TbxFlags.Text;
            _item.Visual = TbxVisual.Text;
            _item.Material = CbxMaterial.Text;
            _item.ScemeName = TbxScemeName.Text;
            _item.Wear = CbxWear.SelectedValue?.ToString();
            _item.Effect = TbxEffect.Text;
            _item.Inv_rotx = TbxInv_rotx.Text;
            _item.Inv_roty = TbxInv_roty.Text;
            _item.Inv_rotz = TbxInv_rotz.Text;
            //Item
            _item.Text[0] = TbxText0.Text;
            _item.Count[0] = TbxCount0.Text;
            _item.Text[1] = TbxText1.Text;
            _item.Count[1] = TbxCount1.Text;
            _item.Text[2] = TbxText2.Text;
            _item.Count[2] = TbxCount2.Text;
            _item.Text[3] = TbxText3.Text;
            _item.Count[3] = TbxCount3.Text;
            _item.Text[4] = TbxText4.Text;
            _item.Count[4] = TbxCount4.Text;
            _item.Text[5] = TbxText5.Text;
            _item.Count[5] = TbxCount5.Text;
            //Protection
            _item.Protection["prot_edge"] = TbxProtection1.Text;
            _item.Protection["prot_blunt"] = TbxProtection2.Text;
            _item.Protection["prot_point"] = TbxProtection3.Text;
            _item.Protection["prot_fire"] = TbxProtection4.Text;
            _item.Protection["prot_magic"] = TbxProtection5.Text;
        }
    }
}
