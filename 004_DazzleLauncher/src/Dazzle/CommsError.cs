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
    public readonly object Store;
    public readonly CredentialsFailure CredentialsProblem;
    public readonly bool WasCancelled;

    public CommsError(object store, string message, CredentialsFailure credentialsProblem = CredentialsFailure.None,
      Exception innerException = null, bool wasCancelled = false)
      : base(message, innerException)
    {
      Store = store;
      CredentialsProblem = credentialsProblem;
      WasCancelled = wasCancelled;
    }
  }
}
