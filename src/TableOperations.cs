using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using System.Data;
using System.Data.Entity;
using System.Data.SqlClient;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Security.Cryptography;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using CmnDatabaseExt;
using CmnGeneral;
using PdbDataModel.Entities;
using PdbLoginCommon;

namespace PdbDataModel
{
  public static class Constants
  {
    public const int MAX_LEN_GUID = 20;
  }

  /// <summary>
  /// The sync engine's work on one table.
  /// </summary>
  public class TableOperations
  {
    public class SyncMemberInfo
    {
      public string Name { get; set; }
      public PropertyInfo Info { get; set; }
      public string SqlTypeName { get; set; }
      public int ColumnOrder { get; set; }
      public bool IsKey { get; set; }
    }

    /// <summary>
    /// One "Column=Table.Column" reference of SyncTableAttribute.RegionJoin.
    /// </summary>
    protected class ParentRef
    {
      public string Column;
      public string ParentTable;
      public string ParentColumn;
    }

    public static readonly IEqualityComparer<string> m_FieldNameComparer = StringComparer.OrdinalIgnoreCase;

    public const string CROSS_REGION = "REGION_CRS_____";
    public const string NOT_IN_SYNC_REGION = "REGION_NIS______";

    protected static readonly Regex m_ClauseColumn = new Regex(@"\{(\w+)\}");

    protected IPdbSchema m_Schema;
    protected List<SyncMemberInfo> m_Members;
    protected List<ParentRef> m_ParentRefs;
    /// <summary>
    /// The columns whose values decide a row's region: the region column, the columns the
    /// always-include and always-exclude clauses name, and the join columns.
    /// </summary>
    protected List<string> m_RegionColumns;

    public TableOperations(PdbDataContext.TABLE_ID eTableID, IPdbSchema schema)
    {
      m_Schema = schema;
      TableID = eTableID;
      Type entityType = schema.GetEntityType(eTableID);
      TableAttr = schema.GetTableAttribute(entityType);
      TableName = entityType.GetTableName();

      // Declaration order, base classes first (PdbUserAccount_Sync takes its columns from
      // PdbUserAccount).
      IEnumerable<PropertyInfo> properties = entityType.GetProperties(BindingFlags.Public | BindingFlags.Instance)
        .Where(p => p.GetCustomAttribute<PdbSyncFieldAttribute>() != null && p.GetCustomAttribute<NotMappedAttribute>() == null)
        .OrderBy(p => _InheritanceDepth(p.DeclaringType))
        .ThenBy(p => p.MetadataToken);
      m_Members = new List<SyncMemberInfo>();
      foreach( PropertyInfo prop in properties )
      {
        m_Members.Add(new SyncMemberInfo
        {
          Name = prop.Name,
          Info = prop,
          SqlTypeName = _GetSqlTypeName(prop),
          ColumnOrder = m_Members.Count,
          IsKey = prop.GetCustomAttribute<KeyAttribute>() != null
        });
      }
      MemberInfo = m_Members.AsReadOnly();
      NonKeyInfo = m_Members.Where(m => !m.IsKey).ToList().AsReadOnly();
      MemberIndexMap = new Dictionary<string, int>(m_FieldNameComparer);
      for( int i = 0; i < m_Members.Count; i++ )
      {
        MemberIndexMap.Add(m_Members[i].Name, i);
      }

      m_ParentRefs = new List<ParentRef>();
      if( TableAttr.RegionJoin != null )
      {
        foreach( string reference in TableAttr.RegionJoin.Split(',') )
        {
          string[] sides = reference.Split('=');
          string[] target = sides[1].Split('.');
          m_ParentRefs.Add(new ParentRef
          {
            Column = _Member(sides[0].Trim()).Name,
            ParentTable = target[0].Trim(),
            ParentColumn = target[1].Trim()
          });
        }
      }

      m_RegionColumns = new List<string>();
      if( TableAttr.RegionColumn != null )
      {
        m_RegionColumns.Add(_Member(TableAttr.RegionColumn).Name);
      }
      foreach( string clause in new[] { TableAttr.RegionAlwaysInclude, TableAttr.RegionAlwaysExclude }.Where(c => c != null) )
      {
        foreach( Match match in m_ClauseColumn.Matches(clause) )
        {
          m_RegionColumns.Add(_Member(match.Groups[1].Value).Name);
        }
      }
      m_RegionColumns.AddRange(m_ParentRefs.Select(r => r.Column));
      m_RegionColumns = m_RegionColumns.Distinct(m_FieldNameComparer).ToList();
    }

