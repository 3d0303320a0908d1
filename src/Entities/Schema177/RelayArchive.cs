/*
 * Maps RelayArchive, which has the same columns as Relay, with matching names, types and lengths,
 * plus DateArchived. Its key is RelayGUID together with ModDate, so one relay can have many
 * archive rows, one for each distinct ModDate. Its SyncTable gives a regionJoin on Relay.RelayGUID
 * instead of naming its own RegionGuid as a regionColumn.
 */
using System;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using Newtonsoft.Json;
using static CmnDatabaseExt.DbExtensions;
using CmnGeneral;

namespace PdbDataModel.Entities.Schema177
{
	/// <summary>
	/// regionJoin is written as a pair of the form column=Table.Column, so renaming RelayGUID here
	/// or on Relay leaves this string out of step.
	/// </summary>
	[Table("RelayArchive")]
	[SyncTable(PdbDataContext.TABLE_ID.RelayArchive, regionJoin: "RelayGUID=Relay.RelayGUID")]
	public class RelayArchive 
	{
		//------------------------------ fields ------------------------------
		public DbLargeString LockInfo;

		//------------------------------ properties ------------------------------
		[Key, Column(Order = 0)]
		[StringLength(20)]
		[PdbSyncField()]
		public string RelayGUID { get; set; }

		/// <summary>
		/// ModDate is a non-nullable DateTime because it is the second key column. For example, two
		/// archive rows for the same relay need different ModDate values, or the second collides
		/// with the first.
		/// </summary>
		[Key, Column(Order = 1)]
		[PdbSyncField()]
		public DateTime ModDate { get; set; }

		[StringLength(80)]
		[PdbSyncField()]
		public string RelayName { get; set; }

		[StringLength(80)]
		[PdbSyncField()]
		public string AssetID { get; set; }

		[StringLength(80)]
		[PdbSyncField()]
		public string BarcodeId { get; set; }

		[StringLength(20)]
		[PdbSyncField()]
		public string DeviceGUID { get; set; }

		[StringLength(80)]
		[PdbSyncField()]
		public string Org1 { get; set; }

		[StringLength(80)]
		[PdbSyncField()]
		public string Org2 { get; set; }

		[StringLength(80)]
		[PdbSyncField()]
		public string Org3 { get; set; }

		[StringLength(80)]
		[PdbSyncField()]
		public string Org4 { get; set; }

		[StringLength(80)]
		[PdbSyncField()]
		public string Org5 { get; set; }

		[PdbSyncField()]
		public DateTime? CreateDate { get; set; }

		[PdbSyncField()]
		public DateTime? LastTestDate { get; set; }

		[PdbSyncField()]
		public int? MaintPeriod { get; set; }

		[StringLength(80)]
		[PdbSyncField()]
		public string Notes { get; set; }

		[StringLength(20)]
		[PdbSyncField()]
		public string LastResultsGUID { get; set; }

		[StringLength(16)]
		[PdbSyncField()]
		public string PrimaryGroup { get; set; }

		[StringLength(20)]
		[PdbSyncField()]
		public string CustCompanyGUID { get; set; }

		[StringLength(20)]
		[PdbSyncField()]
		public string CustAddrGUID { get; set; }

		[StringLength(20)]
		[PdbSyncField()]
		public string UserCompanyGUID { get; set; }

		[StringLength(20)]
		[PdbSyncField()]
		public string UserAddrGUID { get; set; }

		[StringLength(20)]
		[PdbSyncField()]
		public string EqmtAddrGUID { get; set; }

		[PdbSyncField()]
		public DateTime? DateSynch { get; set; }

		[PdbSyncField()]
		public int? bIsDel { get; set; }

		[StringLength(62)]
		[PdbSyncField()]
		public string DeleteInfo { get; set; }

		/// <summary>
		/// Kept as a copied value only; this table's SyncTable names no regionColumn, so sync does
		/// not split archive rows by region.
		/// </summary>
		[StringLength(20)]
		[PdbSyncField()]
		public string RegionGuid { get; set; }

		[PdbSyncField()]
		public DateTime? RegionDate { get; set; }

		[StringLength(50)]
		[PdbSyncField()]
		public string EqType { get; set; }

		[StringLength(20)]
		[PdbSyncField()]
		public string LastModBy { get; set; }

		[StringLength(20)]
		[PdbSyncField()]
		public string CreatorGuid { get; set; }

		[StringLength(20)]
		[PdbSyncField()]
		public string ParentID { get; set; }

		[PdbSyncField()]
		public int? OrderKey { get; set; }

		[PdbSyncField()]
		public DateTime? InstallDate { get; set; }

		[PdbSyncField()]
		public int? EqCatNERC { get; set; }

		[PdbSyncField()]
		public int? EqCatFERC { get; set; }

		[PdbSyncField()]
		public int? EqCat1 { get; set; }

		[PdbSyncField()]
		public int? EqCat2 { get; set; }

		[PdbSyncField()]
		public int? EqCat3 { get; set; }

		[PdbSyncField()]
		public int? EqCat4 { get; set; }

		[PdbSyncField()]
		public DateTime? SynchWriteDate { get; set; }

		[PdbSyncField()]
		public int? StatFlg { get; set; }

		[PdbSyncField()]
		public byte? bLocked { get; set; }

		/// <summary>
		/// DateArchived is the one column Relay does not have, and it is nullable, so nothing here
		/// requires it to be set.
		/// </summary>
		[PdbSyncField()]
		public DateTime? DateArchived { get; set; }

		/// <summary>
		/// BarcodeEx has no StringLength cap, matching Relay.BarcodeEx, while BarcodeId keeps its
		/// cap of 80.
		/// </summary>
		[PdbSyncField()]
		public string BarcodeEx { get; set; }

		[StringLength(50)]
		[PdbSyncField()]
		public string DrawingNumber { get; set; }

		/// <summary>
		/// The coordinates stay nullable doubles as in Relay, so a row with only one of them set is
		/// valid.
		/// </summary>
		[PdbSyncField()]
		public double? GpsLat { get; set; }

		[PdbSyncField()]
		public double? GpsLong { get; set; }

		[StringLength(20)]
		[PdbSyncField()]
		public string FolderGUID { get; set; }

		[PdbSyncField()]
		public int? OrderWeight { get; set; }

		[PdbSyncField()]
		public DateTime? RetiredDate { get; set; }

		[PdbSyncField()]
		public int? eServiceStatus { get; set; }

	} // end class
} // end namespace
