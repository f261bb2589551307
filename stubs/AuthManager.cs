// Stand-in for the sign-in library (Obrotro.DeliveryServices.Clients.AuthManager), which is not
// available here: the types that the program's connection interfaces name.
namespace Obrotro.DeliveryServices.Clients.AuthManager
{
  [System.Flags]
  public enum AuthenticationFlags
  {
    None = 0,
  }

  public enum AuthenticationResult
  {
    Success,
  }

  public enum HttpFailureReason
  {
    Unknown,
  }

  public delegate void UIStatusChangeDelegate(bool showingUI);
}
