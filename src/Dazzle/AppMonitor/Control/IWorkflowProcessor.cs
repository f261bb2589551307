/*
 * Contract that subscribes a resource, given a bool allowCredUi flag.
 */
using Dazzle.Model;

namespace Dazzle.AppMonitor.Control
{
    public interface IWorkflowProcessor
    {
        void SubscribeWithWorkflow(IResource resource, bool allowCredUi);
    }

}
