using System;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using static CmnDatabaseExt.DbExtensions;

namespace PdbDataModel.Entities.Schema177
{
    #region Table PdbExtDocArchive

    /// <summary>
    /// The regionJoin text is matched against property and table names by the sync layer, so
    /// renaming ExtDocGUID or the PdbExtDoc table breaks this mapping without any compile error.
    /// </summary>
    [Table("PdbExtDocArchive")]
    [SyncTable(PdbDataContext.TABLE_ID.PdbExtDocArchive, regionJoin: "ExtDocGUID=PdbExtDoc.ExtDocGUID")]
    public class PdbExtDocArchive
    {
        #region Key Fields for Table "PdbExtDocArchive"
        /// <summary>
        /// Key is ExtDocGUID plus DateModified, so each document can hold many archived copies, one
        /// per modification time. Two archives of the same document stamped with the same
        /// DateModified collide on the key.
        /// </summary>
        [Key()]
        [Column(Order = 0)]
        [StringLength(20)]
        [PdbSyncField]
        public string ExtDocGUID { get; set; }//20 char(20)
        [Key()]
        [Column(Order = 1)]
        [PdbSyncField]
        public DateTime DateModified { get; set; }//datetime
        #endregion

        #region Data Members for Table "PdbExtDocArchive"
        /// <summary>
        /// This is a public field, not a property. Entity Framework conventions map only
        /// properties, and the field has no PdbSyncField, so the binary content is not part of the
        /// mapped, synced columns declared here.
        /// </summary>
        public DbLargeBinary ExtDoc;//ExtDoc varbinary()
        [StringLength(100)]
        [PdbSyncField]
        public string FileName { get; set; }//FileName char(100)
        [StringLength(100)]
        [PdbSyncField]
        public string Misc0 { get; set; }//Misc0 char(100)
        [StringLength(100)]
        [PdbSyncField]
        public string Misc1 { get; set; }//Misc1 char(100)
        [StringLength(100)]
        [PdbSyncField]
        public string Misc2 { get; set; }//Misc2 char(100)
        [StringLength(100)]
        [PdbSyncField]
        public string Misc3 { get; set; }//Misc3 char(100)
        [PdbSyncField]
        public DateTime? DateCreated { get; set; }//DateCreated datetime
        [PdbSyncField]
        public DateTime? DateSynch { get; set; }//DateSynch datetime
        /// <summary>
        /// bIsDel marks deletion with a flag and DeleteInfo instead of removing the row, so queries
        /// for live rows have to filter on it.
        /// </summary>
        [PdbSyncField]
        public int? bIsDel { get; set; }//bIsDel int()
        [StringLength(62)]
        [PdbSyncField]
        public string DeleteInfo { get; set; }//DeleteInfo char(62)
        [StringLength(20)]
        [PdbSyncField]
        public string LastModBy { get; set; }//LastModBy char(20)
        [StringLength(20)]
        [PdbSyncField]
        public string CreatorGuid { get; set; }//CreatorGuid char(20)
        [StringLength(20)]
        [PdbSyncField]
        public string ItemGUID { get; set; }//ItemGUID char(20)
        [PdbSyncField]
        public int? DocType { get; set; }//DocType int()
        [PdbSyncField]
        public DateTime? DateArchived { get; set; }//DateArchived datetime
        /// <summary>
        /// The column is noted as smalldatetime while the other dates are datetime, so values
        /// written here keep less time precision than DateModified.
        /// </summary>
        [PdbSyncField]
        public DateTime? SynchWriteDate { get; set; }//SynchWriteDate smalldatetime
        [PdbSyncField]
        public int? StatFlg { get; set; }//StatFlg int()
        [PdbSyncField]
        public byte? bLocked { get; set; }//bLocked bit
        /// <summary>
        /// This field, like the other DbLargeString fields, is neither a property nor flagged
        /// PdbSyncField, so it sits outside the synced column set.
        /// </summary>
        public DbLargeString LockInfo;//LockInfo char()
        #endregion

    }//close table object: PdbExtDocArchive
    #endregion

