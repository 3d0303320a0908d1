using System;
using System.Data.SqlClient;

namespace CmnDatabaseExt
{
  /// <summary>
  /// A connection string, made from a full connection string or from the path of an .mdf file.
  /// </summary>
  public class SqlConnectionString
  {
    public string Full { get; private set; }

    /// <summary>
    /// A path ending in .mdf is attached to the LocalDB instance with Windows authentication; any
    /// other text is used as it is.
    /// </summary>
    public static implicit operator SqlConnectionString(string nameOrConnectionString)
    {
      string full = nameOrConnectionString;
      if( nameOrConnectionString.Trim().EndsWith(".mdf", StringComparison.OrdinalIgnoreCase) )
      {
        full = new SqlConnectionStringBuilder
        {
          DataSource = @"(LocalDB)\MSSQLLocalDB",
          AttachDBFilename = nameOrConnectionString.Trim(),
          IntegratedSecurity = true,
        }.ConnectionString;
      }
      return new SqlConnectionString { Full = full };
    }
  }
}
