using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Entity;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text.RegularExpressions;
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

    /// <summary>
    /// A batch separator: a line holding only GO.
    /// </summary>
    private static readonly Regex m_GoLine = new Regex(@"^[ \t]*GO[ \t]*\r?$", RegexOptions.Multiline | RegexOptions.IgnoreCase);

    private bool m_bOpenedConnection;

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

    /// <summary>
    /// Runs even on a count-only processor. The rows are read at once, so the connection is free
    /// for the next command.
    /// </summary>
    public IEnumerable<T> SqlQuery<T>(string sql, params object[] parameters)
    {
      log.Debug(sql);
      EnsureOpen();
      return Database.SqlQuery<T>(sql, parameters).ToList();
    }

    /// <summary>
    /// Replaces {ALL} with T's mapped columns and {TABLE} with T's table before querying.
    /// </summary>
    public IEnumerable<T> SqlQueryEx<T>(string sql, params object[] parameters)
    {
      string columns = string.Join(", ", DbExtensions.GetColumnNames(typeof(T)).Select(DbExtensions.QuoteName));
      sql = sql.Replace("{ALL}", columns).Replace("{TABLE}", DbExtensions.QuoteName(typeof(T).GetTableName()));
      return SqlQuery<T>(sql, parameters);
    }

    /// <summary>
    /// XACT_ABORT is set by a command of its own, as the statement may have to start its batch
    /// (CREATE PROCEDURE). Without a context transaction the statement runs in one of its own.
    /// </summary>
    public void ExecuteSqlWithAbort(string sql, params object[] parameters)
    {
      OperationCount++;
      log.Debug(sql);
      if( IsCountOnly )
      {
        return;
      }
      EnsureOpen();
      Database.ExecuteSqlCommand(TransactionalBehavior.DoNotEnsureTransaction, "SET XACT_ABORT ON;");
      Database.ExecuteSqlCommand(sql, parameters);
    }

    /// <summary>
    /// Runs a script batch by batch, the batches being split on lines that hold only GO. Each batch
    /// is passed through preprocess, and parameterGenerator gives each its parameters. Progress is
    /// reported in percent as batches complete; cancellation is checked before each batch.
    /// </summary>
    public void ExecuteSqlScript(Stream script, Func<string, string> preprocess = null, Action<int> reportProgress = null,
      Func<string, object[]> parameterGenerator = null, CancellationToken? cancellationToken = null)
    {
      string text;
      using( StreamReader reader = new StreamReader(script, leaveOpen: true) )
      {
        text = reader.ReadToEnd();
      }
      string[] batches = m_GoLine.Split(text).Where(b => !string.IsNullOrWhiteSpace(b)).ToArray();

      for( int i = 0; i < batches.Length; i++ )
      {
        cancellationToken?.ThrowIfCancellationRequested();
        string batch = preprocess != null ? preprocess(batches[i]) : batches[i];
        OperationCount++;
        log.Debug(batch);
        if( !IsCountOnly )
        {
          EnsureOpen();
          Database.ExecuteSqlCommand(TransactionalBehavior.DoNotEnsureTransaction, batch,
            parameterGenerator?.Invoke(batch) ?? new object[0]);
        }
        reportProgress?.Invoke((i + 1) * 100 / batches.Length);
      }
    }

    /// <summary>
    /// Runs one statement as it is, in the context's transaction if there is one, and returns the
    /// number of rows affected (0 when only counting).
    /// </summary>
    internal int Execute(string sql, params object[] parameters)
    {
      OperationCount++;
      log.Debug(sql);
      if( IsCountOnly )
      {
        return 0;
      }
      EnsureOpen();
      return Database.ExecuteSqlCommand(TransactionalBehavior.DoNotEnsureTransaction, sql, parameters);
    }

    /// <summary>
    /// A closed connection is opened and kept open until Dispose, so that session settings hold
    /// from one command to the next.
    /// </summary>
    private void EnsureOpen()
    {
      if( Database.Connection.State == ConnectionState.Closed )
      {
        Database.Connection.Open();
        m_bOpenedConnection = true;
      }
    }

    /// <summary>
    /// Closes the connection only if this processor opened it; the context's own connection and
    /// transaction are left alone.
    /// </summary>
    public void Dispose()
    {
      if( m_bOpenedConnection )
      {
        m_bOpenedConnection = false;
        Database.Connection.Close();
      }
    }
  }
}
