using System;
using System.Collections.Generic;

namespace CmnGeneral
{
  /// <summary>
  /// Settings of the host application that the data layer reads.
  /// </summary>
  public class Utility
  {
    public static Utility Inst { get; } = new Utility();

    /// <summary>
    /// The main schema a desktop application requires, or 0 when no application sets one.
    /// </summary>
    public int MainAppSchema { get; set; }

    /// <summary>
    /// The application's folder, where optional components such as the database creators live.
    /// </summary>
    public string InstallFolder { get; set; } = AppContext.BaseDirectory;
  }

  /// <summary>
  /// An equality comparer made from two delegates.
  /// </summary>
  public class CustomEqualityComparer<T> : IEqualityComparer<T>
  {
    private readonly Func<T, T, bool> m_Equals;
    private readonly Func<T, int> m_GetHashCode;

    public CustomEqualityComparer(Func<T, T, bool> equals, Func<T, int> getHashCode)
    {
      m_Equals = equals;
      m_GetHashCode = getHashCode;
    }

    public bool Equals(T x, T y)
    {
      return m_Equals(x, y);
    }

    public int GetHashCode(T obj)
    {
      return m_GetHashCode(obj);
    }
  }

  public static class TaskExtensions
  {
    /// <summary>
    /// Describes one failed try of a task that is retried.
    /// </summary>
    public class ErrorInfo
    {
      public Exception Error { get; set; }
      public int ConsecutiveErrors { get; set; }
      public string Message { get; set; }
    }
  }

  /// <summary>
  /// Marks a field or property as part of a table's schema: from which main schema it exists, how it
  /// came to be there, up to which schema it stays and its column order (-1 for declaration order).
  /// </summary>
  [AttributeUsage(AttributeTargets.Field | AttributeTargets.Property, AllowMultiple = true, Inherited = false)]
  public class FieldSchemaAttribute : Attribute
  {
    public enum OPERATION
    {
      ADDED,
    }

    public int FirstSchema { get; private set; }
    public OPERATION Operation { get; private set; }
    public int LastSchema { get; private set; }
    public int ColumnOrder { get; private set; }

    public FieldSchemaAttribute(int firstSchema, OPERATION eOperation, int lastSchema, int columnOrder)
    {
      FirstSchema = firstSchema;
      Operation = eOperation;
      LastSchema = lastSchema;
      ColumnOrder = columnOrder;
    }
  }
}
