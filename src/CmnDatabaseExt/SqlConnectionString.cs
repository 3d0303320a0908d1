using System;

namespace CmnDatabaseExt
{
  /// <summary>
  /// A connection string, made from a full connection string or from the path of an .mdf file.
  /// </summary>
  public class SqlConnectionString
  {
    public string Full { get; private set; }

    public static implicit operator SqlConnectionString(string nameOrConnectionString)
    {
      throw new NotImplementedException();
    }
  }
}
