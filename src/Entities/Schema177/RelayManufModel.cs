using System;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using Newtonsoft.Json;
using static CmnDatabaseExt.DbExtensions;
using CmnGeneral;

namespace PdbDataModel.Entities.Schema177
{
	/// <summary>
	/// Holds one maker and model row per relay, because RelayGUID alone is the key. regionJoin
	/// ties the row to its Relay for sync.
	/// </summary>
	[Table("RelayManufModel")]
	[SyncTable(PdbDataContext.TABLE_ID.RelayManufModel, regionJoin: "RelayGUID=Relay.RelayGUID")]
	public class RelayManufModel 
	{
		//------------------------------ fields ------------------------------

		//------------------------------ properties ------------------------------
		[Key]
		[StringLength(20)]
		[PdbSyncField()]
		public string RelayGUID { get; set; }

		[StringLength(80)]
		[PdbSyncField()]
		public string ManufData { get; set; }

		[StringLength(80)]
		[PdbSyncField()]
		public string ModelData { get; set; }

		[PdbSyncField()]
		public DateTime? DateModified { get; set; }

		/// <summary>
		/// 80 characters wide, unlike the 20 used for user GUIDs in other tables.
		/// </summary>
		[StringLength(80)]
		[PdbSyncField()]
		public string UserGUID { get; set; }

		[PdbSyncField()]
		public DateTime? SynchWriteDate { get; set; }

	} // end class
} // end namespace
