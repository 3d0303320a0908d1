/*
 * Checks the database settings object, the schema catalogue and two small string formats of
 * PdbDataContext. The settings tests cover defaults, settings that apply only to source databases,
 * and a Newtonsoft JSON round trip. The catalogue test covers which schema numbers are supported,
 * how a default schema is picked, sync order, and the entity type behind each table. One test
 * builds the Entity Framework model from the context's sets offline and compares its store tables
 * with the names the entity types report.
 */
using System;
using System.Data.Entity;
using System.Data.Entity.Infrastructure;
using System.Linq;
using CmnDatabaseExt;
using Newtonsoft.Json;
using PdbDataModel;
using PdbDataModel.Entities;
using PdbLoginCommon;
using Xunit;

namespace PdbDataModel.Tests
{
  public class SettingsAndCatalogueTests
  {
    [Fact]
    public void DatabaseSettingsHaveTheirDefaultsAndTravelAsJson()
    {
      DatabaseCfgValues cfg = new DatabaseCfgValues();
      Assert.True(cfg.UseStrongPasswords);
      Assert.True(cfg.RestrictDeleteJobs);
      Assert.False(cfg.ManagerCanUncompleteJob);
      Assert.Equal(0, cfg.MainSchema);
      Assert.Equal(PdbUserManagement.PDB_PRIVILEGE_LEVEL.PDB_TECHNICIAN, cfg.DefaultPrivilegeLevel);
      // PasswordReq has no default value.
      Assert.Null(cfg.PasswordReq);

      cfg.MainSchema = 181;
      cfg.RestrictDeleteJobs = false;
      cfg.LoginSettings = new PdbLoginSettings { LoginProviders = new[] { "p1" } };
      // A round trip through Newtonsoft JSON keeps both the changed values and the derived ones.
      DatabaseCfgValues copy = JsonConvert.DeserializeObject<DatabaseCfgValues>(JsonConvert.SerializeObject(cfg));
      Assert.Equal(181, copy.MainSchema);
      Assert.False(copy.RestrictDeleteJobs);
      // SSOConfigured is never set directly; it reads true once login settings with a provider are
      // present.
      Assert.True(copy.SSOConfigured);
      Assert.Equal("p1", copy.LoginSettings.LoginProviders.Single());
      // The RestrictDeleteJobs flag also appears in GlobalCfg under "restrictjobsdeletion", where
      // false is stored as "0".
      Assert.Equal("0", copy.GlobalCfg["restrictjobsdeletion"]);
    }

    [Fact]
    public void SourceOnlySettingsApplyToSourceDatabasesAlone()
    {
      DatabaseCfgValues field = new DatabaseCfgValues { SourceDbType = PdbSettings.PDB_DB_TYPE.PDB_CLIENT };
      // On a client database the source-only setting ignores the write and still reads null.
      field.RegionSelectionLimit = 5;
      Assert.Null(field.RegionSelectionLimit);
      Assert.Null(field.RestrictDbNames);

      DatabaseCfgValues source = new DatabaseCfgValues { SourceDbType = PdbSettings.PDB_DB_TYPE.SOURCE };
      // A source database gets the defaults 1 and true and keeps values written to it.
      Assert.Equal(1, source.RegionSelectionLimit);
      Assert.True(source.RestrictDbNames);
      source.RegionSelectionLimit = 5;
      source.RestrictDbNames = false;
      Assert.Equal(5, source.RegionSelectionLimit);
      Assert.False(source.RestrictDbNames);
    }

