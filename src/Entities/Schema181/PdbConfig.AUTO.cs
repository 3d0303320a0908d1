using System;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using log4net;
using static PdbDataModel.PdbDataContext;

namespace PdbDataModel.Entities.Schema181 {
    //NOTE: Copy this file to Schema and remove the ".AUTO" and restore unremarked code

    [Table("PdbConfig")]
    [SyncTable(TABLE_ID.PdbConfig)]
    public class PdbConfig {

        //PdbSyncField attributes should only be set for SQL Server entities (where this is not auto-generated code because there is no schema)
        [Key]
        [StringLength(255)]
        [PdbSyncField]
        public string Name { get; set; }
        /// <summary>
        /// ConfigValue has no length limit, while Name is capped at 255 characters and is the key,
        /// so each setting name appears once.
        /// </summary>
        [PdbSyncField]
        public string ConfigValue { get; set; }
        [PdbSyncField]
        public DateTime? DateModified { get; set; }
        /// <summary>
        /// SynchWriteDate is present here but not in the local table, which has no SyncTable
        /// attribute.
        /// </summary>
        [PdbSyncField]
        public DateTime? SynchWriteDate { get; set; }
    }

    /// <summary>
    /// PdbConfig_Local has no SyncTable attribute, so it is not registered with a TABLE_ID like the
    /// shared config. Names here may repeat those in PdbConfig, because the two tables are
    /// distinct.
    /// </summary>
    [Table("PdbConfig_Local")]
    public class PdbConfig_Local {

        //PdbSyncField attributes should be set for entities used for synch (where this is a class to be hand-copied)
        [Key]
        [StringLength(255)]
        [PdbSyncField]
        public string Name { get; set; }

        /// <summary>
        /// ConfigValue carries PdbSyncField even though the table is local, as the comment above
        /// the key requires for hand-copied sync classes.
        /// </summary>
        [PdbSyncField]
        public string ConfigValue { get; set; }
    }
}
