using System;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using System.Reflection;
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
      m_Base.DeclareItems(bCreate, DeclareUpdateTaskStatus);
    }

    /// <summary>
    /// Stores a progress XML on the unfinished background task that runs on this connection, if
    /// there is one.
    /// </summary>
    public void DeclareUpdateTaskStatus(bool bCreate)
    {
      string strName = m_Base.DeclareProcName(bCreate, MethodBase.GetCurrentMethod());
      if( bCreate )
      {
        string strDefn = @"
CREATE PROCEDURE [dbo].[{DeclareName}](

  @status XML

) AS
BEGIN
  SET NOCOUNT ON;

  UPDATE [dbo].[{TaskTable}]
  SET [{StatusColumn}] = @status
  WHERE ([{SpidColumn}] = @@SPID) AND ([{CompletedColumn}] IS NULL);
END;
";
        m_Base.ExecuteCmd(strDefn, new
        {
          DeclareName = strName,
          TaskTable = typeof(_WebApp_BackgroundTask).GetCustomAttribute<TableAttribute>().Name,
          StatusColumn = nameof(_WebApp_BackgroundTask.Status),
          SpidColumn = nameof(_WebApp_BackgroundTask.Spid),
          CompletedColumn = nameof(_WebApp_BackgroundTask.CompletedTime),
        });
      }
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
