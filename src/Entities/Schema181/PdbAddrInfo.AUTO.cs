/*
 * Maps the PdbAddrInfo table, one row per address or contact keyed by AddrGUID and grouped by
 * CompanyGUID, to a plain data class. It holds postal lines, contact names and phone, fax and
 * email fields, web login fields, region data, and the same delete, lock and sync bookkeeping
 * columns as the header table. Every property carries [PdbSyncField]; Notes and LockInfo are
 * public fields without it. Text columns are mostly capped at 255 characters.
 */
using System;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using log4net;
using static PdbDataModel.PdbDataContext;

namespace PdbDataModel.Entities.Schema181 {
    //NOTE: Copy this file to Schema and remove the ".AUTO" and restore unremarked code
    [Table("PdbAddrInfo")]
    [SyncTable(TABLE_ID.PdbAddrInfo)]
    public class PdbAddrInfo {

        //PdbSyncField attributes should only be set for SQL Server entities (where this is not auto-generated code because there is no schema)
        [Key]
        [StringLength(Constants.MAX_LEN_GUID)]
        [PdbSyncField]
        public string AddrGUID { get; set; }
        /// <summary>
        /// Has the same name and GUID cap as PdbAddrHeader's key, but it is not part of this
        /// table's key and no foreign-key attribute links it. Many address rows can share one
        /// CompanyGUID.
        /// </summary>
        [StringLength(Constants.MAX_LEN_GUID)]
        [PdbSyncField]
        public string CompanyGUID { get; set; }
        [PdbSyncField]
        public int? Type { get; set; }
        [StringLength(255)]
        [PdbSyncField]
        public string AddrLn1 { get; set; }
        [StringLength(255)]
        [PdbSyncField]
        public string AddrLn2 { get; set; }
        [StringLength(255)]
        [PdbSyncField]
        public string City { get; set; }
        [StringLength(255)]
        [PdbSyncField]
        public string State { get; set; }
        [StringLength(255)]
        [PdbSyncField]
        public string Country { get; set; }
        [StringLength(255)]
        [PdbSyncField]
        public string Zip { get; set; }
        /// <summary>
        /// Stored as a nullable int flag; nothing in the class limits it to one mailing address per
        /// company.
        /// </summary>
        [PdbSyncField]
        public int? bIsMailingAddr { get; set; }
        /// <summary>
        /// A public DbLargeString field rather than a property, with no [PdbSyncField] and no
        /// StringLength. Code that collects members by that attribute or by reflecting over
        /// properties does not pick it up.
        /// </summary>
        public CmnDatabaseExt.DbExtensions.DbLargeString Notes;
        [StringLength(255)]
        [PdbSyncField]
        public string FirstName { get; set; }
        [StringLength(255)]
        [PdbSyncField]
        public string LastName { get; set; }
        [StringLength(255)]
        [PdbSyncField]
        public string MailCode { get; set; }
        [StringLength(255)]
        [PdbSyncField]
        public string Phone { get; set; }
        [StringLength(255)]
        [PdbSyncField]
        public string PhoneExt { get; set; }
        [StringLength(255)]
        [PdbSyncField]
        public string Fax { get; set; }
        [StringLength(255)]
        [PdbSyncField]
        public string FaxExt { get; set; }
        [StringLength(255)]
        [PdbSyncField]
        public string Email { get; set; }
        /// <summary>
        /// Nullable here, but it becomes a required key part in PdbAddrInfoArchive. Archiving a row
        /// whose DateModified is null therefore has no valid archive key.
        /// </summary>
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
        [StringLength(255)]
        [PdbSyncField]
        public string WebUser { get; set; }
        [StringLength(255)]
        [PdbSyncField]
        public string WebPass { get; set; }
        [PdbSyncField]
        public int? WebPriv { get; set; }
        [StringLength(255)]
        [PdbSyncField]
        public string Mobile { get; set; }
        /// <summary>
        /// RegionGuid and RegionDate are independent nullable columns; the class does not require
        /// one to be set when the other is.
        /// </summary>
        [StringLength(Constants.MAX_LEN_GUID)]
        [PdbSyncField]
        public string RegionGuid { get; set; }
        [PdbSyncField]
        public DateTime? RegionDate { get; set; }
        /// <summary>
        /// Like Notes, this is a public field outside the [PdbSyncField] set.
        /// </summary>
        public CmnDatabaseExt.DbExtensions.DbLargeString LockInfo;
        [StringLength(255)]
        [PdbSyncField]
        public string AddrNeutralId { get; set; }
        /// <summary>
        /// LastModBy and CreatorGuid are both capped at 20 characters, which is the limit a writer
        /// must respect for either.
        /// </summary>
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
    }
}
