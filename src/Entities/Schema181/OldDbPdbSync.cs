/*
 * Declares entity classes for five tables: a job table, a relay table, an archive table for each,
 * and a table of named values attached to results. Each class maps to its table through [Table]
 * and is registered through [SyncTable], whose first argument is a PdbDataContext.TABLE_ID value
 * and whose other arguments hold a region column name, a condition on a column written in braces,
 * or an equality linking the table to a parent table. Every property carries [PdbSyncField] and
 * most carry a [StringLength] cap. The public DbLargeString fields carry neither attribute. The
 * archive classes repeat their parent's columns and add a timestamp to the key, so one parent key
 * can appear in many archive rows. The classes hold data only and declare no methods.
 */
namespace PdbDataModel.Entities.Schema181
{
    using System;
    using System.ComponentModel.DataAnnotations;
    using System.ComponentModel.DataAnnotations.Schema;
    using static CmnDatabaseExt.DbExtensions;

    /// <summary>
    /// PdbJob passes RegionGuid as the second argument and a condition on {JobGUID} as the fourth,
    /// and leaves the third and fifth null. Unlike the archive and attribute tables, it names no
    /// parent table to link to.
    /// </summary>
    [Table("PdbJob")]
    [SyncTable(PdbDataContext.TABLE_ID.PdbJob, "RegionGuid", null, "({JobGUID} = N'PowerDB_HIST_JOB')", null)]
    public class PdbJob
    {
        /// <summary>
        /// These five large-text values are public fields, not properties, and have no
        /// [PdbSyncField] or [StringLength]. Reflection that asks only for properties, such as
        /// Type.GetProperties, will not return them, so they must be read as fields.
        /// </summary>
        public DbLargeString? Description;
        public DbLargeString? Info9;
        public DbLargeString? Info10;
        public DbLargeString? ArchiveLocation;
        public DbLargeString? LockInfo;

        /// <summary>
        /// This is a single-column primary key of at most 20 characters. PdbJobArchive refers back
        /// to it through its JobGUID=PdbJob.JobGUID link, so changing its length or type means
        /// changing the archive key to match.
        /// </summary>
        [Key]
        [StringLength(20)]
        [PdbSyncField]
        public string? JobGUID { get; set; }

        [StringLength(80)]
        [PdbSyncField]
        public string? JobNumber { get; set; }

        [StringLength(20)]
        [PdbSyncField]
        public string? MgrUserGUID { get; set; }

        [StringLength(20)]
        [PdbSyncField]
        public string? CreatorUserGUID { get; set; }

        [PdbSyncField]
        public DateTime? DateCreated { get; set; }

        /// <summary>
        /// It is nullable here, but PdbJobArchive declares the same column as a non-nullable key
        /// part, so every archived row holds a concrete value in it.
        /// </summary>
        [PdbSyncField]
        public DateTime? DateModified { get; set; }

        [PdbSyncField]
        public DateTime? DateRetrieved { get; set; }

        [PdbSyncField]
        public int? TempCorrection { get; set; }

        [StringLength(20)]
        [PdbSyncField]
        public string? CustCompanyGUID { get; set; }

        [StringLength(20)]
        [PdbSyncField]
        public string? CustAddrGUID { get; set; }

        [StringLength(20)]
        [PdbSyncField]
        public string? UserCompanyGUID { get; set; }

        [StringLength(20)]
        [PdbSyncField]
        public string? UserAddrGUID { get; set; }

        [StringLength(20)]
        [PdbSyncField]
        public string? EqmtAddrGUID { get; set; }

        [StringLength(255)]
        [PdbSyncField]
        public string? Info1 { get; set; }

        [StringLength(255)]
        [PdbSyncField]
        public string? Info2 { get; set; }

        [StringLength(255)]
        [PdbSyncField]
        public string? Info3 { get; set; }

        [StringLength(255)]
        [PdbSyncField]
        public string? Info4 { get; set; }

        [StringLength(255)]
        [PdbSyncField]
        public string? Info5 { get; set; }

        [StringLength(255)]
        [PdbSyncField]
        public string? Info6 { get; set; }

        [StringLength(255)]
        [PdbSyncField]
        public string? Info7 { get; set; }

        [StringLength(255)]
        [PdbSyncField]
        public string? Info8 { get; set; }

