/*
 * Maps the PdbTemplate table: a 20-character TemplateGUID key, synced scalar columns, and four
 * large-value members declared as fields. Those fields are Definition as binary and three as text,
 * and unlike every property in the class they carry no PdbSyncField attribute.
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
	/// SyncTable gives no region argument here, so these attributes do not tie a template row to
	/// any region.
	/// </summary>
	[Table("PdbTemplate")]
	[SyncTable(PdbDataContext.TABLE_ID.PdbTemplate)]
	public class PdbTemplate 
	{
		//------------------------------ fields ------------------------------
		public DbLargeBinary Definition;

		/// <summary>
		/// TemplatesUsed and ExternalTemplates are large strings, so their length is not capped by
		/// a StringLength attribute the way Name, TemplateFamily and TemplateManu are at 75.
		/// </summary>
		public DbLargeString TemplatesUsed;
		public DbLargeString ExternalTemplates;

		public DbLargeString LockInfo;

		//------------------------------ properties ------------------------------
		[Key]
		[StringLength(20)]
		[PdbSyncField()]
		public string TemplateGUID { get; set; }

		[StringLength(75)]
		[PdbSyncField()]
		public string Name { get; set; }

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

		[PdbSyncField()]
		public byte? bIsRetired { get; set; }

		[PdbSyncField()]
		public byte? bOptimaForm { get; set; }

		[PdbSyncField()]
		public byte? bSuggestUpdate { get; set; }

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

		[StringLength(75)]
		[PdbSyncField()]
		public string TemplateFamily { get; set; }

		[StringLength(75)]
		[PdbSyncField()]
		public string TemplateManu { get; set; }

		/// <summary>
		/// bIsLocalForm is an int? while bIsRetired, bOptimaForm, bSuggestUpdate and bLocked are
		/// byte?, so these flags map to different column types.
		/// </summary>
		[PdbSyncField()]
		public int? bIsLocalForm { get; set; }

	} // end class
} // end namespace
