/*
 * Maps each row of the PdbCompliance table to an entity keyed by ComplianceGUID. It holds
 * RelayGUID, CategoryGUID and SubCategoryGUID strings sized like other GUID columns, maintenance
 * and compliance settings, and generic UserNum/UserStr slots. The SyncTable registration pairs
 * RelayGUID with Relay.RelayGUID. The class has no behaviour.
 */
using static CmnDatabaseExt.DbExtensions;
using PdbDataModel.Entities.Schema177;
using System;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using CmnGeneral;

namespace PdbDataModel.Entities.Schema177
{
  /// <summary>
  /// The last argument ties this table's RelayGUID column to Relay.RelayGUID, in the same
  /// column=Table.Column form used elsewhere.
  /// </summary>
  [ Table("PdbCompliance") ]
  [ SyncTable(PdbDataContext.TABLE_ID.PdbCompliance, null, null, null, "RelayGUID=Relay.RelayGUID") ]
  public class PdbCompliance
  {
    /// <summary>
    /// Use for special case when model and database column names don't match
    /// </summary>
    public DbLargeString LockInfo;

    [ Key ]
    [ StringLength(20) ]
    [ PdbSyncField ]
    public String ComplianceGUID { get; set; }
    
    [ StringLength(20) ]
    [ PdbSyncField ]
    public String RelayGUID { get; set; }
    
    /// <summary>
    /// CategoryGUID is 20 characters, the same size as PdbCategory's key, as is SubCategoryGUID.
    /// </summary>
    [ StringLength(20) ]
    [ PdbSyncField ]
    public String CategoryGUID { get; set; }
    
    [ StringLength(20) ]
    [ PdbSyncField ]
    public String SubCategoryGUID { get; set; }
    
    /// <summary>
    /// The e-prefixed columns are nullable Int32 with no declared range; valid values are not
    /// limited by this class.
    /// </summary>
    [ PdbSyncField ]
    public Int32? eMaintenancePeriodType { get; set; }
    
    /// <summary>
    /// Nullable Byte flag, stored apart from MaintenanceInterval, which holds the numeric interval.
    /// </summary>
    [ PdbSyncField ]
    public Byte? bMaintenanceAbs { get; set; }
    
    [ PdbSyncField ]
    public Int32? MaintenanceInterval { get; set; }
    
    [ PdbSyncField ]
    public Int32? eComplianceType { get; set; }
    
    [ PdbSyncField ]
    public Int32? Risk { get; set; }
    
    /// <summary>
    /// Five numeric slots, UserNum0 to UserNum4, and six 80-character text slots, UserStr0 to
    /// UserStr5, twice the count found in PdbCategory.
    /// </summary>
    [ PdbSyncField ]
    public Int32? UserNum0 { get; set; }
    
    [ PdbSyncField ]
    public Int32? UserNum1 { get; set; }
    
    [ PdbSyncField ]
    public Int32? UserNum2 { get; set; }
    
    [ PdbSyncField ]
    public Int32? UserNum3 { get; set; }
    
    [ PdbSyncField ]
    public Int32? UserNum4 { get; set; }
    
    [ StringLength(80) ]
    [ PdbSyncField ]
    public String UserStr0 { get; set; }
    
    [ StringLength(80) ]
    [ PdbSyncField ]
    public String UserStr1 { get; set; }
    
    [ StringLength(80) ]
    [ PdbSyncField ]
    public String UserStr2 { get; set; }
    
    [ StringLength(80) ]
    [ PdbSyncField ]
    public String UserStr3 { get; set; }
    
    [ StringLength(80) ]
    [ PdbSyncField ]
    public String UserStr4 { get; set; }
    
    [ StringLength(80) ]
    [ PdbSyncField ]
    public String UserStr5 { get; set; }
    
    [ PdbSyncField ]
    public Int32? bIsDel { get; set; }
    
    [ StringLength(62) ]
    [ PdbSyncField ]
    public String DeleteInfo { get; set; }
    
    [ PdbSyncField ]
    public DateTime? DateModified { get; set; }
    
    [ PdbSyncField ]
    public DateTime? DateCreated { get; set; }
    
    [ PdbSyncField ]
    public DateTime? SynchWriteDate { get; set; }
    
    [ PdbSyncField ]
    public Int32? StatFlg { get; set; }
    
    [ PdbSyncField ]
    public Byte? bLocked { get; set; }


  }
}
