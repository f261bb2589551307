using System.Windows;

namespace Dazzle.CustomMessageBox
{
  /// <summary>
  /// The program's message boxes: over the active window, or on top of every window, as the
  /// launcher shows them with no window of its own.
  /// </summary>
  public static class MessageBoxProvider
  {
    public static MessageBoxResult Show(string caption, string text, MessageBoxButton button, MessageBoxImage image)
    {
      return MessageBox.Show(text, caption, button, image);
    }

    public static MessageBoxResult ShowTopMost(string text, MessageBoxButton button, MessageBoxImage image)
    {
      return ShowTopMost("", text, button, image);
    }

    public static MessageBoxResult ShowTopMost(string caption, string text, MessageBoxButton button, MessageBoxImage image)
    {
      return MessageBox.Show(text, caption, button, image, MessageBoxResult.None, MessageBoxOptions.DefaultDesktopOnly);
    }
  }
}
