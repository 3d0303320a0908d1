using CmnGeneral;
using PdbDataModel.Entities;
using PdbLoginCommon;
using System;
using System.Data.Entity;
using System.Linq;

namespace PdbDataModel
{
    /// <summary>
    /// This class provides a 'Initialize' Entity Framework method that checks the database schema
    /// if it's compatible with our model and throws if it is not.
    /// </summary>
    public class CheckModelCompatibility : IDatabaseInitializer<PdbDataContext>
    {
        public IPdbSchema Schema { get; protected set; }

        public CheckModelCompatibility(Func<bool> checkIfUpgradeOK, bool bRequireValidVersion = true)
        {
            m_CheckIfUpgradeOK = checkIfUpgradeOK;
            m_bRequireValidVersion = bRequireValidVersion;
        }

        /// <summary>
        /// Migrated databases are checked only against the EF model; others must have sync schema 9
        /// exactly, and get procedures rebuilt when the stored proc version is not 20. Both paths
        /// then ensure a database ID row exists.
        /// </summary>
        public virtual void InitializeDatabase(PdbDataContext context)
        {
            // If the Migration History table exists and includes the Source Configuration,
            //   this database was created/upgraded the Entity Framework way.
            bool bUsingMigrations = 0 != context.Database.SqlQuery<Int32>(@"
IF( EXISTS (SELECT * 
            FROM INFORMATION_SCHEMA.TABLES 
            WHERE TABLE_SCHEMA = N'dbo' 
                  AND  TABLE_NAME = '__MigrationHistory') )
  SELECT 1 AS result
ELSE
  SELECT 0 AS result").Single();

            if (bUsingMigrations)
            {
                // Only reached when the history table exists, so this query cannot fail on a
                // missing table. Another context's history rows alone do not count.
                bUsingMigrations = 0 != context.Database.SqlQuery<Int32>(@"
IF( EXISTS (SELECT * 
            FROM __MigrationHistory
            WHERE ContextKey = N'PdbDataModel.Migrations.Configuration') )
  SELECT 1 AS result
ELSE
  SELECT 0 AS result").Single();
            }
            if (bUsingMigrations)
            {
                // Look at the database created by the new Entity Framework migrations.
                DebugHelp.TRACE("Entity Framework migrations detected\n");

                // Passing true throws when no model metadata is found, rather than treating the
                // database as compatible.
                if (!context.Database.CompatibleWithModel(true) )
                {
                    // One reason this can happen is that we changed something in the over-all model, but did not run Add-Migration.
                    // In this case, once can start with an empty database (or any old database and invoke "update-database -TargetMigration:base").
                    // Then run "Add-Migration" and commit the new migration, and update the new migration to add the DDL.
                    throw new Exception("The database is not compatible with this version!");
                }
            }
            else
            {
                int iSchemaVersion,
                    iSyncVersion,
                    iProcVersion;

                context.GetSchema(out iSchemaVersion, out iSyncVersion, out iProcVersion);

                // Both zero means neither version was found, so the schema and sync checks below
                // would give a misleading message.
                if (iSchemaVersion == 0 && iSyncVersion == 0)
                {
                    // This case is an empty database or not a PowerDB.
                    throw DebugHelp.NEW_EXCEPTION("The database is not compatible with PowerDB!");
                }
                if (iSyncVersion < PdbDataContext.CURRENT_SYNC_SCHEMA)
                {
                    throw DebugHelp.NEW_EXCEPTION("This database uses an old sync schema which is not supported!");
                }
                if (iSyncVersion > PdbDataContext.CURRENT_SYNC_SCHEMA)
                {
                    throw DebugHelp.NEW_EXCEPTION("This database uses a new sync schema which is not supported in this version!");
                }

                Schema = PdbSchema.GetSchemaObject(iSchemaVersion);

                // Procedures are rewritten before the version is stored, so a failure part way
                // leaves the old number and the update runs again next start.
                if (iProcVersion != PdbDataContext.CURRENT_SQLPROC_SCHEMA)
                {
                    if (m_CheckIfUpgradeOK != null && !m_CheckIfUpgradeOK())
                    {
                        throw DebugHelp.NEW_EXCEPTION("The database procedures need an upgrade that was not allowed!");
                    }
                    PdbLoginCommon.PdbSettings.PDB_DB_TYPE eDbType =
                        (PdbLoginCommon.PdbSettings.PDB_DB_TYPE)Int32.Parse(context.GetLocalSetting("This DB Is Type"));
                    PdbDataContext.DDL.UpdateProcedures(context, Schema, eDbType == PdbLoginCommon.PdbSettings.PDB_DB_TYPE.eMaster_DB_Type);
                    context.SetLocalSetting("Stored Proc Schema", PdbDataContext.CURRENT_SQLPROC_SCHEMA.ToString());
                }
            }

            // Execute some script to add database ID.
            context.Database.ExecuteSqlCommand(StringEx.Format(@"
IF( NOT EXISTS (SELECT * FROM PdbConfig_Local
              WHERE Name = N'{DatabaseIdSetting}') )
BEGIN
INSERT INTO PdbConfig_Local(Name, ConfigValue)
VALUES (N'{DatabaseIdSetting}', CAST(NEWID() AS VARCHAR(MAX)));
END;
", new { DatabaseIdSetting = "Sync database ID" }));
        }

        /// Normally not called since EF expects you to use migrations if you don't want the default create/drop process.
        protected virtual void Seed(PdbDataContext context)
        {
        }

        protected Func<bool> m_CheckIfUpgradeOK;
        protected bool m_bRequireValidVersion;
    }
}
