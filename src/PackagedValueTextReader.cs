using System;
using Newtonsoft.Json.Linq;
using CmnGeneral;
using System.IO;

namespace PdbDataModel
{
  public class PackagedValueTextReader : TextReader
  {
    public PackagedValueTextReader(PackagedValue pVal)
    {
      // Only StringArray values can be read. A null WrapperType throws here instead of giving the
      // friendlier message.
      if (!pVal.WrapperType.Equals(PackagedValue.StringArrayType, StringComparison.Ordinal))
      {
        throw DebugHelp.NEW_EXCEPTION("Invalid packaged value type!");
      }
      m_StringArray = (JArray)pVal.Value;
    }

    // Keeps reading the contents of the string array until the JArray is empty
    public override Int32 Peek() {
      LoadBuffer();
      // If LoadBuffer still leaves the buffer used up, every entry has been read, so this means
      // end of text.
      if (m_BufferPos >= m_Buffer.Length) {
        return -1;
      }

      return m_Buffer[m_BufferPos];
    }

    public override Int32 Read() {
      LoadBuffer();
      if (m_BufferPos >= m_Buffer.Length) {
        return -1;
      }

      return m_Buffer[m_BufferPos++];
    }

    public override Int32 Read(char[] buffer, Int32 index, Int32 count) {
      Int32 charsRead = 0;
      // Can go across several array entries in one call, which is why the buffer is reloaded
      // inside the loop. Returns fewer than count characters only at end of text.
      while (charsRead < count) {
        LoadBuffer();
        if (m_BufferPos >= m_Buffer.Length) {
          break;
        }

        while ((m_BufferPos < m_Buffer.Length) && (charsRead < count)) {
          buffer[index++] = m_Buffer[m_BufferPos++];
          charsRead++;
        }
      }

      return charsRead;
    }

    protected void LoadBuffer() {
      // Moves to the next array entry only when the current one is used up. Empty entries are
      // passed over, so an empty buffer means every entry has been read.
      while (m_BufferPos >= m_Buffer.Length && m_NextArrayNdx < m_StringArray.Count) {
        // Entries are joined with no separator between them, e.g. ["ab","c"] reads as "abc".
        m_Buffer = m_StringArray[m_NextArrayNdx++].ToObject<String>();
        m_BufferPos = 0;
      }
    }

    // Member Objects
    protected JArray m_StringArray;
    protected Int32 m_NextArrayNdx;
    protected Int32 m_BufferPos;
    protected String m_Buffer = "";
  }
}