        /// <summary>
        /// The b-prefixed columns do not share one type. bInvoiceComplete, bReportsSent and bIsDel
        /// are int?, while bComplete, bAllowWeb, bInterExtDoc and bLocked are byte?, so moving a
        /// value between them needs an explicit conversion.
        /// </summary>
        [PdbSyncField]
        public int? bInvoiceComplete { get; set; }

        [PdbSyncField]
        public int? bReportsSent { get; set; }

        [PdbSyncField]
        public DateTime? DateSynch { get; set; }

        [PdbSyncField]
        public int? bIsDel { get; set; }

        /// <summary>
        /// It is capped at 62 characters, unlike the 20- and 255-character limits around it. All
        /// four classes that have DeleteInfo repeat the same cap, so they must change together.
        /// </summary>
        [StringLength(62)]
        [PdbSyncField]
        public string? DeleteInfo { get; set; }

        [PdbSyncField]
        public byte? bComplete { get; set; }

        [PdbSyncField]
        public byte? bAllowWeb { get; set; }

        /// <summary>
        /// The SyncTable attribute on this class names this column as a plain string in its second
        /// argument. Renaming the property without changing that string leaves a mismatch that the
        /// compiler will not report.
        /// </summary>
        [StringLength(20)]
        [PdbSyncField]
        public string? RegionGuid { get; set; }

        [PdbSyncField]
        public DateTime? RegionDate { get; set; }

        [PdbSyncField]
        public DateTime? TargetStartDate { get; set; }

        [PdbSyncField]
        public DateTime? DueDate { get; set; }

        [PdbSyncField]
        public DateTime? LastTouched { get; set; }

        [PdbSyncField]
        public byte? bInterExtDoc { get; set; }

        [StringLength(20)]
        [PdbSyncField]
        public string? LastModBy { get; set; }

        [StringLength(20)]
        [PdbSyncField]
        public string? CreatorGuid { get; set; }

        [StringLength(20)]
        [PdbSyncField]
        public string? WhoCompGuid { get; set; }

        [PdbSyncField]
        public DateTime? CompletedDate { get; set; }

        [PdbSyncField]
        public DateTime? SynchWriteDate { get; set; }

        [PdbSyncField]
        public int? StatFlg { get; set; }

        [PdbSyncField]
        public byte? bLocked { get; set; }
    }

    /// <summary>
    /// This class passes null for the region column and both conditions, and gives only the link
    /// JobGUID=PdbJob.JobGUID. Its columns match PdbJob's, plus DateArchived, and DateModified is
    /// moved into the key.
    /// </summary>
    [Table("PdbJobArchive")]
    [SyncTable(PdbDataContext.TABLE_ID.PdbJobArchive, null, null, null, "JobGUID=PdbJob.JobGUID")]
    public class PdbJobArchive
    {
        /// <summary>
        /// These are the same five large-text fields as in PdbJob and carry no attributes. A copy
        /// that only walks properties would leave them unset in the archive row.
        /// </summary>
        public DbLargeString? Description;
        public DbLargeString? Info9;
        public DbLargeString? Info10;
        public DbLargeString? ArchiveLocation;
        public DbLargeString? LockInfo;

        /// <summary>
        /// Column(Order = 0) here and Column(Order = 1) on DateModified fix the order of the
        /// two-part key: JobGUID first, then DateModified.
        /// </summary>
        [Key]
        [Column(Order = 0)]
        [StringLength(20)]
        [PdbSyncField]
        public string? JobGUID { get; set; }

        /// <summary>
        /// This is the second key part and is non-nullable, so each archive row for a job is told
        /// apart by this time. For example, rows (J1, 10:00) and (J1, 10:05) can coexist, but a
        /// second (J1, 10:00) row would repeat the key.
        /// </summary>
        [Key]
        [Column(Order = 1)]
        [PdbSyncField]
        public DateTime DateModified { get; set; }

        [StringLength(80)]
        [PdbSyncField]
        public string? JobNumber { get; set; }

        [StringLength(20)]
        [PdbSyncField]
        public string? MgrUserGUID { get; set; }

        [StringLength(20)]
        [PdbSyncField]
        public string? CreatorUserGUID { get; set; }

        [PdbSyncField]
        public DateTime? DateCreated { get; set; }

        [PdbSyncField]
        public DateTime? DateRetrieved { get; set; }

