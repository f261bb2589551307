namespace Dazzle.Model
{
  /// <summary>
  /// A marker shown among the resources of a list, where the views give it a template of its own.
  /// </summary>
  public class MarkerResource : IMarker
  {
  }
}
