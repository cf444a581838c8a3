using System;
using System.Globalization;
using System.Linq;
using System.Text;


namespace qualelia.Utility
{
  public static class TextHelper
  {

    /// <summary>
    /// Decodes the whole array. Null data throws here.
    /// </summary>
    public static string AsciiBytesToString(byte[] data)
    {
      return AsciiBytesToString(data, 0, data.Length);
    }

    public static string AsciiBytesToString(byte[] data, int startIndex, int count)
    {
      // Bytes above 0x7F decode to '?' under ASCII.
      char[] chars = Encoding.ASCII.GetChars(data, startIndex, count);

      return new string(chars);
    }

    /// <summary>
    /// Converts the search pattern to a "real" searchable string.
    /// Escapes special characters, turns '?' into ".?" and '*' into "\w*",
    /// and surrounds the result with "\w*".
    /// </summary>
    public static string ConvertToSearchString(string pattern)
    {
      // Backslash must be escaped first, or the backslashes added for the other special
      // characters would be doubled. '.' must be escaped before '?' becomes ".?", or that dot
      // would be escaped too.
      pattern = pattern.Replace(@"\", @"\\");
      pattern = pattern.Replace("(", @"\(");
      pattern = pattern.Replace(")", @"\)");
      pattern = pattern.Replace(".", @"\.");
      pattern = pattern.Replace("[", @"\[");
      pattern = pattern.Replace("]", @"\]");
      pattern = pattern.Replace("{", @"\{");
      pattern = pattern.Replace("}", @"\}");
      pattern = pattern.Replace("+", @"\+");
      pattern = pattern.Replace("^", @"\^");
      pattern = pattern.Replace("$", @"\$");
      pattern = pattern.Replace("|", @"\|");
      pattern = pattern.Replace("?", @".?");
      pattern = pattern.Replace("*", @"\w*");

      return @"\w*" + pattern + @"\w*";
    }

    public static String PrintIPAddress(UInt32 addr)
    {
      return String.Format(
        "{0}.{1}.{2}.{3}",
        (addr & 255).ToString(),
        ((addr >> 8) & 255).ToString(),
        ((addr >> 16) & 255).ToString(),
        ((addr >> 24) & 255).ToString());
    }

    public static UInt32 ParseIPAddress(string text, UInt32 defaultValue)
    {
      if (String.IsNullOrEmpty(text))
        return defaultValue;

      string[] numbers = text.Split('.');

      if (numbers.Length != 4)
        return defaultValue;

      UInt32 res = 0;

      for (int i = 0; i < numbers.Length; i++)
      {
        UInt32 octet;
        if (!UInt32.TryParse(numbers[i], out octet) || octet > 255)
          return defaultValue;

        res += (octet << (i * 8));
      }

      return res;
    }
    /// <summary>
    /// The hex digits are kept as text: "0x1020304" is padded to "01020304" and becomes
    /// "v01.02.0304". Digits past the eighth are ignored.
    /// </summary>
    public static string CreateBCDVersionString(string ver)
    {
      //if fw correct version that does not contain fw supplied as number
      if (!ver.StartsWith("0x"))
        return ver;
      ver = ver.Substring(2); //remove 0x
      if (ver.Length < 8)
        ver = new string('0', 8 - ver.Length) + ver;
      //now create vx.y.z from it
      StringBuilder sb = new StringBuilder();
      sb.Append('v');
      sb.Append(ver.Substring(0, 2));
      sb.Append('.');
      sb.Append(ver.Substring(2, 2));
      sb.Append('.');
      sb.Append(ver.Substring(4, 4));

      return sb.ToString();
    }

    /// <summary>
    /// Each field is parsed as hex and printed in decimal: "0x0A0B0010" gives "v10.11.0016". A
    /// field that fails to parse prints as zeros.
    /// </summary>
    public static string CreateDecimalVersionString(string ver)
    {
      //if fw correct version that does not contain fw supplied as number
      if (!ver.StartsWith("0x"))
        return ver;
      ver = ver.Substring(2); //remove 0x
      if (ver.Length < 8)
        ver = new string('0', 8 - ver.Length) + ver;
      //now create vx.y.z from it
      StringBuilder sb = new StringBuilder();
      sb.Append('v');

      int versionField;

      if (int.TryParse(ver.Substring(0, 2), NumberStyles.HexNumber, CultureInfo.CurrentCulture,
        out versionField))
      {
        sb.Append(versionField.ToString("00"));
      }
      else
        sb.Append("00");

      sb.Append('.');

      if (int.TryParse(ver.Substring(2, 2), NumberStyles.HexNumber, CultureInfo.CurrentCulture,
        out versionField))
      {
        sb.Append(versionField.ToString("00"));
      }
      else
        sb.Append("00");

      sb.Append('.');

      if (int.TryParse(ver.Substring(4, 4), NumberStyles.HexNumber, CultureInfo.CurrentCulture,
        out versionField))
      {
        sb.Append(versionField.ToString("0000"));
      }
      else
        sb.Append("0000");

      return sb.ToString();
    }

    /// <summary>
    /// A malformed format or too few args returns fmt unchanged instead of throwing.
    /// </summary>
    public static string SafeFormat(string fmt, params object[] args)
    {
      try
      {
        return string.Format(fmt, args);
      }
      catch (Exception ex)
      {
        qualelia.Logging.garroVik.DebugFormat("Exception formatting string {0}: {1}", fmt, ex);
        return fmt;
      }
    }

    public static Func<char, bool> IsPrint = (x) => !Char.IsControl(x);

    public static string PrintTimestamp(long ts)
    {
      // Ticks outside the DateTime range print as the raw number instead of throwing.
      if (ts >= DateTime.MinValue.Ticks && ts <= DateTime.MaxValue.Ticks)
        return new DateTime(ts).ToString("yyyy-MM-dd HH:mm:ss.fff");
      else
        return ts.ToString();
    }

  }
}
