/*
 * Maps the Manufacturer table keyed by ManufGUID, with a name, three dates, deletion fields and
 * lock columns; Model_Data.ManufacturerGUID has the same 20-character length.
 */
namespace PdbDataModel.Entities.Schema177
{
    using System;
    using static CmnDatabaseExt.DbExtensions;
    using PdbSyncClientLib;
    using System.ComponentModel.DataAnnotations;
    using System.ComponentModel.DataAnnotations.Schema;

    [Table("Manufacturer")]
    [SyncTable(PdbDataContext.TABLE_ID.Manufacturer)]
    public class Manufacturer
    {
        [Key]
        [StringLength(20)]
        [PdbSyncField]
        public string ManufGUID { get; set; }

        [StringLength(80)]
        [PdbSyncField]
        public string ManufName { get; set; }

        [PdbSyncField]
        public DateTime? DateModified { get; set; }

        [PdbSyncField]
        public DateTime? DateCreated { get; set; }

        /// <summary>
        /// DateSynch is a column separate from SynchWriteDate below, and both are nullable.
        /// </summary>
        [PdbSyncField]
        public DateTime? DateSynch { get; set; }

        [PdbSyncField]
        public int? bIsDel { get; set; }

        [StringLength(62)]
        [PdbSyncField]
        public string DeleteInfo { get; set; }

        /// <summary>
        /// A plain field without PdbSyncField, placed among properties that all carry it.
        /// </summary>
        public DbLargeString LockInfo;
        [PdbSyncField]
        public DateTime? SynchWriteDate { get; set; }
        [PdbSyncField]
        public int? StatFlg { get; set; }
        [PdbSyncField]
        public byte? bLocked { get; set; }
    }
}
