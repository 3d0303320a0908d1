using System;
using System.Collections.Generic;
using System.Reflection;

namespace CmnDatabaseExt
{
  /// <summary>
  /// Generates the database's own procedures, functions, triggers and table types.
  /// </summary>
  public class ProcBase
  {
    public ProcBase(SqlProcessor proc)
    {
      Processor = proc;
    }

    public SqlProcessor Processor { get; private set; }

    public void DeclareAll(bool bCreate)
    {
      throw new NotImplementedException();
    }

    public void DeclareItems(bool bCreate, params Action<bool>[] items)
    {
      throw new NotImplementedException();
    }

    public void DeclareConstant(bool bCreate, string name, object value)
    {
      throw new NotImplementedException();
    }

    public string DeclareProcName(bool bCreate, MethodBase caller)
    {
      throw new NotImplementedException();
    }

    public string DeclareFuncName(bool bCreate, MethodBase caller)
    {
      throw new NotImplementedException();
    }

    public string DeclareFuncName(bool bCreate, Type owner, string name)
    {
      throw new NotImplementedException();
    }

    public string DeclareTrigName(bool bCreate, string name)
    {
      throw new NotImplementedException();
    }

    public void DeclareTableType(bool bCreate, Type rowType)
    {
      throw new NotImplementedException();
    }

    public void DeclareTableType(bool bCreate, string tableName, IEnumerable<PdbDataModel.TableOperations.SyncMemberInfo> members)
    {
      throw new NotImplementedException();
    }

    public void ExecuteCmd(string template, object args)
    {
      throw new NotImplementedException();
    }
  }
}
