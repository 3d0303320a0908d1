/*
 * Wraps a byte array as a value that compares by content, both with another value and with a plain
 * byte array. It converts to and from byte arrays, and a nested converter writes and reads it in
 * JSON as a byte array.
 */
using System;
using System.Linq;
using Newtonsoft.Json;

namespace CmnGeneral
{
  /// <summary>
  /// A SHA-256 value. It compares by content and is written to JSON as base64, like a byte array.
  /// </summary>
  [JsonConverter(typeof(PdbHashValueConverter))]
  public class PdbHashValue : IEquatable<PdbHashValue>
  {
    public byte[] Raw { get; private set; }

    public PdbHashValue(byte[] raw)
    {
      Raw = raw ?? throw new ArgumentNullException(nameof(raw));
    }

    /// <summary>
    /// A null array converts to null instead of throwing as the constructor does, so ReadJson gives
    /// null whenever the deserialized array is null.
    /// </summary>
    public static explicit operator PdbHashValue(byte[] raw)
    {
      return raw == null ? null : new PdbHashValue(raw);
    }

    public static implicit operator byte[](PdbHashValue value)
    {
      return value?.Raw;
    }

    public bool Equals(PdbHashValue other)
    {
      return other != null && Equals(other.Raw);
    }

    public bool Equals(byte[] other)
    {
      return other != null && Raw.SequenceEqual(other);
    }

    public override bool Equals(object obj)
    {
      return obj is PdbHashValue value ? Equals(value) : obj is byte[] bytes && Equals(bytes);
    }

    public override int GetHashCode()
    {
      // Uses the first four bytes as an int, so arrays with the same content get the same hash; an
      // array shorter than four bytes hashes to its length, so {1, 2} gives 2.
      return Raw.Length >= 4 ? BitConverter.ToInt32(Raw, 0) : Raw.Length;
    }

    public override string ToString()
    {
      return "0x" + Convert.ToHexString(Raw);
    }

    private class PdbHashValueConverter : JsonConverter<PdbHashValue>
    {
      public override void WriteJson(JsonWriter writer, PdbHashValue value, JsonSerializer serializer)
      {
        writer.WriteValue(value.Raw);
      }

      public override PdbHashValue ReadJson(JsonReader reader, Type objectType, PdbHashValue existingValue, bool hasExistingValue, JsonSerializer serializer)
      {
        return (PdbHashValue)serializer.Deserialize<byte[]>(reader);
      }
    }
  }
}
