/*
 * Maps the Model_Data table to an entity keyed by ModelGuid, combining fixed columns for
 * manufacturer, serial number, model, calibration, region and deletion with numbered user slots:
 * 25 nullable ints, 25 nullable doubles, 25 strings of up to 50 characters and 10 nullable dates.
 * Every property carries PdbSyncField, so each slot has the same sync attribute as the fixed
 * columns; the one member without it is the LockInfo field near the end. Its SyncTable attribute
 * gives only a table id, while the class holds its own RegionGuid and RegionDate columns.
 */
namespace PdbDataModel.Entities.Schema177
{
    using System;
    using static CmnDatabaseExt.DbExtensions;
    using PdbSyncClientLib;
    using System.ComponentModel.DataAnnotations;
    using System.ComponentModel.DataAnnotations.Schema;

    [Table("Model_Data")]
    [SyncTable(PdbDataContext.TABLE_ID.Model_Data)]
    public class Model_Data
    {
        /// <summary>
        /// ModelGuid alone is the key, so serial numbers and model names may repeat across rows;
        /// nothing here makes SerialNo unique.
        /// </summary>
        [Key]
        [StringLength(20)]
        [PdbSyncField]
        public string ModelGuid { get; set; }

        /// <summary>
        /// Same 20-character limit as Manufacturer.ManufGUID; no ForeignKey attribute or navigation
        /// property ties the two, so this class does not check the value.
        /// </summary>
        [StringLength(20)]
        [PdbSyncField]
        public string ManufacturerGUID { get; set; }

        /// <summary>
        /// SerialNo and Model share an 80-character limit; an 81-character value exceeds the
        /// StringLength limit.
        /// </summary>
        [StringLength(80)]
        [PdbSyncField]
        public string SerialNo { get; set; }

        [StringLength(80)]
        [PdbSyncField]
        public string Model { get; set; }

        /// <summary>
        /// CalibrationPeriod, CalibrationDate and CalibrationDueDate are stored side by side; this
        /// class derives none of them from the others, and nothing here keeps them consistent.
        /// </summary>
        [PdbSyncField]
        public int? CalibrationPeriod { get; set; }

        [PdbSyncField]
        public DateTime? CalibrationDate { get; set; }

        [PdbSyncField]
        public DateTime? CalibrationDueDate { get; set; }

        [PdbSyncField]
        public DateTime? DateModified { get; set; }

        [PdbSyncField]
        public DateTime? DateCreated { get; set; }

        /// <summary>
        /// DateSynch is a column of its own, apart from SynchWriteDate near the end of the class.
        /// </summary>
        [PdbSyncField]
        public DateTime? DateSynch { get; set; }

        /// <summary>
        /// bIsDel is a nullable int and DeleteInfo holds up to 62 characters, the same pair and
        /// limit found in FormDataType, FormDataTypeTags, FormTemplet, JobUserAccount and
        /// Manufacturer.
        /// </summary>
        [PdbSyncField]
        public int? bIsDel { get; set; }

        [StringLength(62)]
        [PdbSyncField]
        public string DeleteInfo { get; set; }

        [PdbSyncField]
        public int? Type { get; set; }

        [StringLength(80)]
        [PdbSyncField]
        public string Description { get; set; }

        /// <summary>
        /// RegionGuid and RegionDate are plain synced columns here, unlike JobAttribute and
        /// JobUserAccount, whose SyncTable attributes take the region through a regionJoin on
        /// PdbJob.
        /// </summary>
        [StringLength(20)]
        [PdbSyncField]
        public string RegionGuid { get; set; }

        [PdbSyncField]
        public DateTime? RegionDate { get; set; }

        /// <summary>
        /// EqType allows 50 characters, shorter than the 80 given to Model and Description.
        /// </summary>
        [StringLength(50)]
        [PdbSyncField]
        public string EqType { get; set; }

        /// <summary>
        /// First of 25 nullable int slots, UsrInt1 to UsrInt25; the number is part of each column
        /// name, so another slot needs both a new property and a matching table column.
        /// </summary>
        [PdbSyncField]
        public int? UsrInt1 { get; set; }

