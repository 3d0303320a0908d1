using System;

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
      throw new NotImplementedException();
    }
  }
}
