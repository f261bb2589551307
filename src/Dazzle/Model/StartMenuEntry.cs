/*
 * Names, icon, paths and shortcut for an app's Start menu and desktop entries.
 */
namespace Dazzle.Model
{
  public class StartMenuEntry
  {
    public string Name;
    public IIcon Icon;
    public string PathUnderProgramsMenu;
    public string Shortcut;
    public string Description;
    public string DesktopName;
    public string PathUnderDesktop;

    /// <summary>
    /// Alias that reads and writes Name.
    /// </summary>
    public string StartMenuName
    {
      get { return Name; }
      set { Name = value; }
    }
  }
}
