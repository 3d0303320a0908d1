using System;
using System.Data;
using System.Linq;
using System.Security.Cryptography;
using CmnDatabaseExt;
using Newtonsoft.Json;

namespace PdbLoginCommon
{
  /// <summary>
  /// Global settings are rows of PdbConfig (synced), local ones rows of PdbConfig_Local. Names are
  /// the tables' keys, at most 20 characters.
  /// </summary>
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

    /// <summary>
    /// The local setting that holds the main schema number (also read by DatabaseCfgValues.MainSchema).
    /// </summary>
    public const string MAIN_SCHEMA_SETTING = "PowerDB Schema";
    private const string SYNC_SCHEMA_SETTING = "Sync Schema";
    private const string PROC_SCHEMA_SETTING = "Stored Proc Schema";
    /// <summary>
    /// Cleared ("0") at the start of an upgrade or initialization; set to the main schema number once
    /// every step of an upgrade has finished.
    /// </summary>
    private const string SCHEMA_IN_PROGRESS_SETTING = "Schema In Progress";
    private const string ADMIN_OPTIONS_SETTING = "Admin Options";

    public static string GetGlobalSetting(SqlProcessor proc, string name)
    {
      return GetSetting(proc, "PdbConfig", name);
    }

    public static void SetGlobalSetting(SqlProcessor proc, string name, string value)
    {
      proc.ExecuteSqlWithAbort(@"
UPDATE [dbo].[PdbConfig] SET [ConfigValue] = @value, [DateModified] = @now WHERE [Name] = @name;
IF( @@ROWCOUNT = 0 )
  INSERT INTO [dbo].[PdbConfig]([Name], [ConfigValue], [DateModified]) VALUES (@name, @value, @now);",
        DbExtensions.MakeSqlParameter("@name", name, ParameterDirection.Input),
        DbExtensions.MakeSqlParameter("@value", value, ParameterDirection.Input),
        DbExtensions.MakeSqlParameter("@now", DateTime.UtcNow, ParameterDirection.Input));
    }

    public static string GetLocalSetting(SqlProcessor proc, string name)
    {
      return GetSetting(proc, "PdbConfig_Local", name);
    }

    public static void SetLocalSetting(SqlProcessor proc, string name, string value)
    {
      proc.ExecuteSqlWithAbort(@"
UPDATE [dbo].[PdbConfig_Local] SET [ConfigValue] = @value WHERE [Name] = @name;
IF( @@ROWCOUNT = 0 )
  INSERT INTO [dbo].[PdbConfig_Local]([Name], [ConfigValue]) VALUES (@name, @value);",
        DbExtensions.MakeSqlParameter("@name", name, ParameterDirection.Input),
        DbExtensions.MakeSqlParameter("@value", value, ParameterDirection.Input));
    }

    /// <summary>
    /// The options are kept whole as JSON in the global setting "Admin Options"; a missing setting
    /// reads as default options.
    /// </summary>
    public static PdbAdminOptions ReadAdminOptions(SqlProcessor proc)
    {
      string json = GetGlobalSetting(proc, ADMIN_OPTIONS_SETTING);
      return String.IsNullOrEmpty(json) ? new PdbAdminOptions() : JsonConvert.DeserializeObject<PdbAdminOptions>(json);
    }

    public static void WriteAdminOptions(SqlProcessor proc, PdbAdminOptions options)
    {
      SetGlobalSetting(proc, ADMIN_OPTIONS_SETTING, JsonConvert.SerializeObject(options));
    }

    /// <summary>
    /// Each number reads 0 when its setting is missing, or the whole settings table is (an empty
    /// database).
    /// </summary>
    public static void GetSchema(SqlProcessor proc, out int dbSchema, out int syncSchema, out int procSchema)
    {
      dbSchema = 0;
      syncSchema = 0;
      procSchema = 0;

      int tableExists = proc.SqlQuery<int>(
        "SELECT CASE WHEN OBJECT_ID(N'[dbo].[PdbConfig_Local]', N'U') IS NULL THEN 0 ELSE 1 END").Single();
      if( tableExists != 0 )
      {
        dbSchema = ReadNumber(GetLocalSetting(proc, MAIN_SCHEMA_SETTING));
        syncSchema = ReadNumber(GetLocalSetting(proc, SYNC_SCHEMA_SETTING));
        procSchema = ReadNumber(GetLocalSetting(proc, PROC_SCHEMA_SETTING));
      }
    }

    public static void SetSchema(SqlProcessor proc, int dbSchema, int syncSchema, int procSchema)
    {
      SetLocalSetting(proc, MAIN_SCHEMA_SETTING, dbSchema.ToString());
      SetLocalSetting(proc, SYNC_SCHEMA_SETTING, syncSchema.ToString());
      SetLocalSetting(proc, PROC_SCHEMA_SETTING, procSchema.ToString());
    }

    public static void SetSchemaInProgressFlag(SqlProcessor proc, int mainSchema, bool bSet)
    {
      SetLocalSetting(proc, SCHEMA_IN_PROGRESS_SETTING, bSet ? mainSchema.ToString() : "0");
    }

    public static bool GuidsAreEqual(string a, string b)
    {
      return String.Equals(a, b, StringComparison.OrdinalIgnoreCase);
    }

    /// <summary>
    /// 120 random bits as 20 URL-safe base64 characters (15 bytes need no padding).
    /// </summary>
    public static string MakeGuid()
    {
      return Convert.ToBase64String(RandomNumberGenerator.GetBytes(15)).Replace('+', '-').Replace('/', '_');
    }

    private static string GetSetting(SqlProcessor proc, string table, string name)
    {
      return proc.SqlQuery<string>(
        "SELECT [ConfigValue] FROM [dbo].[" + table + "] WHERE [Name] = @name",
        DbExtensions.MakeSqlParameter("@name", name, ParameterDirection.Input)).FirstOrDefault();
    }

    private static int ReadNumber(string value)
    {
      return String.IsNullOrEmpty(value) ? 0 : int.Parse(value);
    }
  }

  /// <summary>
  /// Stored whole as JSON by PdbSettings.WriteAdminOptions.
  /// </summary>
  public class PdbAdminOptions
  {
  }

  /// <summary>
  /// The password policy, stored as JSON in the global setting "Password Requirement". A member
  /// missing from the JSON keeps its default here.
  /// </summary>
  public class PasswordRequirements
  {
    public int MinimumLength { get; set; } = 8;
    public bool RequireUppercase { get; set; } = true;
    public bool RequireLowercase { get; set; } = true;
    public bool RequireDigit { get; set; } = true;
    public bool RequireSymbol { get; set; }
  }

  /// <summary>
  /// Stored as JSON in the local setting "Login Settings".
  /// </summary>
  public class PdbLoginSettings
  {
    public string[] LoginProviders { get; set; }
  }
}
