/*
 * Maps each row of the ModUser table to a plain class whose auto-properties are the table's
 * columns, with UserGUID as the only key. The SyncTable attribute registers the class under its
 * TABLE_ID entry. Every property also carries PdbSyncField. LockInfo is a public field rather than
 * a property and has no PdbSyncField marker. The class holds no logic, and StringLength sets the
 * maximum length that validation and schema building allow for each text column.
 */
using static CmnDatabaseExt.DbExtensions;
using PdbDataModel.Entities.Schema177;
using System;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using CmnGeneral;

namespace PdbDataModel.Entities.Schema177
{
  [ Table("ModUser") ]
  [ SyncTable(PdbDataContext.TABLE_ID.ModUser, null, null, null, null) ]
  public class ModUser
  {
    /// <summary>
    /// Use for special case when model and database column names don't match
    /// </summary>
    public DbLargeString LockInfo;

    /// <summary>
    /// Single-column primary key capped at 20 characters, the same size as RegionGuid, LastModBy
    /// and CreatorGuid, so one string alone identifies a user row.
    /// </summary>
    [ Key ]
    [ StringLength(20) ]
    [ PdbSyncField ]
    public String UserGUID { get; set; }
    
    [ StringLength(80) ]
    [ PdbSyncField ]
    public String UserName { get; set; }
    
    [ StringLength(160) ]
    [ PdbSyncField ]
    public String FullName { get; set; }
    
    [ StringLength(160) ]
    [ PdbSyncField ]
    public String Description { get; set; }
    
    /// <summary>
    /// Limited to 120 characters. PrevPasswrd1 to PrevPasswrd4 below use the same 120 limit, so any
    /// value that fits here also fits in those columns.
    /// </summary>
    [ StringLength(120) ]
    [ PdbSyncField ]
    public String Passwrd { get; set; }
    
    [ PdbSyncField ]
    public Int32? Privilege { get; set; }
    
    [ PdbSyncField ]
    public Int32? bUserMustChange { get; set; }
    
    [ PdbSyncField ]
    public Int32? bUserCannotChange { get; set; }
    
    [ PdbSyncField ]
    public Int32? bAccountDisabled { get; set; }
    
    /// <summary>
    /// Every date column here is a nullable DateTime, so a missing date reads as null rather than
    /// as a default DateTime value.
    /// </summary>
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
    public String RegionGuid { get; set; }
    
    [ PdbSyncField ]
    public DateTime? RegionDate { get; set; }
    
    /// <summary>
    /// PhoneNo, Email and the three CustomInfo columns have no StringLength, so the model declares
    /// no maximum length for them.
    /// </summary>
    [ PdbSyncField ]
    public String PhoneNo { get; set; }
    
    [ PdbSyncField ]
    public String Email { get; set; }
    
    [ PdbSyncField ]
    public String CustomInfo1 { get; set; }
    
    [ PdbSyncField ]
    public String CustomInfo2 { get; set; }
    
    [ PdbSyncField ]
    public String CustomInfo3 { get; set; }
    
    [ StringLength(20) ]
    [ PdbSyncField ]
    public String LastModBy { get; set; }
    
    [ StringLength(20) ]
    [ PdbSyncField ]
    public String CreatorGuid { get; set; }
    
    [ PdbSyncField ]
    public DateTime? PswdChngDate { get; set; }
    
    [ StringLength(120) ]
    [ PdbSyncField ]
    public String PrevPasswrd1 { get; set; }
    
    [ StringLength(120) ]
    [ PdbSyncField ]
    public String PrevPasswrd2 { get; set; }
    
    [ StringLength(120) ]
    [ PdbSyncField ]
    public String PrevPasswrd3 { get; set; }
    
    [ StringLength(120) ]
    [ PdbSyncField ]
    public String PrevPasswrd4 { get; set; }
    
    [ PdbSyncField ]
    public Int32? FeatureMask { get; set; }
    
    [ PdbSyncField ]
    public DateTime? SynchWriteDate { get; set; }
    
    [ PdbSyncField ]
    public Int32? StatFlg { get; set; }
    
    /// <summary>
    /// Unlike bIsDel, bAccountDisabled and the other Int32? flags in this class, this flag is a
    /// nullable Byte, which maps to a one-byte column.
    /// </summary>
    [ PdbSyncField ]
    public Byte? bLocked { get; set; }
    
    [ StringLength(200) ]
    [ PdbSyncField ]
    public String AdSid { get; set; }


  }
}
