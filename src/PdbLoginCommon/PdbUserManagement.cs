using System;
using CmnDatabaseExt;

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

    /// <summary>
    /// The claims of a user: the active user's through the static members, an account's through
    /// GetAccountClaims.
    /// </summary>
    public class PdbClaims
    {
      public string UserGUID { get; set; }
      public PDB_PRIVILEGE_LEVEL PrivilegeLevel { get; set; }

      public static string ActiveUserGUID { get { throw new NotImplementedException(); } }
      public static int ActiveUserLoggingLevel { get { throw new NotImplementedException(); } }
      public static string ActiveSignatureKey { get { throw new NotImplementedException(); } }
    }

    public static string GetClaim(string claimType, bool bThrowIfMissing) { throw new NotImplementedException(); }
    public static PdbUserAccount LookupAccountByGuid(SqlProcessor proc, string userGuid, bool throwOnNotFound) { throw new NotImplementedException(); }
    public static PdbClaims GetAccountClaims(PdbUserAccount account) { throw new NotImplementedException(); }
    public static string Rsa_DecryptString(string encrypted) { throw new NotImplementedException(); }
    public static string GetPasswordDeficiencyIfConfigured(SqlProcessor proc, PdbUserAccount account, string password, bool bCheckHistory) { throw new NotImplementedException(); }
  }
}
