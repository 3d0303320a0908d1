/*
 * Maps one table schema's result, report-layout and contractor-account tables to Entity Framework
 * entity classes through data annotations. Each class names its table, marks its key, and tags its
 * columns with PdbSyncField. Some classes also carry a SyncTable attribute that ties them to a
 * PdbDataContext.TABLE_ID and, where given, to a parent row in the form column=Table.column.
 * Following those links, ResultsDeltaCompressed points to ResultsDelta, which points to
 * Results_Header, which points to Relay. Every non-key property is nullable. Large text and binary
 * payloads are public DbLargeString and DbLargeBinary fields, not properties.
 */
using System;
using System.Data.Entity;
using PdbLoginCommon;
using CmnDatabaseExt;
using System.ComponentModel.DataAnnotations.Schema;
using DbLargeString = CmnDatabaseExt.DbExtensions.DbLargeString;
using DbLargeBinary = CmnDatabaseExt.DbExtensions.DbLargeBinary;

namespace PdbDataModel.Entities.Schema177
{
    /// <summary>
    /// The last SyncTable argument reads as column=Table.column and pairs ResultsGUID here with
    /// Results_Header.ResultsGUID. The three null arguments are left unset, as they are on every
    /// SyncTable attribute in this file that gives a parent link.
    /// </summary>
    [Table("ResultsDelta")]
    [SyncTable(PdbDataContext.TABLE_ID.ResultsDelta, null, null, null, "ResultsGUID=Results_Header.ResultsGUID")]
    public class ResultsDelta
    {
        /// <summary>
        /// This is a single string key, and EF6 never generates string keys. The caller must fill
        /// DeltaGUID before the row is added.
        /// </summary>
        [System.ComponentModel.DataAnnotations.Key]
        [System.ComponentModel.DataAnnotations.StringLength(20)]
        [PdbSyncField()]
        public string DeltaGUID { get; set; }
        /// <summary>
        /// No navigation property or ForeignKey attribute ties this to Results_Header, so EF builds
        /// no relationship from this class. The pairing lives only in the SyncTable string.
        /// </summary>
        [System.ComponentModel.DataAnnotations.StringLength(20)]
        [PdbSyncField()]
        public string ResultsGUID { get; set; }
        /// <summary>
        /// This is a public field, not a property, and EF6 maps properties only. DeltaData is
        /// therefore outside the EF model, and it also lacks the PdbSyncField mark that the
        /// properties around it carry.
        /// </summary>
        public DbLargeString DeltaData;
        [PdbSyncField()]
        public DateTime? DeltaDate { get; set; }
        /// <summary>
        /// Most GUID columns in this file allow 20 characters, but this one allows 80. That is the
        /// same width as Tester and the Org columns.
        /// </summary>
        [System.ComponentModel.DataAnnotations.StringLength(80)]
        [PdbSyncField()]
        public string UserGUID { get; set; }
        [PdbSyncField()]
        public int? DataEntrySeconds { get; set; }
        /// <summary>
        /// SynchWriteDate also appears on ResultsDeltaCompressed, Results_Header and
        /// UserAccountContractor. Like every non-key column here it is nullable, so a row may leave
        /// it unset.
        /// </summary>
        [PdbSyncField()]
        public DateTime? SynchWriteDate { get; set; }
    }

    /// <summary>
    /// A compressed row reaches its header in two hops, through DeltaGUID to ResultsDelta and then
    /// through ResultsGUID to Results_Header. Because the key is the pair below, one delta can own
    /// several rows, one per TagName.
    /// </summary>
    [Table("ResultsDeltaCompressed")]
    [SyncTable(PdbDataContext.TABLE_ID.ResultsDeltaCompressed, null, null, null, "DeltaGUID=ResultsDelta.DeltaGUID")]
    public class ResultsDeltaCompressed
    {
        /// <summary>
        /// Column(Order = 0) here and Order = 1 on TagName fix the order of the composite key. EF6
        /// needs that order whenever several Key attributes are used, and lookups must pass values
        /// in it, e.g. Find(deltaGuid, tagName), not the reverse.
        /// </summary>
        [System.ComponentModel.DataAnnotations.Key]
        [System.ComponentModel.DataAnnotations.Schema.Column(Order = 0)]
        [System.ComponentModel.DataAnnotations.StringLength(20)]
        [PdbSyncField()]
        public string DeltaGUID { get; set; }
        [System.ComponentModel.DataAnnotations.Key]
        [System.ComponentModel.DataAnnotations.Schema.Column(Order = 1)]
        [System.ComponentModel.DataAnnotations.StringLength(80)]
        [PdbSyncField()]
        public string TagName { get; set; }
        /// <summary>
        /// Being a field, CompressedObj stays out of the EF model. ObjType and ObjCrc beside it are
        /// plain nullable ints, and this class attaches no rule to their values.
        /// </summary>
        public DbLargeBinary CompressedObj;
        [PdbSyncField()]
        public int? ObjType { get; set; }
        [PdbSyncField()]
        public int? ObjCrc { get; set; }
        [PdbSyncField()]
        public DateTime? SynchWriteDate { get; set; }
    }

