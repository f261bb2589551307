// Stand-in for the sign-in library's browser part (AuthmanLite), which is not available here. The
// embedded browser registers its factory for the sign-in redirects (OIDC); with no sign-in method
// (see AuthManager.cs), no redirect comes back to it.
namespace AuthmanLite
{
  public class OIDCCustomSchemeHandlerFactory : CefSharp.ISchemeHandlerFactory
  {
  }
}
