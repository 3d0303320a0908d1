using System;
using System.Data.Common;
using System.Data.SqlClient;

namespace PdbSyncClientLib
{
  public static class SyncConnectionSpec
  {
    /// <summary>
    /// Runs once per process, before any context exists. On .NET the ADO.NET provider table starts
    /// empty, so the SqlClient factory is registered there under its invariant name for whatever
    /// looks a provider up by that name. Entity Framework 6.4 needs no code-based configuration
    /// beyond that: it loads the SQL Server provider services for that name by convention.
    /// Registering again replaces the entry, so a second call does no harm.
    /// </summary>
    public static void Initialize()
    {
      DbProviderFactories.RegisterFactory("System.Data.SqlClient", SqlClientFactory.Instance);
    }
  }
}
