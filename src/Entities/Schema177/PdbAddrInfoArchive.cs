/*
 * Mirrors PdbAddrInfo and adds DateArchived. DateModified becomes a required second part of a
 * two-column key, so several rows can exist for one AddrGUID. As in PdbAddrInfo, Notes and
 * LockInfo are public fields with no PdbSyncField marker. The class has no logic of its own.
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
  /// The last SyncTable argument pairs this table's AddrGUID with PdbAddrInfo.AddrGUID, which the
  /// other archive and base tables shown leave null, except PdbCompliance and PdbExtDoc.
  /// </summary>
  [ Table("PdbAddrInfoArchive") ]
  [ SyncTable(PdbDataContext.TABLE_ID.PdbAddrInfoArchive, null, null, null, "AddrGUID=PdbAddrInfo.AddrGUID") ]
  public class PdbAddrInfoArchive
  {
    /// <summary>
    /// Use for special case when model and database column names don't match
    /// </summary>
    public DbLargeString Notes;
    public DbLargeString LockInfo;

    /// <summary>
    /// First key column. Column Order sets the composite key to AddrGUID, then DateModified.
    /// </summary>
    [ Key ]
    [ Column ( Order = 0 ) ]
    [ StringLength(20) ]
    [ PdbSyncField ]
    public String AddrGUID { get; set; }
    
    /// <summary>
    /// Required because it is part of the key. For example, two rows for AddrGUID A dated 1 Jan and
    /// 2 Jan are distinct, while two rows for A both dated 1 Jan share one key.
    /// </summary>
    [ Key ]
    [ Column ( Order = 1 ) ]
    [ PdbSyncField ]
    public DateTime DateModified { get; set; }
    
    /// <summary>
    /// Not part of the key here, so archive rows are found by address, not by company.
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
    
    [ StringLength(10) ]
    [ PdbSyncField ]
    public String Zip { get; set; }
    
    [ PdbSyncField ]
    public Int32? bIsMailingAddr { get; set; }
    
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
    
    /// <summary>
    /// Email is capped at 40 characters, half of WebUser's 80.
    /// </summary>
    [ StringLength(40) ]
    [ PdbSyncField ]
    public String Email { get; set; }
    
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
    
    [ PdbSyncField ]
    public DateTime? SynchWriteDate { get; set; }
    
    [ PdbSyncField ]
    public Int32? StatFlg { get; set; }
    
    [ PdbSyncField ]
    public Byte? bLocked { get; set; }
    
    /// <summary>
    /// The only column absent from PdbAddrInfo, nullable like the other non-key dates.
    /// </summary>
    [ PdbSyncField ]
    public DateTime? DateArchived { get; set; }


  }
}
