/*
 * Maps Relay_Org, which stores a 40-character Label for each integer OrgLevel.
 */
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using Newtonsoft.Json;
using static CmnDatabaseExt.DbExtensions;
using CmnGeneral;

namespace PdbDataModel.Entities.Schema177
{
	/// <summary>
	/// OrgLevel uses DatabaseGeneratedOption.None, so the database assigns no key value; each row
	/// must be given its own level, and a repeated level collides.
	/// </summary>
	[Table("Relay_Org")]
	[SyncTable(PdbDataContext.TABLE_ID.Relay_Org)]
	public class Relay_Org 
	{
		//------------------------------ fields ------------------------------

		//------------------------------ properties ------------------------------
		[Key]
		[DatabaseGenerated(DatabaseGeneratedOption.None)]
		[PdbSyncField()]
		public int OrgLevel { get; set; }

		[StringLength(40)]
		[PdbSyncField()]
		public string Label { get; set; }

	} // end class
} // end namespace
