// Stand-in of the Silverlight runtime: System.Windows.Automation and System.Windows.Automation.Peers.
namespace System.Windows.Automation
{
    public static class AutomationProperties
    {
    }
}

namespace System.Windows.Automation.Peers
{
    public abstract class AutomationPeer
    {
        public string GetClassName() => this.GetClassNameCore();

        public string GetAutomationId() => this.GetAutomationIdCore();

        public string GetName() => this.GetNameCore();

        protected virtual string GetClassNameCore() => string.Empty;

        protected virtual string GetAutomationIdCore() => string.Empty;

        protected virtual string GetNameCore() => string.Empty;
    }

    /// <summary>
    /// Silverlight's peer reports the owner's automation id and name; this stub returns empty
    /// strings unless overridden.
    /// </summary>
    public class FrameworkElementAutomationPeer : AutomationPeer
    {
        public FrameworkElementAutomationPeer(FrameworkElement owner)
        {
            this.Owner = owner;
        }

        public UIElement Owner { get; }

        public static AutomationPeer CreatePeerForElement(UIElement element) => element.CreateAutomationPeer();
    }
}