    /// <summary>
    /// The only key is ResultsGUID, so there is at most one row per result header. Apart from that
    /// key, every member is a DbLargeBinary field, which leaves ResultsGUID as the table's only
    /// EF-mapped column. The seven field names match the binary fields of Results_Header.
    /// </summary>
    [Table("ResultsHdrBinary_HIST")]
    [SyncTable(PdbDataContext.TABLE_ID.ResultsHdrBinary_HIST, null, null, null, "ResultsGUID=Results_Header.ResultsGUID")]
    public class ResultsHdrBinary_HIST
    {
        [System.ComponentModel.DataAnnotations.Key]
        [System.ComponentModel.DataAnnotations.StringLength(20)]
        [PdbSyncField()]
        public string ResultsGUID { get; set; }
        public DbLargeBinary ResultDataObj;
        public DbLargeBinary SettingsDataObj;
        public DbLargeBinary GenDataObj;
        public DbLargeBinary NpDataObj;
        public DbLargeBinary NpManDataObj;
        public DbLargeBinary NpMdlDataObj;
        public DbLargeBinary TrendDataObj;
    }

    /// <summary>
    /// This table is keyed by the pair ColumnId, RecordNdx and has no GUID column. Its SyncTable
    /// attribute gives only the TABLE_ID, with no parent link. Results_String has the same key
    /// shape, holding a 255-character string where this holds a double.
    /// </summary>
    [Table("Results_FP")]
    [SyncTable(PdbDataContext.TABLE_ID.Results_FP)]
    public class Results_FP
    {
        /// <summary>
        /// DatabaseGenerated(None) on both key parts means the caller supplies both numbers. Adding
        /// a pair that is already present is rejected by the key rather than renumbered.
        /// </summary>
        [System.ComponentModel.DataAnnotations.Key]
        [System.ComponentModel.DataAnnotations.Schema.Column(Order = 0)]
        [System.ComponentModel.DataAnnotations.Schema.DatabaseGenerated(System.ComponentModel.DataAnnotations.Schema.DatabaseGeneratedOption.None)]
        [PdbSyncField()]
        public int ColumnId { get; set; }
        [System.ComponentModel.DataAnnotations.Key]
        [System.ComponentModel.DataAnnotations.Schema.Column(Order = 1)]
        [System.ComponentModel.DataAnnotations.Schema.DatabaseGenerated(System.ComponentModel.DataAnnotations.Schema.DatabaseGeneratedOption.None)]
        [PdbSyncField()]
        public int RecordNdx { get; set; }
        [PdbSyncField()]
        public double? FpValue { get; set; }
    }

