// Stand-in of the toolbar host's platform library (Microsoft.Msn.PlatformExtension): the component base,
// the control wrapper and tracing.
namespace Microsoft.Msn.PlatformExtension
{
    using System;
    using System.Collections.Generic;
    using System.Diagnostics;
    using System.Linq;
    using System.Windows;

    public delegate void ConfigureCompleteDelegate();

    public delegate void ResourcesLoadedDelegate();

    public enum ControlType
    {
        LiveSearch,
        FlyoutScreen,
        Jewel,
        Options
    }

    public abstract class PlatformComponentBase : Application
    {
        // The native libraries that the host lists for the component.
        public List<CustomDll> CustomDllList { get; } = new List<CustomDll>();

        public virtual List<string> ResourceKeyList => new List<string>();

        public virtual void InitializeUIComponent(Guid componentId)
        {
        }

        public abstract FrameworkElement CreateControl(ControlType type, Dictionary<string, string> data, Guid componentId, int id);

        public abstract void DestroyControls();

        public abstract void Configure(Guid componentId, ConfigureCompleteDelegate callback);

        public abstract void CreateTask(Guid componentId);

        public abstract void DestroyTask();

        public virtual void DisposeUIComponent()
        {
        }

        protected List<string> AppResourceKeys(string xamlUri) =>
            LoadXaml(new Uri(xamlUri, UriKind.Relative)).Descendants()
                .Select(element => (string)element.Attribute(XamlNamespace + "Key")).Where(key => key != null).ToList();
    }

    public static class PlatformApplicationBase
    {
        public static StateManager StateManager { get; set; } = new StateManager();

        public static NativeHost NativeHost { get; set; } = new NativeHost();

        public static int GlobalId { get; set; }

        // The host's error report, where the host reads it.
        public static string CatUiReport { get; private set; }

        public static void ShowCatUi(Exception exception, string component) => CatUiReport = component + ": " + exception.Message;
    }

    public class PlatformControlWrapper : FrameworkElement
    {
        public ControlType Type { get; set; }

        public FrameworkElement ControlRootVisual { get; set; }
    }

    public class Tracing
    {
        public static Tracing Instance { get; } = new Tracing();

        public static void EndTrace(EtwTrace trace) => trace.Dispose();

        public EtwTrace BeginTrace(string level, string file, string message)
        {
            this.LogTrace(level, file, "begin " + message);
            return new EtwTrace(level, file, message);
        }

        public void LogTrace(string level, string file, string message) => Trace.WriteLine(level + " " + file + ": " + message);
    }

    public sealed class EtwTrace : IDisposable
    {
        private readonly string level;
        private readonly string file;
        private readonly string message;

        internal EtwTrace(string level, string file, string message)
        {
            this.level = level;
            this.file = file;
            this.message = message;
        }

        public void Dispose() => Tracing.Instance.LogTrace(this.level, this.file, "end " + this.message);
    }
}
