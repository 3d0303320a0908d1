using System;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using System.Data.SqlClient;
using System.Globalization;
using System.Linq;
using log4net;
using log4net.Core;

namespace CmnDatabaseExt
{
  /// <summary>
  /// Turns the messages that the database's logging procedure sends into log4net events.
  /// </summary>
  public static class DbLogAppender
  {
    private static readonly ILog log = LogManager.GetLogger(typeof(DbLogAppender));

    /// <summary>
    /// A message "DBLOG|&lt;level&gt;|&lt;text&gt;", where level is a log4net level value, is
    /// logged at that level; any other message (PRINT) at debug level.
    /// </summary>
    public static void DbLogHandler(object sender, SqlInfoMessageEventArgs e)
    {
      foreach( SqlError err in e.Errors )
      {
        Level level = Level.Debug;
        string text = err.Message;
        string[] parts = text.Split('|', 3);
        if( parts.Length == 3 && parts[0] == "DBLOG" &&
          int.TryParse(parts[1], NumberStyles.Integer, CultureInfo.InvariantCulture, out int value) )
        {
          level = log.Logger.Repository.LevelMap.AllLevels.Cast<Level>().FirstOrDefault(l => l.Value == value) ??
            new Level(value, parts[1]);
          text = parts[2];
        }
        log.Logger.Log(typeof(DbLogAppender), level, text, null);
      }
    }
  }

  /// <summary>
  /// One row of the event log.
  /// </summary>
  [Table("_EventLog")]
  public class _LogEvent
  {
    [Key]
    [DatabaseGenerated(DatabaseGeneratedOption.Identity)]
    public long EventID { get; set; }

    public DateTime EventTime { get; set; }

    [StringLength(255)]
    public string Thread { get; set; }

    [StringLength(50)]
    public string Level { get; set; }

    [StringLength(255)]
    public string Logger { get; set; }

    public string Message { get; set; }

    public string Exception { get; set; }

    [StringLength(20)]
    public string UserGUID { get; set; }
  }
}
