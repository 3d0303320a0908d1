/*
 * Maps the JobAttribute table, holding named values per job: each row, keyed by JobGUID and Name,
 * stores a string, a floating-point value, an int Type and audit columns.
 */
namespace PdbDataModel.Entities.Schema177
{
    using System;
    using PdbSyncClientLib;
    using System.ComponentModel.DataAnnotations;
    using System.ComponentModel.DataAnnotations.Schema;

    /// <summary>
    /// The regionJoin names PdbJob.JobGUID, so rows of this table take their region from the owning
    /// job's JobGUID.
    /// </summary>
    [Table("JobAttribute")]
    [SyncTable(PdbDataContext.TABLE_ID.JobAttribute, regionJoin: "JobGUID=PdbJob.JobGUID")]
    public class JobAttribute
    {
        /// <summary>
        /// JobGUID comes before Name in the composite key, so a job may hold many names but each
        /// name only once; a second row for the same pair breaks the key.
        /// </summary>
        [Key]
        [Column(Order = 0)]
        [StringLength(20)]
        [PdbSyncField]
        public string JobGUID { get; set; }

        [Key]
        [Column(Order = 1)]
        [StringLength(100)]
        [PdbSyncField]
        public string Name { get; set; }

        /// <summary>
        /// StrVal and FpVal are both nullable, and nothing in this class requires exactly one of
        /// them to be set.
        /// </summary>
        [StringLength(255)]
        [PdbSyncField]
        public string StrVal { get; set; }

        [PdbSyncField]
        public double? FpVal { get; set; }

        [PdbSyncField]
        public DateTime? DateModified { get; set; }

        [PdbSyncField]
        public DateTime? SynchWriteDate { get; set; }

        [PdbSyncField]
        public int? Type { get; set; }

        [StringLength(20)]
        [PdbSyncField]
        public string LastModBy { get; set; }
    }
}
