/*
 * Checks the login layer: GUID making and comparison, account signing keys and their history,
 * salted password storage with previous-password history and expiry, the upgrade of RSA-encrypted
 * legacy hashes, and reading claims from the thread's principal, including the log filter driven
 * by them. MakeAccount repeats account creation without an insert. StoredPasswordMatches rebuilds
 * the stored hash on its own, so the facts check the stored format rather than only a round trip.
 * Facts that change LegacyPasswordKeyXml or Thread.CurrentPrincipal restore them in finally blocks
 * so later tests see the original state.
 */
using System;
using System.Linq;
using System.Security.Claims;
using System.Security.Cryptography;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using log4net.Core;
using log4net.Filter;
using PdbDataModel;
using PdbLoginCommon;
using Xunit;

namespace PdbDataModel.Tests
{
  public class LoginCommonTests
  {
    /// <summary>
    /// AddDefaultUserAccount's sequence, without the insert.
    /// </summary>
    private static PdbUserAccount MakeAccount(string password)
    {
      PdbUserAccount acct = new PdbUserAccount();
      acct.UserGUID = PdbSettings.MakeGuid();
      acct.UserNameClearText = "admin";
      acct.FullNameClearText = "admin";
      acct.Privilege = (Int32)PdbUserManagement.PDB_PRIVILEGE_LEVEL.PDB_ADMINISTRATOR;
      acct.DescriptionClearText = null;
      // The first UpdateSecurityInfo gives the account its signing key; the password is set
      // afterwards.
      acct.UpdateSecurityInfo();
      acct.SetLocalAccountPassword(password, forceExpire: false, preHashedPassword: false);
      return acct;
    }

    /// <summary>
    /// Checks a stored password against the documented form: "iterations:salt:hash" (base64) of
    /// PBKDF2-SHA256 over the uppercase SHA-256 hex of the clear password's UTF-8 bytes.
    /// </summary>
    private static bool StoredPasswordMatches(string stored, string clear)
    {
      string[] parts = stored.Split(':');
      // PBKDF2 is fed the UTF-8 bytes of the uppercase hex text of the SHA-256 digest, not the raw
      // digest, which is the same value a legacy account already holds.
      byte[] legacy = Encoding.UTF8.GetBytes(Convert.ToHexString(SHA256.HashData(Encoding.UTF8.GetBytes(clear))));
      // The stored parts are iterations, base64 salt and base64 hash; 32 derived bytes match the
      // SHA-256 output size.
      byte[] hash = Rfc2898DeriveBytes.Pbkdf2(legacy, Convert.FromBase64String(parts[1]), int.Parse(parts[0]), HashAlgorithmName.SHA256, 32);
      return Convert.ToBase64String(hash) == parts[2];
    }

    private static PackageSignature Signed(string key)
    {
      PackageSignature sig = new PackageSignature();
      sig.Data.UserGUID = "U1";
      sig.Data.HashValue = new CmnGeneral.PdbHashValue(SHA256.HashData(new byte[] { 1, 2, 3 }));
      sig.Sign(key);
      // Rebuilding the signature from its string form makes the checks run on a parsed signature,
      // as read from a package.
      return new PackageSignature(sig.ToString());
    }

    [Fact]
    public void GuidsCompareWithoutCaseAndToleratePairedNulls()
    {
      // Comparison ignores letter case, two nulls count as equal, and a single null never matches.
      Assert.True(PdbSettings.GuidsAreEqual("aBc-12", "AbC-12"));
      Assert.True(PdbSettings.GuidsAreEqual(null, null));
      Assert.False(PdbSettings.GuidsAreEqual(null, "abc"));
      Assert.False(PdbSettings.GuidsAreEqual("abc", null));
      Assert.False(PdbSettings.GuidsAreEqual("abc", "abd"));
    }