    #region Table PdbFormArchive

    [Table("PdbFormArchive")]
    [SyncTable(PdbDataContext.TABLE_ID.PdbFormArchive)]
    public class PdbFormArchive
    {
        #region Key Fields for Table "PdbFormArchive"
        /// <summary>
        /// ArchivedDeviceGuid is the only key column, and OrigDeviceGuid is an ordinary column, so
        /// one original can have several archived forms.
        /// </summary>
        [Key()]
        [StringLength(20)]
        [PdbSyncField]
        public string ArchivedDeviceGuid { get; set; }//20 char(20)
        #endregion

        #region Data Members for Table "PdbFormArchive"
        public DbLargeBinary TemplateDefinition;//TemplateDefinition varbinary()
        [StringLength(20)]
        [PdbSyncField]
        public string OrigDeviceGuid { get; set; }//OrigDeviceGuid char(20)
        /// <summary>
        /// TemplateCrc is a nullable int and is not part of the key, so two archives with the same
        /// checksum are still separate rows.
        /// </summary>
        [PdbSyncField]
        public int? TemplateCrc { get; set; }//TemplateCrc int()
        [PdbSyncField]
        public DateTime? DateCreated { get; set; }//DateCreated datetime
        [PdbSyncField]
        public DateTime? DateSynch { get; set; }//DateSynch datetime
        [PdbSyncField]
        public DateTime? SynchWriteDate { get; set; }//SynchWriteDate smalldatetime
        [PdbSyncField]
        public int? StatFlg { get; set; }//StatFlg int()
        [PdbSyncField]
        public byte? bLocked { get; set; }//bLocked bit
        public DbLargeString LockInfo;//LockInfo char()
        #endregion

    }//close table object: PdbFormArchive
    #endregion

    #region Table PdbJob

    /// <summary>
    /// regionColumn and regionAlwaysExclude are plain strings read by the sync layer. Renaming
    /// RegionGuid or JobGUID needs these strings changed too.
    /// </summary>
    [Table("PdbJob")]
    [SyncTable(PdbDataContext.TABLE_ID.PdbJob, regionColumn: "RegionGuid",
            regionAlwaysExclude: "({JobGUID} = N'PowerDB_HIST_JOB')")]
    public class PdbJob
    {
        #region Key Fields for Table "PdbJob"
        [Key()]
        [StringLength(20)]
        [PdbSyncField]
        public string JobGUID { get; set; }//20 char(20)
        #endregion

