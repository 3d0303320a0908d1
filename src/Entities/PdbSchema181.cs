/*
 * Describes schema 181 with the same members as PdbSchema180: a fixed schema number and version
 * name, an entity-type list, embedded SQL scripts, a database creator and a table sync order. The
 * entity list takes fifteen classes from the Schema181 namespace, among them AssetAttribute,
 * PdbJob, PdbConfig, Relay and Results_Header. Apart from PdbUserAccount_Sync, it takes the rest
 * from Schema177. Only the initialization script is specific to Schema181; the options script,
 * non-sync data script and creator assembly are the ones schema 180 uses.
 */
using System;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using System.Data.Entity;
using System.IO;

namespace PdbDataModel.Entities
{
	/// <summary>
	/// Defines the entity classes associated with PDB schema 181.  This schema was introduced 
	/// as part of PDB v11.3.
	/// </summary>
	public class PdbSchema181 : PdbSchema
	{
		/// <summary>
		/// Fixed value for every instance; PdbSchema180 returns 180 here.
		/// </summary>
		public override int MainSchema { get { return 181; } }
		public override string AppVersionName { get { return "v11.3"; } }

		/// <summary>
		/// Same static-array return as in PdbSchema180. The array below lists the same tables in
		/// the same order as schema 180's.
		/// </summary>
		public override PdbDataContext.TABLE_ID[] TableSyncOrder { get { return m_TableSyncOrder; } }

		/// <summary>
		/// Returns the instance field m_EntityList declared below, so the base class sees schema
		/// 181's mix of types instead of schema 180's.
		/// </summary>
		protected override Type[] EntityList { get { return m_EntityList; } }