        [PdbSyncField]
        public int? UsrInt2 { get; set; }

        [PdbSyncField]
        public int? UsrInt3 { get; set; }

        [PdbSyncField]
        public int? UsrInt4 { get; set; }

        [PdbSyncField]
        public int? UsrInt5 { get; set; }

        [PdbSyncField]
        public int? UsrInt6 { get; set; }

        [PdbSyncField]
        public int? UsrInt7 { get; set; }

        [PdbSyncField]
        public int? UsrInt8 { get; set; }

        [PdbSyncField]
        public int? UsrInt9 { get; set; }

        [PdbSyncField]
        public int? UsrInt10 { get; set; }

        [PdbSyncField]
        public int? UsrInt11 { get; set; }

        [PdbSyncField]
        public int? UsrInt12 { get; set; }

        [PdbSyncField]
        public int? UsrInt13 { get; set; }

        [PdbSyncField]
        public int? UsrInt14 { get; set; }

        [PdbSyncField]
        public int? UsrInt15 { get; set; }

        [PdbSyncField]
        public int? UsrInt16 { get; set; }

        [PdbSyncField]
        public int? UsrInt17 { get; set; }

        [PdbSyncField]
        public int? UsrInt18 { get; set; }

        [PdbSyncField]
        public int? UsrInt19 { get; set; }

        [PdbSyncField]
        public int? UsrInt20 { get; set; }

        [PdbSyncField]
        public int? UsrInt21 { get; set; }

        [PdbSyncField]
        public int? UsrInt22 { get; set; }

        [PdbSyncField]
        public int? UsrInt23 { get; set; }

        [PdbSyncField]
        public int? UsrInt24 { get; set; }

        [PdbSyncField]
        public int? UsrInt25 { get; set; }

        /// <summary>
        /// First of 25 nullable double slots, UsrFloat1 to UsrFloat25; null stays distinct from
        /// 0.0.
        /// </summary>
        [PdbSyncField]
        public double? UsrFloat1 { get; set; }

        [PdbSyncField]
        public double? UsrFloat2 { get; set; }

        [PdbSyncField]
        public double? UsrFloat3 { get; set; }

        [PdbSyncField]
        public double? UsrFloat4 { get; set; }

        [PdbSyncField]
        public double? UsrFloat5 { get; set; }

        [PdbSyncField]
        public double? UsrFloat6 { get; set; }

        [PdbSyncField]
        public double? UsrFloat7 { get; set; }

        [PdbSyncField]
        public double? UsrFloat8 { get; set; }

        [PdbSyncField]
        public double? UsrFloat9 { get; set; }

        [PdbSyncField]
        public double? UsrFloat10 { get; set; }

        [PdbSyncField]
        public double? UsrFloat11 { get; set; }

        [PdbSyncField]
        public double? UsrFloat12 { get; set; }

        [PdbSyncField]
        public double? UsrFloat13 { get; set; }

        [PdbSyncField]
        public double? UsrFloat14 { get; set; }

        [PdbSyncField]
        public double? UsrFloat15 { get; set; }

        [PdbSyncField]
        public double? UsrFloat16 { get; set; }

        [PdbSyncField]
        public double? UsrFloat17 { get; set; }

        [PdbSyncField]
        public double? UsrFloat18 { get; set; }

        [PdbSyncField]
        public double? UsrFloat19 { get; set; }

        [PdbSyncField]
        public double? UsrFloat20 { get; set; }

        [PdbSyncField]
        public double? UsrFloat21 { get; set; }

        [PdbSyncField]
        public double? UsrFloat22 { get; set; }

        [PdbSyncField]
        public double? UsrFloat23 { get; set; }

        [PdbSyncField]
        public double? UsrFloat24 { get; set; }

        [PdbSyncField]
        public double? UsrFloat25 { get; set; }

        /// <summary>
        /// First of 25 string slots, UsrString1 to UsrString25, each capped at 50 characters by
        /// StringLength; a 51-character value exceeds the limit.
        /// </summary>
        [StringLength(50)]
        [PdbSyncField]
        public string UsrString1 { get; set; }

