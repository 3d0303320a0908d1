/*
 * Checks the SQL that the stored-procedure generators emit, without a database. CaptureSql runs a
 * generator against a SqlProcessor that has no Database and collects that processor's debug log
 * messages as the emitted statements. AssertValidTSql parses each statement with ScriptDom,
 * rejects any placeholder left in braces, and checks batch by batch that every variable used is
 * declared. The remaining tests trace how ProcBase's Declare methods only register names when
 * passed false and emit SQL when passed true. They also show how ExecuteCmd fills {Name}
 * placeholders from registered names, constants and the properties of its argument object.
 */
using System;
using System.Collections.Generic;
using System.Data.Entity;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using CmnDatabaseExt;
using log4net;
using log4net.Appender;
using log4net.Core;
using log4net.Repository.Hierarchy;
using Microsoft.SqlServer.TransactSql.ScriptDom;
using PdbDataModel.Entities;
using PdbDataModel.StoredProcedures;
using Xunit;

namespace PdbDataModel.Tests
{
  public class ProcedureGenerationTests
  {
    /// <summary>
    /// Runs work on a count-only processor and returns the statements it logged on this thread.
    /// </summary>
    internal static List<string> CaptureSql(Action<SqlProcessor> work)
    {
      // Hooks the logger named after SqlProcessor at Debug level, so each statement it logs
      // reaches the memory appender. Configured is set because an unconfigured log4net repository
      // treats every level as disabled.
      Hierarchy hierarchy = (Hierarchy)LogManager.GetRepository(typeof(SqlProcessor).Assembly);
      Logger logger = (Logger)hierarchy.GetLogger(typeof(SqlProcessor).FullName);
      MemoryAppender appender = new MemoryAppender();
      logger.AddAppender(appender);
      logger.Level = Level.Debug;
      hierarchy.Configured = true;
      try
      {
        // No Database is given, so the processor only logs and counts what it would run.
        work(new SqlProcessor((Database)null, true));
      }
      finally
      {
        // The appender is removed even if work throws, so later tests on the shared logger do not
        // add to this list.
        logger.RemoveAppender(appender);
      }
      // log4net names a thread by its id unless it has a name of its own.
      string threadId = Environment.CurrentManagedThreadId.ToString(CultureInfo.InvariantCulture);
      // Keeps only this thread's events, because the logger is shared and other tests may log
      // through it at the same time.
      return appender.PopAllEvents().Where(e => e.ThreadName == threadId || e.ThreadName == Thread.CurrentThread.Name)
        .Select(e => e.RenderedMessage).ToList();
    }

    /// <summary>
    /// Collects the variables that a batch declares (parameters included) and the ones it uses.
    /// </summary>
    private class VariableUse : TSqlFragmentVisitor
    {
      public readonly HashSet<string> Declared = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
      public readonly HashSet<string> Used = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
      public override void Visit(DeclareVariableElement node) => Declared.Add(node.VariableName.Value);
      public override void Visit(DeclareTableVariableBody node) => Declared.Add(node.VariableName.Value);
      public override void Visit(VariableReference node) => Used.Add(node.Name);
      // A named argument of EXEC names the callee's parameter, not a variable of this batch.
      public override void ExplicitVisit(ExecuteParameter node) => node.ParameterValue?.Accept(this);
    }

    private static void AssertValidTSql(string statement)
    {
      TSqlFragment script = new TSql160Parser(true).Parse(new StringReader(statement), out IList<ParseError> errors);
      Assert.True(errors.Count == 0, string.Join("\n", errors.Select(e => $"line {e.Line}: {e.Message}")) + "\n" + statement);
      // Fails if any text of the form {Name} or {Name: is left in the statement, so every
      // placeholder must have been replaced.
      Assert.DoesNotMatch(@"\{[A-Za-z_]\w*[}:]", statement);
      // A variable lives for one batch, so declarations are checked batch by batch rather than
      // over the whole script.
      foreach( TSqlBatch batch in ((TSqlScript)script).Batches )
      {
        VariableUse use = new VariableUse();
        batch.Accept(use);
        // For example, a batch that uses @Count with no DECLARE or parameter named @Count fails
        // here, and the message lists @Count.
        Assert.True(use.Used.IsSubsetOf(use.Declared), "Undeclared: " + string.Join(", ", use.Used.Except(use.Declared)) + "\n" + statement);
      }
    }

