namespace Microsoft.Msn.Toolbar.Search
{
    using System.Windows.Automation.Peers;
    using System.Windows.Controls;

    /// <summary>
    /// A button for one search vertical.
    /// </summary>
    public partial class LiveSearchVerticalButton : UserControl
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="LiveSearchVerticalButton"/> class.
        /// </summary>
        /// <param name="id">id of the vertical</param>
        /// <param name="caption">caption of the vertical</param>
        public LiveSearchVerticalButton(string id, string caption)
        {
            this.InitializeComponent();
            this.Id = id;
            this.button.Tag = id;
            this.LiveSearchVerticalText.Text = caption;
        }

        /// <summary>
        /// Gets the id of the vertical.
        /// </summary>
        public string Id { get; private set; }

        /// <summary>
        /// Creates the automation peer of the button.
        /// </summary>
        /// <returns>the button's automation peer</returns>
        protected override AutomationPeer OnCreateAutomationPeer()
        {
            return new LiveSearchVerticalButtonAutomationPeer(this);
        }
    }
}