        [PdbSyncField]
        public int? TempCorrection { get; set; }

        [StringLength(20)]
        [PdbSyncField]
        public string? CustCompanyGUID { get; set; }

        [StringLength(20)]
        [PdbSyncField]
        public string? CustAddrGUID { get; set; }

        [StringLength(20)]
        [PdbSyncField]
        public string? UserCompanyGUID { get; set; }

        [StringLength(20)]
        [PdbSyncField]
        public string? UserAddrGUID { get; set; }

        [StringLength(20)]
        [PdbSyncField]
        public string? EqmtAddrGUID { get; set; }

        [StringLength(255)]
        [PdbSyncField]
        public string? Info1 { get; set; }

        [StringLength(255)]
        [PdbSyncField]
        public string? Info2 { get; set; }

        [StringLength(255)]
        [PdbSyncField]
        public string? Info3 { get; set; }

        [StringLength(255)]
        [PdbSyncField]
        public string? Info4 { get; set; }

        [StringLength(255)]
        [PdbSyncField]
        public string? Info5 { get; set; }

        [StringLength(255)]
        [PdbSyncField]
        public string? Info6 { get; set; }

        [StringLength(255)]
        [PdbSyncField]
        public string? Info7 { get; set; }

        [StringLength(255)]
        [PdbSyncField]
        public string? Info8 { get; set; }

        [PdbSyncField]
        public int? bInvoiceComplete { get; set; }

        [PdbSyncField]
        public int? bReportsSent { get; set; }

        [PdbSyncField]
        public DateTime? DateSynch { get; set; }

        [PdbSyncField]
        public int? bIsDel { get; set; }

        [StringLength(62)]
        [PdbSyncField]
        public string? DeleteInfo { get; set; }

        [PdbSyncField]
        public byte? bComplete { get; set; }

        [PdbSyncField]
        public byte? bAllowWeb { get; set; }

        [StringLength(20)]
        [PdbSyncField]
        public string? RegionGuid { get; set; }

        [PdbSyncField]
        public DateTime? RegionDate { get; set; }

        [PdbSyncField]
        public DateTime? TargetStartDate { get; set; }

        [PdbSyncField]
        public DateTime? DueDate { get; set; }

        [PdbSyncField]
        public DateTime? LastTouched { get; set; }

        [PdbSyncField]
        public byte? bInterExtDoc { get; set; }

        [StringLength(20)]
        [PdbSyncField]
        public string? LastModBy { get; set; }

        [StringLength(20)]
        [PdbSyncField]
        public string? CreatorGuid { get; set; }

        [StringLength(20)]
        [PdbSyncField]
        public string? WhoCompGuid { get; set; }

        /// <summary>
        /// This column exists only in the archive class and has no counterpart in PdbJob. Any copy
        /// from a PdbJob row has to set it separately.
        /// </summary>
        [PdbSyncField]
        public DateTime? DateArchived { get; set; }

        [PdbSyncField]
        public DateTime? CompletedDate { get; set; }

        [PdbSyncField]
        public DateTime? SynchWriteDate { get; set; }

        [PdbSyncField]
        public int? StatFlg { get; set; }

        [PdbSyncField]
        public byte? bLocked { get; set; }
    }

    /// <summary>
    /// Like PdbJob, this class names RegionGuid as the second argument. Its braced condition on
    /// {RelayGUID} sits in the third slot instead of the fourth, so the two tables pass their
    /// conditions to different parameters of the same attribute. Moving a condition to another slot
    /// changes which parameter receives it.
    /// </summary>
    [Table("Relay")]
    [SyncTable(PdbDataContext.TABLE_ID.Relay, "RegionGuid", "({RelayGUID} = N'@standard@report')", null, null)]
    public class Relay
    {
        /// <summary>
        /// LockInfo is the only large-text field in this class. Like the fields in PdbJob, it is a
        /// public field with no attributes.
        /// </summary>
        public DbLargeString? LockInfo;

        /// <summary>
        /// The 20-character primary key that RelayArchive links to through
        /// RelayGUID=Relay.RelayGUID.
        /// </summary>
        [Key]
        [StringLength(20)]
        [PdbSyncField]
        public string? RelayGUID { get; set; }

        [StringLength(80)]
        [PdbSyncField]
        public string? RelayName { get; set; }

