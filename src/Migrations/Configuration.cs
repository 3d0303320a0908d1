/*
 * Configures Entity Framework migrations for PdbDataContext with automatic migrations turned off.
 * After each migration, Seed reads the local database type and the stored major schema, then
 * refreshes stored procedures and writes the current sync and procedure schema versions.
 */
using System;
using System.Data.Entity.Migrations;
using System.Reflection;
using PdbLoginCommon;
using CmnDatabaseExt;
using PdbDataModel.Entities;

namespace PdbDataModel.Migrations
{
	internal sealed class Configuration : DbMigrationsConfiguration<PdbDataContext>
	{
		private static readonly log4net.ILog log;

		static Configuration()
		{
			// The logger is checked before the static log field is obtained.
			PdbDataContext.CheckLoggerSetup();
			log = log4net.LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);
		}

		public Configuration()
		{
			AutomaticMigrationsEnabled = false;
		}

		protected override void Seed(PdbDataContext context)
		{
			try {
				var dbTypeStr = context.GetLocalSetting("This DB Is Type");
				// int.Parse throws if the setting is not numeric, which reaches the catch below.
				var dbType = (PdbSettings.PDB_DB_TYPE)int.Parse(dbTypeStr);

				context.GetSchema(out var prevMajor, out _, out _);
				var prevSchema = PdbSchema.GetSchemaObject(prevMajor);

				// Update stored procedures; the extra part only on the main PDB server
				PdbDataContext.DDL.UpdateProcedures(context, prevSchema, dbType == PdbSettings.PDB_DB_TYPE.eMaster_DB_Type /* Only on PDB-srv*/);
			
				// Update Version number on SETTINGS
				context.SetSchema(prevMajor, PdbDataContext.CURRENT_SYNC_SCHEMA, PdbDataContext.CURRENT_SQLPROC_SCHEMA);
			} catch (Exception exc) {
				log.SqlException(exc);
				// The exception is rethrown after logging, so the migration still fails.
				throw;
			}
		}
	}
}
