/*
 * Drives the search toolbar's App through the test Host, which plays the toolbar host's part. Each
 * test builds a fresh Host and calls Init to run InitializeUIComponent. It then creates controls
 * or raises the page's Loaded event, host state events, registrar events or button clicks.
 * Outcomes are read back from what the stubs keep: the NativeSearchExtension's Calls list, the
 * ObjectDirectory nodes, the Browser's BarShown flag, the static Flyout state, the storage file
 * and the telemetry log lines. Several App members the tests read, such as Storage, SystemInfo,
 * BrandingNeeded and BingRewardsClientWrapper, are static, so they are reached through the type
 * rather than through host.App.
 */
namespace Microsoft.Msn.Toolbar.Search.Tests
{
    using System;
    using System.Collections.Generic;
    using System.Globalization;
    using System.Linq;
    using System.Windows.Automation.Peers;
    using System.Windows.Browser;
    using System.Windows.Controls;
    using Microsoft.Msn.PlatformExtension;
    using Microsoft.Msn.Toolbar.Common.ToolbarControls;
    using Microsoft.Msn.Toolbar.FirstContact;
    using Xunit;

    public class AppTests
    {
        /// <summary>
        /// The flag strings differ in case on purpose, and
        /// FirstContactFlyoutIsBuiltFromItsFlagsAndClosedOnTeardown relies on it. That test expects
        /// HomePage ("YES") and CEIP ("yes") to be shown. It expects Search ("no") to be left out,
        /// and WindowsLiveMessaging, which has no key, to be left out too.
        /// </summary>
        private static Dictionary<string, string> FirstContactData() => new Dictionary<string, string>
        {
            { "flyoutType", "FirstContactFlyoutType" },
            { "showHomePageQuestion", "YES" },
            { "showSearchQuestion", "no" },
            { "showCEIPQuestion", "yes" },
            { "ParentGlobalId", "42" },
        };

        /// <summary>
        /// Cast throws InvalidCastException if any child of the panel is not a
        /// LiveSearchVerticalButton, so each caller also checks that the holster holds nothing but
        /// buttons.
        /// </summary>
        private static List<LiveSearchVerticalButton> Buttons(Panel panel) => panel.Children.Cast<LiveSearchVerticalButton>().ToList();

        /// <summary>
        /// Controls asked for before Init come back as wrappers with no visual. The test expects
        /// Init to fill in those same wrapper objects, and the page to hold its five vertical
        /// buttons once Loaded is raised. After DisposeUIComponent, the static App.Storage is
        /// expected to be null and a new Options wrapper to stay empty.
        /// </summary>
        [Fact]
        public void StartUpFillsInControlsAskedForBeforeTheResourcesAndDisposeCleansUp()
        {
            using Host host = new Host();
            PlatformControlWrapper search = host.Create(ControlType.LiveSearch);
            PlatformControlWrapper flyout = host.Create(ControlType.FlyoutScreen, FirstContactData());
            Assert.Null(search.ControlRootVisual);

            host.Init();
            search.ControlRootVisual.RaiseLoaded();
            Assert.Equal(5, ((Page)search.ControlRootVisual).buttonHolster.Children.Count);
            Assert.IsType<DialogFlyout>(flyout.ControlRootVisual);
            Assert.Null(flyout.Tag);

            host.App.DisposeUIComponent();
            Assert.Null(App.Storage);
            Assert.Null(host.Create(ControlType.Options).ControlRootVisual);
        }

        /// <summary>
        /// Button order is Web, Images, Videos, News, Maps, so buttons[1] is Images.
        /// NativeSearchExtension.Format puts brackets round an object[] argument and round nothing
        /// else. So the expected "DispInvokeAsync(OnVerticalClick, [Images])" means the click
        /// passed the name OnVerticalClick and an array holding "Images".
        /// </summary>
        [Fact]
        public void SearchPageShowsTheVerticalsAndSendsAClickToTheExtension()
        {
            using Host host = new Host();
            host.Init();
            Page page = host.ShowPage();

            List<LiveSearchVerticalButton> buttons = Buttons(page.buttonHolster);
            Assert.Equal(new[] { "Web", "Images", "Videos", "News", "Maps" }, buttons.Select(b => b.LiveSearchVerticalText.Text));
            Assert.NotNull(host.Node("NODETYPE_SEARCHAPP", "NAMESPACE_SEARCHAPP"));
            // Take(2) pins only the first two calls made while the page loads; later calls, such
            // as CreateBingRewardsClient, are not checked here.
            Assert.Equal(new[] { "CreateExtension()", "ResumeDefaultManager()" }, host.Extension.Calls.Take(2));

            buttons[1].button.RaiseClick();
            Assert.Equal("DispInvokeAsync(OnVerticalClick, [Images])", host.Extension.Calls.Last());
        }

