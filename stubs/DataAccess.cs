// Stand-in for the DataAccess storage library, which can't be had: each data class is stored in
// one XML file, named after its DataClass, in the folder "Data" beside the program.
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Xml.Linq;

namespace DataAccess
{
    [AttributeUsage(AttributeTargets.Class)]
    public class DataClassAttribute : Attribute
    {
        public DataClassAttribute(string inName)
        {
            Name = inName;
        }

        public string Name { get; }
    }

    [AttributeUsage(AttributeTargets.Property)]
    public class DataFieldAttribute : Attribute
    {
        public bool PrimaryKey { get; set; }

        public int FieldLength { get; set; }
    }

    public abstract class DataObject
    {
        private static readonly object _fileLock = new object();

        /// <summary>
        /// Identifies the stored row of an object without a primary key.
        /// </summary>
        internal string RowId;

        internal static string FilePath(Type inType)
        {
            return Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Data", inType.GetCustomAttribute<DataClassAttribute>().Name + ".xml");
        }

        internal static IEnumerable<PropertyInfo> Fields(Type inType)
        {
            return inType.GetProperties().Where(inItem => inItem.GetCustomAttribute<DataFieldAttribute>() != null);
        }

        internal static XElement[] LoadRows(Type inType)
        {
            lock (_fileLock)
            {
                var tmpPath = FilePath(inType);
                return File.Exists(tmpPath) ? XDocument.Load(tmpPath).Root.Elements().ToArray() : new XElement[0];
            }
        }

        /// <summary>
        /// Replaces the row with the same primary key, or the row this object was loaded from, or
        /// adds a new one.
        /// </summary>
        public void Save()
        {
            var tmpType = GetType();
            var tmpKey = Fields(tmpType).FirstOrDefault(inItem => inItem.GetCustomAttribute<DataFieldAttribute>().PrimaryKey);
            RowId = RowId ?? Guid.NewGuid().ToString();
            var tmpRow = new XElement("Row", new XAttribute("RowId", RowId));
            foreach (var tmpField in Fields(tmpType))
            {
                var tmpValue = tmpField.GetValue(this);
                if (tmpValue != null)
                    tmpRow.Add(new XElement(tmpField.Name, TypeDescriptor.GetConverter(tmpField.PropertyType).ConvertToInvariantString(tmpValue)));
            }
            lock (_fileLock)
            {
                var tmpPath = FilePath(tmpType);
                var tmpDocument = File.Exists(tmpPath) ? XDocument.Load(tmpPath) : new XDocument(new XElement("Rows"));
                var tmpOld = tmpDocument.Root.Elements().FirstOrDefault(inItem => tmpKey != null
                    ? (string)inItem.Element(tmpKey.Name) == (string)tmpRow.Element(tmpKey.Name)
                    : (string)inItem.Attribute("RowId") == RowId);
                if (tmpOld != null)
                    tmpOld.ReplaceWith(tmpRow);
                else
                    tmpDocument.Root.Add(tmpRow);
                Directory.CreateDirectory(Path.GetDirectoryName(tmpPath));
                tmpDocument.Save(tmpPath);
            }
        }
    }

    /// <summary>
    /// All stored rows of <typeparamref name="T" />, read when the collection is created.
    /// </summary>
    public class DataCollection<T> : List<T> where T : DataObject, new()
    {
        public DataCollection()
        {
            var tmpFields = DataObject.Fields(typeof(T)).ToList();
            foreach (var tmpRow in DataObject.LoadRows(typeof(T)))
            {
                var tmpObject = new T { RowId = (string)tmpRow.Attribute("RowId") };
                foreach (var tmpField in tmpFields)
                {
                    var tmpValue = tmpRow.Element(tmpField.Name);
                    if (tmpValue != null)
                        tmpField.SetValue(tmpObject, TypeDescriptor.GetConverter(tmpField.PropertyType).ConvertFromInvariantString(tmpValue.Value));
                }
                Add(tmpObject);
            }
        }
    }
}
