/*
 * Contract that returns a string for an app, given by private id or as a resource.
 */
namespace Dazzle.Model {
    public interface IRADProvider {
        string GetRadFile(string privateid, bool allowCredUi);
        string GetRadFile(IResource r, bool allowCredUi);
    }
}
