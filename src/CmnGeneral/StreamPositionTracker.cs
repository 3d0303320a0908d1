using System;
using System.IO;

namespace CmnGeneral
{
  /// <summary>
  /// A read-only pass-through stream that counts the bytes read through it. The inner stream
  /// belongs to the caller and stays open.
  /// </summary>
  public class StreamPositionTracker : Stream
  {
    private readonly Stream m_Inner;
    private long m_Position;

    public StreamPositionTracker(Stream inner)
    {
      m_Inner = inner;
    }

    public override bool CanRead { get { return true; } }
    public override bool CanSeek { get { return false; } }
    public override bool CanWrite { get { return false; } }
    public override long Length { get { throw new NotSupportedException(); } }

    /// <summary>
    /// The number of bytes read so far.
    /// </summary>
    public override long Position
    {
      get { return m_Position; }
      set { throw new NotSupportedException(); }
    }

    public override int Read(byte[] buffer, int offset, int count)
    {
      int nRead = m_Inner.Read(buffer, offset, count);
      m_Position += nRead;
      return nRead;
    }

    public override void Flush()
    {
    }

    public override long Seek(long offset, SeekOrigin origin)
    {
      throw new NotSupportedException();
    }

    public override void SetLength(long value)
    {
      throw new NotSupportedException();
    }

    public override void Write(byte[] buffer, int offset, int count)
    {
      throw new NotSupportedException();
    }
  }
}
