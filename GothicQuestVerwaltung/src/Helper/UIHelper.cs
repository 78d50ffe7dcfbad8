/*
 * Builds WPF list views whose columns come from UIDescription attributes on the item type's
 * properties. GetAllDescriptors pairs each attributed property with its attribute. CreateList
 * turns those pairs into GridView columns, and CreateNamesList places such a list under a title
 * label in a two-row grid.
 */
using GothicQuestVerwaltung.Model;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;

namespace GothicQuestVerwaltung.Helper
{
    public static class UIHelper
    {
        /// <summary>
        /// 	Daten auf UIDescription mappen.
        /// </summary>
        public static ListView CreateList<T>(List<T> inData, Type inUIType = null)
        {
            ListView ret = new ListView();
            // Puts the list in row 4 of a parent grid; CreateNamesList moves it to row 1 of its
            // own grid.
            ret.SetValue(Grid.RowProperty, 4);
            GridView gridView = new GridView();
            ret.ItemsSource = inData;
            ret.View = gridView;

            List<Tuple<UIDescription, System.Reflection.PropertyInfo>> tmpInfos = GetAllDescriptors(typeof(T), inUIType);

            // Columns appear in ascending SortOrder, each showing the attribute's Description as
            // header. Each column binds to its property by name, so the items must expose that
            // public property.
            foreach (var item in tmpInfos.OrderBy(inItem => inItem.Item1.SortOrder))
            {
                GridViewColumn tmpColumn = new GridViewColumn();
                tmpColumn.DisplayMemberBinding = new Binding(item.Item2.Name);
                tmpColumn.Header = item.Item1.Description;
                gridView.Columns.Add(tmpColumn);
            }

            return ret;
        }

        public static Grid CreateNamesList<T>(List<T> inData, string inTitle, Type inUIType = null)
        {
            Grid ret = new Grid();
            RowDefinition tmpHeadRow = new RowDefinition();
            RowDefinition tmpContentRow = new RowDefinition();
            // A fixed 25-pixel row holds the title, followed by an auto-sized row that grows with
            // the list.
            tmpHeadRow.Height = new GridLength(25, GridUnitType.Pixel);
            tmpContentRow.Height = new GridLength(1, GridUnitType.Auto);
            ret.RowDefinitions.Add(tmpHeadRow);
            ret.RowDefinitions.Add(tmpContentRow);

            ListView table = CreateList(inData, inUIType);
            Label label = new Label() { Content = inTitle };
            ret.Children.Add(label);
            ret.Children.Add(table);
            Grid.SetRow(label, 0);
            Grid.SetRow(table, 1);

            return ret;
        }

        public static List<Tuple<UIDescription, System.Reflection.PropertyInfo>> GetAllDescriptors(Type inType, Type inUIType = null)
        {
            if (inUIType == null)
            {
                inUIType = typeof(UIDescription);
            }

            List<Tuple<UIDescription, System.Reflection.PropertyInfo>> ret = new List<Tuple<UIDescription, System.Reflection.PropertyInfo>>();
            var tmpInfos = inType.GetProperties();
            for (int i = 0; i < tmpInfos.Length; i++)
            {
                // inUIType must be UIDescription or a subclass, since any attribute found is cast
                // to UIDescription. Properties without the attribute are skipped, and
                // GetProperties returns only public ones.
                UIDescription tmpPropertyDescription = (UIDescription)tmpInfos[i].GetCustomAttribute(inUIType);
                if (tmpPropertyDescription != null)
                {
                    ret.Add(new Tuple<UIDescription, System.Reflection.PropertyInfo>(tmpPropertyDescription, tmpInfos[i]));
                }
            }

            return ret;
        }
    }
}