    /// <summary>
    /// This is the parent that ResultsDelta, ResultsHdrBinary_HIST, Results_Print_Order and
    /// Results_Settings name in their SyncTable strings. Its own link string points on to the Relay
    /// table through RelayGUID.
    /// </summary>
    [Table("Results_Header")]
    [SyncTable(PdbDataContext.TABLE_ID.Results_Header, null, null, null, "RelayGUID=Relay.RelayGUID")]
    public class Results_Header
    {
        /// <summary>
        /// Child tables copy this 20-character value into their own ResultsGUID columns, so
        /// changing it on an existing row would leave their SyncTable pairings pointing at nothing.
        /// </summary>
        [System.ComponentModel.DataAnnotations.Key]
        [System.ComponentModel.DataAnnotations.StringLength(20)]
        [PdbSyncField()]
        public string ResultsGUID { get; set; }
        [System.ComponentModel.DataAnnotations.StringLength(20)]
        [PdbSyncField()]
        public string RelayGUID { get; set; }
        [PdbSyncField()]
        public DateTime? TestDate { get; set; }
        /// <summary>
        /// The fields from Comments through LockInfo are DbLargeString or DbLargeBinary fields, and
        /// EF6 does not map them. Only the get/set properties of this class become EF columns.
        /// </summary>
        public DbLargeString Comments;
        public DbLargeString Deficiencies;
        public DbLargeString Recommendations;
        public DbLargeString CorrectiveActions;
        public DbLargeBinary ResultDataObj;
        public DbLargeBinary SettingsDataObj;
        public DbLargeBinary GenDataObj;
        public DbLargeBinary NpDataObj;
        public DbLargeBinary NpManDataObj;
        public DbLargeBinary NpMdlDataObj;
        public DbLargeBinary TrendDataObj;
        public DbLargeString TrendTags;
        public DbLargeString EqUsed;
        public DbLargeString XmlData;
        public DbLargeString LockInfo;
        /// <summary>
        /// Date and time are held in two separate DateTime? columns, and this class does nothing to
        /// combine or keep them consistent.
        /// </summary>
        [PdbSyncField()]
        public DateTime? FormTestDate { get; set; }
        [PdbSyncField()]
        public DateTime? FormTestTime { get; set; }
        [System.ComponentModel.DataAnnotations.StringLength(80)]
        [PdbSyncField()]
        public string Tester { get; set; }
        [System.ComponentModel.DataAnnotations.StringLength(20)]
        [PdbSyncField()]
        public string JobGUID { get; set; }
        /// <summary>
        /// Stored beside the data as an integer check value. This class does not say how it is
        /// computed.
        /// </summary>
        [PdbSyncField()]
        public int? ValueCrc { get; set; }
        [System.ComponentModel.DataAnnotations.StringLength(80)]
        [PdbSyncField()]
        public string EquipmentLocation { get; set; }
        [PdbSyncField()]
        public int? NumOfPages { get; set; }
        [PdbSyncField()]
        public int? DataEntrySeconds { get; set; }
        [PdbSyncField()]
        public DateTime? DateCreated { get; set; }
        [System.ComponentModel.DataAnnotations.StringLength(80)]
        [PdbSyncField()]
        public string Org1 { get; set; }
        [System.ComponentModel.DataAnnotations.StringLength(80)]
        [PdbSyncField()]
        public string Org2 { get; set; }
        [System.ComponentModel.DataAnnotations.StringLength(80)]
        [PdbSyncField()]
        public string Org3 { get; set; }
        [System.ComponentModel.DataAnnotations.StringLength(80)]
        [PdbSyncField()]
        public string Org4 { get; set; }
        [System.ComponentModel.DataAnnotations.StringLength(80)]
        [PdbSyncField()]
        public string Org5 { get; set; }
        /// <summary>
        /// SerialNum has no StringLength, so neither EF validation nor this class limits its
        /// length. The same holds for PhoneNo, Email and CustomInfo1 to CustomInfo3 on
        /// UserAccountContractor.
        /// </summary>
        [PdbSyncField()]
        public String SerialNum { get; set; }
        [PdbSyncField()]
        public DateTime? DateSynch { get; set; }
        /// <summary>
        /// The b-prefixed columns differ in type: bIsDel is int?, while bComplete and bLocked are
        /// byte?. Assignments must use the matching type. UserAccountContractor repeats the same
        /// bIsDel and DeleteInfo pair with the same types and 62-character cap.
        /// </summary>
        [PdbSyncField()]
        public int? bIsDel { get; set; }
        [System.ComponentModel.DataAnnotations.StringLength(62)]
        [PdbSyncField()]
        public string DeleteInfo { get; set; }
        [PdbSyncField()]
        public byte? bComplete { get; set; }
        /// <summary>
        /// UserDate0 to 2, UserNum0 to 4 and UserStr0 to 9 are generic nullable columns. This class
        /// gives them no meaning, only types and, for the strings, an 80-character cap.
        /// </summary>
        [PdbSyncField()]
        public DateTime? UserDate0 { get; set; }
        [PdbSyncField()]
        public DateTime? UserDate1 { get; set; }
        [PdbSyncField()]
        public DateTime? UserDate2 { get; set; }
        [PdbSyncField()]
        public int? UserNum0 { get; set; }
        [PdbSyncField()]
        public int? UserNum1 { get; set; }
        [PdbSyncField()]
        public int? UserNum2 { get; set; }
        [PdbSyncField()]
        public int? UserNum3 { get; set; }
        [PdbSyncField()]
        public int? UserNum4 { get; set; }
        [System.ComponentModel.DataAnnotations.StringLength(80)]
        [PdbSyncField()]
        public string UserStr0 { get; set; }
        [System.ComponentModel.DataAnnotations.StringLength(80)]
        [PdbSyncField()]
        public string UserStr1 { get; set; }
        [System.ComponentModel.DataAnnotations.StringLength(80)]
        [PdbSyncField()]
        public string UserStr2 { get; set; }
        [System.ComponentModel.DataAnnotations.StringLength(80)]
        [PdbSyncField()]
        public string UserStr3 { get; set; }
        [System.ComponentModel.DataAnnotations.StringLength(80)]
        [PdbSyncField()]
        public string UserStr4 { get; set; }
        [System.ComponentModel.DataAnnotations.StringLength(80)]
        [PdbSyncField()]
        public string UserStr5 { get; set; }
        [System.ComponentModel.DataAnnotations.StringLength(80)]
        [PdbSyncField()]
        public string UserStr6 { get; set; }
        [System.ComponentModel.DataAnnotations.StringLength(80)]
        [PdbSyncField()]
        public string UserStr7 { get; set; }
        [System.ComponentModel.DataAnnotations.StringLength(80)]
        [PdbSyncField()]
        public string UserStr8 { get; set; }
        [System.ComponentModel.DataAnnotations.StringLength(80)]
        [PdbSyncField()]
        public string UserStr9 { get; set; }
        /// <summary>
        /// The RegionGuid and RegionDate pair also appears on UserAccountContractor, with the same
        /// 20-character cap on the GUID.
        /// </summary>
        [System.ComponentModel.DataAnnotations.StringLength(20)]
        [PdbSyncField()]
        public string RegionGuid { get; set; }
        [PdbSyncField()]
        public DateTime? RegionDate { get; set; }
        [System.ComponentModel.DataAnnotations.StringLength(20)]
        [PdbSyncField()]
        public string DeviceGuid { get; set; }
        [System.ComponentModel.DataAnnotations.StringLength(20)]
        [PdbSyncField()]
        public string ArchivedDeviceGuid { get; set; }
        [System.ComponentModel.DataAnnotations.StringLength(20)]
        [PdbSyncField()]
        public string LastModBy { get; set; }
        [System.ComponentModel.DataAnnotations.StringLength(20)]
        [PdbSyncField()]
        public string CreatorGuid { get; set; }
        [System.ComponentModel.DataAnnotations.StringLength(20)]
        [PdbSyncField()]
        public string WhoCompGuid { get; set; }
        [PdbSyncField()]
        public DateTime? LastRptDate { get; set; }
        /// <summary>
        /// EF6 checks StringLength when SaveChanges runs. A value longer than 6 characters here
        /// raises a DbEntityValidationException before any SQL is sent.
        /// </summary>
        [System.ComponentModel.DataAnnotations.StringLength(6)]
        [PdbSyncField()]
        public string AsFoundAsLeft { get; set; }
        [PdbSyncField()]
        public DateTime? SynchWriteDate { get; set; }
        [PdbSyncField()]
        public int? StatFlg { get; set; }
        [PdbSyncField()]
        public byte? bLocked { get; set; }
        [PdbSyncField()]
        public int? eReviewStatus { get; set; }
        [System.ComponentModel.DataAnnotations.StringLength(20)]
        [PdbSyncField()]
        public string TestStatusGUID { get; set; }
    }

