/*
 * Maps each row of the PdbAddrInfo table to an entity keyed by AddrGUID and registered with
 * SyncTable. It carries address, contact and web-login columns plus the same bookkeeping columns
 * the header table uses (dates, bIsDel, DeleteInfo, LastModBy, CreatorGuid, StatFlg, bLocked).
 * CompanyGUID holds a 20-character value the same size as PdbAddrHeader's key. Notes and LockInfo
 * are public large-value fields outside the PdbSyncField-marked properties.
 */
using static CmnDatabaseExt.DbExtensions;
using PdbDataModel.Entities.Schema177;
using System;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using CmnGeneral;

namespace PdbDataModel.Entities.Schema177
{
  [ Table("PdbAddrInfo") ]
  [ SyncTable(PdbDataContext.TABLE_ID.PdbAddrInfo, null, null, null, null) ]
  public class PdbAddrInfo
  {
    /// <summary>
    /// Use for special case when model and database column names don't match
    /// </summary>
    public DbLargeString Notes;
    /// <summary>
    /// Second large-string field, declared like Notes as a public field rather than a property, and
    /// with no PdbSyncField marker.
    /// </summary>
    public DbLargeString LockInfo;

    [ Key ]
    [ StringLength(20) ]
    [ PdbSyncField ]
    public String AddrGUID { get; set; }
    
    /// <summary>
    /// Not part of the key, so many address rows may share one CompanyGUID value.
    /// </summary>
    [ StringLength(20) ]
    [ PdbSyncField ]
    public String CompanyGUID { get; set; }
    
    [ PdbSyncField ]
    public Int32? Type { get; set; }
    
    [ StringLength(100) ]
    [ PdbSyncField ]
    public String AddrLn1 { get; set; }
    
    [ StringLength(80) ]
    [ PdbSyncField ]
    public String AddrLn2 { get; set; }
    
    [ StringLength(40) ]
    [ PdbSyncField ]
    public String City { get; set; }
    
    [ StringLength(40) ]
    [ PdbSyncField ]
    public String State { get; set; }
    
    [ StringLength(20) ]
    [ PdbSyncField ]
    public String Country { get; set; }
    
    /// <summary>
    /// Zip is capped at 10 characters, so longer postal codes exceed the declared limit.
    /// </summary>
    [ StringLength(10) ]
    [ PdbSyncField ]
    public String Zip { get; set; }
    
    [ PdbSyncField ]
    public Int32? bIsMailingAddr { get; set; }
    
    /// <summary>
    /// FirstName and LastName are each held to 20 characters, shorter than AddrLn1 at 100 or
    /// MailCode at 80.
    /// </summary>
    [ StringLength(20) ]
    [ PdbSyncField ]
    public String FirstName { get; set; }
    
    [ StringLength(20) ]
    [ PdbSyncField ]
    public String LastName { get; set; }
    
    [ StringLength(80) ]
    [ PdbSyncField ]
    public String MailCode { get; set; }
    
    [ StringLength(20) ]
    [ PdbSyncField ]
    public String Phone { get; set; }
    
    [ StringLength(10) ]
    [ PdbSyncField ]
    public String PhoneExt { get; set; }
    
    [ StringLength(20) ]
    [ PdbSyncField ]
    public String Fax { get; set; }
    
    [ StringLength(10) ]
    [ PdbSyncField ]
    public String FaxExt { get; set; }
    
    [ StringLength(40) ]
    [ PdbSyncField ]
    public String Email { get; set; }
    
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
    
    [ PdbSyncField ]
    public Byte? bImported { get; set; }
    
    /// <summary>
    /// WebUser and WebPass are limited to 80 characters each; WebPriv below is a nullable Int32
    /// with no declared range.
    /// </summary>
    [ StringLength(80) ]
    [ PdbSyncField ]
    public String WebUser { get; set; }
    
    [ StringLength(80) ]
    [ PdbSyncField ]
    public String WebPass { get; set; }
    
    [ PdbSyncField ]
    public Int32? WebPriv { get; set; }
    
    [ StringLength(20) ]
    [ PdbSyncField ]
    public String Mobile { get; set; }
    
    [ StringLength(20) ]
    [ PdbSyncField ]
    public String RegionGuid { get; set; }
    
    [ PdbSyncField ]
    public DateTime? RegionDate { get; set; }
    
    [ StringLength(50) ]
    [ PdbSyncField ]
    public String AddrNeutralId { get; set; }
    
    [ StringLength(20) ]
    [ PdbSyncField ]
    public String LastModBy { get; set; }
    
    [ StringLength(20) ]
    [ PdbSyncField ]
    public String CreatorGuid { get; set; }
    
    /// <summary>
    /// SynchWriteDate is kept apart from DateSynch; both are nullable and independent in this
    /// model.
    /// </summary>
    [ PdbSyncField ]
    public DateTime? SynchWriteDate { get; set; }
    
    [ PdbSyncField ]
    public Int32? StatFlg { get; set; }
    
    /// <summary>
    /// Byte? like bImported, while bIsDel and bIsMailingAddr are Int32?.
    /// </summary>
    [ PdbSyncField ]
    public Byte? bLocked { get; set; }


  }
}
