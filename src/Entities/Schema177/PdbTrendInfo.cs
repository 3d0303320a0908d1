using System;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using Newtonsoft.Json;
using static CmnDatabaseExt.DbExtensions;
using CmnGeneral;

namespace PdbDataModel.Entities.Schema177
{
	/// <summary>
	/// ItemGUID may refer to a Device_Type, a Relay or a Results_Header row; regionJoin lists all
	/// three so sync can resolve the reference whichever table it points at.
	/// </summary>
	[Table("PdbTrendInfo")]
	[SyncTable(PdbDataContext.TABLE_ID.PdbTrendInfo, regionJoin: "ItemGUID=Device_Type.DeviceGUID,ItemGUID=Relay.RelayGUID,ItemGUID=Results_Header.ResultsGUID")]
	public class PdbTrendInfo 
	{
		//------------------------------ fields ------------------------------
		public DbLargeString TrendCriteria;

		public DbLargeString LockInfo;

		//------------------------------ properties ------------------------------
		[Key, Column(Order = 0)]
		[DatabaseGenerated(DatabaseGeneratedOption.None)]
		[PdbSyncField()]
		public int eItemType { get; set; }

		/// <summary>
		/// The key is eItemType plus ItemGUID, so one item GUID may carry a separate trend row per
		/// item type.
		/// </summary>
		[Key, Column(Order = 1)]
		[StringLength(20)]
		[PdbSyncField()]
		public string ItemGUID { get; set; }

		[PdbSyncField()]
		public DateTime? DateModified { get; set; }

		[PdbSyncField()]
		public DateTime? DateCreated { get; set; }

		[PdbSyncField()]
		public DateTime? DateSynch { get; set; }

		[PdbSyncField()]
		public int? bIsDel { get; set; }

		[StringLength(62)]
		[PdbSyncField()]
		public string DeleteInfo { get; set; }

		[StringLength(20)]
		[PdbSyncField()]
		public string LastModBy { get; set; }

		[StringLength(20)]
		[PdbSyncField()]
		public string CreatorGuid { get; set; }

		[PdbSyncField()]
		public DateTime? SynchWriteDate { get; set; }

		[PdbSyncField()]
		public int? StatFlg { get; set; }

		[PdbSyncField()]
		public byte? bLocked { get; set; }

	} // end class
} // end namespace