        #region Data Members for Table "PdbJob"
        [StringLength(80)]
        [PdbSyncField]
        public string JobNumber { get; set; }//JobNumber char(80)
        [StringLength(20)]
        [PdbSyncField]
        public string MgrUserGUID { get; set; }//MgrUserGUID char(20)
        /// <summary>
        /// Description and ArchiveLocation are public fields, not properties, and carry no
        /// PdbSyncField, so they are handled apart from the mapped, synced properties.
        /// </summary>
        public DbLargeString Description;//Descriptionchar()
        public DbLargeString ArchiveLocation;//ArchiveLocation char()
        [StringLength(20)]
        [PdbSyncField]
        public string CreatorUserGUID { get; set; }//CreatorUserGUID char(20)
        [PdbSyncField]
        public DateTime? DateCreated { get; set; }//DateCreated datetime
        [PdbSyncField]
        public DateTime? DateModified { get; set; }//DateModified datetime
        [PdbSyncField]
        public DateTime? DateRetrieved { get; set; }//DateRetrieved datetime
        [PdbSyncField]
        public int? TempCorrection { get; set; }//TempCorrection int()
        [StringLength(20)]
        [PdbSyncField]
        public string CustCompanyGUID { get; set; }//CustCompanyGUID char(20)
        [StringLength(20)]
        [PdbSyncField]
        public string CustAddrGUID { get; set; }//CustAddrGUID char(20)
        [StringLength(20)]
        [PdbSyncField]
        public string UserCompanyGUID { get; set; }//UserCompanyGUID char(20)
        [StringLength(20)]
        [PdbSyncField]
        public string UserAddrGUID { get; set; }//UserAddrGUID char(20)
        [StringLength(20)]
        [PdbSyncField]
        public string EqmtAddrGUID { get; set; }//EqmtAddrGUID char(20)
        [StringLength(40)]
        [PdbSyncField]
        public string Info1 { get; set; }//Info1 char(40)
        [StringLength(40)]
        [PdbSyncField]
        public string Info2 { get; set; }//Info2 char(40)
        [StringLength(40)]
        [PdbSyncField]
        public string Info3 { get; set; }//Info3 char(40)
        [StringLength(40)]
        [PdbSyncField]
        public string Info4 { get; set; }//Info4 char(40)
        [StringLength(40)]
        [PdbSyncField]
        public string Info5 { get; set; }//Info5 char(40)
        [StringLength(40)]
        [PdbSyncField]
        public string Info6 { get; set; }//Info6 char(40)
        [StringLength(40)]
        [PdbSyncField]
        public string Info7 { get; set; }//Info7 char(40)
        [StringLength(40)]
        [PdbSyncField]
        public string Info8 { get; set; }//Info8 char(40)
        [StringLength(40)]
        [PdbSyncField]
        public string Info9 { get; set; }//Info9 char(40)
        [StringLength(40)]
        [PdbSyncField]
        public string Info10 { get; set; }//Info10 char(40)
        [PdbSyncField]
        public int? bInvoiceComplete { get; set; }//bInvoiceComplete int()
        [PdbSyncField]
        public int? bReportsSent { get; set; }//bReportsSent int()
        [PdbSyncField]
        public DateTime? DateSynch { get; set; }//DateSynch datetime
        [PdbSyncField]
        public int? bIsDel { get; set; }//bIsDel int()
        [StringLength(62)]
        [PdbSyncField]
        public string DeleteInfo { get; set; }//DeleteInfo char(62)
        [PdbSyncField]
        public byte? bComplete { get; set; }//bComplete bit
        [PdbSyncField]
        public byte? bAllowWeb { get; set; }//bAllowWeb bit
        /// <summary>
        /// RegionGuid is the field named by regionColumn above. It has the same 20-character length
        /// as the RegionGUID key of PdbRegions.
        /// </summary>
        [StringLength(20)]
        [PdbSyncField]
        public string RegionGuid { get; set; }//RegionGuid char(20)
        [PdbSyncField]
        public DateTime? RegionDate { get; set; }//RegionDate datetime
        [PdbSyncField]
        public DateTime? TargetStartDate { get; set; }//TargetStartDate datetime
        [PdbSyncField]
        public DateTime? DueDate { get; set; }//DueDate datetime
        [PdbSyncField]
        public DateTime? LastTouched { get; set; }//LastTouched datetime
        [PdbSyncField]
        public byte? bInterExtDoc { get; set; }//bInterExtDoc bit
        [StringLength(20)]
        [PdbSyncField]
        public string LastModBy { get; set; }//LastModBy char(20)
        [StringLength(20)]
        [PdbSyncField]
        public string CreatorGuid { get; set; }//CreatorGuid char(20)
        [StringLength(20)]
        [PdbSyncField]
        public string WhoCompGuid { get; set; }//WhoCompGuid char(20)
        [PdbSyncField]
        public DateTime? CompletedDate { get; set; }//CompletedDate datetime
        [PdbSyncField]
        public DateTime? SynchWriteDate { get; set; }//SynchWriteDate smalldatetime
        [PdbSyncField]
        public int? StatFlg { get; set; }//StatFlg int()
        [PdbSyncField]
        public byte? bLocked { get; set; }//bLocked bit
        public DbLargeString LockInfo;//LockInfo char()
        #endregion

    }//close table object: PdbJob
    #endregion

    #region Table PdbJobArchive

