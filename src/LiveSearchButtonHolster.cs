namespace Microsoft.Msn.Toolbar.Search
{
    using System;
    using System.Windows;
    using System.Windows.Automation.Peers;
    using System.Windows.Controls;

    /// <summary>
    /// The panel that holds the page's vertical buttons side by side.
    /// </summary>
    public class LiveSearchButtonHolster : Panel
    {
        /// <summary>
        /// Measures the buttons side by side.
        /// </summary>
        /// <param name="availableSize">the size offered</param>
        /// <returns>the summed widths and the greatest height</returns>
        protected override Size MeasureOverride(Size availableSize)
        {
            double width = 0;
            double height = 0;
            foreach (UIElement child in this.Children)
            {
                child.Measure(new Size(double.PositiveInfinity, availableSize.Height));
                width += child.DesiredSize.Width;
                height = Math.Max(height, child.DesiredSize.Height);
            }

            return new Size(width, height);
        }

        /// <summary>
        /// Creates the automation peer of the holster.
        /// </summary>
        /// <returns>the holster's automation peer</returns>
        protected override AutomationPeer OnCreateAutomationPeer()
        {
            return new LiveSearchButtonHolsterAutomationPeer(this);
        }
    }
}
