namespace Microsoft.Msn.Toolbar.Search
{
    using System.Collections.Generic;
    using System.Windows;
    using System.Windows.Automation.Peers;
    using System.Windows.Browser;
    using System.Windows.Controls;

    /// <summary>
    /// The search page: the vertical buttons of the search app.
    /// </summary>
    public partial class Page : UserControl
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="Page"/> class.
        /// </summary>
        public Page()
        {
            this.InitializeComponent();
        }

        /// <summary>
        /// Creates a vertical button for each vertical of the resources.
        /// </summary>
        /// <param name="clickHandler">handler of the buttons' clicks</param>
        /// <returns>the vertical buttons, in order</returns>
        internal static List<LiveSearchVerticalButton> GetAllButtons(RoutedEventHandler clickHandler)
        {
            List<LiveSearchVerticalButton> buttons = new List<LiveSearchVerticalButton>();
            foreach (KeyValuePair<string, string> vertical in AppStrings.Instance.Verticals)
            {
                LiveSearchVerticalButton verticalButton = new LiveSearchVerticalButton(vertical.Key, vertical.Value);
                verticalButton.button.Click += clickHandler;
                buttons.Add(verticalButton);
            }

            return buttons;
        }

        /// <summary>
        /// Fills the page when it has loaded, then starts the rewards client after its buttons.
        /// </summary>
        internal void OnPageLoaded()
        {
            foreach (LiveSearchVerticalButton verticalButton in GetAllButtons(this.VerticalButtonClick))
            {
                this.buttonHolster.Children.Add(verticalButton);
            }

            App.CreateBingRewardsClientWrapper(this.buttonHolster.Children.Count);
        }

        /// <summary>
        /// Empties the page and drops its handlers.
        /// </summary>
        internal void CleanUp()
        {
            foreach (LiveSearchVerticalButton verticalButton in this.buttonHolster.Children)
            {
                verticalButton.button.Click -= this.VerticalButtonClick;
            }

            this.buttonHolster.Children.Clear();
        }

        /// <summary>
        /// Creates the automation peer of the page.
        /// </summary>
        /// <returns>the page's automation peer</returns>
        protected override AutomationPeer OnCreateAutomationPeer()
        {
            return new PageAutomationPeer(this);
        }

        /// <summary>
        /// Sends the clicked vertical to the native search extension.
        /// </summary>
        /// <param name="sender">the event sender</param>
        /// <param name="e">the event arguments</param>
        private void VerticalButtonClick(object sender, RoutedEventArgs e)
        {
            Button button = e.OriginalSource as Button;
            ScriptObject searchAppNativeCode = App.CurrentInstance.SearchAppNativeCode;
            if (button != null && searchAppNativeCode != null)
            {
                searchAppNativeCode.Invoke("DispInvokeAsync", "OnVerticalClick", new object[] { button.Tag });
            }
        }
    }
}
