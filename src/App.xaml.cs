namespace Microsoft.Msn.Toolbar.Search
{
    using System;
    using System.Collections.Generic;
    using System.Globalization;
    using System.Reflection;
    using Microsoft.Msn.BRManagedExtension;
    using Microsoft.Msn.PlatformExtension;
    using Microsoft.Msn.Toolbar.FirstContact;
    using Microsoft.Msn.Toolbar.Search.Config;
    using Microsoft.Msn.Toolbar.Common.ToolbarControls;
    using System.Windows;
    using System.Windows.Browser;

    /// <summary>
    /// Application object for search app.
    /// </summary>
    [System.CLSCompliant(false)]
    public partial class App : PlatformComponentBase
    {
        /// <summary>
        /// The XML node name representing the type of flyout to display.
        /// </summary>
        internal const string FlyoutTypeKey = "flyoutType";

        /// <summary>
        /// The value representing the overflow flyout type.
        /// </summary>
        internal const string OverflowFlyoutName = "OverflowFlyout";

        /// <summary>
        /// The XML node name representing the globalid of the parent button.
        /// </summary>
        internal const string ParentGlobalIdKey = "ParentGlobalId";

        /// <summary>
        /// The value representing the first contact dialog type.
        /// </summary>
        internal const string FirstContactFlyoutType = "FirstContactFlyoutType";

        /// <summary>
        /// Name of the search app extension
        /// </summary>
        internal const string SearchAppExtensionName = "SearchAppExtension";

        /// <summary>
        /// Panel control name.
        /// </summary>
        private const string PanelControlName = "SearchApp";
        
        /// <summary>
        /// name of the local assembly
        /// </summary>
        private const string LocalAssemblyName = "SearchApp";

        /// <summary>
        /// Global Id for the parent button
        /// </summary>
        private static string parentGlobalId;

        /// <summary>
        /// Instance of App class.
        /// </summary>
        private static App currentInstance;

        /// <summary>
        /// Version of the application
        /// </summary>
        private static Version appVersion;

        /// <summary>
        /// The remote object registered for the search app
        /// </summary>
        private ManagedRemoteObject searchAppRemoteObject;

        /// <summary>
        /// Storage service.
        /// </summary>
        private Storage storage;

        /// <summary>
        /// Resource mgr 
        /// </summary>
        private ResourceMgr resourceMgr;

        /// <summary>
        /// If the application resources have been loaded.
        /// </summary>
        private bool resourcesLoaded;

        /// <summary>
        /// Identity of this component
        /// </summary>
        private Guid componentId;
        
        /// <summary>
        /// Local variable for browser name.
        /// </summary>
        private string browserName;
       
        /// <summary>
        /// Information about the host system.
        /// </summary>
        private SystemInformation systemInfo;

        /// <summary>
        /// The IE Flag.
        /// </summary>
        private bool browserIsIE;

        /// <summary>
        /// JS API for search app.
        /// </summary>
        private ScriptObject searchAppNativeCode;

        /// <summary>
        /// Jewel instance.
        /// </summary>
        private Jewel jewel;

        /// <summary>
        /// Instance for Bing Rewards Event Wrapper
        /// </summary>
        private BingRewardsEvents bingRewardsEvents;

        /// <summary>
        /// Instance of managed wrapper for Bing Rewards Client
        /// </summary>
        private BRClient bingRewardsClientWrapper;

        /// <summary>
        /// Options instance.
        /// </summary>
        private Options optionsObject;
        
        /// <summary>
        /// holds the value to determine if first contact flyout needs to be shown.
        /// </summary>
        private bool? isFirstContactInProgress;
        
        /// <summary>
        /// If the page has loaded or not.
        /// </summary>
        private bool initialLoad = true;

        /// <summary>
        /// Local variable for trace.
        /// </summary>
        private EtwTrace startupTrace;

        /// <summary>
        /// Flag indicating whether to log the Toolbar Enable.
        /// </summary>
        private bool logToolbarEnabled = true;

        /// <summary>
        /// Flag indicating whether to log the ToolBar Disable.
        /// </summary>
        private bool logToolbarDisabled = true;

        /// <summary>
        /// Flag indicating whether to log a ping to sea port daily.
        /// </summary>
        private bool logDailyPing = true;

        /// <summary>
        /// Flag indicating whether to log a ping to the AtlasCE daily.
        /// </summary>
        private bool logDailyAtlasPing = true;

        /// <summary>
        /// List of controls.
        /// </summary>
        private List<PlatformControlWrapper> controls = new List<PlatformControlWrapper>();

        /// <summary>
        /// Flag indicating if we still need to do branding
        /// </summary>
        private bool brandingNeeded = true;
        
        /// <summary>
        /// Initializes a new instance of the <see cref="App"/> class.
        /// </summary>
        public App()
        {
            this.InitializeComponent();
            // Every static accessor below reads through this field. Nothing here checks it for
            // null, so calling any of them before an App is constructed throws. A second App
            // replaces the first for all static callers.
            currentInstance = this;
            appVersion = new AssemblyName(Assembly.GetExecutingAssembly().FullName).Version;

            // These three subscriptions are removed in DestroyControls. Keep the two lists in
            // step, or a destroyed instance will go on receiving state events.
            PlatformApplicationBase.StateManager.ToolbarHidden += this.OnToolbarHidden;
            PlatformApplicationBase.StateManager.ToolbarVisible += this.OnToolbarVisible;
            PlatformApplicationBase.StateManager.SaveState += this.StateManager_SaveState;
        }

        /// <summary>
        /// Gets the searchAppNativeCode. Invoked from searchResponse script
        /// </summary>
        public ScriptObject SearchAppNativeCode
        {
            get
            {
                return this.searchAppNativeCode;
            }
        }

        /// <summary>
        /// Gets the component ID of this search app.
        /// </summary>
        public Guid ComponentId
        {
            get
            {
                return this.componentId;
            }
        }
        
        /// <summary>
        /// Gets Resource key list.
        /// </summary>
        public override List<string> ResourceKeyList
        {
            get
            {
                return AppResourceKeys("/SearchApp;component/App.xaml");
            }
        }

        /// <summary>
        /// Gets or sets the managed wrapper for the Bing Rewards client.
        /// </summary>
        internal static BRClient BingRewardsClientWrapper
        {
            get
            {
                return currentInstance.bingRewardsClientWrapper;
            }

            set
            {
                currentInstance.bingRewardsClientWrapper = value;
            }
        }

        /// <summary>
        /// Gets the Bing Rewards events instance.
        /// </summary>
        internal static BingRewardsEvents BingRewardsEvents
        {
            get
            {
                App app = currentInstance;
                if (app.bingRewardsEvents == null)
                {
                    app.bingRewardsEvents = new BingRewardsEvents();
                }

                return app.bingRewardsEvents;
            }
        }

        /// <summary>
        /// Gets the globalId for the parent button
        /// </summary>
        internal static string ParentGlobalId
        {
            get
            {
                return parentGlobalId;
            }
        }

        /// <summary>
        /// Gets the current jewel instance.
        /// </summary>
        internal static Jewel JewelControl
        {
            get
            {
                return CurrentInstance.jewel;
            }
        }

        /// <summary>
        /// Gets value indicating whether branding is needed.
        /// </summary>
        internal static bool BrandingNeeded
        {
            get
            {
                return CurrentInstance.brandingNeeded;
            }
        }

        /// <summary>
        /// Gets the current app's storage object.
        /// </summary>
        internal static Storage Storage
        {
            get
            {
                return CurrentInstance.storage;
            }
        }

        /// <summary>
        /// Gets the current app's system info object.
        /// </summary>
        internal static SystemInformation SystemInfo
        {
            get
            {
                return CurrentInstance.systemInfo;
            }
        }

        /// <summary>
        /// Gets the current app's instance.
        /// </summary>
        internal static App CurrentInstance
        {
            get
            {
                return currentInstance;
            }
        }

        /// <summary>
        /// Gets the current app's ResourceMgr object.
        /// </summary>
        internal static ResourceMgr ResourceMgr
        {
            get
            {
                return CurrentInstance.resourceMgr;
            }
        }

        /// <summary>
        /// Gets the options object.
        /// </summary>
        internal Options OptionsObject
        {
            get
            {
                if (this.optionsObject == null)
                {
                    this.optionsObject = new Options();
                }

                return this.optionsObject;
            }
        }

        /// <summary>
        /// This method is to show/hide the browser bar when the events is raised.
        /// </summary>
        /// <param name="show">bool flag to show/hie</param>
        [ScriptableMember]
        public void ShowBrowserBarEventHandler(bool show)
        {
            try
            {
                if (PlatformApplicationBase.StateManager.ActiveSession != null && PlatformApplicationBase.StateManager.ActiveSession.Browser != null)
                {
                    // Both flags are cleared before the host call. After this, page load no longer
                    // logs an enable, and SaveState no longer logs a disable, until
                    // OnToolbarHidden or OnToolbarVisible sets them again.
                    this.logToolbarDisabled = false;
                    this.logToolbarEnabled = false;
                    PlatformApplicationBase.StateManager.ActiveSession.Browser.ShowBrowserBar(show);
                }
            }
            catch (Exception ex)
            {
                Tracing.Instance.LogTrace("TraceInfo", PanelControlName, "ShowBrowserBarEventHandler failure: Type = " + ex.GetType().ToString() + "; Message = " + ex.Message + "; Stack = " + ex.StackTrace);
                // A failed hide is logged and swallowed. Only a failed show is passed back to the
                // script caller.
                if (show)
                {
                    throw;
                }
            }
        }

        /// <summary>
        /// Sets an instance up for UI component
        /// </summary>
        /// <param name="componentId">component that this instance is being created for</param>
        public override void InitializeUIComponent(Guid componentId)
        {
            base.InitializeUIComponent(componentId);
            // CreateApp must run first because the ResourceMgr below is built from the storage and
            // system info it creates.
            this.CreateApp(componentId);

            this.resourceMgr = new ResourceMgr(AppStrings.EventNameSpace, this.storage, AppStrings.ResourcePath, AppStrings.ResourceAssemblyName, PanelControlName, AppStrings.PrimaryXmlFileName, new ResourcesLoadedDelegate(this.ResourcesLoaded));
            // ResourcesLoaded runs when this load completes. Until then, CreateControl hands out
            // empty wrappers, and ResourcesLoaded fills them in afterwards.
            this.resourceMgr.Load(this.systemInfo.Locale, this.systemInfo.Brand, this.systemInfo.Distributor);
        }

        /// <summary>
        /// Creates the UI control for the component
        /// </summary>
        /// <param name="type">Type of control.</param>
        /// <param name="data">Xml representing the control.</param>
        /// <param name="componentId">Unique identifier.</param>
        /// <param name="id">The resource id</param>
        /// <returns>User interface control</returns>
        public override FrameworkElement CreateControl(ControlType type, Dictionary<string, string> data, Guid componentId, int id)
        {
            if (type == ControlType.LiveSearch)
            {
                // This trace is started only for the search control and is ended in the LiveSearch
                // case below. Any other control type leaves it untouched.
                this.startupTrace = Tracing.Instance.BeginTrace("TracePerformance", "App.xaml.cs", "SearchApp Startup");
            }

            // The native extension is loaded once per create/destroy cycle. DestroyControls resets
            // initialLoad, so the next CreateControl loads it again.
            if (this.initialLoad)
            {
                this.initialLoad = false;
                EtwTrace etwTrace = Tracing.Instance.BeginTrace("TracePerformance", "App.xaml.cs", "Load searchappextension");
                foreach (CustomDll customDll in this.CustomDllList)
                {
                    // Every entry with this name is loaded. If more than one matches, the last one
                    // loaded is the one kept.
                    if (customDll.Name == SearchAppExtensionName)
                    {
                        this.searchAppNativeCode = customDll.Load();
                        if (this.searchAppNativeCode != null)
                        {
                            this.searchAppNativeCode.Invoke("CreateExtension");
                        }
                    }
                }

                Tracing.EndTrace(etwTrace);
            }

            PlatformControlWrapper platformControlWrapper = null;
            if (this.searchAppNativeCode != null && type == ControlType.LiveSearch)
            {
                // This is invoked for every search control created, not only the first one.
                this.searchAppNativeCode.Invoke("ResumeDefaultManager");
            }

            switch (type)
            {
                case ControlType.LiveSearch:
                    using (EtwTrace eventTrace = Tracing.Instance.BeginTrace("TracePerformance", "App.xaml.cs", "CreateControl Search"))
                    {
                        platformControlWrapper = new PlatformControlWrapper() { Type = ControlType.LiveSearch };
                        if (this.resourcesLoaded)
                        {
                            Page page = new Page();
                            page.Loaded += new RoutedEventHandler(this.PageLoaded);
                            platformControlWrapper.ControlRootVisual = page;
                        }
                        
                        Tracing.EndTrace(this.startupTrace);
                    }

                    break;

                case ControlType.FlyoutScreen:
                    using (EtwTrace eventTrace = Tracing.Instance.BeginTrace("TracePerformance", "App.xaml.cs", "CreateControl Flyout"))
                    {
                        platformControlWrapper = new PlatformControlWrapper() { Type = ControlType.FlyoutScreen };
                        if (this.resourcesLoaded)
                        {
                            platformControlWrapper.ControlRootVisual = CreateFlyout(data);
                        }
                        else
                        {
                            // The raw data is kept so that ResourcesLoaded can build the flyout
                            // later. It clears the Tag once it has done so.
                            platformControlWrapper.Tag = data;
                        }
                    }

                    break;

                case ControlType.Jewel:
                    // Branding is marked done as soon as a jewel is requested, even if resources
                    // have not loaded yet and the jewel itself is built later.
                    this.brandingNeeded = false;
                    using (EtwTrace eventTrace = Tracing.Instance.BeginTrace("TracePerformance", "App.xaml.cs", "CreateControl Jewel"))
                    {
                        platformControlWrapper = new PlatformControlWrapper() { Type = ControlType.Jewel };
                        if (this.resourcesLoaded)
                        {
                            this.jewel = new Jewel();
                            platformControlWrapper.ControlRootVisual = this.jewel;
                        }
                    }

                    break;

                case ControlType.Options:
                    using (EtwTrace eventTrace = Tracing.Instance.BeginTrace("TracePerformance", "App.xaml.cs", "CreateControl Options"))
                    {
                        platformControlWrapper = new PlatformControlWrapper() { Type = ControlType.Options };
                        if (this.resourcesLoaded)
                        {
                            platformControlWrapper.ControlRootVisual = new SearchOptions();
                        }
                    }

                    break;
            }

            // Every wrapper is recorded until DestroyControls, so that ResourcesLoaded can fill it
            // in and DisposeSearchControls can clean it up.
            this.controls.Add(platformControlWrapper);
            return platformControlWrapper;
        }

        /// <summary>
        /// Cleans up the controls for this component.
        /// </summary>
        public override void DestroyControls()
        {
            PlatformApplicationBase.StateManager.SaveState -= this.StateManager_SaveState;
            PlatformApplicationBase.StateManager.ToolbarHidden -= this.OnToolbarHidden;
            PlatformApplicationBase.StateManager.ToolbarVisible -= this.OnToolbarVisible;

            // Pages are cleaned up, and any first-contact flyout is closed, before the remote
            // object and the native extension are released. The cleaned-up wrappers are then dropped.
            this.DisposeSearchControls();
            this.controls.Clear();

            if (this.searchAppRemoteObject != null)
            {
                // The node, namespace and id 105 must match the values used in
                // SubscribeToShowBrowserBarEvent.
                PlatformApplicationBase.NativeHost.EventRegistrar.Notify_Unsubscribe(this.searchAppRemoteObject, "SearchAppEventNode", "SearchAppEventNamespace", 105);
                this.searchAppRemoteObject.Dispose();
                this.searchAppRemoteObject = null;
            }

            if (this.searchAppNativeCode != null)
            {
                this.searchAppNativeCode.Invoke("DestroyExtension");
                this.searchAppNativeCode = null;
            }

            // The next CreateControl will reload the native extension. This also re-enables the
            // guard that suppresses the error UI in the scriptable methods.
            this.initialLoad = true;
        }

        /// <summary>
        /// Update to callback intended for the platform.
        /// </summary>
        /// <param name="componentId">Component GUID</param>
        /// <param name="callback">delegate for callbacks to the component manager</param>
        public override void Configure(Guid componentId, ConfigureCompleteDelegate callback)
        {
            // For Future UI specific updates ... not using.
        }

        /// <summary>
        /// Prepares the object to be shut down.
        /// </summary>
        public override void DisposeUIComponent()
        {
            // Logging is disposed before CleanupApp disposes the system info it was initialized
            // with.
            Logging.Current.Dispose();
            this.CleanupApp();
            if (this.bingRewardsClientWrapper != null)
            {
                this.bingRewardsClientWrapper.Dispose();
                this.bingRewardsClientWrapper = null;
            }

            // This must be the last thing called
            base.DisposeUIComponent();
        }

        /// <summary>
        /// Creates a task in the context of this component
        /// </summary>
        /// <param name="componentId">component determined by the platform</param>
        public override void CreateTask(Guid componentId)
        {
            // For Future UI specific updates ... not using.
        }

        /// <summary>
        /// Destroys a task in the context of this component
        /// </summary>
        public override void DestroyTask()
        {
            // For Future UI specific updates ... not using.
        }

        /// <summary>
        /// Set the Search App FirstContact In Progress Flag.
        /// </summary>
        /// <param name="isInProgress">value of flag indicating whether first contact experience is in progress.</param>
        /// <param name="globalId">parent globalId</param>
        [ScriptableMember]
        public void SetFirstContactInProgress(bool isInProgress, string globalId)
        {
            try
            {
                this.isFirstContactInProgress = isInProgress;
                // The cached value is updated before storage is written. If the write fails, the
                // cache still holds the new value.
                SearchAppUtils.SetFirstContactInProgress(isInProgress, globalId, Storage);
            }
            catch (Exception ex)
            {
                Tracing.Instance.LogTrace("TraceInfo", PanelControlName, "SetFirstContactInProgress Failure: Type = " + ex.GetType().ToString() + "; Message = " + ex.Message + "; Stack = " + ex.StackTrace);
                // The error UI is shown only after the first control has been created; before that
                // the failure is only traced. The exception is rethrown in both cases.
                if (!this.initialLoad)
                {
                    PlatformApplicationBase.ShowCatUi(ex, "SearchApp");
                }

                throw;
            }
        }

        /// <summary>
        /// Get the browser language
        /// </summary>
        /// <returns>the language associated with the browser.</returns>
        [ScriptableMember]
        public string GetBrowserLanguage()
        {
            string browserLanguage = null;
            try
            {
                // ActiveSession can be null
                if (PlatformApplicationBase.StateManager.ActiveSession != null)
                {
                    // Only ActiveSession is checked here. A null Browser throws, and that is
                    // handled below as a failure that returns null.
                    browserLanguage = PlatformApplicationBase.StateManager.ActiveSession.Browser.GetBrowserLanguage();
                }
            }
            catch (Exception ex)
            {
                browserLanguage = null;
                Tracing.Instance.LogTrace("TraceInfo", PanelControlName, "GetBrowserLanguage Failure: Type = " + ex.GetType().ToString() + "; Message = " + ex.Message + "; Stack = " + ex.StackTrace);
                if (!this.initialLoad)
                {
                    PlatformApplicationBase.ShowCatUi(ex, "SearchApp");
                }
            }

            return browserLanguage;
        }

        /// <summary>
        /// Get the BingRewards Client State.
        /// </summary>
        /// <returns>the Bing Rewards Client State associated with the BrClient.</returns>
        [ScriptableMember]
        public int GetBingRewardsClientState()
        {
            // A result of 0 is returned both when no rewards client exists and when the query
            // throws, so callers cannot tell the two apart.
            int brcState = 0;
            try
            {
                if (this.bingRewardsClientWrapper != null)
                {
                    brcState = (int)this.bingRewardsClientWrapper.GetBingRewardsClientState();
                }
            }
            catch (Exception ex)
            {
                brcState = 0;
                Tracing.Instance.LogTrace("TraceInfo", PanelControlName, "GetBingRewardsClientState Failure: Type = " + ex.GetType().ToString() + "; Message = " + ex.Message + "; Stack = " + ex.StackTrace);
            }

            return brcState;
        }

        /// <summary>
        /// Create the BingRewardsClientWrapper for loading the BRClient dll
        /// </summary>
        /// <param name="buttonPosition">buttonPosition on the toolbar</param>
        /// <returns>whether loading the BRClient is successful or not</returns>
        internal static bool CreateBingRewardsClientWrapper(int buttonPosition)
        {
            bool loadSucceed = false;
            // The client is created at most once. If it already exists, the method returns false
            // even though a client is present.
            if (BingRewardsClientWrapper == null)
            {
                if (CurrentInstance.CustomDllList.Count > 0)
                {
                    foreach (CustomDll customDll in CurrentInstance.CustomDllList)
                    {
                        // The rewards client is loaded from the same native library as the search
                        // extension, through a separate Load call. This name match is
                        // case-insensitive, unlike the one in CreateControl.
                        if (string.Compare(customDll.Name, SearchAppExtensionName, StringComparison.OrdinalIgnoreCase) == 0)
                        {
                            try
                            {
                                using (EtwTrace eventTrace = Tracing.Instance.BeginTrace("TracePerformance", "App.xaml.cs", "Loading BingRewardsClient dll."))
                                {
                                    // When rewards settings are missing or disabled, the loop
                                    // stops at the first match and the method returns false
                                    // without creating a client.
                                    if (SettingsConfig.Instance.RewardsSettings != null && SettingsConfig.Instance.RewardsSettings.EnableBingRewardsClient)
                                    {
                                        BingRewardsClientWrapper = new BRClient(customDll.Load(), BingRewardsEvents, buttonPosition, SystemInfo.Locale);
                                        BingRewardsClientWrapper.CreateBingRewardsClient();
                                        loadSucceed = true;
                                    }
                                }

                                // Only the first matching library entry is tried, whether or not
                                // the client was created.
                                break;
                            }
                            catch (System.IO.FileNotFoundException)
                            {
                                // Don't blow up on this - just log
                                Tracing.Instance.LogTrace("TraceError", "App.xaml.cs", "Can't load BingRewardsClient dll: " + customDll.Path);
                                // Only a missing file is caught. Any other failure from Load or
                                // the client constructor is passed to the caller.
                                break;
                            }
                        }
                    }
                }
            }

            return loadSucceed;
        }

        /// <summary>
        /// Gets FirstContact In Progress flag from the storage.
        /// </summary>
        /// <returns>FirstContact In Progress or not</returns>
        internal bool IsFirstContactInProgress()
        {
            if (!this.isFirstContactInProgress.HasValue)
            {
                // A missing storage value counts as in progress, so first contact is treated as
                // pending until something stores false. The result is cached in memory after the
                // first read.
                this.isFirstContactInProgress = Storage.GetBooleanValue(AppStrings.FirstContactStoragePath, AppStrings.FirstContactInProgress, true);
            }

            return this.isFirstContactInProgress ?? false;
        }

        /// <summary>
        /// Sets FirstContact In Progress flag to Storage.
        /// </summary>
        /// <param name="isInProgress">IsFirstContactInProgress</param>
        internal void SetFirstContactInProgress(bool isInProgress)
        {
            SetFirstContactInProgress(isInProgress, PlatformApplicationBase.GlobalId.ToString(CultureInfo.InvariantCulture));
        }

        /// <summary>
        /// Creates the flyout control.
        /// </summary>
        /// <param name="data">the data containing the flyout type and attributes.</param>
        /// <returns>Flyout FrameworkElement.</returns>
        private static FrameworkElement CreateFlyout(Dictionary<string, string> data)
        {
            if (data == null)
            {
                throw new ArgumentNullException("data");
            }

            FrameworkElement flyout = null;
            string flyoutType;

            if (data.TryGetValue(FlyoutTypeKey, out flyoutType))
            {
                switch (flyoutType)
                {
                    case FirstContactFlyoutType:
                        string showHomePageQuestion;
                        string showSearchQuestion;
                        string showCEIPQuestion;
                        string showWindowsLiveMessaging;
                        data.TryGetValue("showHomePageQuestion", out showHomePageQuestion);
                        data.TryGetValue("showSearchQuestion", out showSearchQuestion);
                        data.TryGetValue("showCEIPQuestion", out showCEIPQuestion);
                        data.TryGetValue("showWindowsLiveMessaging", out showWindowsLiveMessaging);
                        // The shared static is overwritten on every first-contact flyout. If the
                        // key is absent, TryGetValue stores null.
                        data.TryGetValue(ParentGlobalIdKey, out parentGlobalId);

                        // Only "yes", in any letter case, turns a question on. A missing key
                        // leaves the string null and gives false.
                        bool homePageContent = string.Equals(showHomePageQuestion, "yes", StringComparison.OrdinalIgnoreCase);
                        bool searchContent = string.Equals(showSearchQuestion, "yes", StringComparison.OrdinalIgnoreCase);
                        bool ceipContent = string.Equals(showCEIPQuestion, "yes", StringComparison.OrdinalIgnoreCase);
                        bool wlmContent = string.Equals(showWindowsLiveMessaging, "yes", StringComparison.OrdinalIgnoreCase);

                        flyout = new DialogFlyout(
                            homePageContent,
                            searchContent,
                            ceipContent,
                            wlmContent);

                        break;

                    case OverflowFlyoutName:
                        // Both keys are required. The indexer throws KeyNotFoundException if
                        // either is missing.
                        string remoteObjectId = data["remoteObjectId"];
                        string xml = data["xml"];

                        flyout = new OverflowFlyout(remoteObjectId, xml);
                        break;

                    // An unknown or missing flyout type gives a null flyout, which leaves the
                    // wrapper without a visual.
                    default:
                        break;
                }
            }

            return flyout;
        }

        /// <summary>
        /// Creates the application.
        /// </summary>
        /// <param name="componentId">The id of the hosted WebBrowser component.</param>
        private void CreateApp(Guid componentId)
        {
            this.componentId = componentId;
            PlatformStorageFile fileStorage = new PlatformStorageFile(componentId);
            this.storage = new Storage(fileStorage);
            this.systemInfo = new SystemInformation(componentId);

            // Logging must be initialized after the system info it reads has been created.
            Logging.Current.Initialize(this.systemInfo, appVersion);
        }

        /// <summary>
        /// Cleans up the application.
        /// </summary>
        private void CleanupApp()
        {
            if (this.resourceMgr != null)
            {
                this.resourceMgr.Dispose();
                this.resourceMgr = null;
            }

            if (this.storage != null)
            {
                this.storage.Dispose();
                this.storage = null;
            }

            if (this.systemInfo != null)
            {
                this.systemInfo.Dispose();
                this.systemInfo = null;
            }

            // After cleanup, later CreateControl calls defer building visuals again until the next
            // resource load.
            this.resourcesLoaded = false;
        }

        /// <summary>
        /// Called when the page is done loading.
        /// </summary>
        /// <param name="sender">the event sender</param>
        /// <param name="e">the event arguments</param>
        private void PageLoaded(object sender, RoutedEventArgs e)
        {
            EtwTrace trace = Tracing.Instance.BeginTrace("TracePerformance", "App.xaml.cs", "page load startup time");
            Page page = sender as Page;
            if (page != null)
            {
                // The handler is removed so that OnPageLoaded runs only once for each page, even
                // if Loaded fires again.
                page.Loaded -= this.PageLoaded;
            }

            if (page != null)
            {
                page.OnPageLoaded();
            }

            // The remote object is registered, and the show-browser-bar event subscribed, only on
            // the first page load after creation or destroy.
            if (this.searchAppRemoteObject == null)
            {
                this.searchAppRemoteObject = new ManagedRemoteObject();
                this.searchAppRemoteObject.Register(this, "NODETYPE_SEARCHAPP", "NAMESPACE_SEARCHAPP");
                this.SubscribeToShowBrowserBarEvent();
            }

            // Raise the toolbar status when the page gets loaded
            if (SettingsConfig.Instance.SeaPortLoggingSettings != null && PlatformApplicationBase.StateManager.ActiveSession != null)
            {
                // The enable log and the daily ping both need SeaPort settings and an active
                // session. Each flag also stops a repeat within this instance.
                if (this.logToolbarEnabled)
                {
                    this.RaiseLogToolbarEnableDisable();
                }

                if (this.logDailyPing)
                {
                    this.RaiseLogDailyPingToSeaPort();
                }
            }

            // Raise the Atlas Ping event when the first page gets loaded
            if (SettingsConfig.Instance.AtlasPingSettings != null && PlatformApplicationBase.StateManager.ActiveSession != null && this.logDailyAtlasPing && SettingsConfig.Instance.AtlasPingSettings.IsEnabled)
            {
                this.RaiseLogDailyAtlasPing();
            }

            Tracing.EndTrace(trace);
        }

        /// <summary>
        /// Helper method to call the various cleanup routines for the search controls.
        /// </summary>
        private void DisposeSearchControls()
        {
            foreach (PlatformControlWrapper wrappedControl in this.controls)
            {
                if (wrappedControl.Type == ControlType.LiveSearch)
                {
                    Page page = wrappedControl.ControlRootVisual as Page;

                    if (page != null)
                    {
                        page.CleanUp();
                    }
                }
                else if (wrappedControl.Type == ControlType.FlyoutScreen && wrappedControl.ControlRootVisual is DialogFlyout)
                {
                    // Closing the first-contact flyout on teardown also clears the in-progress
                    // flag in storage. The next IsFirstContactInProgress therefore returns false.
                    this.SetFirstContactInProgress(false);
                    DialogFlyout firstContactFlyout = wrappedControl.ControlRootVisual as DialogFlyout;
                    firstContactFlyout.ClosePopUp();
                }
            }
        }

        /// <summary>
        /// Called when resources load, to finish creating the controls.
        /// </summary>
        private void ResourcesLoaded()
        {
            // Initialize configuration file here, before we create search pages
            SettingsConfig.Instance.Initialize(ResourceMgr);

            // Initialize Data providers used by the Search App
            AppStrings.Instance.Initialize(ResourceMgr, SystemInfo);

            // Wrappers created before resources finished loading get their visuals here. The same
            // Page handler is attached as in CreateControl.
            foreach (PlatformControlWrapper wrappedControl in this.controls)
            {
                switch (wrappedControl.Type)
                {
                    case ControlType.LiveSearch:
                        Page page = new Page();
                        page.Loaded += new RoutedEventHandler(this.PageLoaded);
                        wrappedControl.ControlRootVisual = page;
                        break;

                    case ControlType.FlyoutScreen:
                        if (wrappedControl.Tag != null)
                        {
                            Dictionary<string, string> data = wrappedControl.Tag as Dictionary<string, string>;
                            // The Tag is cleared before the flyout is built, so a second resource
                            // load will not rebuild this flyout from stale data.
                            wrappedControl.Tag = null;

                            wrappedControl.ControlRootVisual = CreateFlyout(data);
                        }
                        
                        break;

                    case ControlType.Jewel:
                        using (EtwTrace eventTrace = Tracing.Instance.BeginTrace("TracePerformance", "App.xaml.cs", "ControlResourcesLoaded Jewel"))
                        {
                            this.jewel = new Jewel();
                            wrappedControl.ControlRootVisual = this.jewel;
                        }

                        break;

                    case ControlType.Options:
                        using (EtwTrace eventTrace = Tracing.Instance.BeginTrace("TracePerformance", "App.xaml.cs", "ControlResourcesLoaded Options"))
                        {
                            wrappedControl.ControlRootVisual = new SearchOptions();
                        }

                        break;
                }
            }

            // The flag is set only after the loop, so the controls handled above are not also
            // built by CreateControl.
            this.resourcesLoaded = true;
        }

        /// <summary>
        /// Save the session when hosted in IE.
        /// </summary>
        /// <param name="state">Current state</param>
        /// <param name="hint">hint on why toolbar is getting closed</param>
        private void StateManager_SaveState(SessionState state, StateManager.SaveHint hint)
        {
            // This is required to log whether the Toolbar is disabled or not
            if (this.IsBrowserIE() && this.logToolbarDisabled && Logging.Current != null && SettingsConfig.Instance != null && SettingsConfig.Instance.SeaPortLoggingSettings != null)
            {
                this.logToolbarDisabled = false;
                Logging.Current.LogToolbarEnableDisable(this.IsBrowserIE(), SettingsConfig.Instance.SeaPortLoggingSettings.ToolbarStatusLinkId, 0);
            }
        }

        /// <summary>
        /// This to handle when toolbar is hidden
        /// </summary>
        /// <param name="isDisabled">specifies if Toolbar is disabled/hidden.</param>
        private void OnToolbarHidden(bool isDisabled)
        {
            // Hiding is logged as status 4 only after settings are initialized. The visible
            // handler below makes no such check.
            if (SettingsConfig.Instance.Initialized)
            {
                if (isDisabled || this.IsBrowserIE())
                {
                    Logging.Current.LogToolbarEnableDisable(
                        this.IsBrowserIE(),
                        SettingsConfig.Instance.SeaPortLoggingSettings.ToolbarStatusLinkId,
                        4);

                    this.logToolbarDisabled = false;
                    // The flags are reset so that the next page load may log an enable and
                    // SaveState will not log a disable.
                    this.logToolbarEnabled = true;
                }
            }

            // ActiveSession is used without a null check, here and in OnToolbarVisible.
            SearchClientHelper.SetHostStatus(false, PlatformApplicationBase.StateManager.ActiveSession.SessionId);
        }

        /// <summary>
        /// This to handle when toolbar becomes visible
        /// </summary>
        /// <param name="isEnabled">specifies if Toolbar is enabled/visible</param>
        private void OnToolbarVisible(bool isEnabled)
        {
            SearchClientHelper.SetHostStatus(true, PlatformApplicationBase.StateManager.ActiveSession.SessionId);
            
            if (isEnabled || this.IsBrowserIE())
            {
                // Visibility is logged as status 3, either when the toolbar is enabled or whenever
                // the browser is IE.
                Logging.Current.LogToolbarEnableDisable(
                    this.IsBrowserIE(),
                    SettingsConfig.Instance.SeaPortLoggingSettings.ToolbarStatusLinkId,
                    3);

                this.logToolbarEnabled = false;
                this.logToolbarDisabled = true;
            }
        }

        /// <summary>
        /// to raise log toolbar status event
        /// </summary>
        private void RaiseLogToolbarEnableDisable()
        {
            try
            {
                if (this.logToolbarEnabled)
                {
                    // The flag is cleared before logging, so a failed log call is not retried on a
                    // later page load.
                    this.logToolbarEnabled = false;
                    Logging.Current.LogToolbarEnableDisable(
                        this.IsBrowserIE(),
                        SettingsConfig.Instance.SeaPortLoggingSettings.ToolbarStatusLinkId,
                        0);
                }
            }
            catch (Exception)
            {
                // Logging failures are deliberately dropped so that page load continues.
                return;
            }
        }

        /// <summary>
        /// to raise log daily ping event
        /// </summary>
        private void RaiseLogDailyPingToSeaPort()
        {
            try
            {
                // The ping is sent only when the stored schedule says one is due and this instance
                // has not sent it yet.
                if (SearchAppUtils.DailyPingRequired(SystemInfo, AppStrings.DailyPingDoneOnLoad) && this.logDailyPing)
                {
                    this.logDailyPing = false;
                    // The next due time is recorded before the ping is sent. A failed send is
                    // therefore not retried until the next interval.
                    SearchAppUtils.SetDailyPingDoneOnLoad(Storage, SystemInfo, SettingsConfig.Instance.SeaPortLoggingSettings.DailyReportInterval);
                    Logging.Current.BrowserLanguage = PlatformApplicationBase.StateManager.ActiveSession.Browser.GetBrowserLanguage();

                    if (this.bingRewardsClientWrapper != null)
                    {
                        Logging.Current.BRCClientState = (int)this.bingRewardsClientWrapper.GetBingRewardsClientState();
                    }

                    Logging.Current.LogDailyPing(
                        SettingsConfig.Instance.SeaPortLoggingSettings.ToolbarStatusLinkId,
                        SettingsConfig.Instance.SeaPortLoggingSettings.DefaultEventId);
                }
            }
            catch (Exception)
            {
                return;
            }
        }

        /// <summary>
        /// Determines whether it's the IE browser.
        /// </summary>
        /// <returns>Result IE browser or not</returns>
        private bool IsBrowserIE()
        {
            // The browser name is fetched once and then cached. If no session or browser is
            // available yet, the last known result is returned, which is false initially.
            if (string.IsNullOrEmpty(this.browserName) && PlatformApplicationBase.StateManager.ActiveSession != null && PlatformApplicationBase.StateManager.ActiveSession.Browser != null)
            {
                this.browserName = PlatformApplicationBase.StateManager.ActiveSession.Browser.GetBrowserInfo();

                if ("Internet Explorer" == this.browserName)
                {
                    this.browserIsIE = true;
                }
                else
                {
                    this.browserIsIE = false;
                }
            }

            return this.browserIsIE;
        }

        /// <summary>
        /// to raise log atlas ping event.
        /// </summary>
        private void RaiseLogDailyAtlasPing()
        {
            try
            {
                if (SearchAppUtils.DailyPingRequired(SystemInfo, AppStrings.DailyAtlasPingDoneOnLoad) && this.logDailyAtlasPing)
                {
                    this.logDailyAtlasPing = false;
                    // The next due time is recorded before the ping is sent, so a failed ping
                    // waits for the next interval.
                    SearchAppUtils.SetDailyAtlasPingDoneOnLoad(Storage, SystemInfo, SettingsConfig.Instance.AtlasPingSettings.DailyReportInterval);
                    Logging.Current.LogDailyAtlasPing(SettingsConfig.Instance.AtlasPingSettings.AtlasPingUrl);
                }
            }
            catch (Exception)
            {
                return;
            }
        }

        /// <summary>
        /// Subscribe to the events.
        /// </summary>
        private void SubscribeToShowBrowserBarEvent()
        {
            if (this.searchAppRemoteObject != null)
            {
                // The id 105 and the node and namespace names must match the Notify_Unsubscribe
                // call in DestroyControls.
                PlatformApplicationBase.NativeHost.EventRegistrar.Notify_Subscribe(this.searchAppRemoteObject, "ShowBrowserBarEventHandler", "SearchAppEventNode", "SearchAppEventNamespace", 105);
            }            
        }
    }
}