        /// <summary>
        /// Two page loads from the first App and one from a second App share the Host's
        /// ComponentId, and so the same storage file. The expected result is one
        /// ToolbarEnableDisable line for each App, two in all. It is also one DailyPing and one
        /// DailyAtlasPing across all three loads, so a ping done by the first App is not repeated
        /// by the second.
        /// </summary>
        [Fact]
        public void TelemetryAtPageLoadLogsEnableOnceAndPingsOnlyWhenDue()
        {
            using Host host = new Host();
            host.Init();
            host.ShowPage();
            host.ShowPage();
            host.NewApp();
            host.Init();
            host.ShowPage();

            string[] lines = host.Telemetry;
            // The trailing space in each prefix closes the last matched field, so "status=0 "
            // cannot also match a longer value. Logging.Write always adds " version=..." after the
            // event's own fields, so the space is always there.
            Assert.Equal(2, lines.Count(l => l.StartsWith("ToolbarEnableDisable isIE=True linkId=1001 status=0 ")));
            Assert.Single(lines, l => l.StartsWith("DailyPing linkId=1001 eventId=2001 browserLanguage=en-US "));
            Assert.Single(lines, l => l.StartsWith("DailyAtlasPing url=http://localhost/atlas/ping "));
        }

        /// <summary>
        /// DailyPingRequired is true while nothing is stored. Writing the atlas key with 24 makes
        /// only that key not due, and DailyPingDoneOnLoad stays due, so the two keys are kept
        /// apart. Writing the atlas key again with -1 makes it due once more, so the last value
        /// written wins.
        /// </summary>
        [Fact]
        public void PingIsDueWhenNothingIsStoredOrItsTimeHasPassed()
        {
            using Host host = new Host();
            host.Init();
            Assert.True(SearchAppUtils.DailyPingRequired(App.SystemInfo, AppStrings.DailyAtlasPingDoneOnLoad));

            SearchAppUtils.SetDailyAtlasPingDoneOnLoad(App.Storage, App.SystemInfo, 24);
            Assert.False(SearchAppUtils.DailyPingRequired(App.SystemInfo, AppStrings.DailyAtlasPingDoneOnLoad));
            Assert.True(SearchAppUtils.DailyPingRequired(App.SystemInfo, AppStrings.DailyPingDoneOnLoad));

            SearchAppUtils.SetDailyAtlasPingDoneOnLoad(App.Storage, App.SystemInfo, -1);
            Assert.True(SearchAppUtils.DailyPingRequired(App.SystemInfo, AppStrings.DailyAtlasPingDoneOnLoad));
        }

        /// <summary>
        /// Five things could log a status here: the page load and four state events. Yet four lines
        /// are expected, in the order 0, 4, 3, 0. Split(' ')[3] takes the fourth field of a line
        /// such as "ToolbarEnableDisable isIE=True linkId=1001 status=4 version=...", which is
        /// "status=4". Each SetHostStatus call carries 7, the SessionId that Host gives the active
        /// BrowserSession, and its flag goes False, then True.
        /// </summary>
        [Fact]
        public void ToolbarHiddenVisibleAndSaveLogTheirStatusAndTellTheExtension()
        {
            using Host host = new Host();
            host.Init();
            host.ShowPage();
            StateManager states = PlatformApplicationBase.StateManager;
            states.RaiseToolbarHidden(false);
            states.RaiseSaveState();
            states.RaiseToolbarVisible(false);
            states.RaiseSaveState();

            Assert.Equal(
                new[] { "status=0", "status=4", "status=3", "status=0" },
                host.Telemetry.Where(l => l.StartsWith("ToolbarEnableDisable isIE=True ")).Select(l => l.Split(' ')[3]));
            Assert.Equal(new[] { "SetHostStatus(False, 7)", "SetHostStatus(True, 7)" }, host.Extension.Calls.Where(c => c.StartsWith("SetHostStatus")));
        }

        /// <summary>
        /// With a browser named Firefox the lines carry isIE=False. Out of the page load and four
        /// state events, only status=0 and then status=4 are expected.
        /// </summary>
        [Fact]
        public void OutsideIEOnlyADisabledOrEnabledToolbarLogsItsStatus()
        {
            using Host host = new Host("Firefox");
            host.Init();
            host.ShowPage();
            StateManager states = PlatformApplicationBase.StateManager;
            states.RaiseToolbarHidden(false);
            states.RaiseToolbarVisible(false);
            states.RaiseSaveState();
            states.RaiseToolbarHidden(true);

            Assert.Equal(
                new[] { "status=0", "status=4" },
                host.Telemetry.Where(l => l.StartsWith("ToolbarEnableDisable isIE=False ")).Select(l => l.Split(' ')[3]));
        }