    /// <summary>
    /// This class has no SyncTable attribute, although every one of its properties carries
    /// PdbSyncField, as they do in Results_Sequence and the Test_Report classes.
    /// </summary>
    [Table("Results_Info")]
    public class Results_Info
    {
        /// <summary>
        /// A single int key would become an identity column by EF6 convention.
        /// DatabaseGenerated(None) turns that off, so ColumnId must be assigned by the caller, and
        /// two new rows left at 0 collide.
        /// </summary>
        [System.ComponentModel.DataAnnotations.Key]
        [System.ComponentModel.DataAnnotations.Schema.DatabaseGenerated(System.ComponentModel.DataAnnotations.Schema.DatabaseGeneratedOption.None)]
        [PdbSyncField()]
        public int ColumnId { get; set; }
        [PdbSyncField()]
        public int? TestId { get; set; }
        [System.ComponentModel.DataAnnotations.StringLength(50)]
        [PdbSyncField()]
        public string Variable { get; set; }
        [PdbSyncField()]
        public int? DisplayOrder { get; set; }
        [System.ComponentModel.DataAnnotations.StringLength(50)]
        [PdbSyncField()]
        public string Units { get; set; }
        [PdbSyncField()]
        public int? DecimalPlaces { get; set; }
        [PdbSyncField()]
        public int? IncludeInReport { get; set; }
        [PdbSyncField()]
        public int? ValAlignment { get; set; }
        [PdbSyncField()]
        public int? Width { get; set; }
        [PdbSyncField()]
        public int? Spaces { get; set; }
    }

