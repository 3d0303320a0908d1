/*
 * Holds the same Name/ConfigValue pairs as PdbConfig but has no SyncTable attribute and no date
 * columns.
 */
using static CmnDatabaseExt.DbExtensions;
using PdbDataModel.Entities.Schema177;
using System;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using CmnGeneral;

namespace PdbDataModel.Entities.Schema177
{
  [ Table("PdbConfig_Local") ]
  public class PdbConfig_Local
  {

    [ Key ]
    [ StringLength(20) ]
    [ PdbSyncField ]
    public String Name { get; set; }
    
    [ PdbSyncField ]
    public String ConfigValue { get; set; }


  }
}
