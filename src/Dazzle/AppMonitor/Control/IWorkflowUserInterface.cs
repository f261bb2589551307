/*
 * Contract to ask a question, get a response, and show a URL.
 */
namespace Dazzle.AppMonitor.Control
{   
    public interface IWorkflowUserInterface
    {
        WorkflowQuestionResponse GetRequestReason(string questionText);
        void ShowUrl(string url);
    }
}
