/*
 * Jumplist contract: creation, custom categories, links with an optional icon and arguments, and
 * refresh.
 */
namespace Dazzle.AppMonitor
{
    public interface IJumplist
    {
        bool Create();

        void CustomCategory(string category_name);

        void Link(string path, string name, string iconPath = null, string arguments = null);

        void AddCustomCategories();

        void Refresh();

    }
}
