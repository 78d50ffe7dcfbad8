/*
 * Log record persisted through the DataAccess attributes as class "Log". Each instance is keyed by
 * a newly created Guid and stamped with its local creation time.
 */
using DataAccess;
using System;

namespace GothicQuestVerwaltung.Model
{
  [DataClass("Log")]
  public class LogEntry : DataObject
  {
    [DataField(PrimaryKey = true)]
    public Guid Id { get; set; } = Guid.NewGuid();

    [DataField]
    public DateTime TimeStamp { get; set; } = DateTime.Now;

    #region Constructors

    public LogEntry(string inMessage)
    {
      Message =  inMessage;
    }
    #endregion

    #region Fields

    [DataField]
    public string Message { get; set; }
    #endregion
  }
}
