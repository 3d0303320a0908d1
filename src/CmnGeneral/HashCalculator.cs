using System.Security.Cryptography;

namespace CmnGeneral
{
  /// <summary>
  /// SHA-256 over a byte array, the same hash the package streams are checked with.
  /// </summary>
  public static class HashCalculator
  {
    public static byte[] QuickHash(byte[] data)
    {
      return QuickHash(data, 0, -1);
    }

    /// <summary>
    /// A count of -1 hashes from offset to the end of the array.
    /// </summary>
    public static byte[] QuickHash(byte[] data, int offset, int count)
    {
      if( count < 0 )
      {
        count = data.Length - offset;
      }
      using( SHA256 hasher = SHA256.Create() )
      {
        return hasher.ComputeHash(data, offset, count);
      }
    }
  }
}
