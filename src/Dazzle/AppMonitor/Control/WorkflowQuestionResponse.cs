namespace Dazzle.AppMonitor.Control
{
    /// <summary>
    /// The user's answer to a question of a subscription workflow.
    /// </summary>
    public class WorkflowQuestionResponse
    {
    }
}
