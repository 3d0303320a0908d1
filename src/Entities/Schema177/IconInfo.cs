/*
 * Maps the IconInfo table, keyed by IconGUID, with a name, the icon as raw bytes and two dates;
 * FormFamily.IconGUID has the same 20-character length.
 */
namespace PdbDataModel.Entities.Schema177
{
    using System;
    using PdbSyncClientLib;
    using System.ComponentModel.DataAnnotations;
    using System.ComponentModel.DataAnnotations.Schema;

    [Table("IconInfo")]
    [SyncTable(PdbDataContext.TABLE_ID.IconInfo)]
    public class IconInfo
    {
        [Key]
        [StringLength(20)]
        [PdbSyncField]
        public string IconGUID { get; set; }

        [StringLength(80)]
        [PdbSyncField]
        public string Name { get; set; }

        /// <summary>
        /// No StringLength or other size limit applies to this byte array.
        /// </summary>
        [PdbSyncField]
        public byte[] Icon { get; set; }

        [PdbSyncField]
        public DateTime? DateModified { get; set; }

        [PdbSyncField]
        public DateTime? SynchWriteDate { get; set; }
    }
}