    /// <summary>
    /// ResultsGUID alone is the key, so a result header has at most one print-order row. A second
    /// row for the same header is rejected rather than appended.
    /// </summary>
    [Table("Results_Print_Order")]
    [SyncTable(PdbDataContext.TABLE_ID.Results_Print_Order, null, null, null, "ResultsGUID=Results_Header.ResultsGUID")]
    public class Results_Print_Order
    {
        [System.ComponentModel.DataAnnotations.Key]
        [System.ComponentModel.DataAnnotations.StringLength(20)]
        [PdbSyncField()]
        public string ResultsGUID { get; set; }
        [PdbSyncField()]
        public int? OrderNum { get; set; }
        [PdbSyncField()]
        public int? Weight { get; set; }
        [PdbSyncField()]
        public byte? bSupress { get; set; }
        [System.ComponentModel.DataAnnotations.StringLength(10)]
        [PdbSyncField()]
        public string Prefix { get; set; }
        [PdbSyncField()]
        public int? SkipAfter { get; set; }
        [PdbSyncField()]
        public int? PageNum { get; set; }
        [PdbSyncField()]
        public int? PrefixPageCount { get; set; }
    }

    /// <summary>
    /// TestId is the key and is supplied by the caller. ResultsGUID is an ordinary column here, so
    /// many sequence rows may name the same result.
    /// </summary>
    [Table("Results_Sequence")]
    public class Results_Sequence
    {
        [System.ComponentModel.DataAnnotations.Key]
        [System.ComponentModel.DataAnnotations.Schema.DatabaseGenerated(System.ComponentModel.DataAnnotations.Schema.DatabaseGeneratedOption.None)]
        [PdbSyncField()]
        public int TestId { get; set; }
        [System.ComponentModel.DataAnnotations.StringLength(20)]
        [PdbSyncField()]
        public string ResultsGUID { get; set; }
        [PdbSyncField()]
        public int? TestSeqNum { get; set; }
        [PdbSyncField()]
        public int? TestNumberId { get; set; }
        [System.ComponentModel.DataAnnotations.StringLength(30)]
        [PdbSyncField()]
        public string GroupName { get; set; }
        [System.ComponentModel.DataAnnotations.StringLength(100)]
        [PdbSyncField()]
        public string TestName { get; set; }
        [PdbSyncField()]
        public int? DisplayOrder { get; set; }
        [PdbSyncField()]
        public int? UnitsOnTop { get; set; }
        [System.ComponentModel.DataAnnotations.StringLength(80)]
        [PdbSyncField()]
        public string Notes { get; set; }
        [PdbSyncField()]
        public int? DisplayLabels { get; set; }
    }