		/// <summary>
		/// No Schema180 classes appear. Relay, RelayArchive and Results_Header, which the previous
		/// schema took from Schema180, come from Schema181 here. The address, config, job, model
		/// data and attribute tables also use Schema181 classes. Any table not listed under
		/// Schema181 stays on its Schema177 class.
		/// </summary>
		protected Type[] m_EntityList = new Type[] {
			typeof(Entities.Schema181.AssetAttribute),
			typeof(Entities.Schema177.Curves),
			typeof(Entities.Schema177.DeltaComment),
			typeof(Entities.Schema177.DeltaCorrAct),
			typeof(Entities.Schema177.DeltaDeficiency),
			typeof(Entities.Schema177.DeltaRecommend),
			typeof(Entities.Schema177.Device_Type),
			typeof(Entities.Schema177.Device_Type_Print_Order),
			typeof(Entities.Schema177.Device_Type_Settings),
			typeof(Entities.Schema177.DeviceHelp),
			typeof(Entities.Schema177.FolderAudit),
			typeof(Entities.Schema177.FolderHierarchy),
			typeof(Entities.Schema177.FolderOrg),
			typeof(Entities.Schema177.FormDataType),
			typeof(Entities.Schema177.FormDataTypeTags),
			typeof(Entities.Schema177.FormFamily),
			typeof(Entities.Schema177.FormTemplet),
			typeof(Entities.Schema177.FormUpdate),
			typeof(Entities.Schema177.IconInfo),
			typeof(Entities.Schema181.JobAttribute),
			typeof(Entities.Schema177.JobUserAccount),
			typeof(Entities.Schema177.Manufacturer),
			typeof(Entities.Schema181.Model_Data),
			typeof(Entities.Schema177.ModHistory),
			typeof(Entities.Schema177.ModUser),
			typeof(Entities.Schema181.PdbAddrHeader),
			typeof(Entities.Schema181.PdbAddrHeaderArchive),
			typeof(Entities.Schema181.PdbAddrInfo),
			typeof(Entities.Schema181.PdbAddrInfoArchive),
			typeof(Entities.Schema177.PdbCategory),
			typeof(Entities.Schema177.PdbCompliance),
			typeof(Entities.Schema181.PdbConfig),
			typeof(Entities.Schema181.PdbConfig_Local),
			typeof(Entities.Schema177.PdbExtDoc),
			typeof(Entities.Schema177.PdbExtDocArchive),
			typeof(Entities.Schema177.PdbFormArchive),
			typeof(Entities.Schema181.PdbJob),
			typeof(Entities.Schema177.PdbJob_Print_Order),
			typeof(Entities.Schema181.PdbJobArchive),
			typeof(Entities.Schema177.PdbJobEquipment),
			typeof(Entities.Schema177.PdbJobInfo),
			typeof(Entities.Schema177.PdbRegions),
			typeof(Entities.Schema177.PdbResultCompliance),
			typeof(Entities.Schema177.PdbSmartField),
			typeof(Entities.Schema177.PdbSmartFieldDep),
			typeof(Entities.Schema177.PdbSmartValuesDbl),
			typeof(Entities.Schema177.PdbSmartValuesStr),
			typeof(Entities.Schema177.PdbSubCategory),
			typeof(Entities.Schema177.PdbSynchTrack),
			typeof(Entities.Schema177.PdbTemplate),
			typeof(Entities.Schema177.PdbTestStatus),
			typeof(Entities.Schema177.PdbTrendInfo),
			typeof(PdbUserAccount_Sync),
			typeof(Entities.Schema181.Relay),
			typeof(Entities.Schema177.Relay_Org),
			typeof(Entities.Schema177.Relay_Settings),
			typeof(Entities.Schema181.RelayArchive),
			typeof(Entities.Schema177.RelayManufModel),
			typeof(Entities.Schema181.ResultAttribute),
			typeof(Entities.Schema177.Results_FP),
			typeof(Entities.Schema181.Results_Header),
			typeof(Entities.Schema177.Results_Info),
			typeof(Entities.Schema177.Results_Print_Order),
			typeof(Entities.Schema177.Results_Sequence),
			typeof(Entities.Schema177.Results_Settings),
			typeof(Entities.Schema177.Results_String),
			typeof(Entities.Schema177.ResultsDelta),
			typeof(Entities.Schema177.ResultsDeltaCompressed),
			typeof(Entities.Schema177.ResultsHdrBinary_HIST),
			typeof(Entities.Schema177.Test_Report),
			typeof(Entities.Schema177.Test_Report_Attrib),
			typeof(Entities.Schema177.Test_Report_Control),
			typeof(Entities.Schema177.Test_Report_Link),
			typeof(Entities.Schema177.UserAccountContractor)
		};

		/// <summary>
		/// The only script here whose path names the Schema181 folder.
		/// </summary>
		public override Stream GetSchemaInitializationScript()
		{
			return CmnGeneral.EmbeddedResources.GetCompressedResource(
				@"ReleasedScripts\Schema181\InitializeSchema.sql");
		}


		/// <summary>
		/// Same Schema177 options resource that PdbSchema180 returns.
		/// </summary>
		public override Stream GetDatabaseOptionsScript()
		{
			return CmnGeneral.EmbeddedResources.GetCompressedResource(
				@"ReleasedScripts\Schema177\SetDatabaseOptions.sql");
		}


		/// <summary>
		/// Returns the Schema180 non-sync data script; no Schema181 version of it is used.
		/// </summary>
		public override Stream GetNonSyncDataScript()
		{
			return CmnGeneral.EmbeddedResources.GetCompressedResource(
				@"ReleasedScripts\Schema180\AddNonSyncData.sql");
		}


		/// <summary>
		/// Requests the same PdbDatabaseCreator.180.dll as schema 180 through
		/// PdbSchema.LoadDbCreator, so a single creator assembly serves both schemas.
		/// </summary>
		public override IPdbDatabaseCreator GetDatabaseCreator()
		{
			return PdbSchema.LoadDbCreator("PdbDatabaseCreator.180.dll");
		}

