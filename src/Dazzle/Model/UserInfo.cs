namespace Dazzle.Model
{
  /// <summary>
  /// The signed-in user of a store, as the store reports it.
  /// </summary>
  public class UserInfo
  {
    public string DisplayName;
    public string EmailAddress;
  }
}
