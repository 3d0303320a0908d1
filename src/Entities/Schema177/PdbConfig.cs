/*
 * Maps the PdbConfig table as name/value pairs keyed by a 20-character Name, with modification and
 * sync dates, and registers it with SyncTable.
 */
using static CmnDatabaseExt.DbExtensions;
using PdbDataModel.Entities.Schema177;
using System;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using CmnGeneral;

namespace PdbDataModel.Entities.Schema177
{
  [ Table("PdbConfig") ]
  [ SyncTable(PdbDataContext.TABLE_ID.PdbConfig, null, null, null, null) ]
  public class PdbConfig
  {

    [ Key ]
    [ StringLength(20) ]
    [ PdbSyncField ]
    public String Name { get; set; }
    
    /// <summary>
    /// No StringLength is set, so a value has no declared length limit.
    /// </summary>
    [ PdbSyncField ]
    public String ConfigValue { get; set; }
    
    [ PdbSyncField ]
    public DateTime? DateModified { get; set; }
    
    [ PdbSyncField ]
    public DateTime? SynchWriteDate { get; set; }


  }
}
