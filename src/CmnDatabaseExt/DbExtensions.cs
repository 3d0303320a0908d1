using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using System.Data;
using System.Data.Entity;
using System.Data.SqlClient;
using System.Linq;
using System.Reflection;
using System.Text;
using log4net;

namespace CmnDatabaseExt
{
  public static class DbExtensions
  {
    /// <summary>
    /// Marks a large nvarchar(max) column. Entities declare it as a public field, which Entity
    /// Framework does not map; its value is streamed separately.
    /// </summary>
    public class DbLargeString
    {
    }

    /// <summary>
    /// Marks a large varbinary(max) column, like DbLargeString.
    /// </summary>
    public class DbLargeBinary
    {
    }

    /// <summary>
    /// The project's CLR-to-SQL mapping: the column type (strings and binary take their length
    /// apart) and the parameter type.
    /// </summary>
    private static readonly Dictionary<Type, (string, SqlDbType)> m_SqlTypes = new Dictionary<Type, (string, SqlDbType)>
    {
      [typeof(string)] = ("NVARCHAR", SqlDbType.NVarChar),
      [typeof(byte[])] = ("VARBINARY", SqlDbType.VarBinary),
      [typeof(int)] = ("INT", SqlDbType.Int),
      [typeof(long)] = ("BIGINT", SqlDbType.BigInt),
      [typeof(short)] = ("SMALLINT", SqlDbType.SmallInt),
      [typeof(byte)] = ("TINYINT", SqlDbType.TinyInt),
      [typeof(bool)] = ("BIT", SqlDbType.Bit),
      [typeof(DateTime)] = ("DATETIME", SqlDbType.DateTime),
      [typeof(double)] = ("FLOAT", SqlDbType.Float),
      [typeof(float)] = ("REAL", SqlDbType.Real),
      [typeof(decimal)] = ("DECIMAL(18, 4)", SqlDbType.Decimal),
      [typeof(Guid)] = ("UNIQUEIDENTIFIER", SqlDbType.UniqueIdentifier),
    };

    /// <summary>
    /// A null value is sent as NULL; a DataTable is a table-valued parameter, whose TypeName the
    /// caller sets.
    /// </summary>
    public static SqlParameter MakeSqlParameter(string name, object value, ParameterDirection eDirection)
    {
      SqlParameter param = new SqlParameter(name, value ?? DBNull.Value) { Direction = eDirection };
      if( value is DataTable )
      {
        param.SqlDbType = SqlDbType.Structured;
      }
      return param;
    }

    /// <summary>
    /// The parameter's SQL type comes from the given CLR type, so that a NULL value still has the
    /// column's type.
    /// </summary>
    public static SqlParameter MakeSqlParameter(string name, object value, Type type, ParameterDirection eDirection)
    {
      SqlParameter param = MakeSqlParameter(name, value, eDirection);
      if( m_SqlTypes.TryGetValue(GetValueType(type), out var sqlType) )
      {
        param.SqlDbType = sqlType.Item2;
        if( sqlType.Item2 == SqlDbType.NVarChar || sqlType.Item2 == SqlDbType.VarBinary )
        {
          param.Size = -1;
        }
      }
      return param;
    }

    /// <summary>
    /// The column type of a property by the project's CLR-to-SQL mapping, without nullability.
    /// </summary>
    internal static string GetSqlTypeName(PropertyInfo prop)
    {
      string typeName = prop.GetCustomAttribute<ColumnAttribute>()?.TypeName;
      if( typeName != null )
      {
        return typeName.ToUpperInvariant();
      }
      if( !m_SqlTypes.TryGetValue(GetValueType(prop.PropertyType), out var sqlType) )
      {
        throw CmnGeneral.DebugHelp.NEW_EXCEPTION("No SQL type for {0}.{1} ({2})!", prop.DeclaringType.Name, prop.Name, prop.PropertyType.Name);
      }
      if( sqlType.Item2 == SqlDbType.NVarChar || sqlType.Item2 == SqlDbType.VarBinary )
      {
        int? length = prop.GetCustomAttribute<StringLengthAttribute>()?.MaximumLength ?? prop.GetCustomAttribute<MaxLengthAttribute>()?.Length;
        return sqlType.Item1 + "(" + (length > 0 ? length.Value.ToString(System.Globalization.CultureInfo.InvariantCulture) : "MAX") + ")";
      }
      return sqlType.Item1;
    }