    /// <summary>
    /// Mirrors PdbJob column for column, except that DateModified moves into the key and
    /// DateArchived is added. A new column on PdbJob normally needs a matching one here to be
    /// archived.
    /// </summary>
    [Table("PdbJobArchive")]
    [SyncTable(PdbDataContext.TABLE_ID.PdbJobArchive, regionJoin: "JobGUID=PdbJob.JobGUID")]
    public class PdbJobArchive
    {
        #region Key Fields for Table "PdbJobArchive"
        /// <summary>
        /// Key is JobGUID plus DateModified: one archived row per job per modification time.
        /// Archiving twice without DateModified changing collides on the key.
        /// </summary>
        [Key()]
        [Column(Order = 0)]
        [StringLength(20)]
        [PdbSyncField]
        public string JobGUID { get; set; }//20 char(20)
        [Key()]
        [Column(Order = 1)]
        [PdbSyncField]
        public DateTime DateModified { get; set; }//datetime
        #endregion

        #region Data Members for Table "PdbJobArchive"
        [StringLength(80)]
        [PdbSyncField]
        public string JobNumber { get; set; }//JobNumber char(80)
        [StringLength(20)]
        [PdbSyncField]
        public string MgrUserGUID { get; set; }//MgrUserGUID char(20)
        public DbLargeString Description;//Descriptionchar()
        public DbLargeString ArchiveLocation;//ArchiveLocation char()
        [StringLength(20)]
        [PdbSyncField]
        public string CreatorUserGUID { get; set; }//CreatorUserGUID char(20)
        [PdbSyncField]
        public DateTime? DateCreated { get; set; }//DateCreated datetime
        [PdbSyncField]
        public DateTime? DateRetrieved { get; set; }//DateRetrieved datetime
        [PdbSyncField]
        public int? TempCorrection { get; set; }//TempCorrection int()
        [StringLength(20)]
        [PdbSyncField]
        public string CustCompanyGUID { get; set; }//CustCompanyGUID char(20)
        [StringLength(20)]
        [PdbSyncField]
        public string CustAddrGUID { get; set; }//CustAddrGUID char(20)
        [StringLength(20)]
        [PdbSyncField]
        public string UserCompanyGUID { get; set; }//UserCompanyGUID char(20)
        [StringLength(20)]
        [PdbSyncField]
        public string UserAddrGUID { get; set; }//UserAddrGUID char(20)
        [StringLength(20)]
        [PdbSyncField]
        public string EqmtAddrGUID { get; set; }//EqmtAddrGUID char(20)
        [StringLength(40)]
        [PdbSyncField]
        public string Info1 { get; set; }//Info1 char(40)
        [StringLength(40)]
        [PdbSyncField]
        public string Info2 { get; set; }//Info2 char(40)
        [StringLength(40)]
        [PdbSyncField]
        public string Info3 { get; set; }//Info3 char(40)
        [StringLength(40)]
        [PdbSyncField]
        public string Info4 { get; set; }//Info4 char(40)
        [StringLength(40)]
        [PdbSyncField]
        public string Info5 { get; set; }//Info5 char(40)
        [StringLength(40)]
        [PdbSyncField]
        public string Info6 { get; set; }//Info6 char(40)
        [StringLength(40)]
        [PdbSyncField]
        public string Info7 { get; set; }//Info7 char(40)
        [StringLength(40)]
        [PdbSyncField]
        public string Info8 { get; set; }//Info8 char(40)
        [StringLength(40)]
        [PdbSyncField]
        public string Info9 { get; set; }//Info9 char(40)
        [StringLength(40)]
        [PdbSyncField]
        public string Info10 { get; set; }//Info10 char(40)
        [PdbSyncField]
        public int? bInvoiceComplete { get; set; }//bInvoiceComplete int()
        [PdbSyncField]
        public int? bReportsSent { get; set; }//bReportsSent int()
        [PdbSyncField]
        public DateTime? DateSynch { get; set; }//DateSynch datetime
        [PdbSyncField]
        public int? bIsDel { get; set; }//bIsDel int()
        [StringLength(62)]
        [PdbSyncField]
        public string DeleteInfo { get; set; }//DeleteInfo char(62)
        [PdbSyncField]
        public byte? bComplete { get; set; }//bComplete bit
        [PdbSyncField]
        public byte? bAllowWeb { get; set; }//bAllowWeb bit
        [StringLength(20)]
        [PdbSyncField]
        public string RegionGuid { get; set; }//RegionGuid char(20)
        [PdbSyncField]
        public DateTime? RegionDate { get; set; }//RegionDate datetime
        [PdbSyncField]
        public DateTime? TargetStartDate { get; set; }//TargetStartDate datetime
        [PdbSyncField]
        public DateTime? DueDate { get; set; }//DueDate datetime
        [PdbSyncField]
        public DateTime? LastTouched { get; set; }//LastTouched datetime
        [PdbSyncField]
        public byte? bInterExtDoc { get; set; }//bInterExtDoc bit
        [StringLength(20)]
        [PdbSyncField]
        public string LastModBy { get; set; }//LastModBy char(20)
        [StringLength(20)]
        [PdbSyncField]
        public string CreatorGuid { get; set; }//CreatorGuid char(20)
        [StringLength(20)]
        [PdbSyncField]
        public string WhoCompGuid { get; set; }//WhoCompGuid char(20)
        [PdbSyncField]
        public DateTime? DateArchived { get; set; }//DateArchived datetime
        [PdbSyncField]
        public DateTime? CompletedDate { get; set; }//CompletedDate datetime
        [PdbSyncField]
        public DateTime? SynchWriteDate { get; set; }//SynchWriteDate smalldatetime
        [PdbSyncField]
        public int? StatFlg { get; set; }//StatFlg int()
        [PdbSyncField]
        public byte? bLocked { get; set; }//bLocked bit
        public DbLargeString LockInfo;//LockInfo char()
        #endregion

    }//close table object: PdbJobArchive
    #endregion

