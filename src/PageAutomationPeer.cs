namespace Microsoft.Msn.Toolbar.Search
{
    using System.Windows;
    using System.Windows.Automation;
    using System.Windows.Automation.Peers;

    /// <summary> 
    /// PageAutomationPeer class. 
    /// </summary>
    public class PageAutomationPeer : FrameworkElementAutomationPeer
    {
        /// <summary>
        /// Initializes a new instance of the PageAutomationPeer class.
        /// </summary>
        /// <param name="owner">Instance of the panel.</param>
        public PageAutomationPeer(Page owner) : base(owner)
        {
        }

        /// <summary ><para>Gets the name of the control type (e.g. "Button") for the element associated with this AutomationPeer.</para><para></para></summary>
        /// <returns><para>The name of the control type (e.g. "Button") for the element associated with this AutomationPeer.</para></returns>
        protected override string GetClassNameCore()
        {
            // A fixed class name is exposed to UI Automation, so it does not change when the CLR
            // type is renamed or moved.
            return "Page";
        }

        /// <summary ><para>Gets the string that uniquely identifies the element associated with this AutomationPeer.</para></summary>
        /// <returns><para>The automation identifier of the element.</para></returns>
        protected override string GetAutomationIdCore()
        {
            // The automation id is the same string as the class name. The holster's id
            // "Page-LiveSearchButtonHolster" is built on this value, so a change here should be
            // made there too.
            return "Page";
        }
    }
}
