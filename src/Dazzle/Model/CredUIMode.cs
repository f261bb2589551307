/*
 * Modes that decide whether credential prompts may be shown to the user.
 */
namespace Dazzle.Model
{
  public enum CredUIMode
  {
    Disallow,
    OnlyIfAppPickerIsOpen,
    Allow,
    None,
  }
}
