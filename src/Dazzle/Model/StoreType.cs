namespace Dazzle.Model
{
  /// <summary>
  /// The kind of server a store talks to.
  /// </summary>
  public enum StoreType
  {
    PNAgent,
    brokers,
  }

  /// <summary>
  /// Settings of a store that the UI changes; a mandatory store is one the user may not turn off.
  /// </summary>
  public class ProviderSettings
  {
    public bool IsMandatory { get; set; }
  }
}
