namespace Dazzle.BaseClassLibrary
{
  public static class StringExtensions
  {
    /// <summary>
    /// The text after the first occurrence of value, or "" when value does not occur.
    /// </summary>
    public static string SubstringAfter(this string s, string value)
    {
      int i = s.IndexOf(value, System.StringComparison.Ordinal);
      return i < 0 ? "" : s.Substring(i + value.Length);
    }
  }
}
