/*
 * Maps each row of the PdbCategory table to an entity keyed by CategoryGUID and registered with
 * SyncTable. Besides Name, it offers three numeric and three text slots named UserNum and UserStr,
 * plus the usual bIsDel, DeleteInfo, dates, StatFlg and bLocked columns. Unlike the address tables
 * it has no DateSynch column. It has no logic.
 */
using static CmnDatabaseExt.DbExtensions;
using PdbDataModel.Entities.Schema177;
using System;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using CmnGeneral;

namespace PdbDataModel.Entities.Schema177
{
  [ Table("PdbCategory") ]
  [ SyncTable(PdbDataContext.TABLE_ID.PdbCategory, null, null, null, null) ]
  public class PdbCategory
  {
    /// <summary>
    /// Use for special case when model and database column names don't match
    /// </summary>
    public DbLargeString LockInfo;

    [ Key ]
    [ StringLength(20) ]
    [ PdbSyncField ]
    public String CategoryGUID { get; set; }
    
    [ StringLength(80) ]
    [ PdbSyncField ]
    public String Name { get; set; }
    
    /// <summary>
    /// UserNum0 to UserNum2 are nullable Int32 slots, and UserStr0 to UserStr2 below are
    /// 80-character text slots, three of each.
    /// </summary>
    [ PdbSyncField ]
    public Int32? UserNum0 { get; set; }
    
    [ PdbSyncField ]
    public Int32? UserNum1 { get; set; }
    
    [ PdbSyncField ]
    public Int32? UserNum2 { get; set; }
    
    [ StringLength(80) ]
    [ PdbSyncField ]
    public String UserStr0 { get; set; }
    
    [ StringLength(80) ]
    [ PdbSyncField ]
    public String UserStr1 { get; set; }
    
    [ StringLength(80) ]
    [ PdbSyncField ]
    public String UserStr2 { get; set; }
    
    [ PdbSyncField ]
    public Int32? bIsDel { get; set; }
    
    [ StringLength(62) ]
    [ PdbSyncField ]
    public String DeleteInfo { get; set; }
    
    [ PdbSyncField ]
    public DateTime? DateModified { get; set; }
    
    [ PdbSyncField ]
    public DateTime? DateCreated { get; set; }
    
    /// <summary>
    /// Only SynchWriteDate is present; there is no DateSynch column in this class.
    /// </summary>
    [ PdbSyncField ]
    public DateTime? SynchWriteDate { get; set; }
    
    [ PdbSyncField ]
    public Int32? StatFlg { get; set; }
    
    [ PdbSyncField ]
    public Byte? bLocked { get; set; }


  }
}
