// Stand-in of the Silverlight runtime: System.Windows.Browser.
namespace System.Windows.Browser
{
    using System.Net;

    public abstract class ScriptObject
    {
        public abstract object Invoke(string name, params object[] args);
    }

    [AttributeUsage(AttributeTargets.Method | AttributeTargets.Property)]
    public sealed class ScriptableMemberAttribute : Attribute
    {
    }

    public static class HttpUtility
    {
        public static string HtmlEncode(string html) => WebUtility.HtmlEncode(html);
    }
}
