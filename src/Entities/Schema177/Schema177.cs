/*
 * Defines Entity Framework 6 code-first entities for the Schema177 tables, one class per table,
 * with the table named through [Table]. Keys, composite key order and maximum string lengths come
 * from data annotations. Most classes also carry the project's SyncTable attribute, and their
 * scalar properties are marked PdbSyncField. The classes hold only data and have no behavior.
 * Large text and binary values are declared as public fields of type DbLargeString or
 * DbLargeBinary; EF6 conventions map only properties, so these values sit outside the columns EF
 * reads and writes.
 */
using System;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using System.Data.Common;
using System.Data.Entity;
using static CmnDatabaseExt.DbExtensions;
using Newtonsoft.Json.Linq;

namespace PdbDataModel.Entities.Schema177 {
    /// <summary>
    /// The key is the pair RelayGUID and Name, so each RelayGUID can hold a given Name only once.
    /// The last SyncTable argument pairs this table's RelayGUID with Relay.RelayGUID.
    /// </summary>
    [Table("AssetAttribute")]
    [SyncTable(PdbDataContext.TABLE_ID.AssetAttribute, null, null, null, "RelayGUID=Relay.RelayGUID")]
    public class AssetAttribute {
        /// <summary>
        /// EF6 needs Column Order on every part of a composite key to know the key's order, and
        /// model building fails without it. Order 0 here and order 1 on Name make the key
        /// (RelayGUID, Name).
        /// </summary>
        [Key]
        [Column(Order = 0)]
        [StringLength(20)]
        [PdbSyncField]
        public string RelayGUID { get; set; }

        [Key]
        [Column(Order = 1)]
        [StringLength(100)]
        [PdbSyncField]
        public string Name { get; set; }

        /// <summary>
        /// StrVal and FpVal are both nullable, so a row may carry a string value, a number, both or
        /// neither; this class does not choose between them.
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

    /// <summary>
    /// Curves has a single string key, and its SyncTable call names no parent link, unlike the
    /// tables tied to Relay or Results_Header.
    /// </summary>
    [Table("Curves")]
    [SyncTable(PdbDataContext.TABLE_ID.Curves, null, null, null, null)]
    public class Curves {
        /// <summary>
        /// StringLength on a key sets the column width. EF validation rejects a longer CurveGuid on
        /// save rather than storing it.
        /// </summary>
        [Key]
        [StringLength(20)]
        [PdbSyncField]
        public string CurveGuid { get; set; }

        [PdbSyncField]
        public DateTime? DateModified { get; set; }

        [PdbSyncField]
        public DateTime? DateSynch { get; set; }

        [StringLength(50)]
        [PdbSyncField]
        public string CurveType { get; set; }

        [StringLength(50)]
        [PdbSyncField]
        public string Manufacturer { get; set; }

        [StringLength(100)]
        [PdbSyncField]
        public string Model { get; set; }

        [StringLength(50)]
        [PdbSyncField]
        public string CurveName { get; set; }

        [PdbSyncField]
        public Int32? ScaleType { get; set; }

        [StringLength(80)]
        [PdbSyncField]
        public string ResetEquation { get; set; }

        [StringLength(80)]
        [PdbSyncField]
        public string Notes { get; set; }

        [PdbSyncField]
        public Int32? bIsDel { get; set; }

        [StringLength(62)]
        [PdbSyncField]
        public string DeleteInfo { get; set; }

        [StringLength(50)]
        [PdbSyncField]
        public string Family { get; set; }

        [StringLength(50)]
        [PdbSyncField]
        public string TripUnit { get; set; }

        [PdbSyncField]
        public DateTime? SynchWriteDate { get; set; }

        [PdbSyncField]
        public int? StatFlg { get; set; }

        [PdbSyncField]
        public byte? bLocked { get; set; }

        /// <summary>
        /// These are fields rather than properties and carry no PdbSyncField. EF6 does not map
        /// fields, so these three values are not loaded or saved by EF with the rest of the row.
        /// </summary>
        public DbLargeBinary CurveDataBin;
        public DbLargeString LockInfo;
        public DbLargeString XmlData;
    }