        [StringLength(80)]
        [PdbSyncField]
        public string? AssetID { get; set; }

        [StringLength(80)]
        [PdbSyncField]
        public string? BarcodeId { get; set; }

        [StringLength(20)]
        [PdbSyncField]
        public string? DeviceGUID { get; set; }

        [StringLength(255)]
        [PdbSyncField]
        public string? Org1 { get; set; }

        [StringLength(255)]
        [PdbSyncField]
        public string? Org2 { get; set; }

        [StringLength(255)]
        [PdbSyncField]
        public string? Org3 { get; set; }

        [StringLength(255)]
        [PdbSyncField]
        public string? Org4 { get; set; }

        [StringLength(255)]
        [PdbSyncField]
        public string? Org5 { get; set; }

        [StringLength(255)]
        [PdbSyncField]
        public string? Org6 { get; set; }

        [StringLength(255)]
        [PdbSyncField]
        public string? Org7 { get; set; }

        [StringLength(255)]
        [PdbSyncField]
        public string? Org8 { get; set; }

        /// <summary>
        /// This table uses ModDate and CreateDate where the job table uses DateModified and
        /// DateCreated. ModDate is nullable here but becomes the non-nullable second key part in
        /// RelayArchive.
        /// </summary>
        [PdbSyncField]
        public DateTime? ModDate { get; set; }

        [PdbSyncField]
        public DateTime? CreateDate { get; set; }

        [PdbSyncField]
        public DateTime? LastTestDate { get; set; }

        [PdbSyncField]
        public int? MaintPeriod { get; set; }

        [StringLength(80)]
        [PdbSyncField]
        public string? Notes { get; set; }

        [StringLength(20)]
        [PdbSyncField]
        public string? LastResultsGUID { get; set; }

        /// <summary>
        /// This is the only 16-character limit in the file. RelayArchive repeats it, so the two
        /// must change together.
        /// </summary>
        [StringLength(16)]
        [PdbSyncField]
        public string? PrimaryGroup { get; set; }

        [StringLength(20)]
        [PdbSyncField]
        public string? CustCompanyGUID { get; set; }

        [StringLength(20)]
        [PdbSyncField]
        public string? CustAddrGUID { get; set; }

        [StringLength(20)]
        [PdbSyncField]
        public string? UserCompanyGUID { get; set; }

        [StringLength(20)]
        [PdbSyncField]
        public string? UserAddrGUID { get; set; }

        [StringLength(20)]
        [PdbSyncField]
        public string? EqmtAddrGUID { get; set; }

        [PdbSyncField]
        public DateTime? DateSynch { get; set; }

        [PdbSyncField]
        public int? bIsDel { get; set; }

        [StringLength(62)]
        [PdbSyncField]
        public string? DeleteInfo { get; set; }

        [StringLength(20)]
        [PdbSyncField]
        public string? RegionGuid { get; set; }

        [PdbSyncField]
        public DateTime? RegionDate { get; set; }

        [StringLength(50)]
        [PdbSyncField]
        public string? EqType { get; set; }

        [StringLength(20)]
        [PdbSyncField]
        public string? LastModBy { get; set; }

        [StringLength(20)]
        [PdbSyncField]
        public string? CreatorGuid { get; set; }

        [StringLength(20)]
        [PdbSyncField]
        public string? ParentID { get; set; }

        [PdbSyncField]
        public int? OrderKey { get; set; }

        [PdbSyncField]
        public DateTime? InstallDate { get; set; }

        [PdbSyncField]
        public int? EqCatNERC { get; set; }

        [PdbSyncField]
        public int? EqCatFERC { get; set; }

        [PdbSyncField]
        public int? EqCat1 { get; set; }

        [PdbSyncField]
        public int? EqCat2 { get; set; }

        [PdbSyncField]
        public int? EqCat3 { get; set; }

        [PdbSyncField]
        public int? EqCat4 { get; set; }

        [PdbSyncField]
        public DateTime? SynchWriteDate { get; set; }

        [PdbSyncField]
        public int? StatFlg { get; set; }

        [PdbSyncField]
        public byte? bLocked { get; set; }

        /// <summary>
        /// Unlike BarcodeId, which is capped at 80 characters, this column declares no
        /// StringLength, so no length limit is stated for it. RelayArchive declares it the same
        /// way.
        /// </summary>
        [PdbSyncField]
        public string? BarcodeEx { get; set; }