    [Fact]
    public void MadeGuidsAreDistinctTwentyUrlSafeCharacters()
    {
      string[] guids = Enumerable.Range(0, 300).Select(_ => PdbSettings.MakeGuid()).ToArray();
      // Each of the 300 values is 20 characters from the URL-safe base64 alphabet, and all are
      // distinct.
      Assert.All(guids, g => Assert.Matches(new Regex("^[A-Za-z0-9_-]{20}$"), g));
      Assert.Equal(guids.Length, guids.Distinct().Count());
    }

    [Fact]
    public void NewAccountSignsPackagesAndOldKeysVerifyThroughHistory()
    {
      PdbUserAccount acct = MakeAccount("Secret#1");
      Assert.Null(acct.PermissionsInfo);
      string firstKey = acct.GetSigningKey(false);
      // A key is "0x" plus 64 uppercase hex digits (32 bytes); with a single key, the history form
      // equals the current key.
      Assert.Matches(new Regex("^0x[0-9A-F]{64}$"), firstKey);
      Assert.Equal(firstKey, acct.GetSigningKey(true));

      PackageSignature sig = Signed(firstKey);
      Assert.True(sig.IsValid(firstKey));

      acct.UpdateSecurityInfo();
      string secondKey = acct.GetSigningKey(false);
      Assert.NotEqual(firstKey, secondKey);
      Assert.False(sig.IsValid(secondKey));
      // After rekeying, the history form lists the newest key first, comma-joined, and IsValid
      // accepts such a list, so packages signed with the old key still verify.
      Assert.Equal(secondKey + "," + firstKey, acct.GetSigningKey(true));
      Assert.True(sig.IsValid(acct.GetSigningKey(true)));
      Assert.True(Signed(secondKey).IsValid(acct.GetSigningKey(true)));
    }

    [Fact]
    public void RekeyingKeepsPermissionsOfTheSecurityInfo()
    {
      PdbUserAccount acct = new PdbUserAccount();
      acct.SecurityInfoStr = "{\"Permissions\":{\"RestrictDatabaseRetrieval\":true,\"AllowedRetrievalRegions\":[\"R1\"]}}";
      // Security info holding only permissions has no key, so the history form is just "0x".
      Assert.Equal("0x", acct.GetSigningKey(true));

      // Rekeying keeps the permissions, and with one key the history again equals the current key.
      acct.UpdateSecurityInfo();
      Assert.True(acct.PermissionsInfo.RestrictDatabaseRetrieval);
      Assert.Equal(new[] { "R1" }, acct.PermissionsInfo.AllowedRetrievalRegions);
      Assert.Equal(acct.GetSigningKey(false), acct.GetSigningKey(true));
    }

    [Fact]
    public void SettingPasswordsSaltsThemKeepsHistoryAndSetsExpiry()
    {
      PdbUserAccount acct = MakeAccount("Secret#1");
      string first = acct.Passwrd;
      // The stored form fits in 120 characters, and the check is case-sensitive, as the lowercase
      // attempt fails.
      Assert.True(first.Length <= 120);
      Assert.True(StoredPasswordMatches(first, "Secret#1"));
      Assert.False(StoredPasswordMatches(first, "secret#1"));
      Assert.Equal(0, acct.bUserMustChange);
      Assert.NotNull(acct.PswdChngDate);

      // Setting the same password again gives a new salt, so the stored text differs; the old
      // value moves to PrevPasswrd1, and forceExpire sets bUserMustChange to 1.
      acct.SetLocalAccountPassword("Secret#1", forceExpire: true, preHashedPassword: false);
      Assert.NotEqual(first, acct.Passwrd);
      Assert.True(StoredPasswordMatches(acct.Passwrd, "Secret#1"));
      Assert.Equal(first, acct.PrevPasswrd1);
      Assert.Null(acct.PrevPasswrd2);
      Assert.Equal(1, acct.bUserMustChange);
    }

