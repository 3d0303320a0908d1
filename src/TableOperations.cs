using System;
using System.Collections.Generic;
using System.Data.Entity;
using System.Reflection;
using System.Security.Cryptography;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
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

    public static readonly IEqualityComparer<string> m_FieldNameComparer = StringComparer.OrdinalIgnoreCase;

    public TableOperations(PdbDataContext.TABLE_ID eTableID, IPdbSchema schema)
    {
      throw new NotImplementedException();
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

    public string GetRegionCTE(string sourceTable) { throw new NotImplementedException(); }
    public string FormatRegionMoveTable() { throw new NotImplementedException(); }
    public string FormatRegionMoveChanges(bool bInserts, string sourceTable, string changeTable) { throw new NotImplementedException(); }
  }
}
