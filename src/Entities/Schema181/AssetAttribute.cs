/*
 * Maps one named attribute of a relay to the AssetAttribute table, holding a numeric value, a type
 * code and modification stamps. Its SyncTable attribute ties each row to Relay through RelayGUID.
 */
using System;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using CmnDatabaseExt;

namespace PdbDataModel.Entities.Schema181
{
	/// <summary>
	/// Defines the database entity for asset attributes.
	/// </summary>
	[Table("AssetAttribute")]
	[SyncTable(PdbDataContext.TABLE_ID.AssetAttribute, null, null, null, "RelayGUID=Relay.RelayGUID")]
	public class AssetAttribute
	{
		public DbExtensions.DbLargeString StrVal;

		/// <summary>
		/// RelayGUID and Name together form the key (order 0, then 1), so a relay holds at most one
		/// row per attribute name.
		/// </summary>
		[Key, Column(Order = 0)]
		[StringLength(20)]
		[PdbSyncField]
		public string RelayGUID { get; set; }

		[Key, Column(Order = 1)]
		[StringLength(100)]
		[PdbSyncField]
		public string Name { get; set; }

		[PdbSyncField]
		public double? FpVal { get; set; }

		[PdbSyncField]
		public DateTime? DateModified { get; set; }

		[PdbSyncField]
		public DateTime? SynchWriteDate { get; set; }

		[PdbSyncField]
		public int? Type { get; set; }

		[StringLength(20)]
		[PdbSyncField]
		public string LastModBy { get; set; }
	}
}
