/*
 * Holds archived copies of PdbAddrHeader rows, with the same columns plus a DateArchived stamp.
 * The key is composite, CompanyGUID then DateModified, so one company can have many archive rows,
 * one per distinct modification time. As in the live table, LockInfo is a plain field without
 * [PdbSyncField].
 */
using System;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using log4net;
using static PdbDataModel.PdbDataContext;

namespace PdbDataModel.Entities.Schema181 {
    //NOTE: Copy this file to Schema and remove the ".AUTO" and restore unremarked code
    [Table("PdbAddrHeaderArchive")]
    [SyncTable(TABLE_ID.PdbAddrHeaderArchive)]
    public class PdbAddrHeaderArchive {

        //PdbSyncField attributes should only be set for SQL Server entities (where this is not auto-generated code because there is no schema)
        [Key]
        [Column(Order = 0)]
        [StringLength(Constants.MAX_LEN_GUID)]
        [PdbSyncField]
        public string CompanyGUID { get; set; }

        /// <summary>
        /// Unlike the live table, DateModified here is a non-nullable key part. Column(Order = 1)
        /// places it second in the composite key. Example: two snapshots of one company stamped at
        /// different times give two rows; the same stamp twice collides on the key.
        /// </summary>
        [Key]
        [Column(Order = 1)]
        [PdbSyncField]
        public DateTime DateModified { get; set; }

        [PdbSyncField]
        public int? CType { get; set; }
        [StringLength(255)]
        [PdbSyncField]
        public string Name { get; set; }
        [PdbSyncField]
        public DateTime? DateCreated { get; set; }
        [PdbSyncField]
        public DateTime? DateSynch { get; set; }
        [PdbSyncField]
        public int? bIsDel { get; set; }
        [StringLength(62)]
        [PdbSyncField]
        public string DeleteInfo { get; set; }
        [PdbSyncField]
        public byte? bImported { get; set; }
        [PdbSyncField]
        public string DefaultOrderBy { get; set; }
        [StringLength(50)]
        [PdbSyncField]
        public string HdrNeutralId { get; set; }
        public CmnDatabaseExt.DbExtensions.DbLargeString LockInfo;
        [StringLength(20)]
        [PdbSyncField]
        public string LastModBy { get; set; }
        [StringLength(20)]
        [PdbSyncField]
        public string CreatorGuid { get; set; }
        [PdbSyncField]
        public DateTime? SynchWriteDate { get; set; }
        [PdbSyncField]
        public int? StatFlg { get; set; }
        [PdbSyncField]
        public byte? bLocked { get; set; }
        /// <summary>
        /// This column has no counterpart in PdbAddrHeader; it is the one column added to the
        /// archive copy.
        /// </summary>
        [PdbSyncField]
        public DateTime? DateArchived { get; set; }
    }
}