    #region Table PdbJobEquipment

    /// <summary>
    /// Rows link a job to a relay. regionJoin ties RelayGUID to the Relay table by name for the
    /// sync layer.
    /// </summary>
    [Table("PdbJobEquipment")]
    [SyncTable(PdbDataContext.TABLE_ID.PdbJobEquipment, regionJoin: "RelayGUID=Relay.RelayGUID")]
    public class PdbJobEquipment
    {
        #region Key Fields for Table "PdbJobEquipment"
        /// <summary>
        /// The composite key lets a relay be attached to a given job at most once. The same relay
        /// can still appear under many jobs.
        /// </summary>
        [Key()]
        [Column(Order = 0)]
        [StringLength(20)]
        [PdbSyncField]
        public string JobGUID { get; set; }//20 char(20)
        [Key()]
        [Column(Order = 1)]
        [StringLength(20)]
        [PdbSyncField]
        public string RelayGUID { get; set; }//20 char(20)
        #endregion

        #region Data Members for Table "PdbJobEquipment"
        [PdbSyncField]
        public DateTime? DateCreated { get; set; }//DateCreated datetime
        [PdbSyncField]
        public DateTime? DateModified { get; set; }//DateModified datetime
        [PdbSyncField]
        public DateTime? DateSynch { get; set; }//DateSynch datetime
        [PdbSyncField]
        public int? bIsDel { get; set; }//bIsDel int()
        [StringLength(62)]
        [PdbSyncField]
        public string DeleteInfo { get; set; }//DeleteInfo char(62)
        [StringLength(20)]
        [PdbSyncField]
        public string AddingUserGUID { get; set; }//AddingUserGUID char(20)
        [StringLength(20)]
        [PdbSyncField]
        public string LastModBy { get; set; }//LastModBy char(20)
        [PdbSyncField]
        public DateTime? SynchWriteDate { get; set; }//SynchWriteDate smalldatetime
        [PdbSyncField]
        public int? StatFlg { get; set; }//StatFlg int()
        [PdbSyncField]
        public byte? bLocked { get; set; }//bLocked bit
        public DbLargeString LockInfo;//LockInfo char()
        /// <summary>
        /// TreeOrder is nullable, so code that orders equipment by it has to place rows with no
        /// value itself.
        /// </summary>
        [PdbSyncField]
        public int? TreeOrder { get; set; }//TreeOrder int()
        #endregion

    }//close table object: PdbJobEquipment
    #endregion

