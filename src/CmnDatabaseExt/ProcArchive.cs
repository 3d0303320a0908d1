using System;

namespace CmnDatabaseExt
{
  /// <summary>
  /// Functions that pack values into one varbinary and read them back with their byte counts.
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
      throw new NotImplementedException();
    }
  }
}
