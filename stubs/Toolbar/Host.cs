// Stand-in of the toolbar host's side (Microsoft.Msn.PlatformExtension): the state manager and its browser
// session, the object directory, the event registrar, remote objects, and the native libraries with the
// native search extension. Each keeps what the host sees, and has one small member for what the host does.
namespace Microsoft.Msn.PlatformExtension
{
    using System;
    using System.Collections.Generic;
    using System.Globalization;
    using System.IO;
    using System.Linq;
    using System.Reflection;
    using System.Windows.Browser;

    public class SessionState
    {
    }

    public class StateManager
    {
        public event Action<bool> ToolbarHidden;

        public event Action<bool> ToolbarVisible;

        public event Action<SessionState, SaveHint> SaveState;

        public enum SaveHint
        {
            Shutdown
        }

        public BrowserSession ActiveSession { get; set; }

        // The host's part: raising the state events.
        public void RaiseToolbarHidden(bool isDisabled) => this.ToolbarHidden?.Invoke(isDisabled);

        public void RaiseToolbarVisible(bool isEnabled) => this.ToolbarVisible?.Invoke(isEnabled);

        public void RaiseSaveState() => this.SaveState?.Invoke(new SessionState(), SaveHint.Shutdown);
    }

    public class BrowserSession
    {
        public Browser Browser { get; set; }

        public int SessionId { get; set; }
    }

    public class Browser
    {
        // What the host says of its browser.
        public string Name { get; set; }

        public string Language { get; set; }

        public bool Closed { get; set; }

        public bool BarShown { get; private set; }

        public void ShowBrowserBar(bool show)
        {
            if (this.Closed)
            {
                throw new InvalidOperationException("The browser window is closed.");
            }

            this.BarShown = show;
        }

        public string GetBrowserLanguage() => this.Language;

        public string GetBrowserInfo() => this.Name;
    }

    public class NativeHost
    {
        public ObjectDirectory ObjectDirectory { get; } = new ObjectDirectory();

        public EventRegistrar EventRegistrar { get; } = new EventRegistrar();
    }

    public class ObjectDirectory
    {
        private readonly Dictionary<(string, string), ScriptObject> nodes = new Dictionary<(string, string), ScriptObject>();

        public ScriptObject FindNode(string nodeType, string id) => this.nodes.TryGetValue((nodeType, id), out ScriptObject node) ? node : null;

        internal void Add(string nodeType, string id, ScriptObject node) => this.nodes[(nodeType, id)] = node;

        internal void Remove(string nodeType, string id) => this.nodes.Remove((nodeType, id));
    }

    public class EventRegistrar
    {
        private readonly List<(ManagedRemoteObject Target, string Method, string Node, string Namespace, int EventId)> subscriptions =
            new List<(ManagedRemoteObject, string, string, string, int)>();

        public void Notify_Subscribe(ManagedRemoteObject target, string method, string node, string nameSpace, int eventId) =>
            this.subscriptions.Add((target, method, node, nameSpace, eventId));

        public void Notify_Unsubscribe(ManagedRemoteObject target, string node, string nameSpace, int eventId) =>
            this.subscriptions.RemoveAll(s => s.Target == target && s.Node == node && s.Namespace == nameSpace && s.EventId == eventId);

        // The host's part: raising an event calls each method subscribed to it.
        public void Raise(int eventId, params object[] args)
        {
            foreach (var subscription in this.subscriptions.Where(s => s.EventId == eventId).ToList())
            {
                subscription.Target.Invoke(subscription.Method, args);
            }
        }
    }

    public class ManagedRemoteObject : ScriptObject, IDisposable
    {
        private object target;
        private string nodeType;
        private string id;

        public void Register<T>(T target, string nodeType, string id) => this.Register((object)target, nodeType, id);

        public void Register(object target, string nodeType, string id)
        {
            this.target = target;
            this.nodeType = nodeType;
            this.id = id;
            PlatformApplicationBase.NativeHost.ObjectDirectory.Add(nodeType, id, this);
        }

        public void Dispose() => PlatformApplicationBase.NativeHost.ObjectDirectory.Remove(this.nodeType, this.id);

        // Calls the target's [ScriptableMember] method of that name and argument count.
        public override object Invoke(string name, params object[] args)
        {
            MethodInfo method = this.target.GetType().GetMethods().FirstOrDefault(
                m => m.Name == name && m.GetParameters().Length == args.Length && m.IsDefined(typeof(ScriptableMemberAttribute)))
                ?? throw new InvalidOperationException("No scriptable method " + name + " takes " + args.Length + " arguments.");
            object[] values = method.GetParameters().Select((p, i) => Convert.ChangeType(args[i], p.ParameterType, CultureInfo.InvariantCulture)).ToArray();
            return method.Invoke(this.target, BindingFlags.DoNotWrapExceptions, null, values, null);
        }
    }

    public class CustomDll
    {
        private ScriptObject library;

        public CustomDll(string name, string path)
        {
            this.Name = name;
            this.Path = path;
        }

        public string Name { get; }

        public string Path { get; }

        public ScriptObject Load()
        {
            if (!File.Exists(this.Path))
            {
                throw new FileNotFoundException("The native library is missing.", this.Path);
            }

            return this.library ??= this.Name == "SearchAppExtension" ? new NativeSearchExtension() : null;
        }
    }

    // The native search extension: a "SearchApp" node of the object directory while created; it keeps each call it got.
    public class NativeSearchExtension : ScriptObject
    {
        public string NodeId { get; } = Guid.NewGuid().ToString("N");

        public List<string> Calls { get; } = new List<string>();

        public override object Invoke(string name, params object[] args)
        {
            this.Calls.Add(name + "(" + Format(args) + ")");
            if (name == "CreateExtension")
            {
                PlatformApplicationBase.NativeHost.ObjectDirectory.Add("SearchApp", this.NodeId, this);
            }
            else if (name == "DestroyExtension")
            {
                PlatformApplicationBase.NativeHost.ObjectDirectory.Remove("SearchApp", this.NodeId);
            }

            return null;
        }

        private static string Format(object[] args) =>
            string.Join(", ", args.Select(arg => arg is object[] inner ? "[" + Format(inner) + "]" : Convert.ToString(arg, CultureInfo.InvariantCulture)));
    }
}
