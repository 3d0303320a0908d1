/*
 * Maps PdbSynchTrack, which records start and end dates and a user GUID for each pair of sync GUID
 * and region GUID.
 */
using System;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using Newtonsoft.Json;
using static CmnDatabaseExt.DbExtensions;
using CmnGeneral;

namespace PdbDataModel.Entities.Schema177
{
	[Table("PdbSynchTrack")]
	[SyncTable(PdbDataContext.TABLE_ID.PdbSynchTrack)]
	public class PdbSynchTrack 
	{
		//------------------------------ fields ------------------------------

		//------------------------------ properties ------------------------------
		[Key, Column(Order = 0)]
		[StringLength(20)]
		[PdbSyncField()]
		public string SynchGUID { get; set; }

		/// <summary>
		/// RegionGUID is the second key column, so one SynchGUID can appear once per region; for
		/// example, the same sync id in two regions gives two rows, but a repeat in the same region
		/// collides.
		/// </summary>
		[Key, Column(Order = 1)]
		[StringLength(20)]
		[PdbSyncField()]
		public string RegionGUID { get; set; }

		[PdbSyncField()]
		public DateTime? Date { get; set; }

		[PdbSyncField()]
		public DateTime? EndDate { get; set; }

		[StringLength(20)]
		[PdbSyncField()]
		public string UserGUID { get; set; }

	} // end class
} // end namespace
