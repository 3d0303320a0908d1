using System;

namespace PdbSyncClientLib
{
  public static class SyncConnectionSpec
  {
    /// <summary>
    /// Runs once per process, before any context exists.
    /// </summary>
    public static void Initialize()
    {
    }
  }
}
