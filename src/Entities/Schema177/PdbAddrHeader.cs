/*
 * Maps each row of the PdbAddrHeader table to an entity keyed by CompanyGUID and registered with
 * SyncTable under its TABLE_ID entry. All properties are marked PdbSyncField, while the LockInfo
 * field is not. The class has no behaviour of its own.
 */
using static CmnDatabaseExt.DbExtensions;
using PdbDataModel.Entities.Schema177;
using System;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using CmnGeneral;

namespace PdbDataModel.Entities.Schema177
{
  [ Table("PdbAddrHeader") ]
  [ SyncTable(PdbDataContext.TABLE_ID.PdbAddrHeader, null, null, null, null) ]
  public class PdbAddrHeader
  {
    /// <summary>
    /// Use for special case when model and database column names don't match
    /// </summary>
    public DbLargeString LockInfo;

    /// <summary>
    /// Only key column, at 20 characters. PdbAddrInfo's CompanyGUID has the same size, so values of
    /// this column fit there.
    /// </summary>
    [ Key ]
    [ StringLength(20) ]
    [ PdbSyncField ]
    public String CompanyGUID { get; set; }
    
    [ PdbSyncField ]
    public Int32? CType { get; set; }
    
    [ StringLength(100) ]
    [ PdbSyncField ]
    public String Name { get; set; }
    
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
    
    /// <summary>
    /// A nullable Byte flag, while bIsDel in the same class is an Int32?, so the two map to
    /// different column widths.
    /// </summary>
    [ PdbSyncField ]
    public Byte? bImported { get; set; }
    
    /// <summary>
    /// No StringLength is declared, so the model sets no length limit on this column.
    /// </summary>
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


  }
}