        [StringLength(50)]
        [PdbSyncField]
        public string? DrawingNumber { get; set; }

        /// <summary>
        /// Latitude and longitude are nullable doubles, so a missing coordinate is stored as null
        /// rather than 0, and 0 stays an ordinary value.
        /// </summary>
        [PdbSyncField]
        public double? GpsLat { get; set; }

        [PdbSyncField]
        public double? GpsLong { get; set; }

        [StringLength(20)]
        [PdbSyncField]
        public string? FolderGUID { get; set; }

        [PdbSyncField]
        public int? OrderWeight { get; set; }

        [PdbSyncField]
        public DateTime? RetiredDate { get; set; }

        [PdbSyncField]
        public int? eServiceStatus { get; set; }
    }

    /// <summary>
    /// Built like PdbJobArchive, this class passes null for the region column and both conditions
    /// and links through RelayGUID=Relay.RelayGUID. Its columns match Relay's, plus DateArchived,
    /// and ModDate is moved into the key.
    /// </summary>
    [Table("RelayArchive")]
    [SyncTable(PdbDataContext.TABLE_ID.RelayArchive, null, null, null, "RelayGUID=Relay.RelayGUID")]
    public class RelayArchive
    {
        public DbLargeString? LockInfo;

        [Key]
        [Column(Order = 0)]
        [StringLength(20)]
        [PdbSyncField]
        public string? RelayGUID { get; set; }

        /// <summary>
        /// This is the second key part and, unlike Relay.ModDate, is not nullable. Two archive rows
        /// for one RelayGUID must differ in ModDate, or the second repeats the key.
        /// </summary>
        [Key]
        [Column(Order = 1)]
        [PdbSyncField]
        public DateTime ModDate { get; set; }

        [StringLength(80)]
        [PdbSyncField]
        public string? RelayName { get; set; }

        [StringLength(80)]
        [PdbSyncField]
        public string? AssetID { get; set; }

        [StringLength(80)]
        [PdbSyncField]
        public string? BarcodeId { get; set; }

        [StringLength(20)]
        [PdbSyncField]
        public string? DeviceGUID { get; set; }

        [StringLength(255)]
        [PdbSyncField]
        public string? Org1 { get; set; }

        [StringLength(255)]
        [PdbSyncField]
        public string? Org2 { get; set; }

        [StringLength(255)]
        [PdbSyncField]
        public string? Org3 { get; set; }

        [StringLength(255)]
        [PdbSyncField]
        public string? Org4 { get; set; }

        [StringLength(255)]
        [PdbSyncField]
        public string? Org5 { get; set; }

        [StringLength(255)]
        [PdbSyncField]
        public string? Org6 { get; set; }

        [StringLength(255)]
        [PdbSyncField]
        public string? Org7 { get; set; }

        [StringLength(255)]
        [PdbSyncField]
        public string? Org8 { get; set; }

        [PdbSyncField]
        public DateTime? CreateDate { get; set; }

        [PdbSyncField]
        public DateTime? LastTestDate { get; set; }

        [PdbSyncField]
        public int? MaintPeriod { get; set; }

        [StringLength(80)]
        [PdbSyncField]
        public string? Notes { get; set; }

        [StringLength(20)]
        [PdbSyncField]
        public string? LastResultsGUID { get; set; }

        [StringLength(16)]
        [PdbSyncField]
        public string? PrimaryGroup { get; set; }

        [StringLength(20)]
        [PdbSyncField]
        public string? CustCompanyGUID { get; set; }

        [StringLength(20)]
        [PdbSyncField]
        public string? CustAddrGUID { get; set; }

        [StringLength(20)]
        [PdbSyncField]
        public string? UserCompanyGUID { get; set; }

        [StringLength(20)]
        [PdbSyncField]
        public string? UserAddrGUID { get; set; }

        [StringLength(20)]
        [PdbSyncField]
        public string? EqmtAddrGUID { get; set; }

        [PdbSyncField]
        public DateTime? DateSynch { get; set; }

        [PdbSyncField]
        public int? bIsDel { get; set; }

        [StringLength(62)]
        [PdbSyncField]
        public string? DeleteInfo { get; set; }

        [StringLength(20)]
        [PdbSyncField]
        public string? RegionGuid { get; set; }

