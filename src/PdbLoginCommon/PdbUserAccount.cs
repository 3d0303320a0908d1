using System;
using System.Collections.Generic;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using Newtonsoft.Json;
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

    /// <summary>
    /// The columns hold the name, full name and description as they are.
    /// </summary>
    [NotMapped]
    public string UserNameClearText { get { return UserName; } set { UserName = value; } }
    [NotMapped]
    public string FullNameClearText { get { return FullName; } set { FullName = value; } }
    [NotMapped]
    public string DescriptionClearText { get { return Description; } set { Description = value; } }

    /// <summary>
    /// Null when the security information sets no permissions.
    /// </summary>
    [NotMapped]
    public PdbPermissionsInfo PermissionsInfo { get { return ReadSecurityInfo().Permissions; } }

    /// <summary>
    /// Makes a new random 256-bit signing key; the one it replaces goes to the front of the key
    /// history, so packages signed with it still verify.
    /// </summary>
    public void UpdateSecurityInfo()
    {
      SecurityInfo info = ReadSecurityInfo();
      if( info.SigningKey != null )
      {
        info.PreviousSigningKeys.Insert(0, info.SigningKey);
      }
      info.SigningKey = "0x" + Convert.ToHexString(RandomNumberGenerator.GetBytes(32));
      SecurityInfoStr = JsonConvert.SerializeObject(info, Formatting.None,
        new JsonSerializerSettings { NullValueHandling = NullValueHandling.Ignore });
    }

    /// <summary>
    /// The key as a "0x..." literal, followed with bIncludeHistory by the earlier keys, newest
    /// first, comma-separated. "0x" (which verifies nothing) when the account has no key.
    /// </summary>
    public string GetSigningKey(bool bIncludeHistory)
    {
      SecurityInfo info = ReadSecurityInfo();
      string key = info.SigningKey ?? "0x";
      return bIncludeHistory ? String.Join(",", new[] { key }.Concat(info.PreviousSigningKeys)) : key;
    }

    /// <summary>
    /// Stores "iterations:salt:hash" (base64) of PBKDF2-SHA256 over the legacy hash of the password
    /// (uppercase SHA-256 hex of its UTF-8 bytes); a preHashedPassword already is that legacy hash.
    /// The replaced value moves into the history.
    /// </summary>
    public void SetLocalAccountPassword(string password, bool forceExpire, bool preHashedPassword)
    {
      string legacyHash = preHashedPassword ? password : LegacyHash(password);
      byte[] salt = RandomNumberGenerator.GetBytes(SALT_BYTES);
      byte[] hash = Rfc2898DeriveBytes.Pbkdf2(Encoding.UTF8.GetBytes(legacyHash), salt, PBKDF2_ITERATIONS, HashAlgorithmName.SHA256, HASH_BYTES);

      if( Passwrd != null )
      {
        PrevPasswrd4 = PrevPasswrd3;
        PrevPasswrd3 = PrevPasswrd2;
        PrevPasswrd2 = PrevPasswrd1;
        PrevPasswrd1 = Passwrd;
      }
      Passwrd = String.Join(":", PBKDF2_ITERATIONS, Convert.ToBase64String(salt), Convert.ToBase64String(hash));
      PswdChngDate = DateTime.UtcNow;
      bUserMustChange = forceExpire ? 1 : 0;
    }

    /// <summary>
    /// Whether the clear password matches the current or one of the previous passwords. Values not in
    /// the "iterations:salt:hash" form (legacy ones) match nothing.
    /// </summary>
    internal bool IsPasswordInHistory(string password)
    {
      byte[] legacyHash = Encoding.UTF8.GetBytes(LegacyHash(password));
      return new[] { Passwrd, PrevPasswrd1, PrevPasswrd2, PrevPasswrd3, PrevPasswrd4 }.Any(stored => Matches(stored, legacyHash));
    }

    private const int PBKDF2_ITERATIONS = 600000;
    private const int SALT_BYTES = 16;
    private const int HASH_BYTES = 32;

    private static string LegacyHash(string password)
    {
      return Convert.ToHexString(SHA256.HashData(Encoding.UTF8.GetBytes(password)));
    }

    private static bool Matches(string stored, byte[] legacyHash)
    {
      string[] parts = stored?.Split(':');
      if( parts == null || parts.Length != 3 || !int.TryParse(parts[0], out int iterations) )
      {
        return false;
      }
      byte[] expected = Convert.FromBase64String(parts[2]);
      byte[] actual = Rfc2898DeriveBytes.Pbkdf2(legacyHash, Convert.FromBase64String(parts[1]), iterations, HashAlgorithmName.SHA256, expected.Length);
      return CryptographicOperations.FixedTimeEquals(actual, expected);
    }

    /// <summary>
    /// The JSON of SecurityInfoStr.
    /// </summary>
    private class SecurityInfo
    {
      public string SigningKey { get; set; }
      public List<string> PreviousSigningKeys { get; set; } = new List<string>();
      public PdbPermissionsInfo Permissions { get; set; }
    }

    private SecurityInfo ReadSecurityInfo()
    {
      SecurityInfo info = String.IsNullOrEmpty(SecurityInfoStr) ? null : JsonConvert.DeserializeObject<SecurityInfo>(SecurityInfoStr);
      info = info ?? new SecurityInfo();
      info.PreviousSigningKeys = info.PreviousSigningKeys ?? new List<string>();
      return info;
    }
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
  /// upgrade. Not part of the context's model, where it would turn the account table into a
  /// hierarchy with a discriminator column.
  /// </summary>
  [Table("PdbUserAccount")]
  [NotMapped]
  public class PdbUserAccountEnhSecurityUpgrade : PdbUserAccount
  {
  }
}
