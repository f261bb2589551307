/*
 * Identifies which online product a prompt is about.
 */
namespace Dazzle.AppMonitor
{
    public enum ObrotroOnlineProduct
    {
        GoToMeeting = 0,
        GoToWebinar = 1,
        GoToTraining = 2,
    }
}
