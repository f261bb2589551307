/*
 * Outcomes of a credential change request: cancelled, supplied, or unsupported.
 */
namespace Dazzle.Model
{
  public enum CredChangeStatus
  {
    Cancelled,
    CredsSupplied,
    NoSupportedAuthMethod,
  }
}
