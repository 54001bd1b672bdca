/*
 * Exposes the vertical search button to UI Automation, with a fixed class name and the button's
 * visible text as its accessible name.
 */
namespace Microsoft.Msn.Toolbar.Search
{
    using System.Windows;
    using System.Windows.Automation.Peers;

    internal class LiveSearchVerticalButtonAutomationPeer : FrameworkElementAutomationPeer
    {
        public LiveSearchVerticalButtonAutomationPeer(LiveSearchVerticalButton owner)
            : base(owner)
        {
        }

        protected override string GetClassNameCore()
        {
            return "LiveSearchVerticalButton";
        }

        protected override string GetNameCore()
        {
            // The cast holds because the constructor only accepts this button type.
            LiveSearchVerticalButton owner = (LiveSearchVerticalButton)Owner;
            // The name is read on each query, so it follows label changes.
            return owner.LiveSearchVerticalText.Text;
        }
    }
}