        /// <summary>
        /// EventRegistrar.Raise calls each subscribed method synchronously, so an exception that
        /// App lets out reaches the test. Once Browser.Closed is set, the stub's ShowBrowserBar
        /// throws for either argument. The test expects App to absorb a failed hide (false) but
        /// pass back a failed show (true). ManagedRemoteObject invokes with DoNotWrapExceptions, so
        /// the exception arrives as InvalidOperationException rather than
        /// TargetInvocationException.
        /// </summary>
        [Fact]
        public void Event105ShowsOrHidesTheBrowserBarAndPassesBackOnlyAFailedShow()
        {
            using Host host = new Host();
            host.Init();
            host.ShowPage();
            EventRegistrar events = PlatformApplicationBase.NativeHost.EventRegistrar;
            events.Raise(105, true);
            Assert.True(host.Browser.BarShown);
            events.Raise(105, false);
            Assert.False(host.Browser.BarShown);

            host.Browser.Closed = true;
            events.Raise(105, false);
            Assert.Throws<InvalidOperationException>(() => events.Raise(105, true));
        }

        /// <summary>
        /// The node picks a [ScriptableMember] method by name and argument count. It converts each
        /// argument to that parameter's type with Convert.ChangeType, so the string "3" is
        /// converted before the call is made.
        /// </summary>
        [Fact]
        public void ScriptCallsAnswerThroughTheObjectDirectory()
        {
            using Host host = new Host();
            host.Init();
            host.ShowPage();
            ScriptObject app = host.Node("NODETYPE_SEARCHAPP", "NAMESPACE_SEARCHAPP");
            Assert.Equal("en-US", app.Invoke("GetBrowserLanguage"));
            Assert.Equal(1, app.Invoke("GetBingRewardsClientState"));
            app.Invoke("SetFirstContactInProgress", false, "3");
            Assert.False(host.App.IsFirstContactInProgress());

            // With no browser on the session, GetBrowserLanguage is expected to return null and to
            // report through ShowCatUi. ShowCatUi stores the component name, ": " and the
            // exception message, here under the component "SearchApp".
            PlatformApplicationBase.StateManager.ActiveSession.Browser = null;
            Assert.Null(app.Invoke("GetBrowserLanguage"));
            Assert.StartsWith("SearchApp: ", PlatformApplicationBase.CatUiReport);
        }

        /// <summary>
        /// The expected call text depends on the culture of the thread running the test, since it
        /// is built from CultureInfo.CurrentCulture.Name. The brcClientState field in the DailyPing
        /// line is Logging.BRCClientState at the moment the ping is written.
        /// </summary>
        [Fact]
        public void RewardsClientStartsOnPageLoadIsReportedAndDisposed()
        {
            using Host host = new Host();
            host.Init();
            host.ShowPage();
            Assert.Contains("CreateBingRewardsClient(5, " + CultureInfo.CurrentCulture.Name + ")", host.Extension.Calls);
            Assert.Contains(host.Telemetry, l => l.StartsWith("DailyPing ") && l.Contains(" brcClientState=1 "));

            host.App.DisposeUIComponent();
            Assert.Null(App.BingRewardsClientWrapper);
            Assert.Equal(0, host.App.GetBingRewardsClientState());
        }

        /// <summary>
        /// Index 0 is the Dll that Host.NewApp added. The replacement's path does not exist, so its
        /// Load throws FileNotFoundException. Its lowercase name would not match the stub's
        /// case-sensitive "SearchAppExtension" check either. CreateBingRewardsClientWrapper is
        /// expected to return false and leave no wrapper rather than let the exception out.
        /// </summary>
        [Fact]
        public void RewardsClientIsNotStartedFromAMissingLibrary()
        {
            using Host host = new Host();
            host.Init();
            host.App.CustomDllList[0] = new CustomDll("searchappextension", "/nonexistent/SearchAppExtension.dll");
            Assert.False(App.CreateBingRewardsClientWrapper(0));
            Assert.Null(App.BingRewardsClientWrapper);
        }

