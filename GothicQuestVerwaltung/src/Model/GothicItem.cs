/*
 * Represents one item instance as a dictionary of lower-cased field names mapped to values, most
 * of them Definition objects. The named properties and the three Indexer objects read and write
 * that same dictionary through GetData and SetData, with the indexers addressing array fields such
 * as text[0]. Clone copies the dictionary, cloning values that implement IGenericClonable through
 * their Clone method, and ToString writes the item out as an INSTANCE block.
 */
using GothicQuestVerwaltung.Helper;
using GothicQuestVerwaltung.Interface;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace GothicQuestVerwaltung.Model
{
  public class GothicItem : ICloneable<GothicItem>, IGenericClonable
  {
    #region Data

    /// <summary>
    /// Backing store, shared by reference with the Indexer objects created in the data constructor.
    /// </summary>
    private Dictionary<string, object> Data { get; set; } = new Dictionary<string, object>();
    #endregion

    #region Constructors

    /// <summary>
    /// Leaves Text, Count and Protection unset, so they stay null until assigned.
    /// </summary>
    public GothicItem() { }
    public GothicItem(Dictionary<string, object> inData)
    {
      // Keys are lower-cased on copy, so two source keys that differ only in case would make
      // Dictionary.Add throw.
      foreach (var tmpKeyValuePair in inData)
        if (tmpKeyValuePair.Value is IGenericClonable tmpClonable)
          Data.Add(tmpKeyValuePair.Key.ToLower(), tmpClonable.GetType().GetMethod("Clone").Invoke(tmpClonable, new object[0]));
        else
          Data.Add(tmpKeyValuePair.Key.ToLower(), tmpKeyValuePair.Value);

      // The indexers receive this item's own dictionary, not the source one, so writes through
      // them change only this item.
      Text = new Indexer(Data, "text", DefinitionEnum.String);
      Count = new Indexer(Data, "count", DefinitionEnum.Int);
      Protection = new Indexer(Data, "protection", DefinitionEnum.Int);
    }

    #endregion

    #region Properties

    public string Id { get => GetData("id")?.ToString(); set => SetData("id", value); }
    public string Name { get => GetData("name")?.ToString(); set => SetData("name", value); }
    public string Mainflag { get => GetData("mainflag")?.ToString(); set => SetData("mainflag", value, DefinitionEnum.Const); }
    public string Flags { get => GetData("flags")?.ToString(); set => SetData("flags", value, DefinitionEnum.Const); }
    public string Value { get => GetData("value"); set => SetData("value", value, DefinitionEnum.Int); }
    public string Description { get => GetData("description")?.ToString(); set => SetData("description", value); }
    public string Visual { get => GetData("visual")?.ToString(); set => SetData("visual", value); }
    public string Material { get => GetData("material")?.ToString(); set => SetData("material", value); }
    public string Inv_rotx { get => GetData("inv_rotx")?.ToString(); set => SetData("inv_rotx", value, DefinitionEnum.Int); }
    public string Inv_roty { get => GetData("inv_roty")?.ToString(); set => SetData("inv_roty", value, DefinitionEnum.Int); }
    public string Inv_rotz { get => GetData("inv_rotz")?.ToString(); set => SetData("inv_rotz", value, DefinitionEnum.Int); }
    public string ScemeName { get => GetData("scemename")?.ToString(); set => SetData("scemeName", value); }
    public string Wear { get => GetData("wear")?.ToString(); set => SetData("wear", value); }
    public string Effect { get => GetData("effect")?.ToString(); set => SetData("effect", value); }
    public Indexer Text { get; set; }
    public Indexer Count { get; set; }
    public Indexer Protection { get; set; }

    #endregion

    #region Functions

    public string GetData(string inKey)
    {
      // Returns the Data text of the Definition that the helper yields for the lower-cased key, or
      // null when it yields none.
      return Data.GetOrCreateFromDictStruct<Definition>(inKey.ToLower())?.Data;
    }

    public List<string> Keys => Data.Keys.ToList();

    private void SetData(string inKey, string inValue, DefinitionEnum inType = DefinitionEnum.String)
    {
      Data.SetData(inKey, inValue, inType);
    }

    public GothicItem Clone() { return new GothicItem(Data); }

    /// <summary>
    /// Declared with new, so it hides object.ToString instead of overriding it and is used only
    /// when called through a GothicItem-typed reference.
    /// </summary>
    public new string ToString()
    {
      var tmpResult = new StringBuilder();
      tmpResult.AppendLine("INSTANCE " + Id + " (" + PrototypeData.Item.ToUpper() + ")");
      tmpResult.AppendLine("{");
      // The id already appears in the header, so it is skipped here, as are null values and
      // Definitions with blank Data. Each remaining entry is written through Definition.ToString,
      // which quotes strings, so text[0] holding Hello becomes: text[0] = "Hello";
      foreach (var item in Data)
        if (item.Key != "id" &&
            item.Value != null &&
            !string.IsNullOrWhiteSpace((item.Value as Definition).Data))
          tmpResult.AppendLine("    " + item.Key + " = " + item.Value.ToString() + ";");
      tmpResult.AppendLine("};");
      return tmpResult.ToString();
    }

    #endregion
  }
}