    [Fact]
    public void SchemaCatalogueKnowsItsSchemasAndTables()
    {
      // Supported schemas come back in ascending order, and 178 and 179 are gaps between them.
      Assert.Equal(new[] { 177, 180, 181 }, PdbSchema.GetSupportedSchemas().Select(s => s.MainSchema));
      Assert.Equal(181, PdbSchema.GetDefaultSchema().MainSchema);
      Assert.Equal(180, PdbSchema.GetDefaultSchema(180).MainSchema);
      // An unsupported number such as 179 falls back to the newest schema, while a supported
      // number such as 180 is returned as is.
      Assert.Equal(181, PdbSchema.GetDefaultSchema(179).MainSchema);
      // A number below the oldest schema, above the newest, or in a gap each throws a plain
      // Exception with its own message.
      Assert.Contains("old main schema", Assert.Throws<Exception>(() => PdbSchema.GetSchemaObject(100)).Message);
      Assert.Contains("new main schema", Assert.Throws<Exception>(() => PdbSchema.GetSchemaObject(200)).Message);
      Assert.Contains("Unsupported", Assert.Throws<Exception>(() => PdbSchema.GetSchemaObject(178)).Message);

      IPdbSchema schema = PdbSchema.GetSchemaObject(181);
      Assert.Equal(PdbDataContext.TABLE_ID.Relay, schema.TableSyncOrder[0]);
      Assert.Equal(0, schema.GetSyncOrder(PdbDataContext.TABLE_ID.Relay));
      // Sync order ranks user accounts before jobs.
      Assert.True(schema.GetSyncOrder(PdbDataContext.TABLE_ID.PdbUserAccount) < schema.GetSyncOrder(PdbDataContext.TABLE_ID.PdbJob));
      Assert.False(schema.IsValidSyncTable(PdbDataContext.TABLE_ID.RelayArchive));
      // The archive table is not synced, so GetSyncOrder gives -1 and GetEntityType by ID throws
      // KeyNotFoundException.
      Assert.Equal(-1, schema.GetSyncOrder(PdbDataContext.TABLE_ID.RelayArchive));

      Type relay = schema.GetEntityType(PdbDataContext.TABLE_ID.Relay);
      Assert.Equal(typeof(PdbDataModel.Entities.Schema181.Relay), relay);
      // Lookup by table name and lookup by ID give the same type, and GetTableID maps that type
      // back to the ID.
      Assert.Equal(relay, schema.GetEntityType("Relay"));
      Assert.Equal(PdbDataContext.TABLE_ID.Relay, schema.GetTableID(relay));
      Assert.Equal("RegionGuid", schema.GetTableAttribute(relay).RegionColumn);
      // The same table name resolves to the entity class of whichever schema is asked.
      Assert.Equal(typeof(PdbDataModel.Entities.Schema177.Relay), PdbSchema.GetSchemaObject(177).GetEntityType("Relay"));
      Assert.Equal(PdbDataContext.TABLE_ID.PdbUserAccount, schema.GetTableID(schema.GetEntityType("PdbUserAccount")));
      Assert.Throws<System.Collections.Generic.KeyNotFoundException>(() => schema.GetEntityType(PdbDataContext.TABLE_ID.RelayArchive));
    }

    [Fact]
    public void ContextModelMapsEachSetToItsOwnTable()
    {
      // Entity Framework builds this model from the context's sets; no server is needed to build it.
      DbModelBuilder builder = new DbModelBuilder();
      var setTypes = typeof(PdbDataContext).GetProperties()
        .Where(p => p.PropertyType.IsGenericType && p.PropertyType.GetGenericTypeDefinition() == typeof(DbSet<>))
        .Select(p => p.PropertyType.GetGenericArguments()[0]).ToArray();
      foreach( Type type in setTypes )
      {
        // Entity<T> is generic, so it is called through reflection for each set type.
        typeof(DbModelBuilder).GetMethod(nameof(DbModelBuilder.Entity)).MakeGenericMethod(type).Invoke(builder, null);
      }
      // "2008" is the SQL Server provider manifest token for System.Data.SqlClient, which lets the
      // model be built without a connection.
      var storeSets = builder.Build(new DbProviderInfo("System.Data.SqlClient", "2008")).StoreModel.Container.EntitySets;

      // Each set must map to its own table, named as GetTableName reports.
      Assert.Equal(setTypes.Select(t => t.GetTableName()).OrderBy(n => n), storeSets.Select(s => s.Table).OrderBy(n => n));
      // A Discriminator column would show that Entity Framework had put several sets into one
      // table through inheritance.
      Assert.DoesNotContain(storeSets, s => s.ElementType.Properties.Any(p => p.Name == "Discriminator"));
    }

    [Fact]
    public void RegionStringsAndApplyCommandsRoundTrip()
    {
      // The list is sorted before it is joined with commas, and parsing sorts as well.
      string regions = PdbDataContext.MakeSelectedRegionString(new[] { "R2", "R1" });
      Assert.Equal("R1,R2", regions);
      Assert.Equal(new[] { "R1", "R2" }, PdbDataContext.ParseSelectedRegionString("R2,R1"));
      // Empty input parses to an empty list, and null stays null in both directions.
      Assert.Empty(PdbDataContext.ParseSelectedRegionString(""));
      Assert.Null(PdbDataContext.ParseSelectedRegionString(null));
      Assert.Null(PdbDataContext.MakeSelectedRegionString(null));

      Guid packageID = Guid.NewGuid();
      // The command text is the command name, the package ID and the signature, joined by ';'.
      string[] cmd = PdbDataContext.MakeApplyCommand(PdbDataContext.APPLY_CMD.ApplyAsActive, packageID, "{\"sig\":1}").Split(';');
      Assert.Equal(PdbDataContext.APPLY_CMD.ApplyAsActive, Enum.Parse<PdbDataContext.APPLY_CMD>(cmd[0]));
      Assert.Equal(packageID, Guid.Parse(cmd[1]));
      Assert.Equal("{\"sig\":1}", cmd[2]);
      // Without a signature, the third field is empty.
      Assert.Equal("", PdbDataContext.MakeApplyCommand(PdbDataContext.APPLY_CMD.Remove, packageID).Split(';')[2]);
    }
  }
}
