/*
 * Checks the database layer of the data model with xUnit facts: entity types and table names from
 * a versioned schema, entity column lists, SQL parameter building, table-valued parameters,
 * connection string expansion and statement generation. The script and insert/update facts build a
 * SqlProcessor with a null connection and true, which counts operations instead of running them.
 * They read its logged SQL back through a log4net MemoryAppender and parse it with the T-SQL
 * parser to show it is valid. Markers carry a "_dbl" suffix so that Logged can pick these
 * statements out among events from other tests.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Data.SqlClient;
using System.IO;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Text;
using System.Threading;
using CmnDatabaseExt;
using CmnGeneral;
using log4net;
using log4net.Appender;
using log4net.Config;
using Microsoft.SqlServer.TransactSql.ScriptDom;
using PdbDataModel.Entities;
using PdbLoginCommon;
using Xunit;

namespace PdbDataModel.Tests
{
  public class DatabaseLayerTests
  {
    /// <summary>
    /// The SQL that SqlProcessor logs from here on (other tests may log at the same time).
    /// </summary>
    private static MemoryAppender CaptureSql()
    {
      MemoryAppender appender = new MemoryAppender();
      // Attaching to the repository of SqlProcessor's assembly captures only events logged through
      // that repository, and only those logged after this call.
      BasicConfigurator.Configure(LogManager.GetRepository(typeof(SqlProcessor).Assembly), appender);
      return appender;
    }

    private static string[] Logged(MemoryAppender appender, string marker)
    {
      // Keeps SqlProcessor's own logger and a marker substring, so unrelated or concurrent events
      // are skipped; callers that use Single rely on the marker appearing in exactly one message.
      return appender.GetEvents().Where(e => e.LoggerName == typeof(SqlProcessor).FullName)
        .Select(e => e.RenderedMessage).Where(m => m.Contains(marker)).ToArray();
    }

    private static void AssertParses(string sql)
    {
      // Any syntax error lands in errors, so Assert.Empty fails the fact for SQL that would not
      // compile on the server.
      new TSql160Parser(true).Parse(new StringReader(sql), out IList<ParseError> errors);
      Assert.Empty(errors);
    }

    [Fact]
    public void TableNamesComeFromTheTableAttributeAlsoWhenInherited()
    {
      IPdbSchema schema = PdbSchema.GetSchemaObject(181);
      Type accountType = schema.GetEntityType(PdbDataContext.TABLE_ID.PdbUserAccount);
      // Schema version 181 maps the account table to a type other than PdbUserAccount, yet the
      // table name is still found, so the attribute is read through inheritance.
      Assert.NotEqual(typeof(PdbUserAccount), accountType);
      Assert.Equal("PdbUserAccount", accountType.GetTableName());
      Assert.Same(accountType, schema.GetEntityType("PdbUserAccount"));
    }

    [Fact]
    public void ColumnListSelectsEveryMappedColumnWithTheBlobReplaced()
    {
      // The blob column is swapped for an empty binary literal under its own name, so the query
      // returns every mapped column without reading blob data.
      string fields = typeof(_PackageHistoryEntry).GetEntityColumnList().Replace("PackageData", "0x AS PackageData");
      string sql = "SELECT TOP(1000) {ColumnList} FROM _PackageHistory;".Format(new { ColumnList = fields });
      AssertParses(sql);
      string[] columns = fields.Split(", ");
      Assert.Equal(10, columns.Length);
      Assert.Contains("0x AS PackageData", columns);
      Assert.Contains("_HashValue", columns);
      // The generated hash column is mapped as _HashValue, and no plain HashValue entry appears in
      // the list.
      Assert.DoesNotContain("HashValue", columns);
    }

    [Fact]
    public void ParametersCarryNullsTablesAndFixedTypes()
    {
      // A null value becomes DBNull.Value, and a DataTable value becomes a Structured
      // (table-valued) parameter.
      Assert.Equal(DBNull.Value, DbExtensions.MakeSqlParameter("@a", null, ParameterDirection.Input).Value);
      Assert.Equal(SqlDbType.Structured, DbExtensions.MakeSqlParameter("@t", new DataTable(), ParameterDirection.Input).SqlDbType);

      // With the type given, even a null value gets a fixed SqlDbType, and a nullable int maps to
      // Int.
      SqlParameter blob = DbExtensions.MakeSqlParameter("@b", null, typeof(byte[]), ParameterDirection.Input);
      Assert.Equal(SqlDbType.VarBinary, blob.SqlDbType);
      Assert.Equal(DBNull.Value, blob.Value);
      Assert.Equal(SqlDbType.Int, DbExtensions.MakeSqlParameter("@i", 7, typeof(int?), ParameterDirection.Input).SqlDbType);
    }

    [Fact]
    public void RegionListBecomesATableValuedParameter()
    {
      // Each DbStringList item becomes one row of a single Value column.
      var regions = new[] { "R1", "REGION_CRS_____" }.Select(r => new PdbDataContext.DDL.DbStringList { Value = r });
      DataTable table = regions.CreateDataTable();
      Assert.Equal(new[] { "Value" }, table.Columns.Cast<DataColumn>().Select(c => c.ColumnName));
      Assert.Equal(new object[] { "R1", "REGION_CRS_____" }, table.Rows.Cast<DataRow>().Select(r => r[0]));
      // An empty sequence still yields the Value column, so an empty region list can be passed as
      // a valid table parameter.
      Assert.Single(new PdbDataContext.DDL.DbStringList[0].CreateDataTable().Columns);
    }

    [Fact]
    public void MdfPathBecomesALocalDbAttachString()
    {
      string path = @"C:\Data\my db.MDF";
      // A path ending in .MDF expands to a LocalDB attach string with integrated security.
      SqlConnectionStringBuilder attach = new SqlConnectionStringBuilder(((SqlConnectionString)path).Full);
      Assert.Equal(@"(LocalDB)\MSSQLLocalDB", attach.DataSource);
      Assert.Equal(path, attach.AttachDBFilename);
      Assert.True(attach.IntegratedSecurity);

      string full = "Data Source=srv;Initial Catalog=db;Integrated Security=True";
      // A full connection string passes through unchanged.
      Assert.Equal(full, ((SqlConnectionString)full).Full);
    }

    [Fact]
    public void CountOnlyScriptIsSplitOnGoLinesAndRunsNothing()
    {
      MemoryAppender appender = CaptureSql();
      // GO separators match in any letter case, with surrounding spaces and either line ending,
      // giving three batches; {DatabaseName} is filled in by the callback passed below.
      string script = "CREATE TABLE T_dbl(x INT);\r\nGO\r\n  go  \r\nSELECT N'{DatabaseName}_dbl';\nGo\nPRINT 'GOOD_dbl';\n";
      SqlProcessor proc = new SqlProcessor(null, true);
      List<int> progress = new List<int>();
      proc.ExecuteSqlScript(new MemoryStream(Encoding.UTF8.GetBytes(script)), s => s.Replace("{DatabaseName}", "Db1"),
        reportProgress: progress.Add);

      Assert.Equal(3, proc.OperationCount);
      // Progress is the integer percent of batches done: 1/3 gives 33, 2/3 gives 66, 3/3 gives
      // 100.
      Assert.Equal(new[] { 33, 66, 100 }, progress);
      Assert.Single(Logged(appender, "SELECT N'Db1_dbl'"));
      Assert.Single(Logged(appender, "PRINT 'GOOD_dbl'"));

      CancellationTokenSource cancelled = new CancellationTokenSource();
      cancelled.Cancel();
      // An already cancelled token throws, and the count below stays at 3, so no batch of the
      // second run is counted.
      Assert.Throws<OperationCanceledException>(() => proc.ExecuteSqlScript(new MemoryStream(Encoding.UTF8.GetBytes(script)),
        cancellationToken: cancelled.Token));
      Assert.Equal(3, proc.OperationCount);
    }

    [Fact]
    public void ImmediateInsertAndUpdateLeaveOutGeneratedColumnsAndUpdateByKey()
    {
      MemoryAppender appender = CaptureSql();
      SqlProcessor proc = new SqlProcessor(null, true);
      // The logged INSERT lists ApplyOrder but leaves out HashValue and SessionID, which are
      // generated by the database.
      DbExtensions.InsertNow(proc, new _PackageHistoryEntry { Description = "ins_dbl" });
      DbExtensions.InsertNow(proc, new _ActiveSessionEntry { Comments = "ses_dbl" });
      DbExtensions.UpdateNow(proc, new PdbUserAccountEnhSecurityUpgrade { UserGUID = "U1" });

      string history = Logged(appender, "INSERT INTO [_PackageHistory]").Single();
      AssertParses(history);
      Assert.Contains("[ApplyOrder]", history);
      Assert.DoesNotContain("[HashValue]", history);
      Assert.DoesNotContain("[SessionID]", Logged(appender, "INSERT INTO [_ActiveSessions]").Single());

      string update = Logged(appender, "UPDATE [PdbUserAccount]").Single();
      AssertParses(update);
      // The UPDATE sets columns through @p parameters and matches the row by its key UserGUID
      // through @k0.
      Assert.EndsWith("WHERE [UserGUID] = @k0;", update);
      Assert.Contains("[SecurityInfoStr] = @p", update);
    }

    [Fact]
    public void SqlClientProviderIsRegisteredBeforeAnyContext()
    {
      // Running PdbDataContext's static constructor alone registers SqlClientFactory under the
      // "System.Data.SqlClient" invariant name.
      RuntimeHelpers.RunClassConstructor(typeof(PdbDataContext).TypeHandle);
      Assert.Same(SqlClientFactory.Instance, DbProviderFactories.GetFactory("System.Data.SqlClient"));
    }
  }
}