        [StringLength(50)]
        [PdbSyncField]
        public string UsrString2 { get; set; }

        [StringLength(50)]
        [PdbSyncField]
        public string UsrString3 { get; set; }

        [StringLength(50)]
        [PdbSyncField]
        public string UsrString4 { get; set; }

        [StringLength(50)]
        [PdbSyncField]
        public string UsrString5 { get; set; }

        [StringLength(50)]
        [PdbSyncField]
        public string UsrString6 { get; set; }

        [StringLength(50)]
        [PdbSyncField]
        public string UsrString7 { get; set; }

        [StringLength(50)]
        [PdbSyncField]
        public string UsrString8 { get; set; }

        [StringLength(50)]
        [PdbSyncField]
        public string UsrString9 { get; set; }

        [StringLength(50)]
        [PdbSyncField]
        public string UsrString10 { get; set; }

        [StringLength(50)]
        [PdbSyncField]
        public string UsrString11 { get; set; }

        [StringLength(50)]
        [PdbSyncField]
        public string UsrString12 { get; set; }

        [StringLength(50)]
        [PdbSyncField]
        public string UsrString13 { get; set; }

        [StringLength(50)]
        [PdbSyncField]
        public string UsrString14 { get; set; }

        [StringLength(50)]
        [PdbSyncField]
        public string UsrString15 { get; set; }

        [StringLength(50)]
        [PdbSyncField]
        public string UsrString16 { get; set; }

        [StringLength(50)]
        [PdbSyncField]
        public string UsrString17 { get; set; }

        [StringLength(50)]
        [PdbSyncField]
        public string UsrString18 { get; set; }

        [StringLength(50)]
        [PdbSyncField]
        public string UsrString19 { get; set; }

        [StringLength(50)]
        [PdbSyncField]
        public string UsrString20 { get; set; }

        [StringLength(50)]
        [PdbSyncField]
        public string UsrString21 { get; set; }

        [StringLength(50)]
        [PdbSyncField]
        public string UsrString22 { get; set; }

        [StringLength(50)]
        [PdbSyncField]
        public string UsrString23 { get; set; }

        [StringLength(50)]
        [PdbSyncField]
        public string UsrString24 { get; set; }

        [StringLength(50)]
        [PdbSyncField]
        public string UsrString25 { get; set; }

        /// <summary>
        /// Only 10 date slots, UsrDate1 to UsrDate10, against 25 of each other kind.
        /// </summary>
        [PdbSyncField]
        public DateTime? UsrDate1 { get; set; }

        [PdbSyncField]
        public DateTime? UsrDate2 { get; set; }

        [PdbSyncField]
        public DateTime? UsrDate3 { get; set; }

        [PdbSyncField]
        public DateTime? UsrDate4 { get; set; }

        [PdbSyncField]
        public DateTime? UsrDate5 { get; set; }

        [PdbSyncField]
        public DateTime? UsrDate6 { get; set; }

        [PdbSyncField]
        public DateTime? UsrDate7 { get; set; }

        [PdbSyncField]
        public DateTime? UsrDate8 { get; set; }

        [PdbSyncField]
        public DateTime? UsrDate9 { get; set; }

        [PdbSyncField]
        public DateTime? UsrDate10 { get; set; }

        /// <summary>
        /// The only member of this class declared as a field and the only one without PdbSyncField;
        /// Entity Framework conventions map public properties, not public fields.
        /// </summary>
        public DbLargeString LockInfo;
        /// <summary>
        /// SynchWriteDate, StatFlg and bLocked close the class, the same three synced properties
        /// found in FormUpdate, JobUserAccount and Manufacturer.
        /// </summary>
        [PdbSyncField]
        public DateTime? SynchWriteDate { get; set; }
        [PdbSyncField]
        public int? StatFlg { get; set; }
        /// <summary>
        /// A nullable byte, so its values run from 0 to 255, or null, rather than true or false.
        /// </summary>
        [PdbSyncField]
        public byte? bLocked { get; set; }
    }
}
