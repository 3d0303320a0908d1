/*
 * Maps each row of the PdbExtDoc table to an entity keyed by ExtDocGUID. It stores file metadata,
 * four Misc text columns, storage settings and the common bookkeeping columns. ExtDoc is a public
 * large-binary field and LockInfo a large-string field, neither marked PdbSyncField. ItemGUID is
 * paired through SyncTable with keys of three tables.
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
  /// The last SyncTable argument is comma-separated and pairs ItemGUID with Relay.RelayGUID,
  /// PdbJob.JobGUID and Results_Header.ResultsGUID in turn.
  /// </summary>
  [ Table("PdbExtDoc") ]
  [ SyncTable(PdbDataContext.TABLE_ID.PdbExtDoc, null, null, null, "ItemGUID=Relay.RelayGUID,ItemGUID=PdbJob.JobGUID,ItemGUID=Results_Header.ResultsGUID") ]
  public class PdbExtDoc
  {
    /// <summary>
    /// Use for special case when model and database column names don't match
    /// </summary>
    public DbLargeBinary ExtDoc;
    /// <summary>
    /// Like ExtDoc, a public field instead of a property, so it is outside the attributed column
    /// properties.
    /// </summary>
    public DbLargeString LockInfo;

    [ Key ]
    [ StringLength(20) ]
    [ PdbSyncField ]
    public String ExtDocGUID { get; set; }
    
    [ StringLength(100) ]
    [ PdbSyncField ]
    public String FileName { get; set; }
    
    [ StringLength(100) ]
    [ PdbSyncField ]
    public String Misc0 { get; set; }
    
    [ StringLength(100) ]
    [ PdbSyncField ]
    public String Misc1 { get; set; }
    
    [ StringLength(100) ]
    [ PdbSyncField ]
    public String Misc2 { get; set; }
    
    [ StringLength(100) ]
    [ PdbSyncField ]
    public String Misc3 { get; set; }
    
    [ PdbSyncField ]
    public DateTime? DateModified { get; set; }
    
    [ PdbSyncField ]
    public DateTime? DateCreated { get; set; }
    
    [ PdbSyncField ]
    public DateTime? DateSynch { get; set; }
    
    [ PdbSyncField ]
    public Int32? bIsDel { get; set; }
    
    [ StringLength(62) ]
    [ PdbSyncField ]
    public String DeleteInfo { get; set; }
    
    [ StringLength(20) ]
    [ PdbSyncField ]
    public String LastModBy { get; set; }
    
    [ StringLength(20) ]
    [ PdbSyncField ]
    public String CreatorGuid { get; set; }
    
    /// <summary>
    /// ItemGUID is 20 characters like the keys it is paired with, and it is not part of this
    /// table's key.
    /// </summary>
    [ StringLength(20) ]
    [ PdbSyncField ]
    public String ItemGUID { get; set; }
    
    [ PdbSyncField ]
    public Int32? DocType { get; set; }
    
    [ PdbSyncField ]
    public DateTime? SynchWriteDate { get; set; }
    
    [ PdbSyncField ]
    public Int32? StatFlg { get; set; }
    
    [ PdbSyncField ]
    public Byte? bLocked { get; set; }
    
    /// <summary>
    /// eStorageBehavior is a nullable Int32 with no declared range; StoragePath below is capped at
    /// 100 characters, the same as FileName.
    /// </summary>
    [ PdbSyncField ]
    public Int32? eStorageBehavior { get; set; }
    
    [ StringLength(100) ]
    [ PdbSyncField ]
    public String StoragePath { get; set; }


  }
}
