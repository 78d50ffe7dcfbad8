/*
 * Gives array-style access to fields stored in a shared dictionary under composite keys built from
 * a base name and an index. An indexer with base "text" and index 2 reads and writes the key
 * text[2]. Integer indexes are turned into their string form and reuse the string indexer.
 */
using System.Collections.Generic;
using GothicQuestVerwaltung.Helper;

namespace GothicQuestVerwaltung.Model
{
  public class Indexer
  {
    #region Data
    
    private Dictionary<string, object> _source;

    private string _baseName;

    private DefinitionEnum _type;
    #endregion

    #region Constructors

    public Indexer(Dictionary<string, object> source, string inBaseName, DefinitionEnum inType = DefinitionEnum.String)
    {
      _source =  source;
      _baseName =  inBaseName.ToLower();
      _type =  inType;
    }
    #endregion

    #region Functions

    public string this[int index]
    {
      get { return this[index.ToString()]; }
      set { this[index.ToString()] = value; }
    }

    public string this[string index]
    {
      get { return _source.GetOrCreateFromDictStruct<Definition>(getIndex(index))?.Data; }
      set { _source.SetData(getIndex(index), value, _type); }
    }

    private string getIndex(string inIndex)
    {
      return _baseName + "[" + inIndex?.ToLower() + "]";
    }
    #endregion
  }
}
