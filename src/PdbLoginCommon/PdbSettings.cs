using System;
using CmnDatabaseExt;

namespace PdbLoginCommon
{
  public static class PdbSettings
  {
    /// <summary>
    /// Kept as a number in the local setting "This DB Is Type".
    /// </summary>
    public enum PDB_DB_TYPE
    {
      eMaster_DB_Type = 0,
      SOURCE = 1,
      PDB_CLIENT = 2,
    }

    public static string GetGlobalSetting(SqlProcessor proc, string name) { throw new NotImplementedException(); }
    public static void SetGlobalSetting(SqlProcessor proc, string name, string value) { throw new NotImplementedException(); }
    public static string GetLocalSetting(SqlProcessor proc, string name) { throw new NotImplementedException(); }
    public static void SetLocalSetting(SqlProcessor proc, string name, string value) { throw new NotImplementedException(); }
    public static PdbAdminOptions ReadAdminOptions(SqlProcessor proc) { throw new NotImplementedException(); }
    public static void WriteAdminOptions(SqlProcessor proc, PdbAdminOptions options) { throw new NotImplementedException(); }
    public static void GetSchema(SqlProcessor proc, out int dbSchema, out int syncSchema, out int procSchema) { throw new NotImplementedException(); }
    public static void SetSchema(SqlProcessor proc, int dbSchema, int syncSchema, int procSchema) { throw new NotImplementedException(); }
    public static void SetSchemaInProgressFlag(SqlProcessor proc, int mainSchema, bool bComplete) { throw new NotImplementedException(); }
    public static bool GuidsAreEqual(string a, string b) { throw new NotImplementedException(); }
    public static string MakeGuid() { throw new NotImplementedException(); }
  }

  public class PdbAdminOptions
  {
  }

  public class PasswordRequirements
  {
  }

  public class PdbLoginSettings
  {
    public string[] LoginProviders { get; set; }
  }
}
