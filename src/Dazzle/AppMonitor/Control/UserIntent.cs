namespace Dazzle.AppMonitor.Control
{
    /// <summary>
    /// What the user did that led to a refresh.
    /// </summary>
    public enum UserIntent
    {
        None,
        AddAccount,
    }
}
