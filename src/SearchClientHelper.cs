namespace Microsoft.Msn.Toolbar.Search
{
    using System.Windows.Browser;

    /// <summary>
    /// Calls to the native search extension.
    /// </summary>
    internal static class SearchClientHelper
    {
        /// <summary>
        /// Tells the native search extension whether the host shows the toolbar.
        /// </summary>
        /// <param name="visible">whether the toolbar is shown</param>
        /// <param name="sessionId">the host's session</param>
        internal static void SetHostStatus(bool visible, int sessionId)
        {
            ScriptObject searchAppNativeCode = App.CurrentInstance.SearchAppNativeCode;
            if (searchAppNativeCode != null)
            {
                searchAppNativeCode.Invoke("SetHostStatus", visible, sessionId);
            }
        }
    }
}