    /// <summary>
    /// DeltaComment, DeltaCorrAct, DeltaDeficiency and DeltaRecommend share one shape. Each has a
    /// TxtGUID key, a ResultsGUID that SyncTable pairs with Results_Header.ResultsGUID, a
    /// DeltaDate, a SynchWriteDate and an unmapped Txt field.
    /// </summary>
    [Table("DeltaComment")]
    [SyncTable(PdbDataContext.TABLE_ID.DeltaComment, null, null, null, "ResultsGUID=Results_Header.ResultsGUID")]
    public class DeltaComment {
        [Key]
        [StringLength(20)]
        [PdbSyncField]
        public string TxtGUID { get; set; }

        /// <summary>
        /// ResultsGUID is not part of the key, so several rows here can point to the same results
        /// header.
        /// </summary>
        [StringLength(20)]
        [PdbSyncField]
        public string ResultsGUID { get; set; }

        [PdbSyncField]
        public DateTime? DeltaDate { get; set; }

        [PdbSyncField]
        public DateTime? SynchWriteDate { get; set; }

        /// <summary>
        /// Txt is a field, so EF6 leaves it out of the mapped columns for this table.
        /// </summary>
        public DbLargeString Txt;
    }

    /// <summary>
    /// Same shape as DeltaComment; only the table name and TABLE_ID differ.
    /// </summary>
    [Table("DeltaCorrAct")]
    [SyncTable(PdbDataContext.TABLE_ID.DeltaCorrAct, null, null, null, "ResultsGUID=Results_Header.ResultsGUID")]
    public class DeltaCorrAct {
        [Key]
        [StringLength(20)]
        [PdbSyncField]
        public string TxtGUID { get; set; }

        [StringLength(20)]
        [PdbSyncField]
        public string ResultsGUID { get; set; }

        [PdbSyncField]
        public DateTime? DeltaDate { get; set; }

        [PdbSyncField]
        public DateTime? SynchWriteDate { get; set; }

        public DbLargeString Txt;
    }

    /// <summary>
    /// Same shape as DeltaComment; only the table name and TABLE_ID differ.
    /// </summary>
    [Table("DeltaDeficiency")]
    [SyncTable(PdbDataContext.TABLE_ID.DeltaDeficiency, null, null, null, "ResultsGUID=Results_Header.ResultsGUID")]
    public class DeltaDeficiency {
        [Key]
        [StringLength(20)]
        [PdbSyncField]
        public string TxtGUID { get; set; }

        [StringLength(20)]
        [PdbSyncField]
        public string ResultsGUID { get; set; }

        [PdbSyncField]
        public DateTime? DeltaDate { get; set; }

        [PdbSyncField]
        public DateTime? SynchWriteDate { get; set; }

        public DbLargeString Txt;
    }

    /// <summary>
    /// Same shape as DeltaComment; only the table name and TABLE_ID differ.
    /// </summary>
    [Table("DeltaRecommend")]
    [SyncTable(PdbDataContext.TABLE_ID.DeltaRecommend, null, null, null, "ResultsGUID=Results_Header.ResultsGUID")]
    public class DeltaRecommend {
        [Key]
        [StringLength(20)]
        [PdbSyncField]
        public string TxtGUID { get; set; }

        [StringLength(20)]
        [PdbSyncField]
        public string ResultsGUID { get; set; }

        [PdbSyncField]
        public DateTime? DeltaDate { get; set; }

        [PdbSyncField]
        public DateTime? SynchWriteDate { get; set; }

        public DbLargeString Txt;
    }

    /// <summary>
    /// The three-part key allows one row for each combination of ItemId, HelpType and HelpLanguage,
    /// in that key order.
    /// </summary>
    [Table("DeviceHelp")]
    [SyncTable(PdbDataContext.TABLE_ID.DeviceHelp, null, null, null, null)]
    public class DeviceHelp {
        [Key]
        [Column(Order = 0)]
        [StringLength(75)]
        [PdbSyncField]
        public string ItemId { get; set; }

        /// <summary>
        /// DatabaseGenerated None makes the application supply HelpType. As a non-nullable byte it
        /// always has a value from 0 to 255 and is always written.
        /// </summary>
        [Key]
        [Column(Order = 1)]
        [DatabaseGenerated(DatabaseGeneratedOption.None)]
        [PdbSyncField]
        public byte HelpType { get; set; }

        [Key]
        [Column(Order = 2)]
        [StringLength(30)]
        [PdbSyncField]
        public string HelpLanguage { get; set; }

        [PdbSyncField]
        public DateTime? DateModified { get; set; }

        [PdbSyncField]
        public Int32? Width { get; set; }

        [PdbSyncField]
        public Int32? Height { get; set; }

        [PdbSyncField]
        public DateTime? SynchWriteDate { get; set; }

