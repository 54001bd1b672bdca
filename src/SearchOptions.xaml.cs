namespace Microsoft.Msn.Toolbar.Search
{
    using System.Windows.Controls;

    /// <summary>
    /// The options control of the search app.
    /// </summary>
    public partial class SearchOptions : UserControl
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="SearchOptions"/> class.
        /// </summary>
        public SearchOptions()
        {
            this.InitializeComponent();
        }
    }
}
