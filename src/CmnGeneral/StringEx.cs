/*
 * Format gathers the given values into a dictionary of strings, and Expand scans the template and
 * calls itself for each value and argument it fills in. A depth counter limits these nested calls.
 * FindClose and SplitTopLevel count braces so that a nested placeholder stays in one piece.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Text;

namespace CmnGeneral
{
  /// <summary>
  /// Fills named placeholders such as "{TableName}" from the properties of an object (or the
  /// entries of a dictionary). A placeholder may carry its own arguments, "{Name: Key=Value,
  /// Key2=Value2}": the value of Name is then filled in turn with those arguments on top of the
  /// outer ones, so one value can serve several uses. "{Comma}" and "{Newline}" stand for what
  /// cannot be written inside such arguments. Text in braces that is not a name is left alone.
  /// </summary>
  public static class StringEx
  {
    [Flags]
    public enum FormatOptions
    {
      None = 0,
      /// <summary>
      /// Unknown placeholders stay in the text for a later pass instead of throwing.
      /// </summary>
      IgnoreMissing = 1,
    }

    /// <summary>
    /// Bounds the recursion, so a value that names itself, such as A = "{A}", throws after 33
    /// levels instead of overflowing the stack.
    /// </summary>
    private const int MAX_DEPTH = 32;

    public static string Format(this string template, object values)
    {
      return Format(FormatOptions.None, template, values);
    }

    public static string Format(FormatOptions options, string template, object values)
    {
      // Keys are ordinal, so names are case-sensitive; a value of the same name overwrites "Comma"
      // or "Newline".
      var args = new Dictionary<string, string>(StringComparer.Ordinal)
      {
        ["Comma"] = ",",
        ["Newline"] = "\r\n",
      };
      AddValues(args, values);
      return Expand(options, template, args, 0);
    }

    private static void AddValues(Dictionary<string, string> args, object values)
    {
      if( values is IDictionary dictionary )
      {
        foreach( DictionaryEntry entry in dictionary )
        {
          // A key that is not a string fails this cast.
          args[(string)entry.Key] = ToText(entry.Value);
        }
      }
      else if( values != null )
      {
        foreach( var prop in values.GetType().GetProperties() )
        {
          args[prop.Name] = ToText(prop.GetValue(values));
        }
      }
    }

    private static string ToText(object value)
    {
      // Null becomes empty text; numbers are formatted in the invariant culture, so 1.5 gives
      // "1.5" whatever the thread's culture.
      return value == null ? "" : Convert.ToString(value, CultureInfo.InvariantCulture);
    }

    private static string Expand(FormatOptions options, string template, Dictionary<string, string> args, int depth)
    {
      if( depth > MAX_DEPTH )
      {
        throw DebugHelp.NEW_EXCEPTION("Placeholders nest too deeply in \"{0}\"!", template);
      }

      StringBuilder result = new StringBuilder(template.Length);
      int pos = 0;
      while( pos < template.Length )
      {
        int open = template.IndexOf('{', pos);
        if( open < 0 )
        {
          break;
        }
        int nameEnd = open + 1;
        while( nameEnd < template.Length && (char.IsLetterOrDigit(template[nameEnd]) || template[nameEnd] == '_') )
        {
          nameEnd++;
        }
        // The nameEnd check keeps a template ending in "{abc" from reading past its end.
        int close = nameEnd < template.Length ? FindClose(template, open) : -1;
        // A placeholder needs a name that starts with a letter or underscore, followed by "}" or
        // ":", and a matching closing brace; "{0}" and "{ x}" are copied as they are.
        bool bIsName = nameEnd > open + 1 && !char.IsDigit(template[open + 1]) && close > 0 &&
          (template[nameEnd] == '}' || template[nameEnd] == ':');
        if( !bIsName )
        {
          // Only text up to and including "{" is copied, so scanning resumes inside those braces
          // and a placeholder nested there is still filled.
          result.Append(template, pos, open + 1 - pos);
          pos = open + 1;
          continue;
        }

        result.Append(template, pos, open - pos);
        string name = template.Substring(open + 1, nameEnd - open - 1);
        if( !args.TryGetValue(name, out string value) )
        {
          if( (options & FormatOptions.IgnoreMissing) == 0 )
          {
            throw DebugHelp.NEW_EXCEPTION("No value for placeholder {{{0}}}!", name);
          }
          // With IgnoreMissing the whole placeholder, arguments included, stays in the text
          // unchanged.
          result.Append(template, open, close + 1 - open);
        }
        else
        {
          var innerArgs = args;
          if( template[nameEnd] == ':' )
          {
            // A copy, so the arguments apply to this one expansion only.
            innerArgs = new Dictionary<string, string>(args, StringComparer.Ordinal);
            foreach( string assignment in SplitTopLevel(template.Substring(nameEnd + 1, close - nameEnd - 1)) )
            {
              int equals = assignment.IndexOf('=');
              if( equals < 0 )
              {
                throw DebugHelp.NEW_EXCEPTION("Invalid argument \"{0}\" for placeholder {{{1}}}!", assignment, name);
              }
              // Each argument value is expanded against the outer values, not against its sibling
              // arguments; "{Row: Sep={Comma}}" sets Sep to ",".
              innerArgs[assignment.Substring(0, equals).Trim()] = Expand(options, assignment.Substring(equals + 1), args, depth + 1);
            }
          }
          // The value is expanded in turn, so placeholders inside it are filled too.
          result.Append(Expand(options, value, innerArgs, depth + 1));
        }
        pos = close + 1;
      }
      result.Append(template, pos, template.Length - pos);
      return result.ToString();
    }

    private static int FindClose(string text, int open)
    {
      int depth = 0;
      // Counting starts at the opening brace itself; when the braces never balance, the result is
      // -1.
      for( int i = open; i < text.Length; i++ )
      {
        if( text[i] == '{' ) depth++;
        else if( text[i] == '}' && --depth == 0 ) return i;
      }
      return -1;
    }

    private static IEnumerable<string> SplitTopLevel(string text)
    {
      int depth = 0;
      int start = 0;
      for( int i = 0; i < text.Length; i++ )
      {
        // A comma inside braces does not split, so an argument can hold a placeholder with its own
        // arguments.
        if( text[i] == '{' ) depth++;
        else if( text[i] == '}' ) depth--;
        else if( text[i] == ',' && depth == 0 )
        {
          yield return text.Substring(start, i - start);
          start = i + 1;
        }
      }
      // An empty or blank argument list, as in "{Name:}", yields no arguments.
      if( text.Trim().Length > 0 )
      {
        yield return text.Substring(start);
      }
    }
  }
}
