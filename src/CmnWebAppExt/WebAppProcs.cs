using System;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using CmnDatabaseExt;

namespace CmnWebAppExt
{
  /// <summary>
  /// The procedures the web application's background tasks use.
  /// </summary>
  public class WebAppProcs
  {
    protected ProcBase m_Base;

    public WebAppProcs(ProcBase procBase)
    {
      m_Base = procBase;
    }

    public void DeclareAll(bool bCreate)
    {
      throw new NotImplementedException();
    }
  }

  /// <summary>
  /// A background task of the web application. The task runs on the connection with session ID
  /// Spid, and its progress is kept in Status.
  /// </summary>
  [Table("_WebApp_BackgroundTasks")]
  public class _WebApp_BackgroundTask
  {
    [Key]
    [DatabaseGenerated(DatabaseGeneratedOption.Identity)]
    public long TaskID { get; set; }

    [StringLength(20)]
    public string UserGUID { get; set; }

    public string Description { get; set; }

    public int? Spid { get; set; }

    [Column(TypeName = "XML")]
    public string Status { get; set; }

    public DateTime StartTime { get; set; }

    public DateTime? CompletedTime { get; set; }
  }
}
