// Stand-in of the Silverlight runtime: System.Windows, with the XAML loader behind Application.LoadComponent.
namespace System.Windows
{
    using System.Collections.Generic;
    using System.Globalization;
    using System.IO;
    using System.Reflection;
    using System.Windows.Automation.Peers;
    using System.Windows.Controls;
    using System.Windows.Input;
    using System.Xml.Linq;

    public delegate void RoutedEventHandler(object sender, RoutedEventArgs e);

    public enum Visibility
    {
        Visible,
        Collapsed
    }

    public struct Size
    {
        public Size(double width, double height)
        {
            this.Width = width;
            this.Height = height;
        }

        public double Width { get; set; }

        public double Height { get; set; }
    }

    public class RoutedEventArgs : EventArgs
    {
        public object OriginalSource { get; internal set; }
    }

    public abstract class UIElement
    {
        public event KeyEventHandler KeyDown;

        public Visibility Visibility { get; set; }

        public Size DesiredSize { get; private set; }

        public UIElement Parent { get; internal set; }

        public void Measure(Size availableSize)
        {
            Size size = this.Visibility == Visibility.Collapsed ? new Size(0, 0) : this.MeasureCore(availableSize);
            this.DesiredSize = new Size(Math.Min(size.Width, availableSize.Width), Math.Min(size.Height, availableSize.Height));
        }

        // The host's part: a key press sent to this element, bubbling up through its parents.
        public void RaiseKeyDown(Key key)
        {
            KeyEventArgs args = new KeyEventArgs { Key = key, OriginalSource = this };
            for (UIElement element = this; element != null; element = element.Parent)
            {
                element.KeyDown?.Invoke(element, args);
            }
        }

        internal virtual Size MeasureCore(Size availableSize) => new Size(0, 0);

        internal AutomationPeer CreateAutomationPeer() => this.OnCreateAutomationPeer();

        protected virtual AutomationPeer OnCreateAutomationPeer() => null;
    }

    public class FrameworkElement : UIElement
    {
        private readonly Dictionary<string, object> names = new Dictionary<string, object>();

        /// <summary>
        /// Raised only by RaiseLoaded here; Silverlight raises it itself when the element joins the
        /// live tree.
        /// </summary>
        public event RoutedEventHandler Loaded;

        public string Name { get; set; }

        public object Tag { get; set; }

        public double Width { get; set; } = double.NaN;

        public double Height { get; set; } = double.NaN;

        public object FindName(string name) => this.names.TryGetValue(name, out object element) ? element : null;

        // The host's part: the element is shown.
        public void RaiseLoaded() => this.Loaded?.Invoke(this, new RoutedEventArgs { OriginalSource = this });

        internal void RegisterName(string name, object element) => this.names[name] = element;

        /// <summary>
        /// Uses the set Width and Height only when both are set; Silverlight applies each on its
        /// own, so a set Width with an unset Height still fixes the width there.
        /// </summary>
        internal override Size MeasureCore(Size availableSize) =>
            double.IsNaN(this.Width) || double.IsNaN(this.Height) ? this.MeasureOverride(availableSize) : new Size(this.Width, this.Height);

        protected virtual Size MeasureOverride(Size availableSize) => new Size(0, 0);
    }

    public static class VisualStateManager
    {
        /// <summary>
        /// Records any name and returns true; Silverlight returns false when the control's template
        /// defines no such state.
        /// </summary>
        public static bool GoToState(Control control, string stateName, bool useTransitions)
        {
            control.CurrentState = stateName;
            return true;
        }
    }

    public class Application
    {
        private const string PresentationNamespace = "http://schemas.microsoft.com/winfx/2006/xaml/presentation";

        internal static readonly XNamespace XamlNamespace = "http://schemas.microsoft.com/winfx/2006/xaml";

        public static void LoadComponent(object component, Uri resourceLocator)
        {
            XElement root = LoadXaml(resourceLocator).Root;
            Fill(component, root, component as FrameworkElement);
        }

        // Reads "/Assembly;component/File.xaml" from the resources embedded in that assembly.
        internal static XDocument LoadXaml(Uri resourceLocator)
        {
            string[] parts = resourceLocator.OriginalString.TrimStart('/').Split(";component/");
            using (Stream stream = Assembly.Load(parts[0]).GetManifestResourceStream(parts[1]))
            {
                return XDocument.Load(stream);
            }
        }

        /// <summary>
        /// Handles only plain attribute values and child elements; Silverlight's parser also reads
        /// markup extensions such as {Binding} and property elements.
        /// </summary>
        private static void Fill(object instance, XElement element, FrameworkElement scope)
        {
            foreach (XAttribute attribute in element.Attributes())
            {
                if (attribute.IsNamespaceDeclaration || attribute.Name == XamlNamespace + "Class")
                {
                    continue;
                }

                if (attribute.Name == XamlNamespace + "Name")
                {
                    ((FrameworkElement)instance).Name = attribute.Value;
                    scope.RegisterName(attribute.Value, instance);
                    continue;
                }

                PropertyInfo property = instance.GetType().GetProperty(attribute.Name.LocalName);
                Type type = property.PropertyType;
                property.SetValue(instance, type.IsEnum ? Enum.Parse(type, attribute.Value) : Convert.ChangeType(attribute.Value, type, CultureInfo.InvariantCulture));
            }

            foreach (XElement childElement in element.Elements())
            {
                object child = Activator.CreateInstance(ResolveType(childElement.Name));
                Fill(child, childElement, scope);
                if (instance is Panel panel)
                {
                    panel.Children.Add((UIElement)child);
                }
                else
                {
                    ((ContentControl)instance).Content = child;
                }
            }
        }

        // The presentation namespace holds the controls; "clr-namespace:N;assembly=A" names a namespace of an assembly.
        private static Type ResolveType(XName name)
        {
            if (name.NamespaceName == PresentationNamespace)
            {
                return typeof(Control).Assembly.GetType("System.Windows.Controls." + name.LocalName, true);
            }

            string[] parts = name.NamespaceName.Substring("clr-namespace:".Length).Split(";assembly=");
            return Type.GetType(parts[0] + "." + name.LocalName + ", " + parts[1], true);
        }
    }
}