        [PdbSyncField]
        public int? StatFlg { get; set; }

        [PdbSyncField]
        public byte? bLocked { get; set; }

        [PdbSyncField]
        public DateTime? DateSynch { get; set; }

        [StringLength(75)]
        [PdbSyncField]
        public string HelpDesc { get; set; }

        /// <summary>
        /// HelpText is binary while LockInfo is text; both are unmapped fields, like the large
        /// values on Curves.
        /// </summary>
        public DbLargeBinary HelpText;
        public DbLargeString LockInfo;
    }

    /// <summary>
    /// Device_Type has the widest column set in this namespace. Its seven trailing DbLargeString
    /// and DbLargeBinary fields stay outside the EF mapping.
    /// </summary>
    [Table("Device_Type")]
    [SyncTable(PdbDataContext.TABLE_ID.Device_Type, null, null, null, null)]
    public class Device_Type {
        [Key]
        [StringLength(20)]
        [PdbSyncField]
        public string DeviceGUID { get; set; }

        [StringLength(75)]
        [PdbSyncField]
        public string DeviceName { get; set; }

        [StringLength(40)]
        [PdbSyncField]
        public string Manufacturer { get; set; }

        [StringLength(60)]
        [PdbSyncField]
        public string IEEEDevice { get; set; }

        [StringLength(50)]
        [PdbSyncField]
        public string RptFilename { get; set; }

        [StringLength(50)]
        [PdbSyncField]
        public string DeviceLink { get; set; }

        [PdbSyncField]
        public Int32? bUseCustomRpt { get; set; }

        [StringLength(40)]
        [PdbSyncField]
        public string Family { get; set; }

        [PdbSyncField]
        public DateTime? DateModified { get; set; }

        [PdbSyncField]
        public DateTime? DateCreated { get; set; }

        [PdbSyncField]
        public Int32? NameplateCrc { get; set; }

        [PdbSyncField]
        public DateTime? DateSynch { get; set; }

        [PdbSyncField]
        public Int32? bIsDel { get; set; }

        [StringLength(62)]
        [PdbSyncField]
        public string DeleteInfo { get; set; }

        [PdbSyncField]
        public byte? bIsRetired { get; set; }

        [PdbSyncField]
        public Int32? MaintPeriod { get; set; }

        [PdbSyncField]
        public byte? bOptimaForm { get; set; }

        [PdbSyncField]
        public byte? bSuggestUpdate { get; set; }

        [PdbSyncField]
        public Int32? FormNumber { get; set; }

        [StringLength(20)]
        [PdbSyncField]
        public string LastModBy { get; set; }

        [StringLength(20)]
        [PdbSyncField]
        public string CreatorGuid { get; set; }

        [PdbSyncField]
        public int? PreferenceLevel { get; set; }

        [StringLength(20)]
        [PdbSyncField]
        public string ReplaceWith { get; set; }

        [PdbSyncField]
        public DateTime? SynchWriteDate { get; set; }

        [PdbSyncField]
        public int? StatFlg { get; set; }

        [PdbSyncField]
        public byte? bLocked { get; set; }

        [PdbSyncField]
        public Int32? eFormType { get; set; }

        [StringLength(40)]
        [PdbSyncField]
        public string InstFamily { get; set; }

        [PdbSyncField]
        public Int32? eInstFormType { get; set; }

        public DbLargeString Notes;
        public DbLargeBinary TemplateDefinition;
        public DbLargeString TemplatesUsed;
        public DbLargeString RevisionHistory;
        public DbLargeBinary ScopeOfWork;
        public DbLargeString ExternalTemplates;
        public DbLargeString LockInfo;
    }

    /// <summary>
    /// The key is DeviceGUID alone, so each device GUID has at most one print-order row, and
    /// therefore one DevOrder and one eRptType.
    /// </summary>
    [Table("Device_Type_Print_Order")]
    [SyncTable(PdbDataContext.TABLE_ID.Device_Type_Print_Order, null, null, null, null)]
    public class Device_Type_Print_Order {

        [Key]
        [StringLength(20)]
        [PdbSyncField]
        public string DeviceGUID { get; set; }

        [PdbSyncField]
        public Int32? DevOrder { get; set; }

        [PdbSyncField]
        public Int32? eRptType { get; set; }

        [PdbSyncField]
        public DateTime? DateModified { get; set; }

        [PdbSyncField]
        public DateTime? SynchWriteDate { get; set; }

    }

