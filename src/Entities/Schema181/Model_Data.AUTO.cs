/*
 * Maps the Model_Data table onto a plain data class whose public properties mirror its columns,
 * with ModelGuid as the single key. The class-level SyncTable attribute ties the class to
 * TABLE_ID.Model_Data, and every property carries [PdbSyncField]; LockInfo, a public field, is the
 * one member without it. StringLength caps the text columns, and every non-key value column is
 * nullable, so a row with empty columns still loads. Besides a handful of fixed descriptive
 * columns, the class holds blocks of numbered general-purpose slots: 25 ints, 25 doubles, 25
 * strings and 10 dates. The class has no methods.
 */
using System;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using log4net;
using static PdbDataModel.PdbDataContext;

namespace PdbDataModel.Entities.Schema181 {
    //NOTE: Copy this file to Schema and remove the ".AUTO" and restore unremarked code
    [Table("Model_Data")]
    [SyncTable(TABLE_ID.Model_Data)]
    public class Model_Data {

        //PdbSyncField attributes should only be set for SQL Server entities (where this is not auto-generated code because there is no schema)
        [Key]
        [StringLength(Constants.MAX_LEN_GUID)]
        [PdbSyncField]
        public string ModelGuid { get; set; }

        /// <summary>
        /// Uses the same MAX_LEN_GUID cap as the ModelGuid key, so a value that fits one GUID
        /// column fits the other. No foreign-key attribute is declared, so nothing in this class
        /// ties it to another table.
        /// </summary>
        [StringLength(Constants.MAX_LEN_GUID)]
        [PdbSyncField]
        public string ManufacturerGUID { get; set; }
        /// <summary>
        /// The column name comes from the property name, since no Column attribute renames it.
        /// Renaming SerialNo or Model therefore changes the column it maps to.
        /// </summary>
        [StringLength(80)]
        [PdbSyncField]
        public string SerialNo { get; set; }
        [StringLength(80)]
        [PdbSyncField]
        public string Model { get; set; }
        /// <summary>
        /// The class only stores this value; nothing here gives it a unit or reads it.
        /// </summary>
        [PdbSyncField]
        public int? CalibrationPeriod { get; set; }
        [PdbSyncField]
        public DateTime? CalibrationDate { get; set; }
        /// <summary>
        /// CalibrationDueDate is stored, not derived. Nothing in the class computes it from
        /// CalibrationDate and CalibrationPeriod, so keeping the three consistent is left to
        /// whatever writes them.
        /// </summary>
        [PdbSyncField]
        public DateTime? CalibrationDueDate { get; set; }
        [PdbSyncField]
        public DateTime? DateModified { get; set; }
        [PdbSyncField]
        public DateTime? DateCreated { get; set; }
        [PdbSyncField]
        public DateTime? DateSynch { get; set; }
        /// <summary>
        /// Declared as a nullable int rather than a bool, so it keeps the column's integer type and
        /// can hold null.
        /// </summary>
        [PdbSyncField]
        public int? bIsDel { get; set; }
        /// <summary>
        /// StringLength(62) is the cap for DeleteInfo; the same width appears on DeleteInfo in the
        /// address tables.
        /// </summary>
        [StringLength(62)]
        [PdbSyncField]
        public string DeleteInfo { get; set; }
        [PdbSyncField]
        public int? Type { get; set; }
        [StringLength(80)]
        [PdbSyncField]
        public string Description { get; set; }
        /// <summary>
        /// Capped at MAX_LEN_GUID like the other GUID columns. RegionDate below is a separate
        /// nullable column that this class does not tie to the region value.
        /// </summary>
        [StringLength(Constants.MAX_LEN_GUID)]
        [PdbSyncField]
        public string RegionGuid { get; set; }
        [PdbSyncField]
        public DateTime? RegionDate { get; set; }
        [StringLength(50)]
        [PdbSyncField]
        public string EqType { get; set; }
        /// <summary>
        /// Starts a block of 25 nullable int slots, UsrInt1 through UsrInt25. Each slot maps to its
        /// own column by name, so adding or removing a slot changes the mapped schema.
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
        /// Starts the matching block of 25 nullable double slots, UsrFloat1 through UsrFloat25.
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
        /// Starts 25 string slots, UsrString1 through UsrString25, each capped at 255 characters. A
        /// value of 256 characters fails the StringLength rule wherever that rule is checked.
        /// </summary>
        [StringLength(255)]
        [PdbSyncField]
        public string UsrString1 { get; set; }
        [StringLength(255)]
        [PdbSyncField]
        public string UsrString2 { get; set; }
        [StringLength(255)]
        [PdbSyncField]
        public string UsrString3 { get; set; }
        [StringLength(255)]
        [PdbSyncField]
        public string UsrString4 { get; set; }
        [StringLength(255)]
        [PdbSyncField]
        public string UsrString5 { get; set; }
        [StringLength(255)]
        [PdbSyncField]
        public string UsrString6 { get; set; }
        [StringLength(255)]
        [PdbSyncField]
        public string UsrString7 { get; set; }
        [StringLength(255)]
        [PdbSyncField]
        public string UsrString8 { get; set; }
        [StringLength(255)]
        [PdbSyncField]
        public string UsrString9 { get; set; }
        [StringLength(255)]
        [PdbSyncField]
        public string UsrString10 { get; set; }
        [StringLength(255)]
        [PdbSyncField]
        public string UsrString11 { get; set; }
        [StringLength(255)]
        [PdbSyncField]
        public string UsrString12 { get; set; }
        [StringLength(255)]
        [PdbSyncField]
        public string UsrString13 { get; set; }
        [StringLength(255)]
        [PdbSyncField]
        public string UsrString14 { get; set; }
        [StringLength(255)]
        [PdbSyncField]
        public string UsrString15 { get; set; }
        [StringLength(255)]
        [PdbSyncField]
        public string UsrString16 { get; set; }
        [StringLength(255)]
        [PdbSyncField]
        public string UsrString17 { get; set; }
        [StringLength(255)]
        [PdbSyncField]
        public string UsrString18 { get; set; }
        [StringLength(255)]
        [PdbSyncField]
        public string UsrString19 { get; set; }
        [StringLength(255)]
        [PdbSyncField]
        public string UsrString20 { get; set; }
        [StringLength(255)]
        [PdbSyncField]
        public string UsrString21 { get; set; }
        [StringLength(255)]
        [PdbSyncField]
        public string UsrString22 { get; set; }
        [StringLength(255)]
        [PdbSyncField]
        public string UsrString23 { get; set; }
        [StringLength(255)]
        [PdbSyncField]
        public string UsrString24 { get; set; }
        [StringLength(255)]
        [PdbSyncField]
        public string UsrString25 { get; set; }
        /// <summary>
        /// Only ten date slots follow, UsrDate1 through UsrDate10, unlike the 25 slots in each
        /// other block.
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
        /// Unlike its neighbours, this is a public field rather than a property and carries no
        /// [PdbSyncField]. Code that collects members by that attribute, or by reflecting over
        /// properties, does not pick it up.
        /// </summary>
        public CmnDatabaseExt.DbExtensions.DbLargeString LockInfo;
        /// <summary>
        /// Kept separate from DateModified and DateSynch; the class itself never sets or compares
        /// any of the three.
        /// </summary>
        [PdbSyncField]
        public DateTime? SynchWriteDate { get; set; }
        [PdbSyncField]
        public int? StatFlg { get; set; }
        /// <summary>
        /// Stored as a nullable byte, unlike bIsDel, which is a nullable int.
        /// </summary>
        [PdbSyncField]
        public byte? bLocked { get; set; }
        /// <summary>
        /// Column(TypeName = "XML") maps the string to an XML-typed column instead of the default
        /// string column type. No StringLength is given, so the class sets no length cap on it.
        /// </summary>
        [PdbSyncField]
        [Column(TypeName = "XML")]
        public string UsrXML { get; set; }
    }
}