        [PdbSyncField]
        public DateTime? RegionDate { get; set; }

        [StringLength(50)]
        [PdbSyncField]
        public string? EqType { get; set; }

        [StringLength(20)]
        [PdbSyncField]
        public string? LastModBy { get; set; }

        [StringLength(20)]
        [PdbSyncField]
        public string? CreatorGuid { get; set; }

        [StringLength(20)]
        [PdbSyncField]
        public string? ParentID { get; set; }

        [PdbSyncField]
        public int? OrderKey { get; set; }

        [PdbSyncField]
        public DateTime? InstallDate { get; set; }

        [PdbSyncField]
        public int? EqCatNERC { get; set; }

        [PdbSyncField]
        public int? EqCatFERC { get; set; }

        [PdbSyncField]
        public int? EqCat1 { get; set; }

        [PdbSyncField]
        public int? EqCat2 { get; set; }

        [PdbSyncField]
        public int? EqCat3 { get; set; }

        [PdbSyncField]
        public int? EqCat4 { get; set; }

        [PdbSyncField]
        public DateTime? SynchWriteDate { get; set; }

        [PdbSyncField]
        public int? StatFlg { get; set; }

        [PdbSyncField]
        public byte? bLocked { get; set; }

        /// <summary>
        /// This is the archive-only timestamp, matching the one in PdbJobArchive. It is declared
        /// among the other columns rather than at the end, which has no effect on the key, since
        /// the key order comes from Column(Order) alone.
        /// </summary>
        [PdbSyncField]
        public DateTime? DateArchived { get; set; }

        [PdbSyncField]
        public string? BarcodeEx { get; set; }

        [StringLength(50)]
        [PdbSyncField]
        public string? DrawingNumber { get; set; }

        [PdbSyncField]
        public double? GpsLat { get; set; }

        [PdbSyncField]
        public double? GpsLong { get; set; }

        [StringLength(20)]
        [PdbSyncField]
        public string? FolderGUID { get; set; }

        [PdbSyncField]
        public int? OrderWeight { get; set; }

        [PdbSyncField]
        public DateTime? RetiredDate { get; set; }

        [PdbSyncField]
        public int? eServiceStatus { get; set; }
    }

    /// <summary>
    /// This class passes null for the region column and both conditions, and links through
    /// ResultsGUID=Results_Header.ResultsGUID. Each row is one named value attached to a result.
    /// </summary>
    [Table("ResultAttribute")]
    [SyncTable(PdbDataContext.TABLE_ID.ResultAttribute, null, null, null, "ResultsGUID=Results_Header.ResultsGUID")]
    public class ResultAttribute
    {
        /// <summary>
        /// StrVal holds the text form of the value. It is a public field with no attributes, while
        /// the numeric value FpVal is a property marked [PdbSyncField].
        /// </summary>
        public DbLargeString? StrVal;

        /// <summary>
        /// This is the first part of the two-part key and is 20 characters, matching the GUID-style
        /// columns elsewhere in the file.
        /// </summary>
        [Key]
        [Column(Order = 0)]
        [StringLength(20)]
        [PdbSyncField]
        public string? ResultsGUID { get; set; }

        /// <summary>
        /// This is the second key part, up to 100 characters. Each (ResultsGUID, Name) pair is
        /// unique, so a result holds at most one row per name, and writing the same name again for
        /// the same result has to update that row instead of adding another.
        /// </summary>
        [Key]
        [Column(Order = 1)]
        [StringLength(100)]
        [PdbSyncField]
        public string? Name { get; set; }

        /// <summary>
        /// Nothing in the class links Type to whether StrVal, FpVal or both are filled. A row can
        /// carry either, both or neither, and any such rule lives in the code that writes these
        /// rows.
        /// </summary>
        [PdbSyncField]
        public double? FpVal { get; set; }

        [PdbSyncField]
        public DateTime? DateModified { get; set; }

        [PdbSyncField]
        public DateTime? SynchWriteDate { get; set; }

        /// <summary>
        /// Type is a nullable int with no declared range. Its values are not checked anywhere in
        /// this class.
        /// </summary>
        [PdbSyncField]
        public int? Type { get; set; }

        [StringLength(20)]
        [PdbSyncField]
        public string? LastModBy { get; set; }
    }
}