    /// <summary>
    /// The type without Nullable, enums as their underlying type.
    /// </summary>
    internal static Type GetValueType(Type clrType)
    {
      Type type = Nullable.GetUnderlyingType(clrType) ?? clrType;
      return type.IsEnum ? Enum.GetUnderlyingType(type) : type;
    }

    public static void ExecuteSqlWithAbort(this Database db, string sql, params object[] parameters)
    {
      using( SqlProcessor proc = new SqlProcessor(db) )
      {
        proc.ExecuteSqlWithAbort(sql, parameters);
      }
    }

    public static void ExecuteSqlWithAbort(this DbContext context, string sql, params object[] parameters)
    {
      context.Database.ExecuteSqlWithAbort(sql, parameters);
    }

    public static SqlProcessor AsSqlProcessor(this Database db)
    {
      return new SqlProcessor(db);
    }

    public static SqlProcessor AsSqlProcessor(this DbContext context)
    {
      return new SqlProcessor(context);
    }

    /// <summary>
    /// The [Table] name, which a derived type inherits from its mapped base.
    /// </summary>
    public static string GetTableName(this Type entityType)
    {
      TableAttribute table = entityType.GetCustomAttribute<TableAttribute>(true);
      return table != null ? table.Name : entityType.Name;
    }

    /// <summary>
    /// The mapped column names, comma-separated and not quoted, so that a caller can replace one
    /// of them with an expression.
    /// </summary>
    public static string GetEntityColumnList(this Type entityType)
    {
      return string.Join(", ", GetColumnNames(entityType));
    }

    internal static IEnumerable<string> GetColumnNames(Type entityType)
    {
      return GetColumns(entityType).Select(c => c.Name);
    }

    /// <summary>
    /// One column per public property of T, in declaration order, as a table-valued parameter's
    /// columns are matched by position.
    /// </summary>
    public static DataTable CreateDataTable<T>(this IEnumerable<T> rows)
    {
      PropertyInfo[] props = typeof(T).GetProperties(BindingFlags.Public | BindingFlags.Instance);
      DataTable table = new DataTable();
      foreach( PropertyInfo prop in props )
      {
        table.Columns.Add(prop.Name, Nullable.GetUnderlyingType(prop.PropertyType) ?? prop.PropertyType);
      }
      foreach( T row in rows )
      {
        table.Rows.Add(props.Select(p => p.GetValue(row) ?? DBNull.Value).ToArray());
      }
      return table;
    }

    public static void InsertNow(DbContext context, object entity)
    {
      using( SqlProcessor proc = context.AsSqlProcessor() )
      {
        InsertNow(proc, entity);
      }
    }

    /// <summary>
    /// INSERT INTO [Table]([Col], ...) VALUES (@p0, ...) over every mapped property except
    /// identity and computed columns.
    /// </summary>
    public static void InsertNow(SqlProcessor proc, object entity)
    {
      Type type = entity.GetType();
      List<object> parameters = new List<object>();
      List<string> columns = new List<string>();
      foreach( EntityColumn col in GetColumns(type).Where(c => !c.IsGenerated) )
      {
        columns.Add(QuoteName(col.Name));
        parameters.Add(col.MakeParameter("@p" + parameters.Count, entity));
      }
      string sql = string.Format("INSERT INTO {0}({1})\r\nVALUES ({2});", QuoteName(type.GetTableName()),
        string.Join(", ", columns), string.Join(", ", parameters.Select(p => ((SqlParameter)p).ParameterName)));
      proc.ExecuteSqlWithAbort(sql, parameters.ToArray());
    }

