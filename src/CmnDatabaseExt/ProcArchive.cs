using System;
using System.Reflection;

namespace CmnDatabaseExt
{
  /// <summary>
  /// Functions that pack values into one varbinary and read them back with their byte counts.
  /// Each packed value is a 4-byte INT byte count followed by the bytes; a NULL value has the
  /// count -1 and no bytes.
  /// </summary>
  public class ProcArchive
  {
    protected ProcBase m_Base;

    public ProcArchive(ProcBase procBase)
    {
      m_Base = procBase;
    }

    public void DeclareAll(bool bCreate)
    {
      m_Base.DeclareItems(bCreate, DeclareToBytes_VARBINARY, DeclareFromBytes_VARBINARY);
    }

    public void DeclareToBytes_VARBINARY(bool bCreate)
    {
      string strName = m_Base.DeclareFuncName(bCreate, MethodBase.GetCurrentMethod());
      if( bCreate )
      {
        string strDefn = @"
CREATE FUNCTION [dbo].[{DeclareName}](

  @value VARBINARY(MAX)

)
RETURNS VARBINARY(MAX) AS
BEGIN
  RETURN CAST(CAST(ISNULL(DATALENGTH(@value), -1) AS INT) AS BINARY(4)) + ISNULL(@value, 0x);
END;
";
        m_Base.ExecuteCmd(strDefn, new { DeclareName = strName });
      }
    }

    /// <summary>
    /// Reads the value packed at a zero-based offset. NumBytes is what the value took up,
    /// prefix included, so adding it to the offset moves to the next value.
    /// </summary>
    public void DeclareFromBytes_VARBINARY(bool bCreate)
    {
      string strName = m_Base.DeclareFuncName(bCreate, MethodBase.GetCurrentMethod());
      if( bCreate )
      {
        string strDefn = @"
CREATE FUNCTION [dbo].[{DeclareName}](

  @offset INT,
  @data VARBINARY(MAX)

)
RETURNS TABLE AS
RETURN
(
  SELECT CAST(CASE WHEN P.ByteCount < 0 THEN NULL ELSE SUBSTRING(@data, 1 + @offset + 4, P.ByteCount) END AS VARBINARY(MAX)) AS Value,
         4 + CASE WHEN P.ByteCount < 0 THEN 0 ELSE P.ByteCount END AS NumBytes
  FROM (SELECT CAST(SUBSTRING(@data, 1 + @offset, 4) AS INT) AS ByteCount) AS P
);
";
        m_Base.ExecuteCmd(strDefn, new { DeclareName = strName });
      }
    }
  }
}
