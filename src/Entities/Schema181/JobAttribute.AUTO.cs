using System;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using log4net;
using static PdbDataModel.PdbDataContext;

namespace PdbDataModel.Entities.Schema181 {
    //NOTE: Copy this file to Schema and remove the ".AUTO" and restore unremarked code
    [Table("JobAttribute")]
    [SyncTable(TABLE_ID.JobAttribute, null, null, null, "JobGUID=PdbJob.JobGUID")]
    public class JobAttribute {

        //PdbSyncField attributes should only be set for SQL Server entities (where this is not auto-generated code because there is no schema)
        [Key]
        [Column(Order = 0)]
        [StringLength(Constants.MAX_LEN_GUID)]
        [PdbSyncField]
        public string JobGUID { get; set; }

        /// <summary>
        /// The key is composite: a job holds many attributes, each unique by Name. Column Order
        /// fixes the key order as JobGUID then Name. Two attributes with the same name on one job
        /// collide on the key.
        /// </summary>
        [Key]
        [Column(Order = 1)]
        [StringLength(100)]
        [PdbSyncField]
        public string Name { get; set; }

        /// <summary>
        /// FpVal, StrVal and Type can each hold a value. Which one applies is not decided in this
        /// class.
        /// </summary>
        [PdbSyncField]
        public double? FpVal { get; set; }

        [PdbSyncField]
        public DateTime? DateModified { get; set; }

        [PdbSyncField]
        public DateTime? SynchWriteDate { get; set; }

        [PdbSyncField]
        public int? Type { get; set; }

        /// <summary>
        /// StrVal is a public field, not a property, and has no PdbSyncField. Entity Framework maps
        /// properties by convention, and the sync marking skips this member. Any handling of it
        /// happens outside this class.
        /// </summary>
        public CmnDatabaseExt.DbExtensions.DbLargeString StrVal;

        /// <summary>
        /// LastModBy is capped at 20 characters, the same width as a GUID column (MAX_LEN_GUID).
        /// </summary>
        [StringLength(20)]
        [PdbSyncField]
        public string LastModBy { get; set; }
    }
}
