using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Entity;
using System.Data.SqlClient;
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

    public static SqlParameter MakeSqlParameter(string name, object value, ParameterDirection eDirection)
    {
      throw new NotImplementedException();
    }

    public static SqlParameter MakeSqlParameter(string name, object value, Type type, ParameterDirection eDirection)
    {
      throw new NotImplementedException();
    }

    public static void ExecuteSqlWithAbort(this Database db, string sql, params object[] parameters)
    {
      throw new NotImplementedException();
    }

    public static void ExecuteSqlWithAbort(this DbContext context, string sql, params object[] parameters)
    {
      throw new NotImplementedException();
    }

    public static SqlProcessor AsSqlProcessor(this Database db)
    {
      throw new NotImplementedException();
    }

    public static SqlProcessor AsSqlProcessor(this DbContext context)
    {
      throw new NotImplementedException();
    }

    public static string GetTableName(this Type entityType)
    {
      throw new NotImplementedException();
    }

    public static string GetEntityColumnList(this Type entityType)
    {
      throw new NotImplementedException();
    }

    public static DataTable CreateDataTable<T>(this IEnumerable<T> rows)
    {
      throw new NotImplementedException();
    }

    public static void InsertNow(DbContext context, object entity)
    {
      throw new NotImplementedException();
    }

    public static void InsertNow(SqlProcessor proc, object entity)
    {
      throw new NotImplementedException();
    }

    public static void UpdateNow(SqlProcessor proc, object entity)
    {
      throw new NotImplementedException();
    }

    public static void SqlException(this ILog log, Exception ex)
    {
      throw new NotImplementedException();
    }
  }
}
