using System;
using System.Data;
using System.Data.Entity;
using System.Data.SqlClient;
using System.IO;
using System.Linq;

namespace CmnDatabaseExt
{
  /// <summary>
  /// The cell that the stream classes below work on: one column of the row(s) that a WHERE
  /// condition selects.
  /// </summary>
  internal class DbCell
  {
    public const int CHUNK_SIZE = 1024 * 1024;

    private readonly object[] m_ConditionParameters;

    public DbCell(string tableName, string fieldName, string condition, object[] conditionParameters)
    {
      TableName = tableName;
      FieldName = fieldName;
      Condition = condition;
      m_ConditionParameters = conditionParameters ?? new object[0];
    }

    public string TableName { get; private set; }
    public string FieldName { get; private set; }
    public string Condition { get; private set; }

    /// <summary>
    /// SELECT SUBSTRING([Field], @offset, @count) FROM [Table] WHERE condition
    /// </summary>
    public string SelectChunkSql
    {
      get
      {
        return string.Format("SELECT SUBSTRING({0}, @offset, @count) FROM {1} WHERE {2}",
          DbExtensions.QuoteName(FieldName), DbExtensions.QuoteName(TableName), Condition);
      }
    }

    /// <summary>
    /// UPDATE [Table] SET [Field].WRITE(@chunk, NULL, NULL) WHERE condition: appends to a value
    /// that is not NULL.
    /// </summary>
    public string AppendChunkSql
    {
      get
      {
        return string.Format("UPDATE {0} SET {1}.WRITE(@chunk, NULL, NULL) WHERE {2}",
          DbExtensions.QuoteName(TableName), DbExtensions.QuoteName(FieldName), Condition);
      }
    }

    /// <summary>
    /// The condition's parameters followed by the given ones. Each command gets copies, as a
    /// parameter belongs to one command at a time.
    /// </summary>
    public object[] Parameters(params SqlParameter[] parameters)
    {
      return m_ConditionParameters.Select(p => p is ICloneable c ? c.Clone() : p).Concat(parameters).ToArray();
    }

    /// <summary>
    /// Reads count units (bytes or characters) from the 1-based offset; null when the row is
    /// missing or the cell is NULL.
    /// </summary>
    public T ReadChunk<T>(SqlProcessor proc, long offset, int count) where T : class
    {
      return proc.SqlQuery<T>(SelectChunkSql, Parameters(
        DbExtensions.MakeSqlParameter("@offset", offset, ParameterDirection.Input),
        DbExtensions.MakeSqlParameter("@count", count, ParameterDirection.Input))).SingleOrDefault();
    }
  }

  /// <summary>
  /// Reads one varbinary(max) cell, chosen by table, column and WHERE condition, in chunks.
  /// Each chunk is a query of its own, so the connection stays free for other commands between
  /// reads.
  /// </summary>
  public class DbBinaryReader : Stream
  {
    private readonly SqlProcessor m_Proc;
    private readonly DbCell m_Cell;
    private byte[] m_Chunk = new byte[0];
    private int m_ChunkPos;
    private long m_NextOffset = 1;
    private bool m_bEnd;

    public DbBinaryReader(SqlProcessor proc, string tableName, string fieldName, string condition, object[] conditionParameters)
    {
      m_Proc = proc;
      m_Cell = new DbCell(tableName, fieldName, condition, conditionParameters);
    }

    public string TableName { get { return m_Cell.TableName; } }
    public string FieldName { get { return m_Cell.FieldName; } }
    public string Condition { get { return m_Cell.Condition; } }

    public override bool CanRead { get { return true; } }
    public override bool CanSeek { get { return false; } }
    public override bool CanWrite { get { return false; } }
    public override long Length { get { throw new NotSupportedException(); } }
    public override long Position { get { throw new NotSupportedException(); } set { throw new NotSupportedException(); } }

    public override int Read(byte[] buffer, int offset, int count)
    {
      if( m_ChunkPos == m_Chunk.Length && !m_bEnd )
      {
        m_Chunk = m_Cell.ReadChunk<byte[]>(m_Proc, m_NextOffset, DbCell.CHUNK_SIZE) ?? new byte[0];
        m_ChunkPos = 0;
        m_NextOffset += DbCell.CHUNK_SIZE;
        m_bEnd = m_Chunk.Length < DbCell.CHUNK_SIZE;
      }
      int n = Math.Min(count, m_Chunk.Length - m_ChunkPos);
      Array.Copy(m_Chunk, m_ChunkPos, buffer, offset, n);
      m_ChunkPos += n;
      return n;
    }

    public override void Flush() { }
    public override long Seek(long offset, SeekOrigin origin) { throw new NotSupportedException(); }
    public override void SetLength(long value) { throw new NotSupportedException(); }
    public override void Write(byte[] buffer, int offset, int count) { throw new NotSupportedException(); }
  }

  /// <summary>
  /// Writes one varbinary(max) cell of a row that already exists, in chunks. The cell must hold
  /// 0x (not NULL) to begin with: each chunk is appended to it.
  /// </summary>
  public class DbBinaryWriter : Stream
  {
    private readonly SqlProcessor m_Proc;
    private readonly SqlProcessor m_OwnProc;
    private readonly DbCell m_Cell;
    private readonly byte[] m_Buffer = new byte[DbCell.CHUNK_SIZE];
    private int m_BufferCount;

