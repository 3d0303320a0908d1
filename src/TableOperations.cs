using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using System.Data;
using System.Data.Entity;
using System.Data.SqlClient;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Security.Cryptography;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using log4net;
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

    private static readonly ILog log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

    public static readonly IEqualityComparer<string> m_FieldNameComparer = StringComparer.OrdinalIgnoreCase;

    protected const string CROSS_REGION = "REGION_CRS_____";
    protected const string NOT_IN_SYNC_REGION = "REGION_NIS______";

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
          SqlTypeName = DbExtensions.GetSqlTypeName(prop),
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

    public bool DoesRowExist(Database db, JObject keyValues)
    {
      List<SqlParameter> parameters = new List<SqlParameter>();
      string sql = String.Format("SELECT CASE WHEN EXISTS(SELECT 1 FROM [dbo].[{0}] WHERE {1}) THEN CAST(1 AS BIT) ELSE CAST(0 AS BIT) END",
        TableName, _KeyCondition(keyValues, parameters));
      return db.SqlQuery<bool>(sql, parameters.ToArray()).Single();
    }

    /// <summary>
    /// The row's member values (only those of fieldNames when given) as JSON, in FOR JSON's shape:
    /// numbers and bits as JSON numbers and booleans, dates as ISO 8601 text, binary as base64.
    /// </summary>
    public JObject ReadFieldValues(Database db, JObject keyValues, IEnumerable<string> fieldNames)
    {
      List<SqlParameter> parameters = new List<SqlParameter>();
      string condition = _KeyCondition(keyValues, parameters);
      IEnumerable<SyncMemberInfo> members = fieldNames == null ? m_Members :
        fieldNames.Where(n => MemberIndexMap.ContainsKey(n)).Select(n => _Member(n)).Distinct().ToList();
      if( !members.Any() )
      {
        // The key columns still tell whether the row exists.
        members = m_Members.Where(m => m.IsKey);
      }
      return _ReadRow(db, members, condition, parameters);
    }

    /// <summary>
    /// The typed value of a member from values as packages carry it (text from the change log,
    /// or FOR JSON's values), for comparison: a PackagedValue is first joined into its text, and
    /// binary comes back as byte[]. A missing or JSON null value is null.
    /// </summary>
    public object GetFieldValue(JObject values, string name)
    {
      JToken token = values == null ? null : values.GetValue(name, StringComparison.OrdinalIgnoreCase);
      SyncMemberInfo member = _Member(name);
      object value = _ConvertValue(token, member.Info.PropertyType);
      if( value is string xml && member.SqlTypeName == "XML" )
      {
        // The change log's XmlReader writes an empty element as "<a />", SQL Server as "<a/>", so
        // XML is compared as XmlWriter writes it back, without formatting.
        StringBuilder canonical = new StringBuilder();
        using( System.Xml.XmlReader reader = System.Xml.XmlReader.Create(new StringReader(xml),
          new System.Xml.XmlReaderSettings { ConformanceLevel = System.Xml.ConformanceLevel.Fragment }) )
        using( System.Xml.XmlWriter writer = System.Xml.XmlWriter.Create(canonical,
          new System.Xml.XmlWriterSettings { ConformanceLevel = System.Xml.ConformanceLevel.Fragment }) )
        {
          writer.WriteNode(reader, true);
        }
        return canonical.ToString();
      }
      if( value is double d )
      {
        // The change log's FOR XML text and FOR JSON's numbers need not carry the same number
        // of digits, so FLOAT values are compared to 15 significant digits.
        return double.Parse(d.ToString("G15", CultureInfo.InvariantCulture), CultureInfo.InvariantCulture);
      }
      return value;
    }

    /// <summary>
    /// Reports (tracker.Remove) each written join column whose value refers to no parent row; for
    /// a column with several possible parents one of them is enough.
    /// </summary>
    public void CheckForeignKeys(ConflictTracker tracker, Database db, JObject keyValues, JObject newValues, IEnumerable<string> fieldNames)
    {
      HashSet<string> written = fieldNames == null ? null : new HashSet<string>(fieldNames, m_FieldNameComparer);
      foreach( IGrouping<string, ParentRef> refs in m_ParentRefs.GroupBy(r => r.Column, m_FieldNameComparer) )
      {
        string column = refs.Key;
        JProperty prop = newValues.Property(column, StringComparison.OrdinalIgnoreCase);
        if( written != null && (prop == null || !written.Contains(column)) )
        {
          // Not part of this update, or already taken out of it.
          continue;
        }
        JToken token = prop != null ? prop.Value : keyValues.GetValue(column, StringComparison.OrdinalIgnoreCase);
        object value = _ConvertValue(token, _Member(column).Info.PropertyType);
        if( value == null )
        {
          continue;
        }

        List<SqlParameter> parameters = new List<SqlParameter> { _MakeParameter("@p0", value, _Member(column).Info.PropertyType) };
        IEnumerable<string> exists = refs.Select(r =>
        {
          TableOperations parentOps = _ParentOps(r);
          return String.Format("EXISTS(SELECT 1 FROM [dbo].[{0}] WHERE [{1}] = @p0)", parentOps.TableName, parentOps._Member(r.ParentColumn).Name);
        });
        string sql = String.Format("SELECT CASE WHEN {0} THEN CAST(1 AS BIT) ELSE CAST(0 AS BIT) END", String.Join(" OR ", exists));
        if( !db.SqlQuery<bool>(sql, parameters.ToArray()).Single() )
        {
          log.InfoFormat("Missing parent for {0}.{1} = {2}", TableName, column, value);
          tracker.Remove(prop != null ? prop.Name : column, false);
        }
      }
    }

    /// <summary>
    /// Refuses (tracker.Disallow) what the signer's privilege level and the database's permission
    /// settings do not allow. No claims means a trusted apply.
    /// </summary>
    public void CheckPermissions(PdbUserManagement.PdbClaims claims, ConflictTracker tracker, PdbDataContext context, JObject keyValues)
    {
      if( claims == null || claims.PrivilegeLevel >= PdbUserManagement.PDB_PRIVILEGE_LEVEL.PDB_ADMINISTRATOR )
      {
        return;
      }
      bool bTechnician = claims.PrivilegeLevel < PdbUserManagement.PDB_PRIVILEGE_LEVEL.PDB_MANAGER;
      bool bDelete = tracker.NewValues == null;

      // Each rule's global setting, by the name DatabaseCfgValues reads it under.
      string settingName;
      if( TableID == PdbDataContext.TABLE_ID.PdbUserAccount )
      {
        settingName = bTechnician ? null : "MngrEditUsr";
      }
      else if( bDelete && bTechnician && TableID == PdbDataContext.TABLE_ID.PdbJob )
      {
        settingName = "RestrictJobsDeletion";
      }
      else if( bDelete && bTechnician && TableID == PdbDataContext.TABLE_ID.Relay )
      {
        settingName = "RestrictAssetsDeleti";
      }
      else
      {
        return;
      }

      bool bAllowed = false;
      if( settingName != null )
      {
        DatabaseCfgValues cfg = PdbDataContext.ReadDatabaseSettings(context.SqlProc, new[] { settingName }, null);
        switch( TableID )
        {
        case PdbDataContext.TABLE_ID.PdbUserAccount:
          // Only accounts below the manager's own level, as stored and as the change writes them.
          const string privilege = nameof(PdbUserAccount.Privilege);
          bAllowed = cfg.ManagerCanAdministerUserAccounts &&
            new[] { ReadFieldValues(context.Database, keyValues, new[] { privilege }), tracker.NewValues }
              .Where(values => values != null && values.GetValue(privilege, StringComparison.OrdinalIgnoreCase) != null)
              .All(values => Convert.ToInt32(GetFieldValue(values, privilege) ?? 0) < (int)claims.PrivilegeLevel);
          break;
        case PdbDataContext.TABLE_ID.PdbJob: bAllowed = !cfg.RestrictDeleteJobs; break;
        default: bAllowed = !cfg.RestrictDeleteAssets; break;
        }
      }
      if( !bAllowed )
      {
        log.InfoFormat("User {0} ({1}) may not make this change to {2}: {3}", claims.UserGUID, claims.PrivilegeLevel, TableName, keyValues);
        tracker.Disallow();
      }
    }

    /// <summary>
    /// Inserts the row from the key and the member values that newValues holds.
    /// </summary>
    public void DoInsert(Database db, JObject keyValues, JObject newValues, bool bStrict)
    {
      List<SqlParameter> parameters = new List<SqlParameter>();
      List<string> columns = new List<string>();
      foreach( SyncMemberInfo member in m_Members )
      {
        JToken token = (member.IsKey ? keyValues : newValues).GetValue(member.Name, StringComparison.OrdinalIgnoreCase);
        if( token != null )
        {
          columns.Add("[" + member.Name + "]");
          parameters.Add(_MakeParameter("@p" + parameters.Count, _ConvertValue(token, member.Info.PropertyType), member.Info.PropertyType));
        }
      }
      string sql = String.Format("INSERT INTO [dbo].[{0}]({1}) VALUES ({2})",
        TableName, String.Join(", ", columns), String.Join(", ", parameters.Select(p => p.ParameterName)));
      _Execute(db, sql, parameters, bStrict);
    }

    /// <summary>
    /// Writes the non-key members among fieldNames; one that newValues lacks is set to NULL, as
    /// the change log's FOR XML leaves NULL columns out.
    /// </summary>
    public void DoUpdate(Database db, JObject keyValues, JObject newValues, IEnumerable<string> fieldNames, bool bStrict)
    {
      List<SqlParameter> parameters = new List<SqlParameter>();
      List<string> sets = new List<string>();
      foreach( SyncMemberInfo member in fieldNames.Where(n => MemberIndexMap.ContainsKey(n)).Select(n => _Member(n)).Distinct() )
      {
        JToken token = newValues.GetValue(member.Name, StringComparison.OrdinalIgnoreCase);
        if( !member.IsKey )
        {
          string name = "@p" + parameters.Count;
          sets.Add(String.Format("[{0}] = {1}", member.Name, name));
          parameters.Add(_MakeParameter(name, _ConvertValue(token, member.Info.PropertyType), member.Info.PropertyType));
        }
      }
      if( sets.Count == 0 )
      {
        return;
      }
      string sql = String.Format("UPDATE [dbo].[{0}] SET {1} WHERE {2}", TableName, String.Join(", ", sets), _KeyCondition(keyValues, parameters));
      _Execute(db, sql, parameters, bStrict);
    }

    public void DoDelete(Database db, JObject keyValues, bool bStrict)
    {
      List<SqlParameter> parameters = new List<SqlParameter>();
      string sql = String.Format("DELETE FROM [dbo].[{0}] WHERE {1}", TableName, _KeyCondition(keyValues, parameters));
      _Execute(db, sql, parameters, bStrict);
    }

    /// <summary>
    /// The region of a change from its values, the key and, for the columns these lack, the
    /// stored row: CROSS_REGION when the always-include clause holds, NOT_IN_SYNC_REGION when the
    /// always-exclude clause holds, else the region column's value, or the region of the first
    /// parent row the join columns find; NOT_IN_SYNC_REGION for a NULL region or no parent, and
    /// CROSS_REGION for a table without region settings. bRegionChanged tells whether values are
    /// given for a table whose region depends on columns: a column the values lack may have been
    /// NULL, so any such change may move the row.
    /// </summary>
    public string GetRegionForChange(Database db, JObject keyValues, JObject values, out bool bRegionChanged)
    {
      bRegionChanged = values != null && m_RegionColumns.Count > 0;
      JObject row = null;
      bool bRowRead = false;
      return _GetRegion(db, name =>
      {
        JToken token = values == null ? null : values.GetValue(name, StringComparison.OrdinalIgnoreCase);
        if( token == null )
        {
          token = keyValues.GetValue(name, StringComparison.OrdinalIgnoreCase);
        }
        if( token == null )
        {
          if( !bRowRead )
          {
            row = ReadFieldValues(db, keyValues, m_RegionColumns);
            bRowRead = true;
          }
          token = row == null ? null : row.GetValue(name, StringComparison.OrdinalIgnoreCase);
        }
        return _ConvertValue(token, _Member(name).Info.PropertyType);
      });
    }

    /// <summary>
    /// Splits an applied update that moved the row between regions into a delete of the row as it
    /// was, for the old region, and an insert of the row as it now is, for the new one. Each
    /// unapplied package holds unappliedChange, under the applied package's ID, or is null.
    /// </summary>
    public void PackageRegionMove(JObject keyValues, JObject oldValues, JObject newValues, ChangePackager.Change unappliedChange,
      string oldRegion, string newRegion, DateTime modTime, string description, Guid sourceDatabaseID, Database db,
      out ChangePackager.Package oldApplied, out ChangePackager.Package oldUnapplied,
      out ChangePackager.Package newApplied, out ChangePackager.Package newUnapplied)
    {
      JObject current = ReadFieldValues(db, keyValues, NonKeyInfo.Select(m => m.Name));
      if( current == null )
      {
        throw DebugHelp.NEW_EXCEPTION("Row {0} of {1} is missing after its update!", keyValues, TableName);
      }
      JObject rowBefore = new JObject(current);
      foreach( JProperty prop in oldValues.Properties() )
      {
        int index;
        if( MemberIndexMap.TryGetValue(prop.Name, out index) && !m_Members[index].IsKey )
        {
          rowBefore[m_Members[index].Name] = prop.Value;
        }
      }
      log.DebugFormat("Moving {0} {1} from region {2} to {3}", TableName, keyValues, oldRegion, newRegion);

      oldApplied = _MakePackage(CHANGE_TYPE.DELETE, ChangePackager.CreateChangeObject(keyValues, rowBefore, null), modTime, description, sourceDatabaseID, null);
      oldUnapplied = unappliedChange == null ? null :
        _MakePackage(CHANGE_TYPE.UPDATE, unappliedChange, modTime, description, sourceDatabaseID, oldApplied.PackageID);
      newApplied = _MakePackage(CHANGE_TYPE.INSERT, ChangePackager.CreateChangeObject(keyValues, null, current), modTime, description, sourceDatabaseID, null);
      newUnapplied = unappliedChange == null ? null :
        _MakePackage(CHANGE_TYPE.UPDATE, new ChangePackager.Change(new JObject((JObject)unappliedChange)), modTime, description, sourceDatabaseID, newApplied.PackageID);
    }

    /// <summary>
    /// Inserts the rows of a JSON array of row objects (column name to value, values as packages
    /// carry them), then accepts them only if the master signature covers the hash of the whole
    /// compressed file; otherwise it throws, which rolls back the context's transaction.
    /// </summary>
    public void ImportJsonTable(Database db, JsonTextReader reader, HashAlgorithm hasher, string signature, Func<bool> yieldCheck)
    {
      PackageSignature signer = new PackageSignature(signature);
      string publicKey;
      using( SqlProcessor proc = new SqlProcessor(db) )
      {
        publicKey = PdbSettings.GetLocalSetting(proc, "Public key");
      }
      if( !signer.Data.IsMaster || !signer.IsValid(publicKey) )
      {
        throw DebugHelp.NEW_EXCEPTION("Invalid signature!");
      }

      reader.DateParseHandling = DateParseHandling.None;
      if( !reader.Read() || reader.TokenType != JsonToken.StartArray )
      {
        throw DebugHelp.NEW_EXCEPTION("Table data for {0} is not a JSON array!", TableName);
      }
      long rowCount = 0;
      while( reader.Read() && reader.TokenType != JsonToken.EndArray )
      {
        JObject row = JObject.Load(reader);
        DoInsert(db, row, row, true);
        rowCount++;
        if( yieldCheck() )
        {
          Thread.Sleep(10);
        }
      }
      // Reading on to the end of the input takes the hasher through the last compressed byte.
      while( reader.Read() )
      {
      }

      if( !signer.Data.HashValue.Equals((PdbHashValue)hasher.Hash) )
      {
        throw DebugHelp.NEW_EXCEPTION("The data does not match the signature!");
      }
      log.InfoFormat("Imported {0} rows into {1}", rowCount, TableName);
    }

    protected ChangePackager.Package _MakePackage(CHANGE_TYPE eChangeType, ChangePackager.Change change, DateTime modTime,
      string description, Guid sourceDatabaseID, Guid? packageID)
    {
      ChangePackager packager = new ChangePackager();
      packager.OpenChangeSet(TableID, eChangeType, modTime, -1);
      packager.AddChange(change);
      packager.CloseChangeSet();
      return packager.MakePackage(m_Schema.MainSchema, PdbDataContext.CURRENT_SYNC_SCHEMA, PdbDataContext.CURRENT_SQLPROC_SCHEMA,
        description, sourceDatabaseID, packageID, false);
    }

    /// <summary>
    /// The region of a row of this table whose column values getValue gives.
    /// </summary>
    protected string _GetRegion(Database db, Func<string, object> getValue)
    {
      if( TableAttr.RegionAlwaysInclude != null && _IsClauseTrue(db, TableAttr.RegionAlwaysInclude, getValue) )
      {
        return CROSS_REGION;
      }
      if( TableAttr.RegionAlwaysExclude != null && _IsClauseTrue(db, TableAttr.RegionAlwaysExclude, getValue) )
      {
        return NOT_IN_SYNC_REGION;
      }
      if( TableAttr.RegionColumn != null )
      {
        object region = getValue(_Member(TableAttr.RegionColumn).Name);
        return region == null ? NOT_IN_SYNC_REGION : region.ToString();
      }
      if( m_ParentRefs.Count == 0 )
      {
        return CROSS_REGION;
      }
      foreach( ParentRef reference in m_ParentRefs )
      {
        object value = getValue(reference.Column);
        if( value != null )
        {
          TableOperations parentOps = _ParentOps(reference);
          SyncMemberInfo parentColumn = parentOps._Member(reference.ParentColumn);
          List<SqlParameter> parameters = new List<SqlParameter> { _MakeParameter("@p0", value, parentColumn.Info.PropertyType) };
          IEnumerable<SyncMemberInfo> columns = parentOps.m_RegionColumns.Select(c => parentOps._Member(c)).Union(new[] { parentColumn });
          JObject parentRow = _ReadRow(db, columns, "[" + parentColumn.Name + "] = @p0", parameters, parentOps.TableName);
          if( parentRow != null )
          {
            return parentOps._GetRegion(db, name => parentOps.GetFieldValue(parentRow, name));
          }
        }
      }
      return NOT_IN_SYNC_REGION;
    }

    protected bool _IsClauseTrue(Database db, string clause, Func<string, object> getValue)
    {
      List<SqlParameter> parameters = new List<SqlParameter>();
      string condition = _ClauseSql(clause, name =>
      {
        string parameterName = "@p" + parameters.Count;
        parameters.Add(_MakeParameter(parameterName, getValue(name), _Member(name).Info.PropertyType));
        return parameterName;
      });
      return db.SqlQuery<int>("SELECT CASE WHEN (" + condition + ") THEN 1 ELSE 0 END", parameters.ToArray()).Single() == 1;
    }

    /// <summary>
    /// "[k1] = @pN AND ..." for the key values, adding their parameters.
    /// </summary>
    protected string _KeyCondition(JObject keyValues, List<SqlParameter> parameters)
    {
      List<string> terms = new List<string>();
      foreach( SyncMemberInfo key in m_Members.Where(m => m.IsKey) )
      {
        string name = "@p" + parameters.Count;
        terms.Add(String.Format("[{0}] = {1}", key.Name, name));
        parameters.Add(_MakeParameter(name, _ConvertValue(keyValues.GetValue(key.Name, StringComparison.OrdinalIgnoreCase), key.Info.PropertyType),
          key.Info.PropertyType));
      }
      return String.Join(" AND ", terms);
    }

    /// <summary>
    /// One row's columns as a JSON object (FOR JSON, NULLs included), or null without a row.
    /// </summary>
    protected JObject _ReadRow(Database db, IEnumerable<SyncMemberInfo> columns, string condition, List<SqlParameter> parameters, string tableName = null)
    {
      IEnumerable<string> selects = columns.Select(m => m.SqlTypeName == "XML" ?
        String.Format("CAST([{0}] AS NVARCHAR(MAX)) AS [{0}]", m.Name) : "[" + m.Name + "]");
      string sql = String.Format("SELECT (SELECT TOP(1) {0} FROM [dbo].[{1}] WHERE {2} FOR JSON PATH, INCLUDE_NULL_VALUES, WITHOUT_ARRAY_WRAPPER)",
        String.Join(", ", selects), tableName ?? TableName, condition);
      string json = db.SqlQuery<string>(sql, parameters.ToArray()).Single();
      if( json == null )
      {
        return null;
      }
      using( JsonTextReader reader = new JsonTextReader(new StringReader(json)) )
      {
        reader.DateParseHandling = DateParseHandling.None;
        return JObject.Load(reader);
      }
    }

    protected void _Execute(Database db, string sql, List<SqlParameter> parameters, bool bStrict)
    {
      int rowCount = db.ExecuteSqlCommand(sql, parameters.ToArray());
      if( bStrict && rowCount != 1 )
      {
        throw DebugHelp.NEW_EXCEPTION("{0} rows of {1} were affected where one was expected: {2}", rowCount, TableName, sql);
      }
    }

    protected static SqlParameter _MakeParameter(string name, object value, Type clrType)
    {
      return DbExtensions.MakeSqlParameter(name, value, clrType, ParameterDirection.Input);
    }

    /// <summary>
    /// A JSON value as packages carry it, as the CLR type.
    /// </summary>
    protected static object _ConvertValue(JToken token, Type clrType)
    {
      if( token == null || token.Type == JTokenType.Null )
      {
        return null;
      }
      Type type = DbExtensions.GetValueType(clrType);
      if( token.Type == JTokenType.Object )
      {
        using( PackagedValueTextReader textReader = new PackagedValueTextReader((JObject)token) )
        {
          token = textReader.ReadToEnd();
        }
      }
      if( token.Type == JTokenType.Bytes )
      {
        return (byte[])token;
      }

      object value = ((JValue)token).Value;
      string text = token.Type == JTokenType.Date ? token.ToString(Formatting.None).Trim('"') : value as string;
      if( type == typeof(string) )
      {
        return text ?? Convert.ToString(value, CultureInfo.InvariantCulture);
      }
      if( type == typeof(byte[]) )
      {
        return Convert.FromBase64String(text);
      }
      if( token.Type == JTokenType.Date && type == typeof(DateTime) )
      {
        return value is DateTimeOffset offset ? offset.DateTime : (DateTime)value;
      }
      if( text == null )
      {
        return Convert.ChangeType(value, type, CultureInfo.InvariantCulture);
      }
      if( type == typeof(DateTime) )
      {
        return DateTime.Parse(text, CultureInfo.InvariantCulture, DateTimeStyles.RoundtripKind);
      }
      if( type == typeof(bool) )
      {
        // The change log writes bits as 1 and 0.
        return text == "1" || (text != "0" && bool.Parse(text));
      }
      if( type == typeof(Guid) )
      {
        return Guid.Parse(text);
      }
      if( type == typeof(double) )
      {
        return double.Parse(text, NumberStyles.Float, CultureInfo.InvariantCulture);
      }
      if( type == typeof(float) )
      {
        return float.Parse(text, NumberStyles.Float, CultureInfo.InvariantCulture);
      }
      if( type == typeof(decimal) )
      {
        return decimal.Parse(text, NumberStyles.Float, CultureInfo.InvariantCulture);
      }
      return Convert.ChangeType(text, type, CultureInfo.InvariantCulture);
    }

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
  }
}
