// Stand-in of the Silverlight runtime: System.Windows.Input.
namespace System.Windows.Input
{
    /// <summary>
    /// Key events for handlers; unlike Silverlight's many keys, Key here holds only Enter and
    /// Escape.
    /// </summary>
    public delegate void KeyEventHandler(object sender, KeyEventArgs e);

    public enum Key
    {
        Enter,
        Escape
    }

    public class KeyEventArgs : RoutedEventArgs
    {
        public Key Key { get; internal set; }
    }
}
