/*
 * Maps the PdbTestStatus table. Its layout follows PdbSubCategory's, with the same user number and
 * string columns, but it has a 35-character Name and an ePassFail code, and no category link or
 * maintenance columns.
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
	/// No region argument is given to SyncTable, so these attributes link status rows to no region.
	/// </summary>
	[Table("PdbTestStatus")]
	[SyncTable(PdbDataContext.TABLE_ID.PdbTestStatus)]
	public class PdbTestStatus 
	{
		//------------------------------ fields ------------------------------
		public DbLargeString LockInfo;

		//------------------------------ properties ------------------------------
		[Key]
		[StringLength(20)]
		[PdbSyncField()]
		public string TestStatusGUID { get; set; }

		/// <summary>
		/// Name is capped at 35 characters, shorter than the 80 used for the UserStr columns below.
		/// </summary>
		[StringLength(35)]
		[PdbSyncField()]
		public string Name { get; set; }

		[PdbSyncField()]
		public int? ePassFail { get; set; }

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
