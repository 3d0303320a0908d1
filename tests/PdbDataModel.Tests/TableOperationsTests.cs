/*
 * Tests that TableOperations, built from the supported PdbSchema objects, describe entity columns,
 * turn change-log JSON into typed field values, and check privileges through a ConflictTracker. It
 * also tests that the generated sync triggers carry region logic. AllTables walks every table of
 * every supported schema in sync order, while Ops picks a single table from the last schema that
 * GetSupportedSchemas returns. The trigger test instead captures the SQL statements that
 * UpdateProcedures issues for one schema and finds each trigger by its name.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json.Linq;
using PdbDataModel.Entities;
using PdbLoginCommon;
using Xunit;

namespace PdbDataModel.Tests
{
  public class TableOperationsTests
  {
    /// <summary>
    /// Pairs each supported schema with the TableOperations of every table in its TableSyncOrder,
    /// so the per-table checks cover all schemas at once.
    /// </summary>
    private static IEnumerable<(IPdbSchema, TableOperations)> AllTables()
    {
      return PdbSchema.GetSupportedSchemas().SelectMany(s => s.TableSyncOrder.Select(id => (s, s.GetTableOps(id))));
    }

    private static TableOperations Ops(PdbDataContext.TABLE_ID eTableID)
    {
      // Takes the last schema from GetSupportedSchemas, and the tests below expect that schema to
      // carry the tables and columns they name.
      return PdbSchema.GetSupportedSchemas().Last().GetTableOps(eTableID);
    }

    [Fact]
    public void MembersFollowTheEntities()
    {
      foreach( (IPdbSchema schema, TableOperations ops) in AllTables() )
      {
        Assert.Contains(ops.MemberInfo, m => m.IsKey);
        // ColumnOrder must run 0, 1, 2 and so on in MemberInfo order, with no gaps or repeats;
        // three members must read 0, 1, 2.
        Assert.Equal(Enumerable.Range(0, ops.MemberInfo.Count()), ops.MemberInfo.Select(m => m.ColumnOrder));
        Assert.All(ops.MemberInfo, m => Assert.Equal(m.Info.Name, m.Name));
      }

      TableOperations relay = Ops(PdbDataContext.TABLE_ID.Relay);
      Assert.Equal("Relay", relay.TableName);
      Assert.Equal(new[] { "RelayGUID" }, relay.MemberInfo.Where(m => m.IsKey).Select(m => m.Name));
      Assert.Equal("NVARCHAR(20)", relay.MemberInfo.Single(m => m.Name == "RelayGUID").SqlTypeName);
      Assert.Equal("DATETIME", relay.MemberInfo.Single(m => m.Name == "ModDate").SqlTypeName);
      // The lowercase "relayguid" must find RelayGUID, so lookups in MemberIndexMap ignore case.
      Assert.True(relay.MemberIndexMap.ContainsKey("relayguid"));
      Assert.DoesNotContain(relay.NonKeyInfo, m => m.IsKey);
      // A member named LockInfo is kept out of the column list.
      Assert.DoesNotContain(relay.MemberInfo, m => m.Name == "LockInfo");

      // The account's columns are inherited from PdbUserAccount.
      TableOperations account = Ops(PdbDataContext.TABLE_ID.PdbUserAccount);
      Assert.Equal("PdbUserAccount", account.TableName);
      // UserGUID must come first in column order.
      Assert.Equal("UserGUID", account.MemberInfo.First().Name);
      Assert.Equal("TINYINT", account.MemberInfo.Single(m => m.Name == "bLocked").SqlTypeName);
      Assert.Equal("XML", Ops(PdbDataContext.TABLE_ID.Model_Data).MemberInfo.Single(m => m.Name == "UsrXML").SqlTypeName);
    }

    [Fact]
    public void FieldValuesAreTypedFromPackageText()
    {
      TableOperations relay = Ops(PdbDataContext.TABLE_ID.Relay);
      JObject values = new JObject
      {
        ["MaintPeriod"] = "12",
        ["ModDate"] = "2021-03-04T05:06:07.123",
        ["RelayName"] = (JObject)new PackagedValue(new JArray("ab", "", "c")),
        ["Notes"] = JValue.CreateNull(),
      };
      // The field name is matched without regard to case ("maintperiod"), and the text "12"
      // becomes the int 12 for this column.
      Assert.Equal(12, relay.GetFieldValue(values, "maintperiod"));
      Assert.Equal(new DateTime(2021, 3, 4, 5, 6, 7, 123), relay.GetFieldValue(values, "ModDate"));
      // A packaged string array reads as its entries joined, with the empty entry adding nothing:
      // "ab" + "" + "c" gives "abc".
      Assert.Equal("abc", relay.GetFieldValue(values, "RelayName"));
      Assert.Null(relay.GetFieldValue(values, "Notes"));
      // An explicit JSON null and an absent property (Org1) both give null.
      Assert.Null(relay.GetFieldValue(values, "Org1"));

      // Values read back from a row (FOR JSON: numbers, booleans) compare equal with the
      // change log's text.
      Assert.Equal(relay.GetFieldValue(new JObject { ["GpsLat"] = 0.1 + 0.2 }, "GpsLat"),
        relay.GetFieldValue(new JObject { ["GpsLat"] = "3.000000000000000e-001" }, "GpsLat"));
      TableOperations account = Ops(PdbDataContext.TABLE_ID.PdbUserAccount);
      // bLocked is TINYINT, so the text "1" and the JSON number 1 must both become byte 1.
      Assert.Equal((byte)1, account.GetFieldValue(new JObject { ["bLocked"] = "1" }, "bLocked"));
      Assert.Equal((byte)1, account.GetFieldValue(new JObject { ["bLocked"] = 1 }, "bLocked"));

      TableOperations icon = Ops(PdbDataContext.TABLE_ID.IconInfo);
      // Icon text is read as base64, and a packaged array is joined before decoding, so ("AQ",
      // "L/") gives the same bytes as "AQL/".
      Assert.Equal(new byte[] { 1, 2, 255 }, icon.GetFieldValue(new JObject { ["Icon"] = "AQL/" }, "Icon"));
      Assert.Equal(new byte[] { 1, 2, 255 }, icon.GetFieldValue(
        new JObject { ["Icon"] = (JObject)new PackagedValue(new JArray("AQ", "L/")) }, "Icon"));

      // XML from the change log's ReadOuterXml and from SQL Server differ in how they write an
      // empty element; they compare equal, and other XML does not.
      TableOperations model = Ops(PdbDataContext.TABLE_ID.Model_Data);
      Assert.Equal(model.GetFieldValue(new JObject { ["UsrXML"] = "<a x=\"1\"><b /></a><c />" }, "UsrXML"),
        model.GetFieldValue(new JObject { ["UsrXML"] = "<a x=\"1\"><b/></a><c/>" }, "UsrXML"));
      // Different element names must still compare unequal, so the comparison does not simply
      // ignore XML content.
      Assert.NotEqual(model.GetFieldValue(new JObject { ["UsrXML"] = "<a><b/></a>" }, "UsrXML"),
        model.GetFieldValue(new JObject { ["UsrXML"] = "<a><c/></a>" }, "UsrXML"));
    }

    [Fact]
    public void PermissionsFollowThePrivilegeLevel()
    {
      PdbUserManagement.PdbClaims technician = new PdbUserManagement.PdbClaims { PrivilegeLevel = PdbUserManagement.PDB_PRIVILEGE_LEVEL.PDB_TECHNICIAN };
      PdbUserManagement.PdbClaims administrator = new PdbUserManagement.PdbClaims { PrivilegeLevel = PdbUserManagement.PDB_PRIVILEGE_LEVEL.PDB_ADMINISTRATOR };
      // When bDelete is true, makeTracker passes null new values, which makes the tracker describe
      // a delete; its report callback does nothing.
      Func<bool, ConflictTracker> makeTracker = bDelete =>
        new ConflictTracker(new JObject { ["JobNumber"] = "1" }, bDelete ? null : new JObject { ["JobNumber"] = "2" }, (o, n, d) => { });

      // A technician may not change accounts, whatever the settings say.
      ConflictTracker tracker = makeTracker(false);
      Ops(PdbDataContext.TABLE_ID.PdbUserAccount).CheckPermissions(technician, tracker, null, new JObject { ["UserGUID"] = "U" });
      Assert.True(tracker.IsDisallowed);

      // Deleting a job as an administrator or in a trusted apply, and updating one as a
      // technician, need no settings and are allowed.
      TableOperations job = Ops(PdbDataContext.TABLE_ID.PdbJob);
      // A null claims value stands for the trusted apply.
      foreach( (PdbUserManagement.PdbClaims claims, bool bDelete) in new[] { (administrator, true), (null, true), (technician, false) } )
      {
        tracker = makeTracker(bDelete);
        job.CheckPermissions(claims, tracker, null, new JObject { ["JobGUID"] = "J" });
        Assert.False(tracker.IsDisallowed);
      }
    }

    [Fact]
    public void TriggersFileRowsUnderTheirRegionAndLogRegionMoves()
    {
      IPdbSchema schema = PdbSchema.GetSchemaObject(181);
      // CaptureSql collects each statement that UpdateProcedures would run for schema 181. Each
      // trigger is then picked by its bracketed name, and Single fails if none or more than one
      // statement matches.
      List<string> statements = ProcedureGenerationTests.CaptureSql(proc => PdbDataContext.DDL.UpdateProcedures(proc, schema, true));
      Func<string, string> trigger = table => statements.Single(s => s.Contains($"[_pdbTRG_UPD_PdbSync{table}]"));

      // A region column, with its always-include clause on the source row.
      string relay = trigger("Relay");
      Assert.Contains("CASE WHEN ((_S.[RelayGUID] = N'@standard@report')) THEN N'REGION_CRS_____' ELSE COALESCE(_S.[RegionGuid], N'REGION_NIS______') END", relay);
      // Moves are logged as a delete (2) from the old region and an insert (0) into the new one.
      Assert.Contains("R.[RelayName] AS [Old_RelayName]", relay);
      Assert.Contains("VALUES (4, 2, @modTime", relay);
      Assert.Contains("M._NewRegion AS _NewRegion", relay);
      // A join through Results_Header to Relay, nested.
      string compressed = trigger("ResultsDeltaCompressed");
      // Each hop of the join gets its own numbered alias, _R1 to _R2 to _R3, so the region is read
      // from Relay two levels away.
      Assert.Contains("FROM [dbo].[Results_Header] _R2 WHERE _R2.[ResultsGUID] = _R1.[ResultsGUID]", compressed);
      Assert.Contains("FROM [dbo].[Relay] _R3 WHERE _R3.[RelayGUID] = _R2.[RelayGUID]", compressed);
      // No region settings: cross-region, and no region moves.
      string config = trigger("PdbConfig");
      Assert.Contains("SELECT N'REGION_CRS_____',", config);
      Assert.DoesNotContain("@regionMoves", config);
    }
  }
}
