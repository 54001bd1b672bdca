namespace Microsoft.Msn.Toolbar.Search
{
    using System;
    using System.Windows;
    using System.Windows.Automation;
    using System.Windows.Automation.Peers;
    using System.Windows.Controls;

    /// <summary> 
    /// LiveSearchButtonHolsterAutomationPeer class. 
    /// </summary>
    public class LiveSearchButtonHolsterAutomationPeer : FrameworkElementAutomationPeer
    {
        /// <summary>
        /// Initializes a new instance of the LiveSearchButtonHolsterAutomationPeer class.
        /// </summary>
        /// <param name="owner">Instance of the panel.</param>
        [CLSCompliant(false)]
        public LiveSearchButtonHolsterAutomationPeer(LiveSearchButtonHolster owner) : base(owner)
        {
        }

        /// <summary ><para>Gets the name of the control type (e.g. "Button") for the element associated with this AutomationPeer.</para><para></para></summary>
        /// <returns><para>The name of the control type (e.g. "Button") for the element associated with this AutomationPeer.</para></returns>
        protected override string GetClassNameCore()
        {
            // UI Automation clients see this fixed class name rather than the CLR type name, so
            // test scripts that match on it keep working if the control class is renamed.
            return "LiveSearchButtonHolster";
        }

        /// <summary ><para>Gets the string that uniquely identifies the element associated with this AutomationPeer.</para></summary>
        /// <returns><para>The automation identifier of the element.</para></returns>
        protected override string GetAutomationIdCore()
        {
            // This fixed automation id is the handle UI tests use to find the button holster
            // inside the search page. The "Page-" prefix scopes it under the page's own id,
            // "Page".
            return "Page-LiveSearchButtonHolster";
        }
    }
}
