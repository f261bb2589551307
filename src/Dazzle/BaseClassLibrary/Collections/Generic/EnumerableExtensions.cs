using System.Collections.Generic;
using System.Linq;

namespace Dazzle.BaseClassLibrary.Collections.Generic
{
  public static class EnumerableExtensions
  {
    /// <summary>
    /// A new list holding the same items, so later changes to the source do not show in it.
    /// </summary>
    public static List<T> CopyShallow<T>(this IEnumerable<T> source)
    {
      return source.ToList();
    }
  }
}
