using System;
using System.IO;

namespace PdbDataModel.Entities
{
	/// <summary>
	/// Supplies per-region seed data when a database is created.
	/// </summary>
	public interface IPdbDatabaseCreator
	{
		/// <summary>
		/// Returns a stream holding the default content of one table for the given region.
		/// </summary>
		Stream GetDefaultRegionTable(string regionGUID, string tableName);
	}

	/// <summary>
	/// Describes one schema version: its tables, the order they sync in, and the scripts that build
	/// a database for it.
	/// </summary>
	public interface IPdbSchema
	{
		/// <summary>
		/// This is a number (e.g. 177) corresponding to the CURRENT_APP_SCHEMA value in the
		/// PdbSchemaUpdates table.  It should start at 177 and should be incremented when the schema changes (during application
		/// development both by us & by partners)
		/// </summary>
		int MainSchema { get; }

		/// <summary>
		/// The version name is the PowerDB desktop application version (e.g. V11.0) the first time this
		/// was released.
		/// </summary>
		string AppVersionName { get; }
		/// <summary>
		/// Order in which tables are synchronised. Use GetSyncOrder for the position of one table.
		/// </summary>
		PdbDataContext.TABLE_ID[] TableSyncOrder { get; }
		bool IsValidSyncTable(PdbDataContext.TABLE_ID eTableID);
		int GetSyncOrder(PdbDataContext.TABLE_ID eTableID);
		/// <summary>
		/// Two overloads map a table to its entity class, one by TABLE_ID and one by name.
		/// </summary>
		Type GetEntityType(PdbDataContext.TABLE_ID eTableID);
		Type GetEntityType(String name);
		SyncTableAttribute GetTableAttribute(Type entityType);
		PdbDataContext.TABLE_ID GetTableID(Type entityType);
		TableOperations GetTableOps(PdbDataContext.TABLE_ID eTableID);
		/// <summary>
		/// These three calls each return a script stream: schema setup, database options, and data
		/// outside sync.
		/// </summary>
		Stream GetSchemaInitializationScript();
		Stream GetDatabaseOptionsScript();
		Stream GetNonSyncDataScript();
		IPdbDatabaseCreator GetDatabaseCreator();
	}
}
