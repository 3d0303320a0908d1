using System;
using System.Data;
using System.Linq;
using System.Security.Claims;
using System.Security.Cryptography;
using System.Text;
using CmnDatabaseExt;
using CmnGeneral;
using Newtonsoft.Json.Linq;

namespace PdbLoginCommon
{
  public static class PdbUserManagement
  {
    public enum PDB_PRIVILEGE_LEVEL
    {
      PDB_TECHNICIAN = 1,
      PDB_MANAGER = 2,
      PDB_ADMINISTRATOR = 3,
    }

    public const string USER_GUID_CLAIM = "http://www.powerdb.com/claims/UserGuid";
    /// <summary>
    /// A log4net level value: events below it are dropped for that user.
    /// </summary>
    public const string USER_LOGGING_LEVEL_CLAIM = "http://www.powerdb.com/claims/UserLoggingLevel";
    /// <summary>
    /// The user's AES signing key as a "0x..." literal.
    /// </summary>
    public const string SIGNING_KEY_CLAIM = "urn:claims:SigningKey";

    /// <summary>
    /// The RSA key (XML, with its private part) that legacy passwords were encrypted with. The host
    /// supplies it before an upgrade that decrypts them.
    /// </summary>
    public static string LegacyPasswordKeyXml { get; set; }

    /// <summary>
    /// The claims of a user: the active user's through the static members, an account's through
    /// GetAccountClaims.
    /// </summary>
    public class PdbClaims
    {
      public string UserGUID { get; set; }
      public PDB_PRIVILEGE_LEVEL PrivilegeLevel { get; set; }

      public static string ActiveUserGUID
      {
        get
        {
          return GetClaim(USER_GUID_CLAIM, false);
        }
      }

      /// <summary>
      /// Info when the user has no level of their own.
      /// </summary>
      public static int ActiveUserLoggingLevel
      {
        get
        {
          string level = GetClaim(USER_LOGGING_LEVEL_CLAIM, false);
          return level == null ? log4net.Core.Level.Info.Value : int.Parse(level);
        }
      }

      /// <summary>
      /// Throws when the active user has no signing key, since nothing can be signed without one.
      /// </summary>
      public static string ActiveSignatureKey
      {
        get
        {
          return GetClaim(SIGNING_KEY_CLAIM, true);
        }
      }
    }

    /// <summary>
    /// Reads a claim of the current principal; null when there is no principal or no such claim,
    /// unless bThrowIfMissing.
    /// </summary>
    public static string GetClaim(string claimType, bool bThrowIfMissing)
    {
      Claim claim = ClaimsPrincipal.Current?.FindFirst(claimType);
      if( claim == null && bThrowIfMissing )
      {
        throw DebugHelp.NEW_EXCEPTION("The current user has no claim {0}!", claimType);
      }
      return claim?.Value;
    }

    public static PdbUserAccount LookupAccountByGuid(SqlProcessor proc, string userGuid, bool throwOnNotFound)
    {
      PdbUserAccount account = proc.SqlQueryEx<PdbUserAccount>("SELECT {ALL} FROM {TABLE} WHERE [UserGUID] = @userGuid",
        DbExtensions.MakeSqlParameter("@userGuid", userGuid, ParameterDirection.Input)).FirstOrDefault();
      if( account == null && throwOnNotFound )
      {
        throw DebugHelp.NEW_EXCEPTION("No user account {0}!", userGuid);
      }
      return account;
    }

    /// <summary>
    /// An account without a privilege gets level 0, which is below every defined level.
    /// </summary>
    public static PdbClaims GetAccountClaims(PdbUserAccount account)
    {
      return new PdbClaims
      {
        UserGUID = account.UserGUID,
        PrivilegeLevel = (PDB_PRIVILEGE_LEVEL)(account.Privilege ?? 0),
      };
    }

    /// <summary>
    /// Decrypts a legacy password (base64 of PKCS#1 v1.5 RSA ciphertext of UTF-8 text) with
    /// LegacyPasswordKeyXml.
    /// </summary>
    public static string Rsa_DecryptString(string encrypted)
    {
      if( String.IsNullOrEmpty(LegacyPasswordKeyXml) )
      {
        throw DebugHelp.NEW_EXCEPTION("No key has been given to decrypt legacy passwords!");
      }
      using( RSA rsa = RSA.Create() )
      {
        rsa.FromXmlString(LegacyPasswordKeyXml);
        byte[] plain = rsa.Decrypt(Convert.FromBase64String(encrypted), RSAEncryptionPadding.Pkcs1);
        return Encoding.UTF8.GetString(plain);
      }
    }

    /// <summary>
    /// With "Use Strong Passwords" on (the default), checks the password against "Password
    /// Requirement" (or the default requirements) and, if bCheckHistory, against the account's
    /// current and previous passwords. Returns the first shortfall, or null.
    /// </summary>
    public static string GetPasswordDeficiencyIfConfigured(SqlProcessor proc, PdbUserAccount account, string password, bool bCheckHistory)
    {
      string useStrong = PdbSettings.GetGlobalSetting(proc, "Use Strong Passwords");
      if( !String.IsNullOrEmpty(useStrong) && int.Parse(useStrong) == 0 )
      {
        return null;
      }

      string json = PdbSettings.GetGlobalSetting(proc, "Password Requirement");
      PasswordRequirements req = String.IsNullOrEmpty(json) ? new PasswordRequirements() : JObject.Parse(json).ToObject<PasswordRequirements>();
      password = password ?? "";

      if( password.Length < req.MinimumLength )
      {
        return String.Format("The password must be at least {0} characters long.", req.MinimumLength);
      }
      if( req.RequireUppercase && !password.Any(Char.IsUpper) )
      {
        return "The password must contain an uppercase letter.";
      }
      if( req.RequireLowercase && !password.Any(Char.IsLower) )
      {
        return "The password must contain a lowercase letter.";
      }
      if( req.RequireDigit && !password.Any(Char.IsDigit) )
      {
        return "The password must contain a digit.";
      }
      if( req.RequireSymbol && password.All(Char.IsLetterOrDigit) )
      {
        return "The password must contain a symbol.";
      }
      if( bCheckHistory && account != null && account.IsPasswordInHistory(password) )
      {
        return "The password must differ from the previous passwords.";
      }
      return null;
    }
  }
}
