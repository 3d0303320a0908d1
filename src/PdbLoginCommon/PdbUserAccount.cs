using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using PdbDataModel;
using static CmnDatabaseExt.DbExtensions;

namespace PdbLoginCommon
{
  /// <summary>
  /// A user account: the columns that ModUser carries, plus the account's security information.
  /// </summary>
  [Table("PdbUserAccount")]
  public class PdbUserAccount
  {
    public DbLargeString LockInfo;

    [Key]
    [StringLength(20)]
    [PdbSyncField]
    public String UserGUID { get; set; }

    [StringLength(80)]
    [PdbSyncField]
    public String UserName { get; set; }

    [StringLength(160)]
    [PdbSyncField]
    public String FullName { get; set; }

    [StringLength(160)]
    [PdbSyncField]
    public String Description { get; set; }

    [StringLength(120)]
    [PdbSyncField]
    public String Passwrd { get; set; }

    [PdbSyncField]
    public Int32? Privilege { get; set; }

    [PdbSyncField]
    public Int32? bUserMustChange { get; set; }

    [PdbSyncField]
    public Int32? bUserCannotChange { get; set; }

    [PdbSyncField]
    public Int32? bAccountDisabled { get; set; }

    [PdbSyncField]
    public DateTime? DateModified { get; set; }

    [PdbSyncField]
    public DateTime? DateCreated { get; set; }

    [PdbSyncField]
    public DateTime? DateSynch { get; set; }

    [PdbSyncField]
    public Int32? bIsDel { get; set; }

    [StringLength(62)]
    [PdbSyncField]
    public String DeleteInfo { get; set; }

    [StringLength(20)]
    [PdbSyncField]
    public String RegionGuid { get; set; }

    [PdbSyncField]
    public DateTime? RegionDate { get; set; }

    [PdbSyncField]
    public String PhoneNo { get; set; }

    [PdbSyncField]
    public String Email { get; set; }

    [PdbSyncField]
    public String CustomInfo1 { get; set; }

    [PdbSyncField]
    public String CustomInfo2 { get; set; }

    [PdbSyncField]
    public String CustomInfo3 { get; set; }

    [StringLength(20)]
    [PdbSyncField]
    public String LastModBy { get; set; }

    [StringLength(20)]
    [PdbSyncField]
    public String CreatorGuid { get; set; }

    [PdbSyncField]
    public DateTime? PswdChngDate { get; set; }

    [StringLength(120)]
    [PdbSyncField]
    public String PrevPasswrd1 { get; set; }

    [StringLength(120)]
    [PdbSyncField]
    public String PrevPasswrd2 { get; set; }

    [StringLength(120)]
    [PdbSyncField]
    public String PrevPasswrd3 { get; set; }

    [StringLength(120)]
    [PdbSyncField]
    public String PrevPasswrd4 { get; set; }

    [PdbSyncField]
    public Int32? FeatureMask { get; set; }

    [PdbSyncField]
    public DateTime? SynchWriteDate { get; set; }

    [PdbSyncField]
    public Int32? StatFlg { get; set; }

    [PdbSyncField]
    public Byte? bLocked { get; set; }

    [StringLength(200)]
    [PdbSyncField]
    public String AdSid { get; set; }

    [PdbSyncField]
    public String SecurityInfoStr { get; set; }

    [NotMapped]
    public string UserNameClearText { get { throw new NotImplementedException(); } set { throw new NotImplementedException(); } }
    [NotMapped]
    public string FullNameClearText { get { throw new NotImplementedException(); } set { throw new NotImplementedException(); } }
    [NotMapped]
    public string DescriptionClearText { get { throw new NotImplementedException(); } set { throw new NotImplementedException(); } }
    [NotMapped]
    public PdbPermissionsInfo PermissionsInfo { get { throw new NotImplementedException(); } }

    public void UpdateSecurityInfo() { throw new NotImplementedException(); }
    public string GetSigningKey(bool bIncludeHistory) { throw new NotImplementedException(); }
    public void SetLocalAccountPassword(string password, bool forceExpire, bool preHashedPassword) { throw new NotImplementedException(); }
  }

  /// <summary>
  /// Which regions an account may retrieve.
  /// </summary>
  public class PdbPermissionsInfo
  {
    public bool RestrictDatabaseRetrieval { get; set; }
    public List<string> AllowedRetrievalRegions { get; set; }
  }

  /// <summary>
  /// The account shape of databases from before the enhanced security, read and rewritten by the
  /// upgrade.
  /// </summary>
  [Table("PdbUserAccount")]
  public class PdbUserAccountEnhSecurityUpgrade : PdbUserAccount
  {
  }
}