    /// <summary>
    /// This is the only class here without SyncTable, although its properties still carry
    /// PdbSyncField.
    /// </summary>
    [Table("Device_Type_Settings")]
    public class Device_Type_Settings {
        /// <summary>
        /// EF6 would by convention make a single int key a database identity. DatabaseGenerated
        /// None turns that off, so the application must assign a unique IdentityId before insert.
        /// </summary>
        [Key]
        [PdbSyncField]
        [DatabaseGenerated(DatabaseGeneratedOption.None)]
        public int IdentityId { get; set; }

        /// <summary>
        /// DeviceGUID is not part of the key, so one device GUID can appear in many settings rows.
        /// </summary>
        [StringLength(20)]
        [PdbSyncField]
        public string DeviceGUID { get; set; }

        [StringLength(40)]
        [PdbSyncField]
        public string GroupName { get; set; }

        [StringLength(40)]
        [PdbSyncField]
        public string SettingName { get; set; }

        [StringLength(255)]
        [PdbSyncField]
        public string Comments { get; set; }

        [StringLength(255)]
        [PdbSyncField]
        public string EnumStrings { get; set; }

        [StringLength(50)]
        [PdbSyncField]
        public string TypeOfData { get; set; }

        [PdbSyncField]
        public Int32? GroupOrder { get; set; }

        [PdbSyncField]
        public Int32? SettingOrder { get; set; }

        [PdbSyncField]
        public double? MinValue { get; set; }

        [PdbSyncField]
        public double? MaxValue { get; set; }

    }

    /// <summary>
    /// AuditGUID has the same 20-character width as the CreateAuditGUID, DeleteAuditGUID and
    /// ModifyAuditGUID columns in the folder tables below.
    /// </summary>
    [Table("FolderAudit")]
    [SyncTable(PdbDataContext.TABLE_ID.FolderAudit, null, null, null, null)]
    public class FolderAudit {
        [Key]
        [StringLength(20)]
        [PdbSyncField]
        public string AuditGUID { get; set; }

        [PdbSyncField]
        public Int32? Operation { get; set; }

        [PdbSyncField]
        public DateTime? OpDate { get; set; }

        [StringLength(62)]
        [PdbSyncField]
        public string Info { get; set; }

        [PdbSyncField]
        public Int32? bIsDel { get; set; }

        [PdbSyncField]
        public DateTime? SynchWriteDate { get; set; }
    }

    /// <summary>
    /// The key is the ordered pair (AncestorGUID, DescendantGUID), so each pair appears only once.
    /// The nullable bIsDel and Length columns belong to that pair.
    /// </summary>
    [Table("FolderHierarchy")]
    [SyncTable(PdbDataContext.TABLE_ID.FolderHierarchy, null, null, null, null)]
    public class FolderHierarchy {
        [Key]
        [Column(Order = 0)]
        [StringLength(20)]
        [PdbSyncField]
        public string AncestorGUID { get; set; }

        [Key]
        [Column(Order = 1)]
        [StringLength(20)]
        [PdbSyncField]
        public string DescendantGUID { get; set; }

        [PdbSyncField]
        public Int32? bIsDel { get; set; }

        [PdbSyncField]
        public Int32? Length { get; set; }

        /// <summary>
        /// Both audit GUID columns are nullable strings with no navigation property, so EF does not
        /// enforce a link to FolderAudit.
        /// </summary>
        [StringLength(20)]
        [PdbSyncField]
        public string CreateAuditGUID { get; set; }

        [StringLength(20)]
        [PdbSyncField]
        public string DeleteAuditGUID { get; set; }
    }

    /// <summary>
    /// FolderOrg has one row per FolderGUID. RegionGUID and ModifyAuditGUID are plain string
    /// columns with no navigation property.
    /// </summary>
    [Table("FolderOrg")]
    [SyncTable(PdbDataContext.TABLE_ID.FolderOrg, null, null, null, null)]
    public class FolderOrg {
        [Key]
        [StringLength(20)]
        [PdbSyncField]
        public string FolderGUID { get; set; }

        [StringLength(80)]
        [PdbSyncField]
        public string Name { get; set; }

        [StringLength(20)]
        [PdbSyncField]
        public string RegionGUID { get; set; }

        [PdbSyncField]
        public Int32? OrderWeight { get; set; }

        [StringLength(20)]
        [PdbSyncField]
        public string ModifyAuditGUID { get; set; }
    }
}
