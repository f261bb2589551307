/*
 * Contract that returns a string for an app's private id and retry key, with a URL passed out.
 */
namespace Dazzle.Model {
    public interface IICAProvider {
        string GetICAFile(string privateid, string retryKey, bool allowCredUi, out string url);
    }
}
