/*
 * Maps the Relay table, which RelayArchive, RelayManufModel, Relay_Settings and PdbTrendInfo name
 * as Relay.RelayGUID in their SyncTable regionJoin strings. Relay carries its region directly: its
 * SyncTable names RegionGuid as the regionColumn and adds a regionAlwaysInclude condition. Every
 * property is marked PdbSyncField, while the LockInfo large string is a field without that
 * attribute.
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
	/// The regionAlwaysInclude text refers to the RelayGUID column by the braced name {RelayGUID},
	/// so renaming that property leaves the name inside this string out of step with it.
	/// </summary>
	[Table("Relay")]
	[SyncTable(PdbDataContext.TABLE_ID.Relay, regionColumn: "RegionGuid", regionAlwaysInclude: "({RelayGUID} = N'@standard@report')")]
	public class Relay 
	{
		//------------------------------ fields ------------------------------
		public DbLargeString LockInfo;

		//------------------------------ properties ------------------------------
		[Key]
		[StringLength(20)]
		[PdbSyncField()]
		public string RelayGUID { get; set; }

		[StringLength(80)]
		[PdbSyncField()]
		public string RelayName { get; set; }

		[StringLength(80)]
		[PdbSyncField()]
		public string AssetID { get; set; }

		[StringLength(80)]
		[PdbSyncField()]
		public string BarcodeId { get; set; }

		/// <summary>
		/// DeviceGUID is a 20-character column with no key or foreign-key attribute, so nothing in
		/// this class checks that it names an existing device row.
		/// </summary>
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

		/// <summary>
		/// ModDate is nullable here, but in RelayArchive it is a non-nullable key column, so a null
		/// ModDate on this table has no matching form in the archive key.
		/// </summary>
		[PdbSyncField()]
		public DateTime? ModDate { get; set; }

		[PdbSyncField()]
		public DateTime? CreateDate { get; set; }

		[PdbSyncField()]
		public DateTime? LastTestDate { get; set; }

		[PdbSyncField()]
		public int? MaintPeriod { get; set; }

		[StringLength(80)]
		[PdbSyncField()]
		public string Notes { get; set; }

		/// <summary>
		/// LastResultsGUID is capped at 20 characters, the same length as the ResultsGUID key that
		/// ResultAttribute joins on.
		/// </summary>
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
		/// Named by regionColumn in SyncTable; renaming this property without updating the attribute
		/// string breaks region-based sync.
		/// </summary>
		[StringLength(20)]
		[PdbSyncField()]
		public string RegionGuid { get; set; }

		/// <summary>
		/// RegionDate is nullable and separate from RegionGuid, so either one can be set without
		/// the other.
		/// </summary>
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
		/// BarcodeEx has no StringLength attribute, unlike BarcodeId at 80, so no length cap is
		/// declared for it.
		/// </summary>
		[PdbSyncField()]
		public string BarcodeEx { get; set; }

		[StringLength(50)]
		[PdbSyncField()]
		public string DrawingNumber { get; set; }

		/// <summary>
		/// GpsLat and GpsLong are separate nullable doubles, so a row may hold one coordinate
		/// without the other.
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
