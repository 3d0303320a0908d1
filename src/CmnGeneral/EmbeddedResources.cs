using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;

namespace CmnGeneral
{
  /// <summary>
  /// The SQL scripts embedded in this assembly. They are named with backslashes, such as
  /// "ReleasedScripts\Schema177\InitializeSchema.sql", whatever separator the build used.
  /// </summary>
  public static class EmbeddedResources
  {
    public static Stream GetCompressedResource(string name)
    {
      Assembly assembly = typeof(EmbeddedResources).Assembly;
      string resourceName = assembly.GetManifestResourceNames()
        .SingleOrDefault(r => string.Equals(Normalize(r), Normalize(name), StringComparison.OrdinalIgnoreCase));
      if( resourceName == null )
      {
        throw DebugHelp.NEW_EXCEPTION("The resource \"{0}\" does not exist!", name);
      }
      return assembly.GetManifestResourceStream(resourceName);
    }

    /// <summary>
    /// Lists the resources of an assembly, this one when null is passed.
    /// </summary>
    public static IEnumerable<string> GetResourceList(Assembly assembly)
    {
      return (assembly ?? typeof(EmbeddedResources).Assembly).GetManifestResourceNames().Select(Normalize).ToArray();
    }

    private static string Normalize(string name)
    {
      return name.Replace('/', '\\');
    }
  }
}
