using System;
using System.Data.Entity;
using System.IO;

namespace CmnDatabaseExt
{
  /// <summary>
  /// Reads one varbinary(max) cell, chosen by table, column and WHERE condition, in chunks.
  /// </summary>
  public class DbBinaryReader : Stream
  {
    public DbBinaryReader(SqlProcessor proc, string tableName, string fieldName, string condition, object[] conditionParameters)
    {
      throw new NotImplementedException();
    }

    public string TableName { get; private set; }
    public string FieldName { get; private set; }
    public string Condition { get; private set; }

    public override bool CanRead { get { return true; } }
    public override bool CanSeek { get { return false; } }
    public override bool CanWrite { get { return false; } }
    public override long Length { get { throw new NotSupportedException(); } }
    public override long Position { get { throw new NotSupportedException(); } set { throw new NotSupportedException(); } }
    public override int Read(byte[] buffer, int offset, int count) { throw new NotImplementedException(); }
    public override void Flush() { }
    public override long Seek(long offset, SeekOrigin origin) { throw new NotSupportedException(); }
    public override void SetLength(long value) { throw new NotSupportedException(); }
    public override void Write(byte[] buffer, int offset, int count) { throw new NotSupportedException(); }
  }

  /// <summary>
  /// Writes one varbinary(max) cell of a row that already exists, in chunks.
  /// </summary>
  public class DbBinaryWriter : Stream
  {
    public DbBinaryWriter(Database db, string tableName, string fieldName, string condition, object[] conditionParameters)
    {
      throw new NotImplementedException();
    }

    public DbBinaryWriter(SqlProcessor proc, string tableName, string fieldName, string condition, object[] conditionParameters)
    {
      throw new NotImplementedException();
    }

    public override bool CanRead { get { return false; } }
    public override bool CanSeek { get { return false; } }
    public override bool CanWrite { get { return true; } }
    public override long Length { get { throw new NotSupportedException(); } }
    public override long Position { get { throw new NotSupportedException(); } set { throw new NotSupportedException(); } }
    public override int Read(byte[] buffer, int offset, int count) { throw new NotSupportedException(); }
    public override void Flush() { }
    public override long Seek(long offset, SeekOrigin origin) { throw new NotSupportedException(); }
    public override void SetLength(long value) { throw new NotSupportedException(); }
    public override void Write(byte[] buffer, int offset, int count) { throw new NotImplementedException(); }
  }

  /// <summary>
  /// Reads one nvarchar(max) cell as text, in chunks.
  /// </summary>
  public class DbTextReader : TextReader
  {
    public DbTextReader(SqlProcessor proc, string tableName, string fieldName, string condition, object[] conditionParameters)
    {
      throw new NotImplementedException();
    }

    /// <summary>
    /// The number of characters read so far.
    /// </summary>
    public int CharsProcessed { get; private set; }
  }
}