    public PdbDataContext.TABLE_ID TableID { get; private set; }
    public string TableName { get; private set; }
    public SyncTableAttribute TableAttr { get; private set; }
    public IEnumerable<SyncMemberInfo> MemberInfo { get; private set; }
    public IEnumerable<SyncMemberInfo> NonKeyInfo { get; private set; }
    public IDictionary<string, int> MemberIndexMap { get; private set; }

    public bool DoesRowExist(Database db, JObject keyValues) { throw new NotImplementedException(); }
    public JObject ReadFieldValues(Database db, JObject keyValues, IEnumerable<string> fieldNames) { throw new NotImplementedException(); }
    public object GetFieldValue(JObject values, string name) { throw new NotImplementedException(); }
    public void CheckForeignKeys(ConflictTracker tracker, Database db, JObject keyValues, JObject newValues, IEnumerable<string> fieldNames) { throw new NotImplementedException(); }
    public void CheckPermissions(PdbUserManagement.PdbClaims claims, ConflictTracker tracker, PdbDataContext context, JObject keyValues) { throw new NotImplementedException(); }
    public void DoInsert(Database db, JObject keyValues, JObject newValues, bool bStrict) { throw new NotImplementedException(); }
    public void DoUpdate(Database db, JObject keyValues, JObject newValues, IEnumerable<string> fieldNames, bool bStrict) { throw new NotImplementedException(); }
    public void DoDelete(Database db, JObject keyValues, bool bStrict) { throw new NotImplementedException(); }
    public string GetRegionForChange(Database db, JObject keyValues, JObject values, out bool bRegionChanged) { throw new NotImplementedException(); }

    public void PackageRegionMove(JObject keyValues, JObject oldValues, JObject newValues, ChangePackager.Change unappliedChange,
      string oldRegion, string newRegion, DateTime modTime, string description, Guid sourceDatabaseID, Database db,
      out ChangePackager.Package oldApplied, out ChangePackager.Package oldUnapplied,
      out ChangePackager.Package newApplied, out ChangePackager.Package newUnapplied)
    {
      throw new NotImplementedException();
    }

    public void ImportJsonTable(Database db, JsonTextReader reader, HashAlgorithm hasher, string signature, Func<bool> yieldCheck) { throw new NotImplementedException(); }

    /// <summary>
    /// "_&lt;Table&gt;WithRegion(_CurrentRegion, &lt;members&gt;) AS (SELECT ... FROM &lt;sourceTable&gt; _S)":
    /// the rows of sourceTable, each with its region by the rules GetRegionForChange follows.
    /// </summary>
    public string GetRegionCTE(string sourceTable)
    {
      return StringEx.Format(StringEx.FormatOptions.IgnoreMissing,
@"_{Table}WithRegion(_CurrentRegion, {Columns}) AS
    (
      SELECT {Region},
             {SourceColumns}
      FROM {Source} _S
    )",
        new
        {
          Table = TableName,
          Columns = _ColumnList(m_Members, "", ""),
          Region = _RegionSql("_S", 0),
          SourceColumns = _ColumnList(m_Members, "_S.", ""),
          Source = sourceTable
        });
    }

