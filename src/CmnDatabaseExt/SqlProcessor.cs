using System;
using System.Collections.Generic;
using System.Data.Entity;
using System.IO;
using System.Reflection;
using System.Threading;
using log4net;

namespace CmnDatabaseExt
{
  /// <summary>
  /// Runs raw SQL on a context's own connection and transaction. A count-only processor runs no
  /// statement that changes anything: it counts them, so a caller can size its progress reporting.
  /// Every statement run or counted is logged at debug level.
  /// </summary>
  public class SqlProcessor : IDisposable
  {
    private static readonly ILog log = LogManager.GetLogger(MethodBase.GetCurrentMethod()!.DeclaringType!);

    public SqlProcessor(Database db) : this(db, false)
    {
    }

    public SqlProcessor(DbContext context) : this(context.Database, false)
    {
    }

    /// <summary>
    /// A count-only processor may be made without a database, for work that only writes.
    /// </summary>
    public SqlProcessor(Database db, bool bCountOnly)
    {
      Database = db;
      IsCountOnly = bCountOnly;
    }

    public Database Database { get; private set; }

    public bool IsCountOnly { get; private set; }

    /// <summary>
    /// The number of statements run or counted so far.
    /// </summary>
    public long OperationCount { get; private set; }

    public IEnumerable<T> SqlQuery<T>(string sql, params object[] parameters)
    {
      throw new NotImplementedException();
    }

    public IEnumerable<T> SqlQueryEx<T>(string sql, params object[] parameters)
    {
      throw new NotImplementedException();
    }

    public void ExecuteSqlWithAbort(string sql, params object[] parameters)
    {
      OperationCount++;
      log.Debug(sql);
      if( IsCountOnly )
      {
        return;
      }
      throw new NotImplementedException();
    }

    public void ExecuteSqlScript(Stream script, Func<string, string> preprocess = null, Action<int> reportProgress = null,
      Func<string, object[]> parameterGenerator = null, CancellationToken? cancellationToken = null)
    {
      throw new NotImplementedException();
    }

    public void Dispose()
    {
    }
  }
}
