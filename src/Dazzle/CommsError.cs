using System;
using Dazzle.Model;

namespace Dazzle
{
  /// <summary>
  /// A failed exchange with a store: what went wrong, whether it was a credentials problem, and
  /// whether the user cancelled it.
  /// </summary>
  public class CommsError : Exception
  {
    public readonly CredentialsFailure CredentialsProblem;
    public readonly bool WasCancelled;

    /// <summary>
    /// The store's name for the error, e.g. ResourceUnavailable; null when the store gave none.
    /// </summary>
    public string ErrorId { get; set; }
    public bool WasCertificateError { get; set; }
    public bool ShowAsCouldNotContactStore { get; set; }

    public CommsError(object store, string message, CredentialsFailure credentialsProblem = CredentialsFailure.None,
      Exception innerException = null, bool wasCancelled = false)
      : base(message, innerException)
    {
      CredentialsProblem = credentialsProblem;
      WasCancelled = wasCancelled;
    }
  }
}
