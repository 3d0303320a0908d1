/*
 * Maps the FormDataType table to an entity keyed by one string GUID of at most 20 characters; each
 * of its six properties carries PdbSyncField.
 */
namespace PdbDataModel.Entities.Schema177
{
    using System;
    using PdbSyncClientLib;
    using System.ComponentModel.DataAnnotations;
    using System.ComponentModel.DataAnnotations.Schema;

    [Table("FormDataType")]
    [SyncTable(PdbDataContext.TABLE_ID.FormDataType)]
    public class FormDataType
    {
        [Key]
        [StringLength(20)]
        [PdbSyncField]
        public string FormDataTypeGUID { get; set; }

        [StringLength(50)]
        [PdbSyncField]
        public string Description { get; set; }

        [PdbSyncField]
        public DateTime? DateModified { get; set; }

        /// <summary>
        /// Nullable, so a row can hold no value here at all, distinct from any number such as zero.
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
