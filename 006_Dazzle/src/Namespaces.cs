// Files of 006 open these namespaces; the program has no type of its own in them.
namespace Dazzle.Helper
{
}

namespace Dazzle.AppMonitor.WpfUi.ViewModels
{
}
