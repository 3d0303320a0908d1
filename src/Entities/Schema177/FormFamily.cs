/*
 * Maps the FormFamily table, keyed by a Name of at most 80 characters rather than by a GUID, with
 * an icon reference and two dates.
 */
namespace PdbDataModel.Entities.Schema177
{
    using System;
    using PdbSyncClientLib;
    using System.ComponentModel.DataAnnotations;
    using System.ComponentModel.DataAnnotations.Schema;

    [Table("FormFamily")]
    [SyncTable(PdbDataContext.TABLE_ID.FormFamily)]
    public class FormFamily
    {
        [Key]
        [StringLength(80)]
        [PdbSyncField]
        public string Name { get; set; }

        /// <summary>
        /// Same 20-character limit as IconInfo.IconGUID; no attribute here ties the two.
        /// </summary>
        [StringLength(20)]
        [PdbSyncField]
        public string IconGUID { get; set; }

        [PdbSyncField]
        public DateTime? DateModified { get; set; }

        [PdbSyncField]
        public DateTime? SynchWriteDate { get; set; }
    }
}
