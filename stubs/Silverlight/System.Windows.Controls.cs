// Stand-in of the Silverlight runtime: System.Windows.Controls.
namespace System.Windows.Controls
{
    using System.Collections.ObjectModel;

    public class Control : FrameworkElement
    {
        public string CurrentState { get; internal set; }

        /// <summary>
        /// Always true here; Silverlight returns false when the control cannot take focus.
        /// </summary>
        public bool Focus() => true;
    }

    public class ContentControl : Control
    {
        private object content;

        public object Content
        {
            get
            {
                return this.content;
            }

            set
            {
                this.content = value;
                if (value is UIElement element)
                {
                    element.Parent = this;
                }
            }
        }

        protected override Size MeasureOverride(Size availableSize)
        {
            UIElement element = this.content as UIElement;
            if (element == null)
            {
                return new Size(0, 0);
            }

            element.Measure(availableSize);
            return element.DesiredSize;
        }
    }

    public class UserControl : ContentControl
    {
    }

    public class Button : ContentControl
    {
        public event RoutedEventHandler Click;

        // The host's part: a user clicks the button.
        public void RaiseClick() => this.Click?.Invoke(this, new RoutedEventArgs { OriginalSource = this });
    }

    /// <summary>
    /// Measures as 0x0 here whatever its Text, unlike Silverlight, which sizes it to the text.
    /// </summary>
    public class TextBlock : FrameworkElement
    {
        public string Text { get; set; }
    }

    public class UIElementCollection : Collection<UIElement>
    {
        private readonly UIElement owner;

        internal UIElementCollection(UIElement owner)
        {
            this.owner = owner;
        }

        protected override void InsertItem(int index, UIElement item)
        {
            item.Parent = this.owner;
            base.InsertItem(index, item);
        }
    }

    public class Panel : FrameworkElement
    {
        public Panel()
        {
            this.Children = new UIElementCollection(this);
        }

        public UIElementCollection Children { get; }
    }

    /// <summary>
    /// Stacks only vertically; Silverlight's StackPanel also has an Orientation property for
    /// horizontal stacking.
    /// </summary>
    public class StackPanel : Panel
    {
        protected override Size MeasureOverride(Size availableSize)
        {
            double width = 0;
            double height = 0;
            foreach (UIElement child in this.Children)
            {
                child.Measure(new Size(availableSize.Width, double.PositiveInfinity));
                width = Math.Max(width, child.DesiredSize.Width);
                height += child.DesiredSize.Height;
            }

            return new Size(width, height);
        }
    }
}
