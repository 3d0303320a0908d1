/*
 * Maps the ModHistory table, keyed by user, item, item type and modification type, with two
 * timestamps, a count and an unsynced Details field.
 */
namespace PdbDataModel.Entities.Schema177
{
    using System;
    using static CmnDatabaseExt.DbExtensions;
    using PdbSyncClientLib;
    using System.ComponentModel.DataAnnotations;
    using System.ComponentModel.DataAnnotations.Schema;

    [Table("ModHistory")]
    [SyncTable(PdbDataContext.TABLE_ID.ModHistory)]
    public class ModHistory
    {
        [Key]
        [Column(Order = 0)]
        [StringLength(20)]
        [PdbSyncField]
        public string UserGuid { get; set; }

        [Key]
        [Column(Order = 1)]
        [StringLength(20)]
        [PdbSyncField]
        public string ItemGuid { get; set; }

        /// <summary>
        /// DatabaseGenerated None keeps these int key parts from being treated as generated, so
        /// callers set eItemType and eModType; under this four-part key, a user's repeated changes
        /// of one kind to one item share one row.
        /// </summary>
        [Key]
        [Column(Order = 2)]
        [DatabaseGenerated(DatabaseGeneratedOption.None)]
        [PdbSyncField]
        public int eItemType { get; set; }

        [Key]
        [Column(Order = 3)]
        [DatabaseGenerated(DatabaseGeneratedOption.None)]
        [PdbSyncField]
        public int eModType { get; set; }

        [PdbSyncField]
        public DateTime? ModTimestamp { get; set; }

        [PdbSyncField]
        public DateTime? FirstModified { get; set; }

        [PdbSyncField]
        public int? ModCount { get; set; }

        public DbLargeString Details;
    }
}
