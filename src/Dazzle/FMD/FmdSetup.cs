namespace Dazzle.FMD
{
    /// <summary>
    /// What the documents part takes from the program. The UI start sets the state, whose
    /// dispatcher then fills the documents' lists on the UI thread.
    /// </summary>
    internal static class FmdSetup
    {
        public static Dazzle.Model.IGlobalState s_mainState;
    }
}
