namespace Dazzle.Model
{
  /// <summary>
  /// An item that the views show among resources to mark a place, not a resource itself.
  /// </summary>
  public interface IMarker
  {
  }
}