    /// <summary>
    /// The three-part key allows one row per SettingName within each GroupName of a result. Key
    /// lookups must pass the values in Column order: ResultsGUID, GroupName, SettingName.
    /// </summary>
    [Table("Results_Settings")]
    [SyncTable(PdbDataContext.TABLE_ID.Results_Settings, null, null, null, "ResultsGUID=Results_Header.ResultsGUID")]
    public class Results_Settings
    {
        /// <summary>
        /// Changing this part of the key cap would also need to match Results_Header.ResultsGUID,
        /// which the SyncTable string pairs it with and which is capped at 20 characters too.
        /// </summary>
        [System.ComponentModel.DataAnnotations.Key]
        [System.ComponentModel.DataAnnotations.Schema.Column(Order = 0)]
        [System.ComponentModel.DataAnnotations.StringLength(20)]
        [PdbSyncField()]
        public string ResultsGUID { get; set; }
        [System.ComponentModel.DataAnnotations.Key]
        [System.ComponentModel.DataAnnotations.Schema.Column(Order = 1)]
        [System.ComponentModel.DataAnnotations.StringLength(50)]
        [PdbSyncField()]
        public string GroupName { get; set; }
        [System.ComponentModel.DataAnnotations.Key]
        [System.ComponentModel.DataAnnotations.Schema.Column(Order = 2)]
        [System.ComponentModel.DataAnnotations.StringLength(50)]
        [PdbSyncField()]
        public string SettingName { get; set; }
        /// <summary>
        /// The display-order columns sort groups and the settings inside them independently; both
        /// are nullable, so rows without an order can exist.
        /// </summary>
        [PdbSyncField()]
        public int? GroupDisplayOrder { get; set; }
        [PdbSyncField()]
        public int? SettingDisplayOrder { get; set; }
        [System.ComponentModel.DataAnnotations.StringLength(80)]
        [PdbSyncField()]
        public string StringValue { get; set; }
        [System.ComponentModel.DataAnnotations.StringLength(255)]
        [PdbSyncField()]
        public string Comments { get; set; }
        [PdbSyncField()]
        public int? bInitialized { get; set; }
    }

    /// <summary>
    /// This table shares the ColumnId, RecordNdx key shape of Results_FP. Its SyncTable attribute
    /// likewise gives no parent link.
    /// </summary>
    [Table("Results_String")]
    [SyncTable(PdbDataContext.TABLE_ID.Results_String)]
    public class Results_String
    {
        /// <summary>
        /// Neither key part is generated, so the caller supplies both integers.
        /// </summary>
        [System.ComponentModel.DataAnnotations.Key]
        [System.ComponentModel.DataAnnotations.Schema.Column(Order = 0)]
        [System.ComponentModel.DataAnnotations.Schema.DatabaseGenerated(System.ComponentModel.DataAnnotations.Schema.DatabaseGeneratedOption.None)]
        [PdbSyncField()]
        public int ColumnId { get; set; }
        [System.ComponentModel.DataAnnotations.Key]
        [System.ComponentModel.DataAnnotations.Schema.Column(Order = 1)]
        [System.ComponentModel.DataAnnotations.Schema.DatabaseGenerated(System.ComponentModel.DataAnnotations.Schema.DatabaseGeneratedOption.None)]
        [PdbSyncField()]
        public int RecordNdx { get; set; }
        [System.ComponentModel.DataAnnotations.StringLength(255)]
        [PdbSyncField()]
        public string StringValue { get; set; }
    }

    /// <summary>
    /// TestProcId is the caller-supplied key that Test_Report_Control rows carry in their own
    /// TestProcId column.
    /// </summary>
    [Table("Test_Report")]
    public class Test_Report
    {
        [System.ComponentModel.DataAnnotations.Key]
        [System.ComponentModel.DataAnnotations.Schema.DatabaseGenerated(System.ComponentModel.DataAnnotations.Schema.DatabaseGeneratedOption.None)]
        [PdbSyncField()]
        public int TestProcId { get; set; }
        [System.ComponentModel.DataAnnotations.StringLength(20)]
        [PdbSyncField()]
        public string DeviceGUID { get; set; }
        /// <summary>
        /// DisplayOrder is an 80-character string here, but an int? in Results_Info and
        /// Results_Sequence. Ordering on it sorts as text, e.g. "10" before "9".
        /// </summary>
        [System.ComponentModel.DataAnnotations.StringLength(80)]
        [PdbSyncField()]
        public string DisplayOrder { get; set; }
        [System.ComponentModel.DataAnnotations.StringLength(80)]
        [PdbSyncField()]
        public string TestName { get; set; }
        [System.ComponentModel.DataAnnotations.StringLength(80)]
        [PdbSyncField()]
        public string TestComments { get; set; }
    }