        /// <summary>
        /// Only the flags that are on become TextBlocks, in the dialog's fixed order HomePage,
        /// Search, CEIP, WindowsLiveMessaging, so this data gives HomePage and then CEIP.
        /// DestroyControls is expected to close the dialog, which sets the static Flyout.State to
        /// "Closed", and to clear the in-progress flag.
        /// </summary>
        [Fact]
        public void FirstContactFlyoutIsBuiltFromItsFlagsAndClosedOnTeardown()
        {
            using Host host = new Host();
            host.Init();
            Assert.True(host.App.IsFirstContactInProgress());
            DialogFlyout dialog = (DialogFlyout)host.Create(ControlType.FlyoutScreen, FirstContactData()).ControlRootVisual;
            Assert.Equal(new[] { "HomePage", "CEIP" }, ((StackPanel)dialog.Content).Children.Cast<TextBlock>().Select(t => t.Text));
            Assert.Equal("42", App.ParentGlobalId);

            host.App.DestroyControls();
            Assert.Equal("Closed", Flyout.State);
            Assert.False(host.App.IsFirstContactInProgress());
            // A fresh Storage reads the JSON file from disk, and Storage.Set writes the whole
            // dictionary on every call. So false here, against a default of true, shows that false
            // reached the file and was not only held in App's own Storage.
            Assert.False(new Storage(new PlatformStorageFile(host.ComponentId)).GetBooleanValue(AppStrings.FirstContactStoragePath, AppStrings.FirstContactInProgress, true));
        }

        /// <summary>
        /// Creating the Jewel control is expected to clear the static BrandingNeeded flag. Its
        /// wrapper should carry the very App.JewelControl instance, checked by reference.
        /// </summary>
        [Fact]
        public void JewelEndsBrandingAndOptionsGetTheirControl()
        {
            using Host host = new Host();
            host.Init();
            Assert.True(App.BrandingNeeded);
            PlatformControlWrapper jewel = host.Create(ControlType.Jewel);
            Assert.False(App.BrandingNeeded);
            Assert.Same(App.JewelControl, jewel.ControlRootVisual);
            Assert.IsType<SearchOptions>(host.Create(ControlType.Options).ControlRootVisual);
        }

        /// <summary>
        /// Children[3] is the News button, the fourth of Web, Images, Videos, News, Maps. The
        /// expected holster id "Page-LiveSearchButtonHolster" is the page's id "Page", a hyphen and
        /// the holster's class name.
        /// </summary>
        [Fact]
        public void AutomationPeersNameThePageTheHolsterAndTheVerticalButtons()
        {
            using Host host = new Host();
            host.Init();
            Page page = host.ShowPage();
            AutomationPeer pagePeer = FrameworkElementAutomationPeer.CreatePeerForElement(page);
            AutomationPeer holsterPeer = FrameworkElementAutomationPeer.CreatePeerForElement(page.buttonHolster);
            AutomationPeer buttonPeer = FrameworkElementAutomationPeer.CreatePeerForElement(page.buttonHolster.Children[3]);
            Assert.Equal(("Page", "Page"), (pagePeer.GetClassName(), pagePeer.GetAutomationId()));
            Assert.Equal(("LiveSearchButtonHolster", "Page-LiveSearchButtonHolster"), (holsterPeer.GetClassName(), holsterPeer.GetAutomationId()));
            Assert.Equal(("LiveSearchVerticalButton", "News"), (buttonPeer.GetClassName(), buttonPeer.GetName()));
        }

        /// <summary>
        /// After DestroyControls and a second Init, the wrapper still holds the old page, now with
        /// an empty holster. A click on a button kept from before and event 105 are both expected
        /// to do nothing: the last extension call stays DestroyExtension() and the bar stays
        /// hidden. DestroyExtension made the stub drop its "SearchApp" node.
        /// </summary>
        [Fact]
        public void DestroyControlsCleansUpAndTheNextCreateLoadsTheExtensionAgain()
        {
            using Host host = new Host();
            host.Init();
            PlatformControlWrapper search = host.Create(ControlType.LiveSearch);
            Page page = (Page)search.ControlRootVisual;
            page.RaiseLoaded();
            LiveSearchVerticalButton web = Buttons(page.buttonHolster)[0];
            host.App.DestroyControls();
            host.Init();
            Assert.Same(page, search.ControlRootVisual);

            Assert.Empty(page.buttonHolster.Children);
            web.button.RaiseClick();
            PlatformApplicationBase.NativeHost.EventRegistrar.Raise(105, true);
            Assert.False(host.Browser.BarShown);
            Assert.Equal("DestroyExtension()", host.Extension.Calls.Last());
            Assert.Null(host.Node("SearchApp", host.Extension.NodeId));
            Assert.Null(host.Node("NODETYPE_SEARCHAPP", "NAMESPACE_SEARCHAPP"));

            // Host.Extension returns the one NativeSearchExtension that CustomDll.Load cached, so
            // its Calls list spans both lifetimes. That is why it counts two CreateExtension()
            // entries, and why the node comes back under the same NodeId.
            host.Create(ControlType.LiveSearch);
            Assert.Equal(2, host.Extension.Calls.Count(c => c == "CreateExtension()"));
            Assert.NotNull(host.Node("SearchApp", host.Extension.NodeId));
        }
    }
}