    #region Table PdbJobInfo

    /// <summary>
    /// One row per job per variable name. Setting the same Variable again for a job updates the row
    /// instead of adding one.
    /// </summary>
    [Table("PdbJobInfo")]
    [SyncTable(PdbDataContext.TABLE_ID.PdbJobInfo, regionJoin: "JobGUID=PdbJob.JobGUID")]
    public class PdbJobInfo
    {
        #region Key Fields for Table "PdbJobInfo"
        [Key()]
        [Column(Order = 0)]
        [StringLength(20)]
        [PdbSyncField]
        public string JobGUID { get; set; }//20 char(20)
        /// <summary>
        /// Variable names over 50 characters do not fit this key column.
        /// </summary>
        [Key()]
        [Column(Order = 1)]
        [StringLength(50)]
        [PdbSyncField]
        public string Variable { get; set; }//50 char(50)
        #endregion

        #region Data Members for Table "PdbJobInfo"
        [StringLength(255)]
        [PdbSyncField]
        public string StrVal { get; set; }//StrVal char(255)
        [PdbSyncField]
        public int? bCleared { get; set; }//bCleared int()
        [PdbSyncField]
        public DateTime? DateModified { get; set; }//DateModified datetime
        [PdbSyncField]
        public DateTime? SynchWriteDate { get; set; }//SynchWriteDate smalldatetime
        #endregion

    }//close table object: PdbJobInfo
    #endregion

    #region Table PdbJob_Print_Order

    /// <summary>
    /// JobGUID alone is the key, so a job has at most one print-order row.
    /// </summary>
    [Table("PdbJob_Print_Order")]
    [SyncTable(PdbDataContext.TABLE_ID.PdbJob_Print_Order, regionJoin: "JobGUID=PdbJob.JobGUID")]
    public class PdbJob_Print_Order
    {
        #region Key Fields for Table "PdbJob_Print_Order"
        [Key()]
        [StringLength(20)]
        [PdbSyncField]
        public string JobGUID { get; set; }//20 char(20)
        #endregion

        #region Data Members for Table "PdbJob_Print_Order"
        [PdbSyncField]
        public DateTime? DateModified { get; set; }//DateModified datetime
        [PdbSyncField]
        public byte? bNumberPages { get; set; }//bNumberPages bit
        [PdbSyncField]
        public byte? bIncludePageCount { get; set; }//bIncludePageCount bit
        /// <summary>
        /// No StringLength is given, so unlike the other strings here the length of this sort
        /// string is not limited by an annotation.
        /// </summary>
        [PdbSyncField]
        public string SqlSortStr { get; set; }//SqlSortStr NULL
        [PdbSyncField]
        public byte? bHoldNumPgs { get; set; }//bHoldNumPgs bit
        [PdbSyncField]
        public DateTime? SynchWriteDate { get; set; }//SynchWriteDate smalldatetime
        #endregion

    }//close table object: PdbJob_Print_Order
    #endregion

    #region Table PdbRegions

    [Table("PdbRegions")]
    [SyncTable(PdbDataContext.TABLE_ID.PdbRegions)]
    public class PdbRegions
    {
        #region Key Fields for Table "PdbRegions"
        [Key()]
        [StringLength(20)]
        [PdbSyncField]
        public string RegionGUID { get; set; }//20 char(20)
        #endregion

