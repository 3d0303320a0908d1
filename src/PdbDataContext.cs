/*
 * Opens a SQL Server connection through an Entity Framework 6 context and runs all of the
 * context's work inside one serializable transaction, which the caller ends with Commit or which
 * Dispose rolls back. The constructor opens the connection, starts the transaction, lets
 * CheckModelCompatibility choose the schema, pushes thread, user and logging context into the
 * session through a stored procedure, and reads the database type from a local setting. Each
 * setting and admin-option helper wraps a short-lived SqlProcessor from Database.AsSqlProcessor
 * around a PdbSettings call. The package-listing queries return metadata rows with the binary
 * package data blanked out.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Reflection;
using System.Security.Cryptography;
using System.Data;
using System.Data.Common;
using System.Data.Entity;
using System.Data.Entity.Infrastructure;
using System.Data.SqlClient;
using System.Diagnostics;
using System.Threading;
using CmnDatabaseExt;
using CmnGeneral;
using CmnWebAppExt;
using log4net;
using log4net.Appender;
using log4net.Config;
using log4net.Core;
using log4net.Layout;
using log4net.Repository;
using log4net.Repository.Hierarchy;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using PdbDataModel.Entities;
using PdbDataModel.StoredProcedures;
using PdbLoginCommon;
using PdbSyncClientLib;

namespace PdbDataModel;

public partial class PdbDataContext : DbContext
{
  /// <summary>
  /// Numeric table IDs that go into change sets and into the TableID column of _ChangeLog
  /// (AddChangeDescription writes None as an integer). Stored rows and packages depend on these
  /// values, so existing numbers must not be changed.
  /// </summary>
  public enum TABLE_ID
  {
    /// <summary>
    /// Used for change-log rows that carry only a description and no table data.
    /// </summary>
    None = 0,
    ResultsDelta = 1,
    ResultsDeltaCompressed = 2,
    Results_Header = 3,
    Relay = 4,
    Relay_Settings = 5,
    RelayManufModel = 6,
    Relay_Org = 7,
    Relay_Org_GroupLabels = 8,
    RelayArchive = 9,
    PdbRegions = 10,
    AssetAttribute = 11,
    PdbCompliance = 12,
    DeltaComment = 13,
    DeltaCorrAct = 14,
    DeltaDeficiency = 15,
    DeltaRecommend = 16,
    ResultAttribute = 17,
    Results_Sequence = 18,
    Results_Print_Order = 19,
    Results_Settings = 20,
    ResultsHdrBinary_HIST = 21,
    Results_Digital = 22,
    Results_Graph = 23,
    Results_Info = 24,
    Results_Labels = 25,
    Results_Values = 26,
    Results_FP = 27,
    Results_String = 28,
    PdbResultCompliance = 29,
    PdbUserAccount = 30,
    UserAccountContractor = 31,
    PdbJob = 32,
    PdbJobArchive = 33,
    JobAttribute = 34,
    JobUserAccount = 35,
    PdbJob_Print_Order = 36,
    PdbJobEquipment = 37,
    PdbJobInfo = 38,
    PdbAddrHeader = 39,
    PdbAddrHeaderArchive = 40,
    PdbAddrInfo = 41,
    PdbAddrInfoArchive = 42,
    PdbCategory = 43,
    PdbSubCategory = 44,
    PdbConfig = 45,
    PdbConfig_Local = 46,
    Device_Type = 47,
    Device_Type_Print_Order = 48,
    Device_Type_Settings = 49,
    DeviceHelp = 50,
    Manufacturer = 51,
    IconInfo = 52,
    FormDataType = 53,
    FormDataTypeTags = 54,
    FormFamily = 55,
    FormTemplet = 56,
    FormUpdate = 57,
    Model_Data = 58,
    Test_Report = 59,
    Test_Report_Control = 60,
    Test_Report_Attrib = 61,
    Test_Report_Link = 62,
    PdbTestStatus = 63,
    PdbSmartField = 64,
    PdbSmartFieldDep = 65,
    PdbSmartValuesDbl = 66,
    PdbSmartValuesStr = 67,
    Config = 68,
    Curves = 69,
    FolderAudit = 70,
    FolderHierarchy = 71,
    FolderOrg = 72,
    ModHistory = 73,
    ModUser = 74,
    PdbFormArchive = 75,
    PdbExtDoc = 76,
    PdbExtDocArchive = 77,
    PdbSynchTrack = 78,
    PdbTemplate = 79,
    PdbTrendInfo = 80
  };

  public enum TABLE_SYNC_TYPE
  {
    NORMAL = 0,
    NO_PUSH = 1,
    NO_PULL = 2,
  }

  /// <summary>
  /// Set by the constructor from the schema that CheckModelCompatibility determined. It stays null
  /// when the context is built with bMigration.
  /// </summary>
  public PdbDataModel.Entities.IPdbSchema Schema { get; protected set; }

  private static readonly ILog log = LogManager.GetLogger(MethodBase.GetCurrentMethod()!.DeclaringType!);
  /// <summary>
  /// Sink for CmnGeneral.Profiler reports (see ApplyPackage). The static constructor points it at
  /// the debug log.
  /// </summary>
  private static Action<string> m_ProfilerReport;

  protected const IsolationLevel m_eDatabaseIsolation = IsolationLevel.Serializable;
  /// <summary>
  /// The transaction that the constructor opens. It is null after Commit or Rollback, and both of
  /// those throw when it is already null.
  /// </summary>
  private DbContextTransaction m_Transaction;
  /// <summary>
  /// Created on first use by SqlProc and disposed in Dispose.
  /// </summary>
  private SqlProcessor m_SqlProc;
  private bool m_bDisposed;
  protected PdbAdminOptions m_PdbAdminOptions;

  public const string ALWAYS_INCLUDED_REGION = "ALWAYS_INCLUDE";
  public const string NEVER_INCLUDED_REGION = "NEVER_INCLUDE";

  /// <summary>
  /// Passed as the strict flag to DoInsert, DoDelete and DoUpdate, but only for changes that are
  /// checked with a conflict tracker.
  /// </summary>
  public bool StrictApply = true;
  /// <summary>
  /// UTC time at construction. Duration measures from this value.
  /// </summary>
  protected DateTime m_ContextCreationTime = DateTime.UtcNow;

  /// <summary>
  /// Runs once per process before any context exists. It initializes SyncConnectionSpec and routes
  /// profiler output to the debug log.
  /// </summary>
  static PdbDataContext()
  {
    SyncConnectionSpec.Initialize();

    m_ProfilerReport = (string s) =>
    {
      log.Debug(s);
    };
  }

  public DateTime ContextCreationTime
  {
    get
    {
      return m_ContextCreationTime;
    }
  }

  public TimeSpan Duration
  {
    get
    {
      return DateTime.UtcNow - m_ContextCreationTime;
    }
  }

  /// <summary>
  /// Parsed from the "This DB Is Type" local setting in the constructor. It keeps its default when
  /// bMigration skips that step.
  /// </summary>
  public PdbSettings.PDB_DB_TYPE DatabaseType { get; protected set; }

  /// <summary>
  /// By default this reports progress through the _pdbproc_EventLogging_ReportProgress procedure on
  /// this context's connection, so reports run inside the open transaction. Callers may replace it.
  /// </summary>
  public Action<OperationProgress> ReportTaskProgress { get; set; }

  public SqlProcessor SqlProc
  {
    get
    {
      if( m_SqlProc == null )
      {
        m_SqlProc = new SqlProcessor(this);
      }
      return m_SqlProc;
    }
  }

  /// <summary>
  /// The getter reads the options from the database on first access and caches them. The setter
  /// writes any non-null value at once. Setting null only clears the cache, so the next get reads
  /// the options again.
  /// </summary>
  public PdbAdminOptions AdminOptions
  {
    get
    {
      if( m_PdbAdminOptions == null )
      {
        m_PdbAdminOptions = ReadAdminOptions();
      }
      return m_PdbAdminOptions;
    }
    set
    {
      m_PdbAdminOptions = value;
      if( m_PdbAdminOptions != null )
      {
        WriteAdminOptions(m_PdbAdminOptions);
      }
    }
  }

  /// <summary>
  /// Inactivity limit for open sessions, used by CleanupSessionData. One day is 86400 seconds.
  /// </summary>
  public readonly TimeSpan ACTIVE_SESSION_TIMEOUT = new TimeSpan(days: 1, hours: 0, minutes: 0, seconds: 0);
  /// <summary>
  /// Retention for completed sessions, counted from LastActiveTime. Eight days is 691200 seconds.
  /// </summary>
  public readonly TimeSpan COMPLETE_SESSION_RETENTION = new TimeSpan(days: 8, hours: 0, minutes: 0, seconds: 0);

  /// <summary>
  /// Unless bMigration is set, the steps run in this order: open the connection, begin the
  /// serializable transaction, check model compatibility, set the session context, read the
  /// database type. If any step throws, the catch disposes the context so the transaction is rolled
  /// back. With bMigration none of these steps run, and Schema and DatabaseType stay unset.
  /// </summary>
  public PdbDataContext(SqlConnectionString nameOrConnectionString, Func<bool> checkIfUpgradeOK = null,
    bool bMigration = false, bool bRequireValidVersion = true, bool bUseLongTimeout = false, bool bTrackChanges = false)
      : base(nameOrConnectionString.Full)
  {
    // Passing a null initializer turns off Entity Framework's own database creation and migration
    // for this context type. Compatibility is checked by CheckModelCompatibility instead.
    Database.SetInitializer<PdbDataContext>(null);

    ReportTaskProgress = (OperationProgress progress) =>
    {
      Database.ExecuteSqlCommand("EXEC [dbo].[_pdbproc_EventLogging_ReportProgress] @completed, @total, @description;",
        DbExtensions.MakeSqlParameter("@completed", progress.CompletedOperations, ParameterDirection.Input),
        DbExtensions.MakeSqlParameter("@total", progress.TotalOperations, ParameterDirection.Input),
        DbExtensions.MakeSqlParameter("@description", progress.TaskDescription, ParameterDirection.Input));
    };

    // Makes sure log4net has appenders before the first log call.
    CheckLoggerSetup();

    // 3600 * 24 * 1 gives 86400 seconds for long operations. The default is 120 seconds.
    Database.CommandTimeout = bUseLongTimeout ? 
      3600 * 24 * 1 : // 1 day
      120; // 2 minutes

    if( !bMigration )
    {
      try
      {
        // The connection is opened explicitly so it stays open for the transaction. Info messages
        // raised on it are passed to DbLogAppender.DbLogHandler.
        Database.Connection.Open();

        ((SqlConnection)Database.Connection).InfoMessage += DbLogAppender.DbLogHandler;

        // Every later statement on this context, including EF queries and SaveChanges, runs in
        // this transaction until Commit or Rollback.
        m_Transaction = Database.BeginTransaction(IsolationLevel.Serializable);

        CheckModelCompatibility checker = new CheckModelCompatibility(
          checkIfUpgradeOK, 
          bRequireValidVersion);

        checker.InitializeDatabase(this);

        // Make sure to use the schema that was determined by 'CheckModelCompatibility'
        Schema = checker.Schema;

        // XACT_ABORT ON makes any runtime error abort the whole transaction. LOCK_TIMEOUT 1000
        // makes a statement give up after waiting one second for a lock, unless the long timeout
        // was requested. The procedure receives the managed thread ID, the active user's logging
        // level and GUID, and the change-tracking flag.
        string threadName = Thread.CurrentThread.ManagedThreadId.ToString();
        int loggingLevel = PdbUserManagement.PdbClaims.ActiveUserLoggingLevel;
        string userGUID = PdbUserManagement.PdbClaims.ActiveUserGUID;
        Database.ExecuteSqlCommand(
          "SET XACT_ABORT ON;\r\n" +
          (bUseLongTimeout ?
          "" :
          "SET LOCK_TIMEOUT 1000;\r\n") +
          "EXEC [dbo].[_pdbproc_EventLogging_SetSqlContext] @threadName, @loggingLevel, @userGUID, @bTrackChanges;",
          DbExtensions.MakeSqlParameter("@threadName", threadName, ParameterDirection.Input),
          DbExtensions.MakeSqlParameter("@loggingLevel", loggingLevel, ParameterDirection.Input),
          DbExtensions.MakeSqlParameter("@userGUID", userGUID, ParameterDirection.Input),
          DbExtensions.MakeSqlParameter("@bTrackChanges", bTrackChanges, ParameterDirection.Input));

        // int.Parse throws when the setting is missing or not numeric. That failure goes through
        // the catch below and disposes the context.
        string sDBType = GetLocalSetting("This DB Is Type");
        DatabaseType = (PdbSettings.PDB_DB_TYPE)int.Parse(sDBType);
      }
      catch
      {
        // Rolls back the transaction and closes the connection instead of leaving them open with
        // their locks until the context is finalized.
        Dispose();
        throw;
      }
    }
  }

  /// <summary>
  /// Repeated calls do nothing after the first one. A managed dispose releases the lazy
  /// SqlProcessor and then rolls back any transaction that was not committed. Exceptions from
  /// base.Dispose are swallowed, so the flag is always set.
  /// </summary>
  protected override void Dispose(bool bDisposing)
  {
    if( !m_bDisposed )
    {
      if( bDisposing )
      {
        if( m_SqlProc != null )
        {
          m_SqlProc.Dispose();
          m_SqlProc = null;
        }

        if( m_Transaction != null )
        {
          Trace.WriteLine("The database context is being disposed - rolling back by default.");
          Rollback();
        }
      }

      m_bDisposed = true;

      try
      {
        base.Dispose(bDisposing);
      }
      catch( Exception )
      {
      }
      GC.SuppressFinalize(this);
    }
  }

  /// <summary>
  /// On the finalizer path only base.Dispose(false) runs. The transaction is not touched there.
  /// </summary>
  ~PdbDataContext()
  {
    Dispose(false);
  }

  /// <summary>
  /// Calls the same session-context procedure as the constructor. It passes NULL for the thread,
  /// logging level and user arguments and a value only for the tracking flag.
  /// </summary>
  public void EnableChangeTracking(bool bEnable)
  {
    Database.ExecuteSqlCommand(
      "SET XACT_ABORT ON;\r\n" +
      "EXEC [dbo].[_pdbproc_EventLogging_SetSqlContext] NULL, NULL, NULL, @bTrackChanges;",
      DbExtensions.MakeSqlParameter("@bTrackChanges", bEnable, ParameterDirection.Input));
  }

  /// <summary>
  /// GetGlobalSetting and the three setting methods after it each open a short-lived SqlProcessor
  /// and forward the call to PdbSettings.
  /// </summary>
  public string GetGlobalSetting(string name)
  {
    using( SqlProcessor proc = Database.AsSqlProcessor() )
    {
      return PdbSettings.GetGlobalSetting(proc, name);
    }
  }

  public void SetGlobalSetting(string name, string value)
  {
    using( SqlProcessor proc = Database.AsSqlProcessor() )
    {
      PdbSettings.SetGlobalSetting(proc, name, value);
    }
  }

  public string GetLocalSetting(string name)
  {
    using( SqlProcessor proc = Database.AsSqlProcessor() )
    {
      return PdbSettings.GetLocalSetting(proc, name);
    }
  }

  public void SetLocalSetting(string name, string value)
  {
    using( SqlProcessor proc = Database.AsSqlProcessor() )
    {
      PdbSettings.SetLocalSetting(proc, name, value);
    }
  }

  /// <summary>
  /// Guid.Parse throws when the "Sync database ID" setting is missing or malformed.
  /// </summary>
  public Guid GetDatabaseID()
  {
    return Guid.Parse(GetLocalSetting("Sync database ID"));
  }

  public PdbAdminOptions ReadAdminOptions()
  {
    using( SqlProcessor proc = Database.AsSqlProcessor() )
    {
      return PdbSettings.ReadAdminOptions(proc);
    }
  }

  public void WriteAdminOptions(PdbAdminOptions cfg)
  {
    using( SqlProcessor proc = Database.AsSqlProcessor() )
    {
      PdbSettings.WriteAdminOptions(proc, cfg);
    }
  }

  /// <summary>
  /// SourceDbType is always filled. The global and local dictionaries are created only when their
  /// name lists are non-null. If a name appears twice, the later read overwrites the earlier one.
  /// </summary>
  public static DatabaseCfgValues ReadDatabaseSettings(SqlProcessor proc, IEnumerable<string> globalValues, IEnumerable<string> localValues)
  {
    DatabaseCfgValues returnVal = new DatabaseCfgValues();
    string sDBType = PdbSettings.GetLocalSetting(proc, "This DB Is Type");
    returnVal.SourceDbType = (PdbSettings.PDB_DB_TYPE)int.Parse(sDBType);

    if( globalValues != null )
    {
      returnVal.EnsureGlobalCfg();
      var globalCfg = returnVal.GlobalCfg;
      foreach( string name in globalValues )
      {
        globalCfg[name] = PdbSettings.GetGlobalSetting(proc, name);
      }
    }

    if( localValues != null )
    {
      returnVal.EnsureLocalCfg();
      var localCfg = returnVal.LocalCfg;
      foreach( string name in localValues )
      {
        localCfg[name] = PdbSettings.GetLocalSetting(proc, name);
      }
    }

    return returnVal;
  }

  /// <summary>
  /// Pairs with a null value are skipped, so this method cannot clear a setting. A null list skips
  /// that whole group.
  /// </summary>
  public static void WriteDatabaseSettings(SqlProcessor proc, IEnumerable<KeyValuePair<string, string>>? globalValues, IEnumerable<KeyValuePair<string, string>>? localValues)
  {
    if( globalValues != null )
    {
      foreach( KeyValuePair<string, string> kvp in globalValues )
      {
        if( kvp.Value != null )
        {
          PdbSettings.SetGlobalSetting(proc, kvp.Key, kvp.Value);
        }
      }
    }

    if( localValues != null )
    {
      foreach( KeyValuePair<string, string> kvp in localValues )
      {
        if( kvp.Value != null )
        {
          PdbSettings.SetLocalSetting(proc, kvp.Key, kvp.Value);
        }
      }
    }
  }

  /// <summary>
  /// SaveChanges runs first so pending Entity Framework changes go into the same transaction. The
  /// transaction is disposed and cleared even when Commit throws. After this call the context has
  /// no transaction, so CreateSqlCommand, Commit and Rollback cannot be used again.
  /// </summary>
  public void Commit()
  {
    if( m_Transaction == null ) throw new Exception("No transaction in progress!");
    SaveChanges();
    try
    {
      m_Transaction.Commit();
    }
    finally
    {
      m_Transaction.Dispose();
      m_Transaction = null;
    }
  }

  /// <summary>
  /// A failed rollback is logged rather than thrown, so Dispose can still finish. The transaction
  /// is always cleared.
  /// </summary>
  public void Rollback()
  {
    if( m_Transaction == null ) throw new Exception("No transaction in progress!");
    try
    {
      m_Transaction.Rollback();
    }
    catch( Exception ex )
    {
      log.ErrorFormat("Caught exception during rollback! {0}", ex);
    }
    finally
    {
      m_Transaction.Dispose();
      m_Transaction = null;
    }
  }

  /// <summary>
  /// The command is bound to this context's connection and open transaction, so this method must be
  /// called before Commit or Rollback.
  /// </summary>
  public SqlCommand CreateSqlCommand(string cmdText)
  {
    return new SqlCommand(cmdText, (SqlConnection)Database.Connection, (SqlTransaction)m_Transaction.UnderlyingTransaction);
  }

  public void SqlWithAbort(string cmd, params object[] parameters)
  {
    this.ExecuteSqlWithAbort(cmd, parameters);
  }

  /// <summary>
  /// Does nothing if the calling assembly's log4net repository is already configured. Otherwise it
  /// adds a console appender and a rolling file, DefaultLog.txt, next to this assembly. The file
  /// keeps up to five 10MB backups and uses one shared layout.
  /// </summary>
  public static void CheckLoggerSetup()
  {
    if( !LogManager.GetRepository(Assembly.GetCallingAssembly()).Configured )
    {
      PatternLayout logFileLayout = new PatternLayout("%date [%thread] %level %logger - %message%newline");
      logFileLayout.ActivateOptions();

      ConsoleAppender consoleAppender = new ConsoleAppender
      {
        Name = "ConsoleAppender",
        Layout = logFileLayout
      };

      string assemblyPath = Assembly.GetExecutingAssembly().GetOriginalAssemblyPath();
      string logFilePath = Path.Combine(Path.GetDirectoryName(assemblyPath), "DefaultLog.txt");
      RollingFileAppender fileAppender = new RollingFileAppender
      {
        Name = "FileAppender",
        AppendToFile = true,
        File = logFilePath,
        MaximumFileSize = "10MB",
        MaxSizeRollBackups = 5,
        PreserveLogFileNameExtension = true,
        Threshold = Level.Debug,
        Layout = logFileLayout
      };
      fileAppender.ActivateOptions();

      BasicConfigurator.Configure(LogManager.GetRepository(Assembly.GetCallingAssembly()), consoleAppender, fileAppender);
    }
  }

  /// <summary>
  /// Returns at most 1000 history rows ordered by ApplyOrder, starting at startingApplyOrder.
  /// PackageData is replaced by an empty binary literal so the blobs are not transferred. To page,
  /// pass one more than the last ApplyOrder received.
  /// </summary>
  public DbRawSqlQuery<_PackageHistoryEntry> PackageHistoryWithoutData(long startingApplyOrder = 0)
  {
    string sql = @"
SELECT TOP(1000) {ColumnList}
FROM _PackageHistory
WHERE ApplyOrder >= @startingApplyOrder
ORDER BY ApplyOrder;
";
    string fields = typeof(_PackageHistoryEntry).GetEntityColumnList().Replace("PackageData", "0x AS PackageData");
    return Database.SqlQuery<_PackageHistoryEntry>(sql.Format(new { ColumnList = fields }),
      DbExtensions.MakeSqlParameter("@startingApplyOrder", startingApplyOrder, ParameterDirection.Input));
  }

  /// <summary>
  /// Lists every active package with its PackageData blanked the same way.
  /// </summary>
  public DbRawSqlQuery<_ActivePackageEntry> ActivePackagesWithoutData()
  {
    string sql = @"
SELECT {ColumnList}
FROM _ActivePackages;
";
    string fields = typeof(_ActivePackageEntry).GetEntityColumnList().Replace("PackageData", "0x AS PackageData");
    return Database.SqlQuery<_ActivePackageEntry>(sql.Format(new { ColumnList = fields }));
  }

  /// <summary>
  /// The name of the table-valued parameter type has to match the _pdbtype_DbGuidList type that
  /// UpdateProcedures creates from DDL.DbGuidList.
  /// </summary>
  public static SqlParameter MakeGuidTableParameter(string name, DataTable guidTable)
  {
    return new SqlParameter(name, guidTable)
    {
      SqlDbType = SqlDbType.Structured,
      TypeName = "[dbo].[_pdbtype_DbGuidList]"
    };
  }

  /// <summary>
  /// Entity sets for the sync bookkeeping tables and user accounts. Most of the other access in the
  /// code goes through raw SQL.
  /// </summary>
  public virtual DbSet<_ActivePackageEntry> _ActivePackages { get; set; }
  public virtual DbSet<_ActiveSessionDataRow> _ActiveSessionData { get; set; }
  public virtual DbSet<_ActiveSessionEntry> _ActiveSessions { get; set; }
  public virtual DbSet<_WebApp_BackgroundTask> _BackgroundTasks { get; set; }
  public virtual DbSet<_ChangeLogEntry> _ChangeLog { get; set; }
  public virtual DbSet<_LogEvent> _EventLog { get; set; }
  public virtual DbSet<_PackageHistoryEntry> _PackageHistory { get; set; }
  public virtual DbSet<_PublishedPackageDataEntry> _PublishedPackageData { get; set; }
  public virtual DbSet<_SyncStatisticsEntry> _SyncStatistics { get; set; }
  public virtual DbSet<_UnresolvedConflict> _UnresolvedConflicts { get; set; }
  public virtual DbSet<PdbUserAccount> PdbUserAccounts { get; set; }

  protected override void OnModelCreating(DbModelBuilder modelBuilder)
  {
  }
}