		/// <summary>
		/// Entry for entry identical to PdbSchema180's sync order, but each class keeps its own
		/// static array, so a change to one order does not reach the other. Relay precedes
		/// AssetAttribute, which joins to it through RelayGUID. PdbUserAccount is matched by
		/// PdbUserAccount_Sync's SyncTable id. RelayArchive, PdbJobArchive, PdbConfig_Local and the
		/// Test_Report tables are in the entity list but not in this order.
		/// </summary>
		private static readonly PdbDataContext.TABLE_ID[] m_TableSyncOrder = new PdbDataContext.TABLE_ID[] {
			// Site data
			PdbDataContext.TABLE_ID.Relay,
			PdbDataContext.TABLE_ID.Relay_Settings,
			PdbDataContext.TABLE_ID.RelayManufModel,
			PdbDataContext.TABLE_ID.Relay_Org,
			PdbDataContext.TABLE_ID.PdbRegions,
			PdbDataContext.TABLE_ID.Results_Header,
			PdbDataContext.TABLE_ID.AssetAttribute,
			// Compliance data
			PdbDataContext.TABLE_ID.PdbCompliance,
			PdbDataContext.TABLE_ID.DeltaComment,
			PdbDataContext.TABLE_ID.DeltaCorrAct,
			PdbDataContext.TABLE_ID.DeltaDeficiency,
			PdbDataContext.TABLE_ID.DeltaRecommend,
			PdbDataContext.TABLE_ID.ResultsDelta,
			PdbDataContext.TABLE_ID.ResultsDeltaCompressed,
			PdbDataContext.TABLE_ID.ResultAttribute,
			PdbDataContext.TABLE_ID.Results_Print_Order,
			PdbDataContext.TABLE_ID.Results_Settings,
			PdbDataContext.TABLE_ID.ResultsHdrBinary_HIST,
			PdbDataContext.TABLE_ID.PdbResultCompliance,
			// Job/User data
			PdbDataContext.TABLE_ID.PdbUserAccount,
			PdbDataContext.TABLE_ID.UserAccountContractor,
			PdbDataContext.TABLE_ID.PdbJob,
			PdbDataContext.TABLE_ID.JobAttribute,
			PdbDataContext.TABLE_ID.JobUserAccount,
			PdbDataContext.TABLE_ID.PdbJob_Print_Order,
			PdbDataContext.TABLE_ID.PdbJobEquipment,
			PdbDataContext.TABLE_ID.PdbJobInfo,
			// Setup data
			PdbDataContext.TABLE_ID.PdbAddrHeader,
			PdbDataContext.TABLE_ID.PdbAddrInfo,
			PdbDataContext.TABLE_ID.PdbCategory,
			PdbDataContext.TABLE_ID.PdbSubCategory,
			PdbDataContext.TABLE_ID.PdbConfig,
			PdbDataContext.TABLE_ID.Device_Type,
			PdbDataContext.TABLE_ID.Device_Type_Print_Order,
			PdbDataContext.TABLE_ID.DeviceHelp,
			PdbDataContext.TABLE_ID.Manufacturer,
			PdbDataContext.TABLE_ID.IconInfo,
			PdbDataContext.TABLE_ID.FormDataType,
			PdbDataContext.TABLE_ID.FormDataTypeTags,
			PdbDataContext.TABLE_ID.FormFamily,
			PdbDataContext.TABLE_ID.FormTemplet,
			PdbDataContext.TABLE_ID.FormUpdate,
			PdbDataContext.TABLE_ID.Model_Data,
			PdbDataContext.TABLE_ID.PdbTestStatus,
			PdbDataContext.TABLE_ID.Curves,
			PdbDataContext.TABLE_ID.FolderAudit,
			PdbDataContext.TABLE_ID.FolderHierarchy,
			PdbDataContext.TABLE_ID.FolderOrg,
			PdbDataContext.TABLE_ID.ModHistory,
			PdbDataContext.TABLE_ID.ModUser,
			PdbDataContext.TABLE_ID.PdbFormArchive,
			PdbDataContext.TABLE_ID.PdbExtDoc,
			PdbDataContext.TABLE_ID.PdbTemplate,
			PdbDataContext.TABLE_ID.PdbTrendInfo
		};
	}
}
