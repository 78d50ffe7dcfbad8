using System;
using GothicQuestVerwaltung.Interface;
namespace GothicQuestVerwaltung.Model
{
  /// <summary>
  /// A Definition is any word or character sequence which has a meaning in the c syntax of daedalus. (usually not a comment).
  /// </summary>
  public class Definition : ICloneable<Definition>, IGenericClonable
  {
    /// <summary>
    /// String data is stored without its surrounding quotes, and ToString adds them back. "\"abc\""
    /// is kept as abc and written as "abc". Trim removes every leading and trailing quote.
    /// </summary>
    public Definition(string inData,
                      DefinitionEnum inType)
    {
      Data =  inData;
      Type =  inType;
      if (Type == DefinitionEnum.String)
        Data =  Data?.Trim('"');
    }

    /// <summary>
    /// The Data of this Definition.
    /// </summary>
    public string Data { get; set; }

    /// <summary>
    /// The type of this Definition.
    /// </summary>
    public DefinitionEnum Type { get; set; }

    public Definition Clone()
    {
      return new Definition(Data, Type);
    }

    /// <summary>
    /// Operators are padded with spaces, so "+" is written as " + ".
    /// </summary>
    public override string ToString()
    {
      switch (Type)
      {
        case DefinitionEnum.String:
          return "\"" + Data + "\"";
        case DefinitionEnum.Operator:
          return " " + Data + " ";
        default:
          return Data;
      }
    }
  }
}
