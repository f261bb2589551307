namespace Dazzle.Model
{
  /// <summary>
  /// The prompt mode offered for online sign-up.
  /// </summary>
  public enum ObrotroOnlinePromptMode
  {
    FreeTrial,
    Corporate,
    NoPrompt,
    NotSpecified,
    FromStartmenu,

    // The names that the GoToMeeting installer and prompt give the same modes.
    CorporateAccount = Corporate,
    Block = NoPrompt,
  }
}