    /// <summary>
    /// Declares @regionMoves with the keys of the updated rows (@ins/@del) whose region changed,
    /// and their old and new regions.
    /// </summary>
    public string FormatRegionMoveTable()
    {
      IEnumerable<SyncMemberInfo> keys = m_Members.Where(m => m.IsKey);
      return StringEx.Format(StringEx.FormatOptions.IgnoreMissing,
@"DECLARE @regionMoves TABLE(_OldRegion NVARCHAR(MAX), _NewRegion NVARCHAR(MAX), {KeyParams},
                                PRIMARY KEY({Keys}));
    INSERT INTO @regionMoves(_OldRegion, _NewRegion, {Keys})
    SELECT DWR._CurrentRegion, IWR._CurrentRegion, {IwrKeys}
    FROM @ins IWR INNER JOIN @del DWR
         ON ({KeyEquals})
    WHERE (DWR._CurrentRegion <> IWR._CurrentRegion);
",
        new
        {
          KeyParams = String.Join(", ", keys.Select(m => String.Format("[{0}] {1}", m.Name, m.SqlTypeName))),
          Keys = _ColumnList(keys, "", ""),
          IwrKeys = _ColumnList(keys, "IWR.", ""),
          KeyEquals = String.Join(" AND ", keys.Select(m => String.Format("IWR.[{0}] = DWR.[{0}]", m.Name)))
        });
    }

    /// <summary>
    /// Logs the region moves in @regionMoves as deletes from the old region (bInserts false, rows
    /// from @del) or inserts into the new one (rows from @ins). sourceTable and moveTable replace
    /// @ins/@del and @regionMoves when given.
    /// </summary>
    public string FormatRegionMoveChanges(bool bInserts, string sourceTable, string moveTable)
    {
      IEnumerable<SyncMemberInfo> keys = m_Members.Where(m => m.IsKey);
      List<string> selects = new List<string>();
      selects.AddRange(keys.Select(m => String.Format("R.[{0}] AS [Key_{0}]", m.Name)));
      selects.AddRange(NonKeyInfo.Select(m => String.Format("R.[{0}] AS [{1}{0}]", m.Name, bInserts ? "New_" : "Old_")));
      selects.Add(bInserts ? "M._NewRegion AS _NewRegion" : "M._OldRegion AS _OldRegion");
      return StringEx.Format(StringEx.FormatOptions.IgnoreMissing,
@"SET @changes =
    (
      SELECT {Selects}
      FROM {Moves} M INNER JOIN {Rows} R
           ON ({KeyEquals})
      FOR XML PATH('row'), BINARY BASE64
    );

    IF( @changes IS NOT NULL )
    BEGIN
      INSERT INTO [dbo].[_ChangeLog](TableID, ChangeType, ModTime, FieldValues)
      VALUES ({TableID}, {ChangeType}, @modTime,
              N'<root DbSchema=""{DbSchema}"" SyncSchema=""{SyncSchema}"" ProcSchema=""{ProcSchema}"">' + @changes + N'</root>');
    END;
",
        new
        {
          Selects = String.Join(",\r\n             ", selects),
          Moves = moveTable ?? "@regionMoves",
          Rows = sourceTable ?? (bInserts ? "@ins" : "@del"),
          KeyEquals = String.Join(" AND ", keys.Select(m => String.Format("M.[{0}] = R.[{0}]", m.Name))),
          ChangeType = bInserts ? "{INSERT_TYPE}" : "{DELETE_TYPE}"
        });
    }

