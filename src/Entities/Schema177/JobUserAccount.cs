/*
 * Maps the JobUserAccount table, with one row per job and user pair carrying creation and
 * modification audit data, deletion fields, lock state and a status flag, almost all as synced
 * properties.
 */
namespace PdbDataModel.Entities.Schema177
{
    using System;
    using static CmnDatabaseExt.DbExtensions;
    using PdbSyncClientLib;
    using System.ComponentModel.DataAnnotations;
    using System.ComponentModel.DataAnnotations.Schema;

    /// <summary>
    /// Links users to jobs; like JobAttribute, rows take their region from the owning job.
    /// </summary>
    [Table("JobUserAccount")]
    [SyncTable(PdbDataContext.TABLE_ID.JobUserAccount, regionJoin: "JobGUID=PdbJob.JobGUID")]
    public class JobUserAccount
    {
        /// <summary>
        /// JobGUID leads the two-part key and matches the JobGUID named in the regionJoin; a user
        /// may appear in many jobs but only once per job.
        /// </summary>
        [Key]
        [Column(Order = 0)]
        [StringLength(20)]
        [PdbSyncField]
        public string JobGUID { get; set; }

        [Key]
        [Column(Order = 1)]
        [StringLength(20)]
        [PdbSyncField]
        public string UserGUID { get; set; }

        [PdbSyncField]
        public DateTime? DateCreated { get; set; }

        [PdbSyncField]
        public DateTime? DateModified { get; set; }

        [PdbSyncField]
        public int? bIsDel { get; set; }

        [StringLength(62)]
        [PdbSyncField]
        public string DeleteInfo { get; set; }

        [StringLength(20)]
        [PdbSyncField]
        public string AddingUserGUID { get; set; }

        [StringLength(20)]
        [PdbSyncField]
        public string LastModBy { get; set; }

        [PdbSyncField]
        public DateTime? SynchWriteDate { get; set; }
        [PdbSyncField]
        public int? StatFlg { get; set; }
        [PdbSyncField]
        public byte? bLocked { get; set; }

        /// <summary>
        /// Declared as a field and without PdbSyncField, unlike every other member of this class.
        /// </summary>
        public DbLargeString LockInfo;
    }
}