    /// <summary>
    /// UPDATE [Table] SET [Col] = @p0, ... WHERE [Key] = @k0 AND ..., over every mapped property
    /// that is neither a key nor generated.
    /// </summary>
    public static void UpdateNow(SqlProcessor proc, object entity)
    {
      Type type = entity.GetType();
      List<object> parameters = new List<object>();
      List<string> sets = new List<string>();
      List<string> keys = new List<string>();
      foreach( EntityColumn col in GetColumns(type) )
      {
        if( col.IsKey )
        {
          string name = "@k" + keys.Count;
          keys.Add(string.Format("{0} = {1}", QuoteName(col.Name), name));
          parameters.Add(col.MakeParameter(name, entity));
        }
        else if( !col.IsGenerated )
        {
          string name = "@p" + sets.Count;
          sets.Add(string.Format("{0} = {1}", QuoteName(col.Name), name));
          parameters.Add(col.MakeParameter(name, entity));
        }
      }
      if( keys.Count == 0 )
      {
        throw new InvalidOperationException(type.Name + " has no [Key] to update by.");
      }
      string sql = string.Format("UPDATE {0}\r\nSET {1}\r\nWHERE {2};", QuoteName(type.GetTableName()),
        string.Join(", ", sets), string.Join(" AND ", keys));
      proc.ExecuteSqlWithAbort(sql, parameters.ToArray());
    }

    /// <summary>
    /// Logs an exception at error level. For an SqlException, in the exception or wrapped inside
    /// it, each SQL error's number, state, procedure, line and message are listed.
    /// </summary>
    public static void SqlException(this ILog log, Exception ex)
    {
      StringBuilder sb = new StringBuilder(ex.Message);
      for( Exception inner = ex; inner != null; inner = inner.InnerException )
      {
        if( inner is SqlException sqlEx )
        {
          foreach( SqlError err in sqlEx.Errors )
          {
            sb.AppendFormat("\r\n  SQL error {0}, state {1}, procedure '{2}', line {3}: {4}",
              err.Number, err.State, err.Procedure, err.LineNumber, err.Message);
          }
          break;
        }
      }
      log.Error(sb.ToString(), ex);
    }

    internal static string QuoteName(string name)
    {
      return "[" + name.Replace("]", "]]") + "]";
    }

    /// <summary>
    /// A mapped property: a public read-write property of a scalar type without [NotMapped].
    /// </summary>
    private class EntityColumn
    {
      public PropertyInfo Prop;
      public string Name;
      public bool IsKey;
      public bool IsGenerated;

      public SqlParameter MakeParameter(string name, object entity)
      {
        return MakeSqlParameter(name, Prop.GetValue(entity), Prop.PropertyType, ParameterDirection.Input);
      }
    }

    private static List<EntityColumn> GetColumns(Type entityType)
    {
      List<EntityColumn> columns = new List<EntityColumn>();
      foreach( PropertyInfo prop in entityType.GetProperties(BindingFlags.Public | BindingFlags.Instance) )
      {
        Type type = Nullable.GetUnderlyingType(prop.PropertyType) ?? prop.PropertyType;
        if( !prop.CanRead || !prop.CanWrite || prop.GetIndexParameters().Length > 0 ||
          prop.IsDefined(typeof(NotMappedAttribute), true) ||
          !(type.IsPrimitive || type.IsEnum || type == typeof(string) || type == typeof(byte[]) || type == typeof(decimal) ||
            type == typeof(DateTime) || type == typeof(DateTimeOffset) || type == typeof(TimeSpan) || type == typeof(Guid)) )
        {
          continue;
        }
        DatabaseGeneratedAttribute generated = prop.GetCustomAttribute<DatabaseGeneratedAttribute>(true);
        columns.Add(new EntityColumn
        {
          Prop = prop,
          Name = prop.GetCustomAttribute<ColumnAttribute>(true)?.Name ?? prop.Name,
          IsKey = prop.IsDefined(typeof(KeyAttribute), true),
          IsGenerated = generated != null && generated.DatabaseGeneratedOption != DatabaseGeneratedOption.None,
        });
      }

      // Entity Framework's convention: a single int or long key is an identity column unless it
      // says otherwise.
      List<EntityColumn> keys = columns.Where(c => c.IsKey).ToList();
      if( keys.Count == 1 && (keys[0].Prop.PropertyType == typeof(int) || keys[0].Prop.PropertyType == typeof(long)) &&
        !keys[0].Prop.IsDefined(typeof(DatabaseGeneratedAttribute), true) )
      {
        keys[0].IsGenerated = true;
      }
      return columns;
    }
  }
}
