/*
 * Builds SQL text and installs SQL Server objects through ProcBase for tracking row changes for
 * sync: integer constants, a UTC clock function, a string-splitting table function, and one
 * change-logging trigger per synced table. DeclareAll passes the bCreate flag and two callbacks to
 * m_Base.DeclareItems: DeclareConstants, and DeclareAllSyncTableProcedures, which walks
 * IPdbSchema.TableSyncOrder and calls DeclareSyncTableProcedures for each table. SQL templates use
 * {Name} placeholders filled from anonymous objects given to ExecuteCmd. CREATE statements run
 * only when bCreate is true, but object names are resolved either way.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Data.SqlClient;

using Xml = System.Xml.Linq;

using CmnDatabaseExt;
using PdbDataModel.Entities;
using static PdbDataModel.PdbDataContext;

using CmnGeneral;

namespace PdbDataModel.StoredProcedures
{
  /// <summary>
  /// Emits, for each table the schema lists, a trigger that writes XML snapshots of inserted,
  /// updated and deleted rows into [dbo].[_ChangeLog].
  /// </summary>
  public class SyncRowOperations
  {
    /// <summary>
    /// Declares names and constants and runs the generated SQL.
    /// </summary>
    protected ProcBase m_Base;
    /// <summary>
    /// Supplies the table order, per-table column metadata and the main schema name.
    /// </summary>
    protected IPdbSchema m_PdbSchema;

    /// <summary>
    /// Combined with a table's IsFilteredByRegion in DeclareSyncTableProcedures to turn on
    /// region-move handling.
    /// </summary>
    protected Boolean m_bMaster;

    public SyncRowOperations(ProcBase procBase, IPdbSchema pdbSchema, Boolean bMaster)
    {
      m_Base = procBase;
      m_PdbSchema = pdbSchema;
      m_bMaster = bMaster;
    }

    public void DeclareAll(Boolean bCreate)
    {
      // Both callbacks get the same bCreate that DeclareItems is given.
      m_Base.DeclareItems
      (
        bCreate,
        _bCreate => { DeclareConstants(_bCreate); },
        _bCreate => { DeclareAllSyncTableProcedures(_bCreate); }
      );
    }

    public void DeclareConstants(Boolean bCreate)
    {
      // Values come from the CHANGE_TYPE enum, so SQL declared under these names matches the C#
      // change types.
      m_Base.DeclareConstant(bCreate, "INSERT_TYPE", (int)CHANGE_TYPE.INSERT);
      m_Base.DeclareConstant(bCreate, "UPDATE_TYPE", (int)CHANGE_TYPE.UPDATE);
      m_Base.DeclareConstant(bCreate, "DELETE_TYPE", (int)CHANGE_TYPE.DELETE);
      m_Base.DeclareConstant(bCreate, "APPLY_IDLE_OFFSET", APPLY_IDLE_OFFSET);
    }

    public void DeclareGetPresentTime(Boolean bCreate)
    {
      // The function name is derived from this method, and it is resolved even when bCreate is
      // false and nothing is created.
      var declareName = new { DeclareName = m_Base.DeclareFuncName(bCreate, MethodInfo.GetCurrentMethod()) };
      if (bCreate)
      {
        // SCHEMABINDING ties the function to the objects it references, and GETUTCDATE keeps times
        // in UTC.
        m_Base.ExecuteCmd
        (@"
CREATE FUNCTION [dbo].[{DeclareName}]()
RETURNS DATETIME
WITH SCHEMABINDING AS
BEGIN
  RETURN GETUTCDATE();
END;
"
, declareName);
      }

      return;
    }

    public void DeclareSplitString(Boolean bCreate)
    {
      var declareName = new { DeclareName = m_Base.DeclareFuncName(bCreate, MethodInfo.GetCurrentMethod()) };
      if (bCreate)
      {
        // Splits on each delimiter and keeps empty tokens: 'a,,b' gives 'a', '', 'b', and 'a,'
        // gives 'a' then '' because the leftover string is empty but not NULL. An empty input
        // becomes NULL first, so it yields no rows.
        String cmd =
@"
CREATE FUNCTION [dbo].[{DeclareName}](@str NVARCHAR(MAX), @delimiter NCHAR(1))
RETURNS @list TABLE ([Value] NVARCHAR(MAX))
WITH SCHEMABINDING AS
BEGIN
  DECLARE @tokenNdx INT;

  DECLARE @token NVARCHAR(MAX);

  IF( (@str IS NOT NULL) AND (LEN(@str) = 0) ) SET @str = NULL;

  WHILE( @str IS NOT NULL )
  BEGIN

    SET @tokenNdx = CHARINDEX(@delimiter, @str, 0);
    IF( @tokenNdx = 0 )
    BEGIN
      SET @token = @str;
      SET @str = NULL;
    END
    ELSE
    BEGIN
      SET @token = SUBSTRING(@str, 1, (@tokenNdx - 1));
      SET @str = SUBSTRING(@str, (@tokenNdx + 1), LEN(@str));
    END;

    INSERT INTO @list([Value])
    VALUES (@token);
  END;

  RETURN;
END;
";
        // ExecuteCmd puts the resolved name into {DeclareName}.
        m_Base.ExecuteCmd(cmd, declareName);
      }
    }

    public void DeclareAllSyncTableProcedures(Boolean bCreate)
    {
      // Tables are handled in TableSyncOrder, the order the schema gives.
      foreach (TABLE_ID eTableID in m_PdbSchema.TableSyncOrder)
      {
        DeclareSyncTableProcedures(bCreate, eTableID);
      }
    }

    public void DeclareSyncTableProcedures(Boolean bCreate, TABLE_ID eTableID)
    {
      TableOperations tableOps = m_PdbSchema.GetTableOps(eTableID);

      // IgnoreMissing leaves placeholders that are not supplied here, such as {Prefix}, {Newline}
      // and {DataVar}, in the text so a later formatting pass can fill them per use.
      StringEx.FormatOptions formatOptions = StringEx.FormatOptions.IgnoreMissing;

      // Produces a VARBINARY expression for one column, e.g. ("Qty", "int") gives
      // CAST(CAST({Prefix}Qty AS INT) AS VARBINARY(MAX)). REAL and FLOAT go through CONVERT style
      // 2 to NVARCHAR, so they are packed as text.
      Func<String, String, String> buildFieldToBinaryExpr =
      (name, sqlType) =>
      {
        sqlType = sqlType.ToUpperInvariant();

        String valueExpr;
        if (sqlType.Equals("REAL") || sqlType.Equals("FLOAT"))
        {
          valueExpr = StringEx.Format(formatOptions, "CONVERT(NVARCHAR(MAX), {Prefix}{Name}, 2)", new { Name = name });
        }
        else
        {
          valueExpr = StringEx.Format(formatOptions, "CAST({Prefix}{Name} AS {SqlType})", new { Name = name, SqlType = sqlType });
        }

        return StringEx.Format
        (
          formatOptions,
          "CAST({ValueExpr} AS VARBINARY(MAX))",
          new { ValueExpr = valueExpr }
        );
      };

      // Emits a SELECT that reads one field from the {DataVar} blob at @offset and advances
      // @offset by NumBytes. Fields must therefore be read in the order they were packed. REAL and
      // FLOAT are read back through NVARCHAR to match the text form used by
      // buildFieldToBinaryExpr.
      Func<String, String, String> buildFieldAssignCmd =
      (name, sqlType) =>
      {
        sqlType = sqlType.ToUpperInvariant();

        String sourceExpr;
        if (sqlType.Equals("REAL") || sqlType.Equals("FLOAT"))
        {
          sourceExpr = "CAST(Value AS NVARCHAR(MAX))";
        }
        else
        {
          sourceExpr = "Value";
        }

        return StringEx.Format
        (
          formatOptions,
@"SELECT {AssignPrefix}{Name} = CAST({SourceExpr} AS {SqlType}), @offset = @offset + NumBytes{Newline}FROM [dbo].[_pdbfunc_ProcArchive_FromBytes_VARBINARY](@offset, {DataVar});",
          new { Name = name, SqlType = sqlType, SourceExpr = sourceExpr });
      };

      // Renames a column between aliases, e.g. InPrefix=IWR. and OutPrefix=Key_ give IWR.Id AS
      // Key_Id.
      Func<String, String, String> buildSelect =
      (name, sqlType) =>
      {
        return StringEx.Format
        (
          formatOptions,
          "{InPrefix}{Name} AS {OutPrefix}{Name}",
          new { Name = name });
      };

      // Each name includes the table name, e.g. table Item gives a trigger name built from
      // UPD_PdbSyncItem.
      String declareGetChanges = m_Base.DeclareFuncName(bCreate, typeof(SyncRowOperations), String.Format("GET_CHANGES_PdbSync{0}", tableOps.TableName));
      String declareTriggerOnInsert = m_Base.DeclareTrigName(bCreate, String.Format("INS_PdbSync{0}", tableOps.TableName));
      String declareTriggerOnUpdate = m_Base.DeclareTrigName(bCreate, String.Format("UPD_PdbSync{0}", tableOps.TableName));
      String declareTriggerOnDelete = m_Base.DeclareTrigName(bCreate, String.Format("DEL_PdbSync{0}", tableOps.TableName));

      // Sorting every list by ColumnOrder keeps the column order the same across the
      // table-variable columns, the PRIMARY KEY list, the byte packing and the field reads.
      IEnumerable<TableOperations.SyncMemberInfo> allMembers = tableOps.MemberInfo.OrderBy(m => m.ColumnOrder);
      IEnumerable<TableOperations.SyncMemberInfo> keyMembers = tableOps.MemberInfo.Where(m => m.IsKey).OrderBy(m => m.ColumnOrder);
      IEnumerable<TableOperations.SyncMemberInfo> nonKeyMembers = tableOps.MemberInfo.Where(m => !m.IsKey).OrderBy(m => m.ColumnOrder);

      // The literal "{Prefix}", "{A}" and "{B}" are passed in as format arguments so they survive
      // String.Format as placeholders for the second pass. For example, formatEquals gives "{A}Id
      // = {B}Id".
      Func<TableOperations.SyncMemberInfo, String> formatName = m => String.Format("{1}{0}", m.Info.Name, "{Prefix}");
      Func<TableOperations.SyncMemberInfo, String> formatParam = m => String.Format("{2}{0} {1}", m.Info.Name, m.SqlTypeName, "{Prefix}");
      Func<TableOperations.SyncMemberInfo, String> formatEquals = m => String.Format("{1}{0} = {2}{0}", m.Info.Name, "{A}", "{B}");
      Func<TableOperations.SyncMemberInfo, String> formatToBinary =
        m => StringEx.Format(formatOptions, "[dbo].[_pdbfunc_ProcArchive_ToBytes_VARBINARY]({FieldExpr})", new { FieldExpr = buildFieldToBinaryExpr(m.Info.Name, m.SqlTypeName) });
      Func<TableOperations.SyncMemberInfo, String> formatAssign = m => buildFieldAssignCmd(m.Info.Name, m.SqlTypeName);
      Func<TableOperations.SyncMemberInfo, String> formatSelect = m => buildSelect(m.Info.Name, m.SqlTypeName);

      // Only a master with a region-filtered table gets the region-move SQL. Otherwise those
      // cmdArgs entries are empty, and UPDATE rows are logged even when their region changed.
      // SelectNonKeys ends each column with ", " so the template line after it needs no leading
      // comma, and with no non-key columns it drops out entirely.
      Boolean bRegionMoves = m_bMaster && tableOps.TableAttr.IsFilteredByRegion;

      // This is an unbelievably esoteric usage, with two levels of varying procedure-dependent arguments.
      var cmdArgs = new
      {
        GetChangeLog = declareGetChanges,
        TriggerOnInsert = declareTriggerOnInsert,
        TriggerOnUpdate = declareTriggerOnUpdate,
        TriggerOnDelete = declareTriggerOnDelete,
        TableName = tableOps.TableName,
        TableID = (Int32)eTableID,
        DbSchema = m_PdbSchema.MainSchema,
        SyncSchema = CURRENT_SYNC_SCHEMA,
        ProcSchema = CURRENT_SQLPROC_SCHEMA,
        MemberNames = String.Join("{Separator}", allMembers.Select(formatName)),
        MemberParams = String.Join("{Separator}", allMembers.Select(formatParam)),
        MemberEquals = String.Join("{Separator}", allMembers.Select(formatEquals)),
        PkNames = String.Join("{Separator}", keyMembers.Select(formatName)),
        PkParams = String.Join("{Separator}", keyMembers.Select(formatParam)),
        PkEquals = String.Join("{Separator}", keyMembers.Select(formatEquals)),
        NonKeyNames = String.Join("{Separator}", nonKeyMembers.Select(formatName)),
        NonKeyParams = String.Join("{Separator}", nonKeyMembers.Select(formatParam)),
        NonKeyEquals = String.Join("{Separator}", nonKeyMembers.Select(formatEquals)),
        PkToBinary = String.Join(" + ", keyMembers.Select(formatToBinary)),
        NonKeysToBinary = String.Join(" +{Newline}  ", nonKeyMembers.Select(formatToBinary)),
        AssignKeysFromChangeLog = String.Join("{Newline}  ", keyMembers.Select(formatAssign)),
        AssignNonKeysFromChangeLog = String.Join("{Newline}  ", nonKeyMembers.Select(formatAssign)),
        SelectKeys = String.Join(", ", keyMembers.Select(formatSelect)),
        SelectNonKeys = String.Concat(nonKeyMembers.Select(m => formatSelect(m) + ", ")),
        RegionCTE = tableOps.GetRegionCTE("{SourceTable}"),
        WhereRegionIsUnchanged = bRegionMoves ? "WHERE (DWR._CurrentRegion = IWR._CurrentRegion)" : "",
        CreateRegionMoveTable = bRegionMoves ? tableOps.FormatRegionMoveTable() : "",
        TranslateRegionMoveDeletes = bRegionMoves ? tableOps.FormatRegionMoveChanges(false, null, null) : "",
        TranslateRegionMoveInserts = bRegionMoves ? tableOps.FormatRegionMoveChanges(true, null, null) : ""
      };

      // Declares a table type named after the table from its MemberInfo. This runs before the
      // trigger and is given bCreate rather than being skipped.
      m_Base.DeclareTableType(bCreate, tableOps.TableName, tableOps.MemberInfo);

      if (bCreate)
      {
        // One AFTER trigger handles all three statement types. It honours a tracking flag from the
        // SQL context, and a NULL flag counts as on. It copies INSERTED and DELETED, with their
        // regions, into table variables keyed by the primary key. Rows matching by key become
        // UPDATE, inserted-only rows become INSERT, and deleted-only rows become DELETE. Each
        // class becomes one _ChangeLog row whose XML holds every affected row. For example, an
        // UPDATE that changes a key value is logged as a DELETE plus an INSERT.
        String cmd =
@"
CREATE TRIGGER [{TriggerOnUpdate}] ON [dbo].[{TableName}]
AFTER INSERT, UPDATE, DELETE AS
BEGIN
  SET NOCOUNT ON;

  -- Must set non-NULL values for any items we want to retrieve
  DECLARE @bTrackChanges BIT = 1;
  EXEC [dbo].[{GetSqlContext}] @bTrackChanges = @bTrackChanges OUTPUT;
  IF( @bTrackChanges IS NULL )
  BEGIN
    SET @bTrackChanges = 1;
  END;


  IF( @bTrackChanges <> 0 )
  BEGIN
    DECLARE @modTime DATETIME2 = GETUTCDATE();

    DECLARE @ins TABLE(_CurrentRegion NVARCHAR(MAX), {MemberParams: Prefix=, Separator={Comma} },
                       PRIMARY KEY({PkNames: Prefix=, Separator={Comma} }));
    DECLARE @del TABLE(_CurrentRegion NVARCHAR(MAX), {MemberParams: Prefix=, Separator={Comma} },
                       PRIMARY KEY({PkNames: Prefix=, Separator={Comma} }));
    DECLARE @changes NVARCHAR(MAX);

    WITH {RegionCTE: SourceTable=INSERTED}
    INSERT INTO @ins(_CurrentRegion, {MemberNames: Prefix=, Separator={Comma} })
    SELECT _CurrentRegion, {MemberNames: Prefix=, Separator={Comma} }
    FROM _{TableName}WithRegion;

    WITH {RegionCTE: SourceTable=DELETED}
    INSERT INTO @del(_CurrentRegion, {MemberNames: Prefix=, Separator={Comma} })
    SELECT _CurrentRegion, {MemberNames: Prefix=, Separator={Comma} }
    FROM _{TableName}WithRegion;


    -- UPDATE operations
    SET @changes =
    (
      SELECT {SelectKeys: InPrefix=IWR., OutPrefix=Key_},
             {SelectNonKeys: InPrefix=DWR., OutPrefix=Old_}
             {SelectNonKeys: InPrefix=IWR., OutPrefix=New_}
             DWR._CurrentRegion AS _OldRegion,
             IWR._CurrentRegion AS _NewRegion
      FROM @ins IWR INNER JOIN @del DWR
           ON ({PkEquals: A=IWR., B=DWR., Separator= AND })
      {WhereRegionIsUnchanged}
      FOR XML PATH('row'), BINARY BASE64
    );

    IF( @changes IS NOT NULL )
    BEGIN
      INSERT INTO [dbo].[_ChangeLog](TableID, ChangeType, ModTime, FieldValues)
      VALUES ({TableID}, {UPDATE_TYPE}, @modTime,
              N'<root DbSchema=""{DbSchema}"" SyncSchema=""{SyncSchema}"" ProcSchema=""{ProcSchema}"">' + @changes + N'</root>');
    END;


    -- INSERT operations
    SET @changes =
    (
      SELECT {SelectKeys: InPrefix=IWR., OutPrefix=Key_},
             {SelectNonKeys: InPrefix=IWR., OutPrefix=New_}
             IWR._CurrentRegion AS _NewRegion
      FROM @ins IWR
      WHERE NOT EXISTS
      (
        SELECT 1 FROM @del DWR WHERE ({PkEquals: A=IWR., B=DWR., Separator= AND })
      )
      FOR XML PATH('row'), BINARY BASE64
    );

    IF( @changes IS NOT NULL )
    BEGIN
      INSERT INTO [dbo].[_ChangeLog](TableID, ChangeType, ModTime, FieldValues)
      VALUES ({TableID}, {INSERT_TYPE}, @modTime,
              N'<root DbSchema=""{DbSchema}"" SyncSchema=""{SyncSchema}"" ProcSchema=""{ProcSchema}"">' + @changes + N'</root>');
    END;


    -- DELETE operations
    SET @changes =
    (
      SELECT {SelectKeys: InPrefix=DWR., OutPrefix=Key_},
             {SelectNonKeys: InPrefix=DWR., OutPrefix=Old_}
             DWR._CurrentRegion AS _OldRegion
      FROM @del DWR
      WHERE NOT EXISTS
      (
        SELECT 1 FROM @ins IWR WHERE ({PkEquals: A=IWR., B=DWR., Separator= AND })
      )
      FOR XML PATH('row'), BINARY BASE64
    );

    IF( @changes IS NOT NULL )
    BEGIN
      INSERT INTO [dbo].[_ChangeLog](TableID, ChangeType, ModTime, FieldValues)
      VALUES ({TableID}, {DELETE_TYPE}, @modTime,
              N'<root DbSchema=""{DbSchema}"" SyncSchema=""{SyncSchema}"" ProcSchema=""{ProcSchema}"">' + @changes + N'</root>');
    END;

    -- Region moves
    {CreateRegionMoveTable}
    {TranslateRegionMoveDeletes}
    {TranslateRegionMoveInserts}
  END;

END;
";

        // ExecuteCmd fills the top-level names and the per-use arguments such as "MemberNames:
        // Prefix=, Separator={Comma}".
        m_Base.ExecuteCmd(cmd, cmdArgs);
        // Setting the trigger to run first for INSERT, UPDATE and DELETE means it runs before the
        // table's other AFTER triggers. It must already exist, so these calls follow its creation.
        m_Base.ExecuteCmd(@"EXEC sp_settriggerorder @triggername = '{TriggerOnUpdate}', @order = 'first', @stmttype = 'INSERT'", cmdArgs);
        m_Base.ExecuteCmd(@"EXEC sp_settriggerorder @triggername = '{TriggerOnUpdate}', @order = 'first', @stmttype = 'UPDATE'", cmdArgs);
        m_Base.ExecuteCmd(@"EXEC sp_settriggerorder @triggername = '{TriggerOnUpdate}', @order = 'first', @stmttype = 'DELETE'", cmdArgs);
      }
    }
  }
}
