namespace Dazzle.Logger
{
  /// <summary>
  /// The program's trace modules under the name that the UI's files use.
  /// </summary>
  public class Tracer : DB.Tracer
  {
  }
}
