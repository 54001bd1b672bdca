// Does the toolbar host's part for a test: fresh host state, an App with the native search extension listed.
namespace Microsoft.Msn.Toolbar.Search.Tests
{
    using System;
    using System.Collections.Generic;
    using System.IO;
    using System.Windows.Browser;
    using Microsoft.Msn.PlatformExtension;
    using Microsoft.Msn.Toolbar.Common.ToolbarControls;

    internal sealed class Host : IDisposable
    {
        public Host(string browserName = "Internet Explorer")
        {
            // Each Host gets its own temporary folder, which holds every storage JSON file and
            // telemetry.log, so tests never see one another's files. Dispose deletes the folder
            // with its contents.
            PlatformStorageFile.Folder = Directory.CreateTempSubdirectory("SearchAppTests").FullName;
            this.Browser = new Browser { Name = browserName, Language = "en-US" };
            // SessionId 7 is the number the tests expect in the extension's SetHostStatus calls.
            PlatformApplicationBase.StateManager = new StateManager { ActiveSession = new BrowserSession { Browser = this.Browser, SessionId = 7 } };
            // A new NativeHost starts with an empty object directory and no event subscriptions,
            // so nodes and handlers left over from an earlier test cannot answer.
            PlatformApplicationBase.NativeHost = new NativeHost();
            WindowEvents.Instance = new WindowEvents();
            this.App = this.NewApp();
        }

        public Guid ComponentId { get; } = Guid.NewGuid();

        public Browser Browser { get; }

        public App App { get; private set; }

        public CustomDll Dll { get; private set; }

        /// <summary>
        /// CustomDll.Load caches its first result, so this gives the same extension for as long as
        /// the current Dll is kept. The path is the stubs assembly's own file, which exists, so
        /// Load does not throw.
        /// </summary>
        public NativeSearchExtension Extension => (NativeSearchExtension)this.Dll.Load();

        public string[] Telemetry => File.Exists(Logging.LogPath) ? File.ReadAllLines(Logging.LogPath) : new string[0];

        /// <summary>
        /// The new App keeps this Host's ComponentId, so it reads and writes the same storage file
        /// as the App it replaces. Its new CustomDll gives it a fresh NativeSearchExtension.
        /// </summary>
        public App NewApp()
        {
            this.App = new App();
            this.Dll = new CustomDll("SearchAppExtension", typeof(CustomDll).Assembly.Location);
            this.App.CustomDllList.Add(this.Dll);
            return this.App;
        }

        public PlatformControlWrapper Create(ControlType type, Dictionary<string, string> data = null) =>
            (PlatformControlWrapper)this.App.CreateControl(type, data, this.ComponentId, 0);

        public void Init() => this.App.InitializeUIComponent(this.ComponentId);

        public ScriptObject Node(string nodeType, string id) => PlatformApplicationBase.NativeHost.ObjectDirectory.FindNode(nodeType, id);

        // Creates the search page and shows it.
        public Page ShowPage()
        {
            Page page = (Page)this.Create(ControlType.LiveSearch).ControlRootVisual;
            page.RaiseLoaded();
            return page;
        }

        public void Dispose() => Directory.Delete(PlatformStorageFile.Folder, true);
    }
}
