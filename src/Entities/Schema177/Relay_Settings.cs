/*
 * Maps Relay_Settings, with one row per relay setting, keyed by RelayGUID, GroupName and
 * SettingName in that column order; regionJoin links each row to its Relay row.
 */
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using Newtonsoft.Json;
using static CmnDatabaseExt.DbExtensions;
using CmnGeneral;

namespace PdbDataModel.Entities.Schema177
{
	[Table("Relay_Settings")]
	[SyncTable(PdbDataContext.TABLE_ID.Relay_Settings, regionJoin: "RelayGUID=Relay.RelayGUID")]
	public class Relay_Settings 
	{
		//------------------------------ fields ------------------------------

		//------------------------------ properties ------------------------------
		[Key, Column(Order = 0)]
		[StringLength(20)]
		[PdbSyncField()]
		public string RelayGUID { get; set; }

		/// <summary>
		/// GroupName is part of the key, so one relay can hold two settings with the same
		/// SettingName if they sit in different groups, for example setting X in group A and in
		/// group B.
		/// </summary>
		[Key, Column(Order = 1)]
		[StringLength(40)]
		[PdbSyncField()]
		public string GroupName { get; set; }

		[Key, Column(Order = 2)]
		[StringLength(40)]
		[PdbSyncField()]
		public string SettingName { get; set; }

		[StringLength(255)]
		[PdbSyncField()]
		public string Comments { get; set; }

		[PdbSyncField()]
		public int? GroupOrder { get; set; }

		[PdbSyncField()]
		public int? SettingOrder { get; set; }

		[StringLength(255)]
		[PdbSyncField()]
		public string EnumStrings { get; set; }

		[StringLength(50)]
		[PdbSyncField()]
		public string TypeOfData { get; set; }

		/// <summary>
		/// MinValue, MaxValue and DoubleValue are all nullable, and StringValue sits beside them,
		/// so nothing here enforces which value column a row uses.
		/// </summary>
		[PdbSyncField()]
		public double? MinValue { get; set; }

		[PdbSyncField()]
		public double? MaxValue { get; set; }

		[PdbSyncField()]
		public double? DoubleValue { get; set; }

		[StringLength(80)]
		[PdbSyncField()]
		public string StringValue { get; set; }

		[PdbSyncField()]
		public int? bInitialized { get; set; }

	} // end class
} // end namespace
