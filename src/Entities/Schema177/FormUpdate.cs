/*
 * Maps the FormUpdate table: one row per EntryGUID naming a form and a user, with two revision
 * numbers, a description and byte flags, plus lock state split between synced properties and an
 * unsynced LockInfo field.
 */
namespace PdbDataModel.Entities.Schema177
{
    using System;
    using static CmnDatabaseExt.DbExtensions;
    using PdbSyncClientLib;
    using System.ComponentModel.DataAnnotations;
    using System.ComponentModel.DataAnnotations.Schema;

    [Table("FormUpdate")]
    [SyncTable(PdbDataContext.TABLE_ID.FormUpdate)]
    public class FormUpdate
    {
        [Key]
        [StringLength(20)]
        [PdbSyncField]
        public string EntryGUID { get; set; }

        [StringLength(20)]
        [PdbSyncField]
        public string FormGUID { get; set; }

        /// <summary>
        /// Stored as a nullable byte rather than a bool, so any value from 0 to 255, or null, can
        /// be held.
        /// </summary>
        [PdbSyncField]
        public byte? bIsSubform { get; set; }

        [PdbSyncField]
        public DateTime? DateModified { get; set; }

        [StringLength(20)]
        [PdbSyncField]
        public string UserGUID { get; set; }

        [PdbSyncField]
        public int? UserRevision { get; set; }

        [PdbSyncField]
        public int? PDBRevision { get; set; }

        [StringLength(200)]
        [PdbSyncField]
        public string Description { get; set; }

        [PdbSyncField]
        public byte? bPostToWeb { get; set; }

        /// <summary>
        /// Unlike bLocked and StatFlg below, this is a field with no PdbSyncField attribute.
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
