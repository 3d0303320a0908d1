using System;
using System.IO;
using System.Reflection;
using System.Xml.Linq;
using System.Xml.Serialization;

namespace CmnGeneral
{
  public static class GeneralExtensions
  {
    /// <summary>
    /// Reads a T-SQL binary literal such as "0x0A1B" into its bytes.
    /// </summary>
    public static byte[] TSQL_Parse(this string literal)
    {
      string text = literal.Trim();
      if( !text.StartsWith("0x", StringComparison.OrdinalIgnoreCase) )
      {
        throw DebugHelp.NEW_EXCEPTION("\"{0}\" is not a binary literal!", literal);
      }
      return Convert.FromHexString(text.Substring(2));
    }

    /// <summary>
    /// The file the assembly was loaded from. This runtime does not shadow-copy, so that is the
    /// original; an assembly bundled into a single file is placed in the application's folder.
    /// </summary>
    public static string GetOriginalAssemblyPath(this Assembly assembly)
    {
      return string.IsNullOrEmpty(assembly.Location) ?
        Path.Combine(AppContext.BaseDirectory, assembly.GetName().Name + ".dll") :
        assembly.Location;
    }

    /// <summary>
    /// Writes a value as XML whose root element is rootName, or the type's name when it is null.
    /// </summary>
    public static XElement ToXElement<T>(this T value, string rootName)
    {
      var serializer = new XmlSerializer(typeof(T), new XmlRootAttribute(rootName ?? typeof(T).Name));
      var namespaces = new XmlSerializerNamespaces();
      namespaces.Add("", "");
      XDocument doc = new XDocument();
      using( var writer = doc.CreateWriter() )
      {
        serializer.Serialize(writer, value, namespaces);
      }
      return doc.Root;
    }

    public static T ToObject<T>(this XElement element)
    {
      var serializer = new XmlSerializer(typeof(T), new XmlRootAttribute(element.Name.LocalName));
      using( var reader = element.CreateReader() )
      {
        return (T)serializer.Deserialize(reader);
      }
    }
  }
}
