namespace Microsoft.Msn.Toolbar.Search
{
    using System.Windows.Controls;

    /// <summary>
    /// The toolbar's branding jewel. Its art is missing: a blank placeholder.
    /// </summary>
    public partial class Jewel : UserControl
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="Jewel"/> class.
        /// </summary>
        public Jewel()
        {
            this.InitializeComponent();
        }
    }
}
