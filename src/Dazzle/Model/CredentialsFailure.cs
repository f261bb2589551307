/*
 * Reasons a credentials attempt ended, with None and Cancelled alongside account-level failures.
 */
namespace Dazzle.Model
{
  public enum CredentialsFailure
  {
    Cancelled,
    None,
    BadCredentials,
    PasswordExpired,
    AccountExpired,
    AccountLockedOut,
    AccountDisabled,
    OutsideLogonHours,
    AuthenticatorError,
  };
}