    [Fact]
    public void LegacyAccountUpgradeStoresTheSameAsAClearPassword()
    {
      using RSA rsa = RSA.Create(1024);
      // The legacy form is the uppercase SHA-256 hex of the password, RSA-encrypted with PKCS#1
      // padding and stored as base64.
      string legacyHash = Convert.ToHexString(SHA256.HashData(Encoding.UTF8.GetBytes("Old pass 9")));
      PdbUserAccountEnhSecurityUpgrade acct = new PdbUserAccountEnhSecurityUpgrade();
      acct.Passwrd = Convert.ToBase64String(rsa.Encrypt(Encoding.UTF8.GetBytes(legacyHash), RSAEncryptionPadding.Pkcs1));

      // Without LegacyPasswordKeyXml set, decryption throws.
      Assert.ThrowsAny<Exception>(() => PdbUserManagement.Rsa_DecryptString(acct.Passwrd));
      PdbUserManagement.LegacyPasswordKeyXml = rsa.ToXmlString(true);
      try
      {
        // UpgradeUserAccounts' sequence
        acct.UpdateSecurityInfo();
        string password = PdbUserManagement.Rsa_DecryptString(acct.Passwrd);
        // preHashedPassword treats the decrypted hex as the SHA-256 step already done, so the
        // result below matches the clear password.
        acct.SetLocalAccountPassword(password, forceExpire: true, preHashedPassword: true);
      }
      finally
      {
        PdbUserManagement.LegacyPasswordKeyXml = null;
      }
      Assert.True(StoredPasswordMatches(acct.Passwrd, "Old pass 9"));
      Assert.Equal(1, acct.bUserMustChange);
      Assert.StartsWith("0x", acct.GetSigningKey(false));
    }

    [Fact]
    public void ClaimsComeFromTheCurrentPrincipalAndDriveTheLogFilter()
    {
      var saved = Thread.CurrentPrincipal;
      try
      {
        // With no principal, the GUID is null, the level defaults to Info, reading the signing key
        // throws, and the filter stays Neutral.
        Thread.CurrentPrincipal = null;
        Assert.Null(PdbUserManagement.PdbClaims.ActiveUserGUID);
        Assert.Equal(Level.Info.Value, PdbUserManagement.PdbClaims.ActiveUserLoggingLevel);
        Assert.ThrowsAny<Exception>(() => PdbUserManagement.PdbClaims.ActiveSignatureKey);
        LoggingEvent info = new LoggingEvent(new LoggingEventData { Level = Level.Info, LoggerName = "t" });
        Assert.Equal(FilterDecision.Neutral, new PdbSyncClaimsFilter().Decide(info));

        Thread.CurrentPrincipal = new ClaimsPrincipal(new ClaimsIdentity(new[]
        {
          new Claim(PdbUserManagement.USER_GUID_CLAIM, "G1"),
          new Claim(PdbUserManagement.USER_LOGGING_LEVEL_CLAIM, Level.Warn.Value.ToString()),
          new Claim(PdbUserManagement.SIGNING_KEY_CLAIM, "0x01"),
        }, "test"));
        Assert.Equal("G1", PdbUserManagement.PdbClaims.ActiveUserGUID);
        Assert.Equal(Level.Warn.Value, PdbUserManagement.PdbClaims.ActiveUserLoggingLevel);
        Assert.Equal("0x01", PdbUserManagement.PdbClaims.ActiveSignatureKey);
        // A missing claim gives null when not required and throws when required.
        Assert.Null(PdbUserManagement.GetClaim("urn:none", false));
        Assert.ThrowsAny<Exception>(() => PdbUserManagement.GetClaim("urn:none", true));

        PdbSyncClaimsFilter filter = new PdbSyncClaimsFilter();
        // With the user's level at Warn, an Info event is denied but stamped with the user GUID,
        // while an Error event is accepted.
        Assert.Equal(FilterDecision.Deny, filter.Decide(info));
        Assert.Equal("G1", info.Properties["UserGUID"]);
        LoggingEvent error = new LoggingEvent(new LoggingEventData { Level = Level.Error, LoggerName = "t" });
        Assert.Equal(FilterDecision.Accept, filter.Decide(error));
      }
      finally
      {
        Thread.CurrentPrincipal = saved;
      }
    }
  }
}