    /// <summary>
    /// Attributes belong to a control through ControlId. Nothing in this class enforces that
    /// link as a foreign key.
    /// </summary>
    [Table("Test_Report_Attrib")]
    public class Test_Report_Attrib
    {
        /// <summary>
        /// The caller assigns ID, since DatabaseGenerated(None) turns off identity generation.
        /// </summary>
        [System.ComponentModel.DataAnnotations.Key]
        [System.ComponentModel.DataAnnotations.Schema.DatabaseGenerated(System.ComponentModel.DataAnnotations.Schema.DatabaseGeneratedOption.None)]
        [PdbSyncField()]
        public int ID { get; set; }
        /// <summary>
        /// Being nullable, ControlId lets an attribute row be stored with no control at all.
        /// </summary>
        [PdbSyncField()]
        public int? ControlId { get; set; }
        [System.ComponentModel.DataAnnotations.StringLength(80)]
        [PdbSyncField()]
        public string Name { get; set; }
        [System.ComponentModel.DataAnnotations.StringLength(80)]
        [PdbSyncField()]
        public string AttribValue { get; set; }
    }

    /// <summary>
    /// This class sits between Test_Report and its attribute and link rows. TestProcId has the same
    /// name and type as Test_Report's key, and ControlId is the value Test_Report_Attrib and
    /// Test_Report_Link carry.
    /// </summary>
    [Table("Test_Report_Control")]
    public class Test_Report_Control
    {
        /// <summary>
        /// The caller assigns ControlId, which attribute and link rows then copy.
        /// </summary>
        [System.ComponentModel.DataAnnotations.Key]
        [System.ComponentModel.DataAnnotations.Schema.DatabaseGenerated(System.ComponentModel.DataAnnotations.Schema.DatabaseGeneratedOption.None)]
        [PdbSyncField()]
        public int ControlId { get; set; }
        [PdbSyncField()]
        public int? TestProcId { get; set; }
        [System.ComponentModel.DataAnnotations.StringLength(80)]
        [PdbSyncField()]
        public string Name { get; set; }
        [System.ComponentModel.DataAnnotations.StringLength(80)]
        [PdbSyncField()]
        public string Comment { get; set; }
        [PdbSyncField()]
        public int? HasLinks { get; set; }
    }

    /// <summary>
    /// Like the attribute table, links refer to a control only through a nullable ControlId, with
    /// no relationship declared in this class.
    /// </summary>
    [Table("Test_Report_Link")]
    public class Test_Report_Link
    {
        /// <summary>
        /// ID is assigned by the caller, not by the database.
        /// </summary>
        [System.ComponentModel.DataAnnotations.Key]
        [System.ComponentModel.DataAnnotations.Schema.DatabaseGenerated(System.ComponentModel.DataAnnotations.Schema.DatabaseGeneratedOption.None)]
        [PdbSyncField()]
        public int ID { get; set; }
        [PdbSyncField()]
        public int? ControlId { get; set; }
        [System.ComponentModel.DataAnnotations.StringLength(80)]
        [PdbSyncField()]
        public string Direction { get; set; }
        [System.ComponentModel.DataAnnotations.StringLength(80)]
        [PdbSyncField()]
        public string ControlName { get; set; }
        [System.ComponentModel.DataAnnotations.StringLength(80)]
        [PdbSyncField()]
        public string SourceBar { get; set; }
        [System.ComponentModel.DataAnnotations.StringLength(80)]
        [PdbSyncField()]
        public string TargetBar { get; set; }
    }

