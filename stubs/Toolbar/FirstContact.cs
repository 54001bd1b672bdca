// Stand-in of the toolbar's first-contact dialog (Microsoft.Msn.Toolbar.FirstContact): it lists the questions that are on.
namespace Microsoft.Msn.Toolbar.FirstContact
{
    using System.Windows.Controls;
    using Microsoft.Msn.Toolbar.Common.ToolbarControls;

    public class DialogFlyout : UserControl
    {
        public DialogFlyout(bool homePage, bool search, bool ceip, bool windowsLiveMessaging)
        {
            StackPanel questions = new StackPanel();
            string[] names = { "HomePage", "Search", "CEIP", "WindowsLiveMessaging" };
            bool[] shown = { homePage, search, ceip, windowsLiveMessaging };
            for (int i = 0; i < names.Length; i++)
            {
                if (shown[i])
                {
                    questions.Children.Add(new TextBlock { Text = names[i] });
                }
            }

            this.Content = questions;
        }

        public void ClosePopUp() => Flyout.Close();
    }
}
