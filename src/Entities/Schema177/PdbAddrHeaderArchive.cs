/*
 * Mirrors PdbAddrHeader column for column and adds DateArchived. DateModified becomes a required
 * part of a two-column key, so one company can have several stored rows. The class is registered
 * with SyncTable under its own TABLE_ID entry and holds no logic.
 */
using static CmnDatabaseExt.DbExtensions;
using PdbDataModel.Entities.Schema177;
using System;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using CmnGeneral;

namespace PdbDataModel.Entities.Schema177
{
  [ Table("PdbAddrHeaderArchive") ]
  [ SyncTable(PdbDataContext.TABLE_ID.PdbAddrHeaderArchive, null, null, null, null) ]
  public class PdbAddrHeaderArchive
  {
    /// <summary>
    /// Use for special case when model and database column names don't match
    /// </summary>
    public DbLargeString LockInfo;

    /// <summary>
    /// First part of the composite key. The Column Order values give the key's column order as
    /// CompanyGUID, then DateModified.
    /// </summary>
    [ Key ]
    [ Column ( Order = 0 ) ]
    [ StringLength(20) ]
    [ PdbSyncField ]
    public String CompanyGUID { get; set; }
    
    /// <summary>
    /// Non-nullable here, unlike in PdbAddrHeader, because a key column cannot be null. For
    /// example, rows (X, 1 Jan) and (X, 2 Jan) for the same CompanyGUID X are distinct, but a
    /// second row for (X, 1 Jan) collides.
    /// </summary>
    [ Key ]
    [ Column ( Order = 1 ) ]
    [ PdbSyncField ]
    public DateTime DateModified { get; set; }
    
    [ PdbSyncField ]
    public Int32? CType { get; set; }
    
    [ StringLength(100) ]
    [ PdbSyncField ]
    public String Name { get; set; }
    
    [ PdbSyncField ]
    public DateTime? DateCreated { get; set; }
    
    [ PdbSyncField ]
    public DateTime? DateSynch { get; set; }
    
    [ PdbSyncField ]
    public Int32? bIsDel { get; set; }
    
    [ StringLength(62) ]
    [ PdbSyncField ]
    public String DeleteInfo { get; set; }
    
    [ PdbSyncField ]
    public Byte? bImported { get; set; }
    
    [ PdbSyncField ]
    public String DefaultOrderBy { get; set; }
    
    [ StringLength(50) ]
    [ PdbSyncField ]
    public String HdrNeutralId { get; set; }
    
    [ StringLength(20) ]
    [ PdbSyncField ]
    public String LastModBy { get; set; }
    
    [ StringLength(20) ]
    [ PdbSyncField ]
    public String CreatorGuid { get; set; }
    
    [ PdbSyncField ]
    public DateTime? SynchWriteDate { get; set; }
    
    [ PdbSyncField ]
    public Int32? StatFlg { get; set; }
    
    [ PdbSyncField ]
    public Byte? bLocked { get; set; }
    
    /// <summary>
    /// The only column not found in PdbAddrHeader.
    /// </summary>
    [ PdbSyncField ]
    public DateTime? DateArchived { get; set; }


  }
}
