/*
 * Maps ResultAttribute, a table of names and values keyed by ResultsGUID and a 100-character Name.
 * Each value is held as text in StrVal, as a double in FpVal, or both, since both are nullable.
 */
using System;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using Newtonsoft.Json;
using static CmnDatabaseExt.DbExtensions;
using CmnGeneral;

namespace PdbDataModel.Entities.Schema177
{
	[Table("ResultAttribute")]
	[SyncTable(PdbDataContext.TABLE_ID.ResultAttribute, regionJoin: "ResultsGUID=Results_Header.ResultsGUID")]
	public class ResultAttribute 
	{
		//------------------------------ fields ------------------------------

		//------------------------------ properties ------------------------------
		[Key, Column(Order = 0)]
		[StringLength(20)]
		[PdbSyncField()]
		public string ResultsGUID { get; set; }

		/// <summary>
		/// With Name as the second key column, each name occurs at most once per result. A second
		/// row with the same ResultsGUID and Name collides, while the same Name under another
		/// result does not.
		/// </summary>
		[Key, Column(Order = 1)]
		[StringLength(100)]
		[PdbSyncField()]
		public string Name { get; set; }

		[StringLength(255)]
		[PdbSyncField()]
		public string StrVal { get; set; }

		[PdbSyncField()]
		public double? FpVal { get; set; }

		[PdbSyncField()]
		public DateTime? DateModified { get; set; }

		[PdbSyncField()]
		public DateTime? SynchWriteDate { get; set; }

		[PdbSyncField()]
		public int? Type { get; set; }

		[StringLength(20)]
		[PdbSyncField()]
		public string LastModBy { get; set; }

	} // end class
} // end namespace
