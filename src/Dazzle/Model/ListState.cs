namespace Dazzle.Model
{
  /// <summary>
  /// How far a list of the documents view has got: being listed, shown, empty, or failed.
  /// </summary>
  public enum ListState
  {
    Enumerating,
    DisplayingItems,
    NoItems,
    Loaded,
    NoResults,
    Empty,
    Error,
  }
}
