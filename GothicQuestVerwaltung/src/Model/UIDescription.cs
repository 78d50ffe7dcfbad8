using System;

namespace GothicQuestVerwaltung.Model
{
    /// <summary>
    /// Marks a property as a column of the lists that UIHelper builds.
    /// </summary>
    [AttributeUsage(AttributeTargets.Property)]
    public class UIDescription : Attribute
    {
        public UIDescription(string inDescription, int inSortOrder)
        {
            Description = inDescription;
            SortOrder = inSortOrder;
        }

        public string Description { get; }
        public int SortOrder { get; }
    }
}