    /// <summary>
    /// The T-SQL for the region of the row of this table that alias names; never NULL. A table
    /// joined to its region looks it up in the first of its parents that has the row, nesting
    /// the lookup for a parent that is joined in turn.
    /// </summary>
    protected string _RegionSql(string alias, int depth)
    {
      string region;
      if( TableAttr.RegionColumn != null )
      {
        region = String.Format("COALESCE({0}.[{1}], N'{2}')", alias, _Member(TableAttr.RegionColumn).Name, NOT_IN_SYNC_REGION);
      }
      else if( m_ParentRefs.Count > 0 )
      {
        string parentAlias = "_R" + (depth + 1);
        IEnumerable<string> lookups = m_ParentRefs.Select(r =>
        {
          TableOperations parentOps = _ParentOps(r);
          return String.Format("(SELECT TOP(1) {0} FROM [dbo].[{1}] {2} WHERE {2}.[{3}] = {4}.[{5}])",
            parentOps._RegionSql(parentAlias, depth + 1), parentOps.TableName, parentAlias,
            parentOps._Member(r.ParentColumn).Name, alias, r.Column);
        });
        region = String.Format("COALESCE({0}, N'{1}')", String.Join(", ", lookups), NOT_IN_SYNC_REGION);
      }
      else
      {
        region = String.Format("N'{0}'", CROSS_REGION);
      }

      List<string> cases = new List<string>();
      if( TableAttr.RegionAlwaysInclude != null )
      {
        cases.Add(String.Format("WHEN ({0}) THEN N'{1}'", _ClauseSql(TableAttr.RegionAlwaysInclude, name => alias + ".[" + name + "]"), CROSS_REGION));
      }
      if( TableAttr.RegionAlwaysExclude != null )
      {
        cases.Add(String.Format("WHEN ({0}) THEN N'{1}'", _ClauseSql(TableAttr.RegionAlwaysExclude, name => alias + ".[" + name + "]"), NOT_IN_SYNC_REGION));
      }
      return cases.Count == 0 ? region : String.Format("CASE {0} ELSE {1} END", String.Join(" ", cases), region);
    }

    /// <summary>
    /// The clause with each {Column} replaced by what column gives for the column's name.
    /// </summary>
    protected string _ClauseSql(string clause, Func<string, string> column)
    {
      return m_ClauseColumn.Replace(clause, match => column(_Member(match.Groups[1].Value).Name));
    }

    protected TableOperations _ParentOps(ParentRef reference)
    {
      return m_Schema.GetTableOps(m_Schema.GetTableID(m_Schema.GetEntityType(reference.ParentTable)));
    }

    protected SyncMemberInfo _Member(string name)
    {
      int index;
      if( !MemberIndexMap.TryGetValue(name, out index) )
      {
        throw DebugHelp.NEW_EXCEPTION("Table {0} has no sync column {1}!", TableName, name);
      }
      return m_Members[index];
    }

    protected static string _ColumnList(IEnumerable<SyncMemberInfo> members, string prefix, string suffix)
    {
      return String.Join(", ", members.Select(m => String.Format("{0}[{1}]{2}", prefix, m.Name, suffix)));
    }

    protected static int _InheritanceDepth(Type type)
    {
      int depth = 0;
      for( Type t = type.BaseType; t != null; t = t.BaseType )
      {
        depth++;
      }
      return depth;
    }

    /// <summary>
    /// The column type by the project's CLR-to-SQL mapping.
    /// </summary>
    protected static string _GetSqlTypeName(PropertyInfo prop)
    {
      ColumnAttribute column = prop.GetCustomAttribute<ColumnAttribute>();
      if( column != null && column.TypeName != null )
      {
        return column.TypeName.ToUpperInvariant();
      }
      Type type = Nullable.GetUnderlyingType(prop.PropertyType) ?? prop.PropertyType;
      int? length = prop.GetCustomAttribute<StringLengthAttribute>()?.MaximumLength ?? prop.GetCustomAttribute<MaxLengthAttribute>()?.Length;
      string size = length.HasValue && length.Value > 0 ? length.Value.ToString(CultureInfo.InvariantCulture) : "MAX";
      if( type == typeof(string) ) return "NVARCHAR(" + size + ")";
      if( type == typeof(byte[]) ) return "VARBINARY(" + size + ")";
      if( type == typeof(int) || type.IsEnum ) return "INT";
      if( type == typeof(long) ) return "BIGINT";
      if( type == typeof(short) ) return "SMALLINT";
      if( type == typeof(byte) ) return "TINYINT";
      if( type == typeof(bool) ) return "BIT";
      if( type == typeof(DateTime) ) return "DATETIME";
      if( type == typeof(double) ) return "FLOAT";
      if( type == typeof(float) ) return "REAL";
      if( type == typeof(decimal) ) return "DECIMAL(18, 4)";
      if( type == typeof(Guid) ) return "UNIQUEIDENTIFIER";
      throw DebugHelp.NEW_EXCEPTION("No SQL type for {0}.{1} ({2})!", prop.DeclaringType.Name, prop.Name, prop.PropertyType.Name);
    }
  }
}
