/*
 * Hashes a string to 32 bits by reading its characters two at a time as integers into two
 * alternating running values, then combining them.
 */
namespace qualelia.Utility
{
  public static class StringHash32
  {
    public static unsafe int GetHashCode32(this string s)
    {
      fixed (char* str = s.ToCharArray())
      {
        char* chPtr = str;
        int hash1 = 0x15051505;
        int hash2 = hash1;
        for (int index = s.Length; index > 0; index -= 4)
        {
          hash1 = (hash1 << 5) + hash1 + (hash1 >> 27) ^ *((int*)chPtr);
          // For "ab" index is 2, so hash2 keeps its seed.
          if (index > 2)
          {
            hash2 = (hash2 << 5) + hash2 + (hash2 >> 27) ^ *((int*)(chPtr + 2));
          }
          else break;
          chPtr += 4;
        }
        return (hash1 + hash2 * 1566083941);
      }
    }
  }
}
