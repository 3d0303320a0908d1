using System;
using System.Reflection;

namespace CmnDatabaseExt
{
  /// <summary>
  /// The database side of logging.
  /// </summary>
  public class DbLogProcs
  {
    protected ProcBase m_Base;

    public DbLogProcs(ProcBase procBase)
    {
      m_Base = procBase;
    }

    public void DeclareAll(bool bCreate)
    {
      m_Base.DeclareItems(bCreate, DeclareLogMessage);
    }

    /// <summary>
    /// Reports a message whose log4net level reaches the session's logging level (always, when the
    /// session has no context) as an info message "DBLOG|level|message", which DbLogAppender turns
    /// into a log event. RAISERROR takes no MAX types as arguments and its message is at most 2047
    /// characters, so the text is cut to 2000.
    /// </summary>
    public void DeclareLogMessage(bool bCreate)
    {
      string strName = m_Base.DeclareProcName(bCreate, MethodBase.GetCurrentMethod());
      if( bCreate )
      {
        string strDefn = @"
CREATE PROCEDURE [dbo].[{DeclareName}](

  @level INT,
  @message NVARCHAR(MAX)

) AS
BEGIN
  SET NOCOUNT ON;

  -- Must be non-NULL to be retrieved
  DECLARE @loggingLevel INT = 0;
  EXEC [dbo].[{GetSqlContext}] @loggingLevel = @loggingLevel OUTPUT;

  IF( (@loggingLevel IS NULL) OR (@level >= @loggingLevel) )
  BEGIN
    DECLARE @text NVARCHAR(2000) = LEFT(@message, 2000);
    RAISERROR(N'DBLOG|%d|%s', 0, 1, @level, @text) WITH NOWAIT;
  END;
END;
";
        m_Base.ExecuteCmd(strDefn, new { DeclareName = strName });
      }
    }
  }
}
