/*
 * Maps the FormTemplet table, keyed by TempletGUID, with a FormGUID, a name, creation and
 * modification audit columns, deletion fields and an XML payload kept in a DbLargeString field.
 */
namespace PdbDataModel.Entities.Schema177
{
    using System;
    using static CmnDatabaseExt.DbExtensions;
    using PdbSyncClientLib;
    using System.ComponentModel.DataAnnotations;
    using System.ComponentModel.DataAnnotations.Schema;

    [Table("FormTemplet")]
    [SyncTable(PdbDataContext.TABLE_ID.FormTemplet)]
    public class FormTemplet
    {
        [Key]
        [StringLength(20)]
        [PdbSyncField]
        public string TempletGUID { get; set; }

        [StringLength(20)]
        [PdbSyncField]
        public string FormGUID { get; set; }

        [StringLength(80)]
        [PdbSyncField]
        public string Name { get; set; }

        /// <summary>
        /// A public field, not a property, and without PdbSyncField; Entity Framework conventions
        /// map properties, so this member is not among the attribute-mapped columns.
        /// </summary>
        public DbLargeString PdbXml;
        [PdbSyncField]
        public DateTime? ModDate { get; set; }

        [StringLength(20)]
        [PdbSyncField]
        public string LastModBy { get; set; }

        [PdbSyncField]
        public DateTime? CreateDate { get; set; }

        [StringLength(20)]
        [PdbSyncField]
        public string CreatorGUID { get; set; }

        /// <summary>
        /// Nullable int, so null stays distinct from zero.
        /// </summary>
        [PdbSyncField]
        public int? bIsDel { get; set; }

        [StringLength(62)]
        [PdbSyncField]
        public string DeleteInfo { get; set; }

        [PdbSyncField]
        public DateTime? SynchWriteDate { get; set; }
    }
}
