namespace qualelia.Utility
{
  public static class StringHash32
  {
    /// <summary>
    /// Reads two chars per int step. The seed and the multiplier fix every result, so changing
    /// either changes all hashes.
    /// </summary>
    public static unsafe int GetHashCode32(this string s)
    {
      fixed (char* str = s.ToCharArray())
      {
        char* chPtr = str;
        int num1 = 0x15051505;
        int num2 = num1;
        for (int index = s.Length; index > 0; index -= 4)
        {
          num1 = (num1 << 5) + num1 + (num1 >> 27) ^ *((int*)chPtr);
          if (index > 2)
          {
            num2 = (num2 << 5) + num2 + (num2 >> 27) ^ *((int*)(chPtr + 2));
          }
          else break;
          chPtr += 4;
        }
        return (num1 + num2 * 1566083941);
      }
    }
  }
}
