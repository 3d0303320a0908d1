using System;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using log4net;
using static PdbDataModel.PdbDataContext;

namespace PdbDataModel.Entities.Schema181 {
    //NOTE: Copy this file to Schema and remove the ".AUTO" and restore unremarked code
    [Table("PdbAddrHeader")]
    [SyncTable(TABLE_ID.PdbAddrHeader)]
    public class PdbAddrHeader {

        //PdbSyncField attributes should only be set for SQL Server entities (where this is not auto-generated code because there is no schema)
        [Key]
        [StringLength(Constants.MAX_LEN_GUID)]
        [PdbSyncField]
        public string CompanyGUID { get; set; }
        /// <summary>
        /// CType is a nullable int with no range check in this class.
        /// </summary>
        [PdbSyncField]
        public int? CType { get; set; }
        [StringLength(255)]
        [PdbSyncField]
        public string Name { get; set; }
        [PdbSyncField]
        public DateTime? DateModified { get; set; }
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
        /// <summary>
        /// DefaultOrderBy has no StringLength, unlike the other strings here, so its length is not
        /// validated by annotations.
        /// </summary>
        [PdbSyncField]
        public string DefaultOrderBy { get; set; }
        /// <summary>
        /// HdrNeutralId is limited to 50 characters and is not part of the key. The header is
        /// identified only by CompanyGUID.
        /// </summary>
        [StringLength(50)]
        [PdbSyncField]
        public string HdrNeutralId { get; set; }
        /// <summary>
        /// LockInfo is a field and has no PdbSyncField, so it is outside both convention mapping
        /// and sync.
        /// </summary>
        public CmnDatabaseExt.DbExtensions.DbLargeString LockInfo;
        [StringLength(20)]
        [PdbSyncField]
        public string LastModBy { get; set; }
        /// <summary>
        /// CreatorGuid is capped at 20 characters, the same width as MAX_LEN_GUID.
        /// </summary>
        [StringLength(20)]
        [PdbSyncField]
        public string CreatorGuid { get; set; }
        [PdbSyncField]
        public DateTime? SynchWriteDate { get; set; }
        [PdbSyncField]
        public int? StatFlg { get; set; }
        [PdbSyncField]
        public byte? bLocked { get; set; }
    }
}
