using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using System.Linq;
using System.Reflection;
using CmnGeneral;

namespace CmnDatabaseExt
{
  /// <summary>
  /// Generates the database's own procedures, functions, triggers and table types. Every declared
  /// object name is registered under its short name (the method name without "Declare", or the
  /// name given), and every constant under its name, so that later templates can refer to them
  /// as "{ShortName}".
  /// </summary>
  public class ProcBase
  {
    private const string DECLARE_PREFIX = "Declare";

    private readonly Dictionary<string, object> m_Values = new Dictionary<string, object>(StringComparer.Ordinal);

    public ProcBase(SqlProcessor proc)
    {
      Processor = proc;
    }

    public SqlProcessor Processor { get; private set; }

    /// <summary>
    /// Declares the helpers the other templates call.
    /// </summary>
    public void DeclareAll(bool bCreate)
    {
      DeclareItems(bCreate, DeclareThrowError);
    }

    /// <summary>
    /// Raises an error with the message from a procedure or a function. A function cannot execute
    /// a procedure, but it can EXEC a scalar function, so this is a function that fails on a
    /// conversion whose error text carries the message.
    /// </summary>
    private void DeclareThrowError(bool bCreate)
    {
      string strName = DeclareFuncName(bCreate, MethodBase.GetCurrentMethod());
      if( bCreate )
      {
        string strDefn = @"
CREATE FUNCTION [dbo].[{DeclareName}](

  @message NVARCHAR(2000)

)
RETURNS INT AS
BEGIN
  RETURN CAST(N'ERROR: ' + ISNULL(@message, N'') AS INT);
END;
";
        ExecuteCmd(strDefn, new { DeclareName = strName });
      }
    }

    /// <summary>
    /// When creating, every item is first run with false, so that all names and constants are
    /// registered before any template is filled; a template may then use a name that a later
    /// item declares.
    /// </summary>
    public void DeclareItems(bool bCreate, params Action<bool>[] items)
    {
      foreach( Action<bool> item in items )
      {
        item(false);
      }
      if( bCreate )
      {
        foreach( Action<bool> item in items )
        {
          item(true);
        }
      }
    }

    public void DeclareConstant(bool bCreate, string name, object value)
    {
      m_Values[name] = value;
    }

    public string DeclareProcName(bool bCreate, MethodBase caller)
    {
      return Register("_pdbproc_" + caller.DeclaringType.Name + "_", ShortName(caller));
    }

    public string DeclareFuncName(bool bCreate, MethodBase caller)
    {
      return Register("_pdbfunc_" + caller.DeclaringType.Name + "_", ShortName(caller));
    }

    public string DeclareFuncName(bool bCreate, Type owner, string name)
    {
      return Register("_pdbfunc_" + owner.Name + "_", name);
    }

    public string DeclareTrigName(bool bCreate, string name)
    {
      return Register("_pdbTRG_", name);
    }

    /// <summary>
    /// A table type with a column for each public property of rowType.
    /// </summary>
    public void DeclareTableType(bool bCreate, Type rowType)
    {
      string strName = Register("_pdbtype_", rowType.Name);
      if( bCreate )
      {
        IEnumerable<string> columns = rowType.GetProperties(BindingFlags.Public | BindingFlags.Instance)
          .Where(p => p.GetCustomAttribute<NotMappedAttribute>() == null)
          .Select(p => string.Format("[{0}] {1}", p.Name, GetColumnType(p)));
        CreateTableType(strName, columns);
      }
    }

    /// <summary>
    /// A table type with a column for each sync member, keyed on the key members.
    /// </summary>
    public void DeclareTableType(bool bCreate, string tableName, IEnumerable<PdbDataModel.TableOperations.SyncMemberInfo> members)
    {
      string strName = Register("_pdbtype_", tableName);
      if( bCreate )
      {
        var ordered = members.OrderBy(m => m.ColumnOrder).ToList();
        List<string> columns = ordered
          .Select(m => string.Format("[{0}] {1} {2}", m.Name, m.SqlTypeName, m.IsKey ? "NOT NULL" : "NULL"))
          .ToList();
        columns.Add(string.Format("PRIMARY KEY({0})", string.Join(", ", ordered.Where(m => m.IsKey).Select(m => "[" + m.Name + "]"))));
        CreateTableType(strName, columns);
      }
    }

    /// <summary>
    /// Fills the template with args and with every name and constant declared so far (args win on
    /// a clash), then runs it. A template holds one statement.
    /// </summary>
    public void ExecuteCmd(string template, object args)
    {
      var values = new Dictionary<string, object>(m_Values, StringComparer.Ordinal);
      if( args is IDictionary dictionary )
      {
        foreach( DictionaryEntry entry in dictionary )
        {
          values[(string)entry.Key] = entry.Value;
        }
      }
      else if( args != null )
      {
        foreach( PropertyInfo prop in args.GetType().GetProperties() )
        {
          values[prop.Name] = prop.GetValue(args);
        }
      }
      Processor.ExecuteSqlWithAbort(StringEx.Format(template, values));
    }

    private string Register(string prefix, string shortName)
    {
      string name = prefix + shortName;
      m_Values[shortName] = name;
      return name;
    }

    private static string ShortName(MethodBase caller)
    {
      string name = caller.Name;
      return name.StartsWith(DECLARE_PREFIX, StringComparison.Ordinal) ? name.Substring(DECLARE_PREFIX.Length) : name;
    }

    private void CreateTableType(string strName, IEnumerable<string> columns)
    {
      string strDefn = @"
CREATE TYPE [dbo].[{DeclareName}] AS TABLE
(
  {Columns}
);
";
      ExecuteCmd(strDefn, new { DeclareName = strName, Columns = string.Join("," + Environment.NewLine + "  ", columns) });
    }

    /// <summary>
    /// The SQL Server column type of a property, with its nullability.
    /// </summary>
    private static string GetColumnType(PropertyInfo prop)
    {
      Type type = prop.PropertyType;
      Type underlying = Nullable.GetUnderlyingType(type);
      bool bNullable = !type.IsValueType || underlying != null;
      if( prop.GetCustomAttribute<RequiredAttribute>() != null || prop.GetCustomAttribute<KeyAttribute>() != null )
      {
        bNullable = false;
      }
      return DbExtensions.GetSqlTypeName(prop) + (bNullable ? " NULL" : " NOT NULL");
    }
  }
}