    [Fact]
    public void UpdateProceduresGeneratesValidSqlForEverySchema()
    {
      // Every supported schema is generated twice, with bMaster true and with bMaster false.
      foreach( IPdbSchema schema in PdbSchema.GetSupportedSchemas() )
      {
        foreach( bool bMaster in new[] { true, false } )
        {
          List<string> statements = CaptureSql(proc => PdbDataContext.DDL.UpdateProcedures(proc, schema, bMaster));
          statements.ForEach(AssertValidTSql);
          // The DeclareSplitString(true) output is captured on its own and validated separately
          // from UpdateProcedures.
          CaptureSql(proc => new SyncRowOperations(new ProcBase(proc), schema, bMaster).DeclareSplitString(true)).ForEach(AssertValidTSql);

          string all = string.Join("\n", statements);
          Assert.Contains("CREATE PROCEDURE [dbo].[_pdbproc_EventLogging_SetSqlContext]", all);
          Assert.Contains("CREATE PROCEDURE [dbo].[_pdbproc_EventLogging_ReportProgress]", all);
          Assert.Contains("CREATE PROCEDURE [dbo].[_pdbproc_WebAppProcs_UpdateTaskStatus]", all);
          Assert.Contains("CREATE PROCEDURE [dbo].[_pdbproc_DbLogProcs_LogMessage]", all);
          Assert.Contains("CREATE FUNCTION [dbo].[_pdbfunc_ProcBase_ThrowError]", all);
          Assert.Contains("CREATE FUNCTION [dbo].[_pdbfunc_ProcArchive_ToBytes_VARBINARY]", all);
          Assert.Contains("CREATE FUNCTION [dbo].[_pdbfunc_ProcArchive_FromBytes_VARBINARY]", all);
          Assert.Matches(@"CREATE TYPE \[dbo\]\.\[_pdbtype_DbStringList\] AS TABLE\s*\(\s*\[Value\] NVARCHAR\(MAX\)", all);
          Assert.Matches(@"CREATE TYPE \[dbo\]\.\[_pdbtype_DbGuidList\] AS TABLE\s*\(\s*\[Value\] UNIQUEIDENTIFIER", all);
          // Each table in the sync order gets its own trigger and table type named from the table,
          // for Relay [_pdbTRG_UPD_PdbSyncRelay] and [dbo].[_pdbtype_Relay].
          foreach( PdbDataContext.TABLE_ID eTableID in schema.TableSyncOrder )
          {
            string tableName = schema.GetTableOps(eTableID).TableName;
            Assert.Contains($"CREATE TRIGGER [_pdbTRG_UPD_PdbSync{tableName}] ON [dbo].[{tableName}]", all);
            Assert.Contains($"CREATE TYPE [dbo].[_pdbtype_{tableName}] AS TABLE", all);
          }
        }
      }
    }

    private class Sample
    {
      /// <summary>
      /// Returns its own MethodBase so the test can see how ProcBase derives a name: class Sample
      /// plus method DeclareWidget gives the suffix Sample_Widget.
      /// </summary>
      public static MethodBase DeclareWidget()
      {
        return MethodBase.GetCurrentMethod();
      }
    }

    [Fact]
    public void DeclaredNamesFollowTheNamingRulesAndOnlyRegisterWithoutCreate()
    {
      List<string> statements = CaptureSql(proc =>
      {
        ProcBase procBase = new ProcBase(proc);
        // The prefix comes from the Declare call: _pdbproc_ for procedures, _pdbfunc_ for
        // functions, _pdbTRG_ for triggers.
        Assert.Equal("_pdbproc_Sample_Widget", procBase.DeclareProcName(false, Sample.DeclareWidget()));
        Assert.Equal("_pdbfunc_Sample_Widget", procBase.DeclareFuncName(false, Sample.DeclareWidget()));
        Assert.Equal("_pdbfunc_SyncRowOperations_GET_CHANGES_PdbSyncRelay",
          procBase.DeclareFuncName(false, typeof(SyncRowOperations), "GET_CHANGES_PdbSyncRelay"));
        Assert.Equal("_pdbTRG_UPD_PdbSyncRelay", procBase.DeclareTrigName(false, "UPD_PdbSyncRelay"));
        procBase.DeclareTableType(false, typeof(PdbDataContext.DDL.DbGuidList));
        procBase.DeclareConstant(false, "INSERT_TYPE", 0);
        new EventLogging(procBase).DeclareAll(false);
        procBase.DeclareAll(false);
        // With false, every Declare call above only registers a name, so nothing has run yet.
        Assert.Equal(0, proc.OperationCount);

        // {Widget} was registered first as a procedure and then as a function, and it resolves to
        // the function name, so the later registration wins. {INSERT_TYPE} becomes the constant 0,
        // and {X} takes 7 from the argument object.
        procBase.ExecuteCmd("{Widget} {GET_CHANGES_PdbSyncRelay} {UPD_PdbSyncRelay} {DbGuidList} {GetSqlContext} {ThrowError} {INSERT_TYPE} {X}", new { X = 7 });
      });
      Assert.Equal("_pdbfunc_Sample_Widget _pdbfunc_SyncRowOperations_GET_CHANGES_PdbSyncRelay _pdbTRG_UPD_PdbSyncRelay " +
        "_pdbtype_DbGuidList _pdbproc_EventLogging_GetSqlContext _pdbfunc_ProcBase_ThrowError 0 7", Assert.Single(statements));
    }

    [Fact]
    public void DeclareItemsRegistersEveryItemBeforeCreatingAny()
    {
      List<string> calls = new List<string>();
      List<string> statements = CaptureSql(proc =>
      {
        ProcBase procBase = new ProcBase(proc);
        // With true, DeclareItems calls every item with false first and then every item with true.
        // So item A, in its creating call, can already use {B}, which only item B registers.
        procBase.DeclareItems(true,
          b => { calls.Add("A" + b); if( b ) procBase.ExecuteCmd("EXEC [dbo].[{B}];", null); },
          b => { calls.Add("B" + b); procBase.DeclareConstant(b, "B", "later"); });
        // With false, each item is called only with false.
        procBase.DeclareItems(false, b => calls.Add("C" + b));
      });
      Assert.Equal(new[] { "AFalse", "BFalse", "ATrue", "BTrue", "CFalse" }, calls);
      // Only A's creating call ran a statement, with the constant "later" filling {B`}.
      // DeclareConstant with true logged nothing of its own.
      Assert.Equal("EXEC [dbo].[later];", Assert.Single(statements));
    }
  }
}