    /// <summary>
    /// Works on the context's connection and transaction.
    /// </summary>
    public DbBinaryWriter(Database db, string tableName, string fieldName, string condition, object[] conditionParameters)
      : this(new SqlProcessor(db), tableName, fieldName, condition, conditionParameters)
    {
      m_OwnProc = m_Proc;
    }

    public DbBinaryWriter(SqlProcessor proc, string tableName, string fieldName, string condition, object[] conditionParameters)
    {
      m_Proc = proc;
      m_Cell = new DbCell(tableName, fieldName, condition, conditionParameters);
    }

    public override bool CanRead { get { return false; } }
    public override bool CanSeek { get { return false; } }
    public override bool CanWrite { get { return true; } }
    public override long Length { get { throw new NotSupportedException(); } }
    public override long Position { get { throw new NotSupportedException(); } set { throw new NotSupportedException(); } }
    public override int Read(byte[] buffer, int offset, int count) { throw new NotSupportedException(); }

    /// <summary>
    /// Appends what has been buffered to the cell.
    /// </summary>
    public override void Flush()
    {
      if( m_BufferCount > 0 )
      {
        byte[] chunk = new byte[m_BufferCount];
        Array.Copy(m_Buffer, chunk, m_BufferCount);
        SqlParameter param = new SqlParameter("@chunk", SqlDbType.VarBinary, -1) { Value = chunk };
        m_BufferCount = 0;
        if( m_Proc.Execute(m_Cell.AppendChunkSql, m_Cell.Parameters(param)) == 0 && !m_Proc.IsCountOnly )
        {
          throw new InvalidOperationException(string.Format("No row of {0} where {1} to write {2} to.",
            m_Cell.TableName, m_Cell.Condition, m_Cell.FieldName));
        }
      }
    }

    public override long Seek(long offset, SeekOrigin origin) { throw new NotSupportedException(); }
    public override void SetLength(long value) { throw new NotSupportedException(); }

    public override void Write(byte[] buffer, int offset, int count)
    {
      while( count > 0 )
      {
        int n = Math.Min(count, m_Buffer.Length - m_BufferCount);
        Array.Copy(buffer, offset, m_Buffer, m_BufferCount, n);
        m_BufferCount += n;
        offset += n;
        count -= n;
        if( m_BufferCount == m_Buffer.Length )
        {
          Flush();
        }
      }
    }

    protected override void Dispose(bool bDisposing)
    {
      try
      {
        if( bDisposing )
        {
          Flush();
        }
      }
      finally
      {
        if( bDisposing && m_OwnProc != null )
        {
          m_OwnProc.Dispose();
        }
        base.Dispose(bDisposing);
      }
    }
  }

  /// <summary>
  /// Reads one nvarchar(max) cell as text, in chunks.
  /// </summary>
  public class DbTextReader : TextReader
  {
    private const int CHUNK_CHARS = DbCell.CHUNK_SIZE / 2;

    private readonly SqlProcessor m_Proc;
    private readonly DbCell m_Cell;
    private string m_Chunk = "";
    private int m_ChunkPos;
    private long m_NextOffset = 1;
    private bool m_bEnd;

    public DbTextReader(SqlProcessor proc, string tableName, string fieldName, string condition, object[] conditionParameters)
    {
      m_Proc = proc;
      m_Cell = new DbCell(tableName, fieldName, condition, conditionParameters);
    }

    /// <summary>
    /// The number of characters read so far.
    /// </summary>
    public int CharsProcessed { get; private set; }

    /// <summary>
    /// Fetches the next chunk once the current one is used up; false at the end of the text.
    /// SQL Server counts the offset in its own characters, so the next offset moves by the count
    /// asked for, and only a chunk shorter than that ends the text.
    /// </summary>
    private bool Fill()
    {
      if( m_ChunkPos == m_Chunk.Length && !m_bEnd )
      {
        m_Chunk = m_Cell.ReadChunk<string>(m_Proc, m_NextOffset, CHUNK_CHARS) ?? "";
        m_ChunkPos = 0;
        m_NextOffset += CHUNK_CHARS;
        m_bEnd = m_Chunk.Length < CHUNK_CHARS;
      }
      return m_ChunkPos < m_Chunk.Length;
    }

    public override int Peek()
    {
      return Fill() ? m_Chunk[m_ChunkPos] : -1;
    }

    public override int Read()
    {
      if( !Fill() )
      {
        return -1;
      }
      CharsProcessed++;
      return m_Chunk[m_ChunkPos++];
    }

    public override int Read(char[] buffer, int index, int count)
    {
      if( !Fill() )
      {
        return 0;
      }
      int n = Math.Min(count, m_Chunk.Length - m_ChunkPos);
      m_Chunk.CopyTo(m_ChunkPos, buffer, index, n);
      m_ChunkPos += n;
      CharsProcessed += n;
      return n;
    }
  }
}
