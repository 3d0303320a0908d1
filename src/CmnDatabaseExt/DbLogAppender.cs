using System;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using System.Data.SqlClient;

namespace CmnDatabaseExt
{
  /// <summary>
  /// Turns the messages that the database's logging procedure sends into log4net events.
  /// </summary>
  public static class DbLogAppender
  {
    public static void DbLogHandler(object sender, SqlInfoMessageEventArgs e)
    {
      throw new NotImplementedException();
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
