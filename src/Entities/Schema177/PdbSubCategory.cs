/*
 * Maps the PdbSubCategory table to a class whose properties each carry PdbSyncField, with the
 * table registered through SyncTable under its own TABLE_ID entry. The LockInfo large string is
 * declared as a field rather than a property and carries no PdbSyncField attribute.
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
	/// SyncTable here names no regionJoin or regionColumn, unlike Relay and the tables that join to
	/// it, so these attributes link a subcategory row to no region.
	/// </summary>
	[Table("PdbSubCategory")]
	[SyncTable(PdbDataContext.TABLE_ID.PdbSubCategory)]
	public class PdbSubCategory 
	{
		//------------------------------ fields ------------------------------
		public DbLargeString LockInfo;

		//------------------------------ properties ------------------------------
		[Key]
		[StringLength(20)]
		[PdbSyncField()]
		public string SubCategoryGUID { get; set; }

		/// <summary>
		/// CategoryGUID is a plain 20-character column with no key or foreign-key attribute, so
		/// nothing in this class checks that it names an existing category row.
		/// </summary>
		[StringLength(20)]
		[PdbSyncField()]
		public string CategoryGUID { get; set; }

		[StringLength(80)]
		[PdbSyncField()]
		public string Name { get; set; }

		[PdbSyncField()]
		public int? UserNum0 { get; set; }

		[PdbSyncField()]
		public int? UserNum1 { get; set; }

		[PdbSyncField()]
		public int? UserNum2 { get; set; }

		[StringLength(80)]
		[PdbSyncField()]
		public string UserStr0 { get; set; }

		[StringLength(80)]
		[PdbSyncField()]
		public string UserStr1 { get; set; }

		[StringLength(80)]
		[PdbSyncField()]
		public string UserStr2 { get; set; }

		[PdbSyncField()]
		public int? bIsDel { get; set; }

		[StringLength(62)]
		[PdbSyncField()]
		public string DeleteInfo { get; set; }

		[PdbSyncField()]
		public int? MaintenanceInterval { get; set; }

		[PdbSyncField()]
		public int? Risk { get; set; }

		/// <summary>
		/// eMaintenancePeriodType and bMaintenanceAbs are both nullable, so a row can carry a
		/// MaintenanceInterval while either of these is null, and readers see that null as is.
		/// </summary>
		[PdbSyncField()]
		public int? eMaintenancePeriodType { get; set; }

		[PdbSyncField()]
		public byte? bMaintenanceAbs { get; set; }

		[PdbSyncField()]
		public DateTime? DateModified { get; set; }

		[PdbSyncField()]
		public DateTime? DateCreated { get; set; }

		[PdbSyncField()]
		public DateTime? SynchWriteDate { get; set; }

		[PdbSyncField()]
		public int? StatFlg { get; set; }

		[PdbSyncField()]
		public byte? bLocked { get; set; }

	} // end class
} // end namespace
