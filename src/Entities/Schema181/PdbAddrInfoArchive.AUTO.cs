/*
 * Holds archived copies of PdbAddrInfo rows, keyed by AddrGUID plus DateModified, so each address
 * can have many archived versions, one per distinct modification time. The class-level SyncTable
 * attribute adds an expression pairing AddrGUID with PdbAddrInfo.AddrGUID, which the header
 * archive does not declare. Apart from DateModified becoming a key and the added DateArchived
 * stamp, the columns and their length caps match the live address table. Notes and LockInfo stay
 * plain fields without [PdbSyncField].
 */
using System;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using log4net;
using static PdbDataModel.PdbDataContext;

namespace PdbDataModel.Entities.Schema181 {
    //NOTE: Copy this file to Schema and remove the ".AUTO" and restore unremarked code
    [Table("PdbAddrInfoArchive")]
    [SyncTable(TABLE_ID.PdbAddrInfoArchive, null, null, null, "AddrGUID=PdbAddrInfo.AddrGUID")]
    public class PdbAddrInfoArchive {

        //PdbSyncField attributes should only be set for SQL Server entities (where this is not auto-generated code because there is no schema)
        [Key]
        [Column(Order = 0)]
        [StringLength(Constants.MAX_LEN_GUID)]
        [PdbSyncField]
        public string AddrGUID { get; set; }

        /// <summary>
        /// DateModified is a non-nullable DateTime here because it is the second part of the
        /// composite key, with Column(Order = 1) fixing its position after AddrGUID. Example: an
        /// address archived after edits at two different times gives two rows; two snapshots with
        /// the same timestamp collide.
        /// </summary>
        [Key]
        [Column(Order = 1)]
        [PdbSyncField]
        public DateTime DateModified { get; set; }

        /// <summary>
        /// In this archive, CompanyGUID is neither a key part nor linked by attribute. It records
        /// which company the address belonged to when the snapshot was taken.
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
        [PdbSyncField]
        public int? bIsMailingAddr { get; set; }
        /// <summary>
        /// A public field without [PdbSyncField], as in the live table. Code that collects members
        /// by that attribute or by reflecting over properties does not pick it up.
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
        /// DateModified does not appear among these bookkeeping columns because it has moved up
        /// into the key; the remaining date columns stay nullable.
        /// </summary>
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
        [StringLength(Constants.MAX_LEN_GUID)]
        [PdbSyncField]
        public string RegionGuid { get; set; }
        [PdbSyncField]
        public DateTime? RegionDate { get; set; }
        /// <summary>
        /// Also a plain field outside the [PdbSyncField] set, matching LockInfo in PdbAddrInfo.
        /// </summary>
        public CmnDatabaseExt.DbExtensions.DbLargeString LockInfo;
        [StringLength(255)]
        [PdbSyncField]
        public string AddrNeutralId { get; set; }
        /// <summary>
        /// Keeps the 20-character cap from the live table, so any value stored there fits here
        /// unchanged.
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
        /// <summary>
        /// This column is the one addition over PdbAddrInfo. It is nullable, so the class itself
        /// does not require an archive time to be recorded.
        /// </summary>
        [PdbSyncField]
        public DateTime? DateArchived { get; set; }
    }
}