    /// <summary>
    /// The SyncTable attribute gives only the TABLE_ID, so this table has no parent row. Its key is
    /// the 20-character UserGUID.
    /// </summary>
    [Table("UserAccountContractor")]
    [SyncTable(PdbDataContext.TABLE_ID.UserAccountContractor)]
    public class UserAccountContractor
    {
        [System.ComponentModel.DataAnnotations.Key]
        [System.ComponentModel.DataAnnotations.StringLength(20)]
        [PdbSyncField()]
        public string UserGUID { get; set; }
        [System.ComponentModel.DataAnnotations.StringLength(80)]
        [PdbSyncField()]
        public string UserName { get; set; }
        [System.ComponentModel.DataAnnotations.StringLength(160)]
        [PdbSyncField()]
        public string FullName { get; set; }
        [System.ComponentModel.DataAnnotations.StringLength(160)]
        [PdbSyncField()]
        public string Description { get; set; }
        /// <summary>
        /// Passwrd and PrevPasswrd1 to PrevPasswrd4 share the same 120-character cap, and EF6
        /// validation rejects longer values on SaveChanges.
        /// </summary>
        [System.ComponentModel.DataAnnotations.StringLength(120)]
        [PdbSyncField()]
        public string Passwrd { get; set; }
        [PdbSyncField()]
        public int? Privilege { get; set; }
        [PdbSyncField()]
        public int? bUserMustChange { get; set; }
        [PdbSyncField()]
        public int? bUserCannotChange { get; set; }
        [PdbSyncField()]
        public int? bAccountDisabled { get; set; }
        [PdbSyncField()]
        public DateTime? DateModified { get; set; }
        [PdbSyncField()]
        public DateTime? DateCreated { get; set; }
        [PdbSyncField()]
        public int? bIsDel { get; set; }
        [System.ComponentModel.DataAnnotations.StringLength(62)]
        [PdbSyncField()]
        public string DeleteInfo { get; set; }
        [System.ComponentModel.DataAnnotations.StringLength(20)]
        [PdbSyncField()]
        public string RegionGuid { get; set; }
        [PdbSyncField()]
        public DateTime? RegionDate { get; set; }
        /// <summary>
        /// PhoneNo, Email and the CustomInfo columns carry no StringLength, so no length is
        /// enforced by this class.
        /// </summary>
        [PdbSyncField()]
        public string PhoneNo { get; set; }
        [PdbSyncField()]
        public string Email { get; set; }
        [PdbSyncField()]
        public string CustomInfo1 { get; set; }
        [PdbSyncField()]
        public string CustomInfo2 { get; set; }
        [PdbSyncField()]
        public string CustomInfo3 { get; set; }
        [System.ComponentModel.DataAnnotations.StringLength(20)]
        [PdbSyncField()]
        public string LastModBy { get; set; }
        [System.ComponentModel.DataAnnotations.StringLength(20)]
        [PdbSyncField()]
        public string CreatorGuid { get; set; }
        [PdbSyncField()]
        public DateTime? PswdChngDate { get; set; }
        /// <summary>
        /// LockInfo is a DbLargeString field, as on Results_Header, so EF does not map it as a
        /// column of this entity.
        /// </summary>
        public DbLargeString LockInfo;
        [System.ComponentModel.DataAnnotations.StringLength(120)]
        [PdbSyncField()]
        public string PrevPasswrd1 { get; set; }
        [System.ComponentModel.DataAnnotations.StringLength(120)]
        [PdbSyncField()]
        public string PrevPasswrd2 { get; set; }
        [System.ComponentModel.DataAnnotations.StringLength(120)]
        [PdbSyncField()]
        public string PrevPasswrd3 { get; set; }
        [System.ComponentModel.DataAnnotations.StringLength(120)]
        [PdbSyncField()]
        public string PrevPasswrd4 { get; set; }
        [PdbSyncField()]
        public int? FeatureMask { get; set; }
        /// <summary>
        /// AdSid allows 200 characters, wider than any other column on this class.
        /// </summary>
        [System.ComponentModel.DataAnnotations.StringLength(200)]
        [PdbSyncField()]
        public string AdSid { get; set; }
        [PdbSyncField()]
        public DateTime? SynchWriteDate { get; set; }
        /// <summary>
        /// StatFlg and bLocked repeat the names and types used on Results_Header: int? and byte?.
        /// </summary>
        [PdbSyncField()]
        public int? StatFlg { get; set; }
        [PdbSyncField()]
        public byte? bLocked { get; set; }
    }
}