        #region Data Members for Table "PdbRegions"
        [StringLength(100)]
        [PdbSyncField]
        public string RegionDescrip { get; set; }//RegionDescrip char(100)
        [PdbSyncField]
        public DateTime? DateModified { get; set; }//DateModified datetime
        [PdbSyncField]
        public DateTime? DateCreated { get; set; }//DateCreated datetime
        [PdbSyncField]
        public DateTime? DateSynch { get; set; }//DateSynch datetime
        [PdbSyncField]
        public int? bIsActive { get; set; }//bIsActive int()
        [PdbSyncField]
        public int? bIsDel { get; set; }//bIsDel int()
        [StringLength(62)]
        [PdbSyncField]
        public string DeleteInfo { get; set; }//DeleteInfo char(62)
        [PdbSyncField]
        public DateTime? SynchWriteDate { get; set; }//SynchWriteDate smalldatetime
        #endregion

    }//close table object: PdbRegions
    #endregion

    #region Table PdbResultCompliance

    /// <summary>
    /// ResultComplianceGUID is the key. ResultsGUID is an ordinary column, so one result header can
    /// own many compliance rows.
    /// </summary>
    [Table("PdbResultCompliance")]
    [SyncTable(PdbDataContext.TABLE_ID.PdbResultCompliance, regionJoin: "ResultsGUID=Results_Header.ResultsGUID")]
    public class PdbResultCompliance
    {
        #region Key Fields for Table "PdbResultCompliance"
        [Key()]
        [StringLength(20)]
        [PdbSyncField]
        public string ResultComplianceGUID { get; set; }//20 char(20)
        #endregion

        #region Data Members for Table "PdbResultCompliance"
        [StringLength(20)]
        [PdbSyncField]
        public string ResultsGUID { get; set; }//ResultsGUID char(20)
        [StringLength(20)]
        [PdbSyncField]
        public string CategoryGUID { get; set; }//CategoryGUID char(20)
        [StringLength(20)]
        [PdbSyncField]
        public string SubCategoryGUID { get; set; }//SubCategoryGUID char(20)
        [PdbSyncField]
        public int? UserNum0 { get; set; }//UserNum0 int()
        [PdbSyncField]
        public int? UserNum1 { get; set; }//UserNum1 int()
        [PdbSyncField]
        public int? UserNum2 { get; set; }//UserNum2 int()
        [StringLength(80)]
        [PdbSyncField]
        public string UserStr0 { get; set; }//UserStr0 char(80)
        [StringLength(80)]
        [PdbSyncField]
        public string UserStr1 { get; set; }//UserStr1 char(80)
        [StringLength(80)]
        [PdbSyncField]
        public string UserStr2 { get; set; }//UserStr2 char(80)
        [PdbSyncField]
        public int? bIsDel { get; set; }//bIsDel int()
        [StringLength(62)]
        [PdbSyncField]
        public string DeleteInfo { get; set; }//DeleteInfo char(62)
        [PdbSyncField]
        public DateTime? DateModified { get; set; }//DateModified datetime
        [PdbSyncField]
        public DateTime? DateCreated { get; set; }//DateCreated datetime
        [PdbSyncField]
        public DateTime? SynchWriteDate { get; set; }//SynchWriteDate smalldatetime
        [PdbSyncField]
        public int? StatFlg { get; set; }//StatFlg int()
        [PdbSyncField]
        public byte? bLocked { get; set; }//bLocked bit
        public DbLargeString LockInfo;//LockInfo char()
        #endregion

    }//close table object: PdbResultCompliance
    #endregion

    #region Table PdbSmartField

    /// <summary>
    /// Unlike the other tables, the smart-field tables carry no SyncTable attribute, even though
    /// their members are flagged PdbSyncField.
    /// </summary>
    [Table("PdbSmartField")]
    public class PdbSmartField
    {
        #region Key Fields for Table "PdbSmartField"
        [Key()]
        [StringLength(20)]
        [PdbSyncField]
        public string SfTag { get; set; }//20 char(20)
        #endregion

