/*
 * Maps the FormDataTypeTags table: one row per device, tag name and form data type, with dates and
 * deletion fields alongside.
 */
namespace PdbDataModel.Entities.Schema177
{
    using System;
    using PdbSyncClientLib;
    using System.ComponentModel.DataAnnotations;
    using System.ComponentModel.DataAnnotations.Schema;

    [Table("FormDataTypeTags")]
    [SyncTable(PdbDataContext.TABLE_ID.FormDataTypeTags)]
    public class FormDataTypeTags
    {
        /// <summary>
        /// Column orders 0, 1 and 2 fix the composite key as DeviceGUID, TagName, FormDataTypeGUID;
        /// one tag may recur for other devices or types, but a repeated triple breaks the key.
        /// </summary>
        [Key]
        [Column(Order = 0)]
        [StringLength(20)]
        [PdbSyncField]
        public string DeviceGUID { get; set; }

        [Key]
        [Column(Order = 1)]
        [StringLength(80)]
        [PdbSyncField]
        public string TagName { get; set; }

        [Key]
        [Column(Order = 2)]
        [StringLength(20)]
        [PdbSyncField]
        public string FormDataTypeGUID { get; set; }

        [PdbSyncField]
        public DateTime? DateModified { get; set; }

        [PdbSyncField]
        public int? bIsDel { get; set; }

        [StringLength(62)]
        [PdbSyncField]
        public string DeleteInfo { get; set; }

        [PdbSyncField]
        public DateTime? SynchWriteDate { get; set; }
    }
}