        #region Data Members for Table "PdbSmartField"
        [StringLength(40)]
        [PdbSyncField]
        public string SfDescr { get; set; }//SfDescr char(40)
        [PdbSyncField]
        public DateTime? DateModified { get; set; }//DateModified datetime
        [StringLength(255)]
        [PdbSyncField]
        public string DepDescr { get; set; }//DepDescr char(255)
        /// <summary>
        /// In the smart-field tables bIsDel is a bit held as byte?, while other tables use int?.
        /// Code shared between the two kinds has to handle both types.
        /// </summary>
        [PdbSyncField]
        public byte? bIsDel { get; set; }//bIsDel bit
        [StringLength(62)]
        [PdbSyncField]
        public string DeleteInfo { get; set; }//DeleteInfo char(62)
        [PdbSyncField]
        public byte? bList { get; set; }//bList bit
        #endregion

    }//close table object: PdbSmartField
    #endregion

    #region Table PdbSmartFieldDep

    /// <summary>
    /// Key is DepId, SfTag and DepValues together, so the same tag and values may appear under
    /// different DepIds.
    /// </summary>
    [Table("PdbSmartFieldDep")]
    public class PdbSmartFieldDep
    {
        #region Key Fields for Table "PdbSmartFieldDep"
        [Key()]
        [Column(Order = 0)]
        [DatabaseGenerated(DatabaseGeneratedOption.None)]
        [PdbSyncField]
        public int DepId { get; set; }//DepId int()
        [Key()]
        [Column(Order = 1)]
        [StringLength(20)]
        [PdbSyncField]
        public string SfTag { get; set; }//20 char(20)
        /// <summary>
        /// DepValues is a key column with no length limit and is noted as text, so the whole value
        /// takes part in key equality.
        /// </summary>
        [Key()]
        [Column(Order = 2)]
        [PdbSyncField]
        public string DepValues { get; set; }//DepValues text()
        #endregion

    }//close table object: PdbSmartFieldDep
    #endregion

    #region Table PdbSmartValuesDbl

    /// <summary>
    /// Key is DepId plus the double value itself. Key matching uses exact floating-point equality,
    /// so values that differ only in their last bits are stored as separate rows.
    /// </summary>
    [Table("PdbSmartValuesDbl")]
    public class PdbSmartValuesDbl
    {
        #region Key Fields for Table "PdbSmartValuesDbl"
        [Key()]
        [Column(Order = 0)]
        [DatabaseGenerated(DatabaseGeneratedOption.None)]
        [PdbSyncField]
        public int DepId { get; set; }//DepId int()
        [Key()]
        [Column(Order = 1)]
        [PdbSyncField]
        public double dValue { get; set; }//dValue float(53)
        #endregion

        #region Data Members for Table "PdbSmartValuesDbl"
        /// <summary>
        /// RepCount and RepCountLastSync are both kept, so the change since the last sync can be
        /// found by subtracting them. For example, 7 and 4 give 3 new repetitions.
        /// </summary>
        [PdbSyncField]
        public int? RepCount { get; set; }//RepCount int()
        [PdbSyncField]
        public int? RepCountLastSync { get; set; }//RepCountLastSync int()
        [PdbSyncField]
        public byte? bIsDel { get; set; }//bIsDel bit
        #endregion

    }//close table object: PdbSmartValuesDbl
    #endregion

    #region Table PdbSmartValuesStr

    /// <summary>
    /// Key is DepId plus StrValue: each string value is held once per DepId, and strings over 80
    /// characters do not fit.
    /// </summary>
    [Table("PdbSmartValuesStr")]
    public class PdbSmartValuesStr
    {
        #region Key Fields for Table "PdbSmartValuesStr"
        [Key()]
        [Column(Order = 0)]
        [DatabaseGenerated(DatabaseGeneratedOption.None)]
        [PdbSyncField]
        public int DepId { get; set; }//DepId int()
        [Key()]
        [Column(Order = 1)]
        [StringLength(80)]
        [PdbSyncField]
        public string StrValue { get; set; }//80 char(80)
        #endregion

        #region Data Members for Table "PdbSmartValuesStr"
        [PdbSyncField]
        public DateTime? DateModified { get; set; }//DateModified datetime
        [PdbSyncField]
        public byte? bIsDel { get; set; }//bIsDel bit
        #endregion

    }//close table object: PdbSmartValuesStr
    #endregion

}//close namespace Schema177
