/*
 * Tests of the overflow flyout, created through a test Host and driven both directly and through
 * its script node. They check which vertical buttons are shown and highlighted, and where and how
 * large the flyout appears. They also check which calls go back to the extension on click, Escape,
 * window deactivation and close. Tests run one at a time because Flyout and WindowEvents.Instance
 * are static and shared.
 */
[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]

namespace Microsoft.Msn.Toolbar.Search.Tests
{
    using System.Collections.Generic;
    using System.Linq;
    using System.Windows.Browser;
    using System.Windows.Controls;
    using System.Windows.Input;
    using Microsoft.Msn.PlatformExtension;
    using Microsoft.Msn.Toolbar.Common.ToolbarControls;
    using Xunit;

    public class OverflowFlyoutTests
    {
        /// <summary>
        /// The last name is passed to GetXml as the selected vertical, so it should be the one that
        /// comes up highlighted.
        /// </summary>
        private static OverflowFlyout Create(Host host, params string[] names)
        {
            Dictionary<string, string> data = new Dictionary<string, string>
            {
                { "flyoutType", "OverflowFlyout" },
                { "remoteObjectId", host.Extension.NodeId },
                { "xml", OverflowFlyout.GetXml(names.ToList(), names.LastOrDefault()) },
            };
            return (OverflowFlyout)host.Create(ControlType.FlyoutScreen, data).ControlRootVisual;
        }

        /// <summary>
        /// Cast throws if any child of the root StackPanel is not a LiveSearchVerticalButton.
        /// </summary>
        private static List<LiveSearchVerticalButton> Buttons(OverflowFlyout flyout) =>
            ((StackPanel)flyout.RootVisual).Children.Cast<LiveSearchVerticalButton>().ToList();

        [Fact]
        public void FlyoutShowsTheKnownVerticalsAndOpensOnceThroughTheDirectory()
        {
            using Host host = new Host();
            host.Init();
            OverflowFlyout flyout = Create(host, "Images", "Bogus", "News");
            // The unknown name "Bogus" is expected to be dropped, leaving only Images and News.
            Assert.Equal(new[] { "Images", "News" }, Buttons(flyout).Select(b => b.Id));
            Assert.Equal(new[] { "Unhighlighted", "Highlighted" }, Buttons(flyout).Select(b => b.button.CurrentState));

            ScriptObject script = host.Node("SearchAppOverflowFlyout", "SearchAppOverflowFlyout" + host.Extension.NodeId);
            WindowEvents.Instance.RaiseWindowDeactivated();
            script.Invoke("ShowOverflow", OverflowFlyout.GetXml(new List<string> { "Web", "Maps", "Videos" }, "Maps"), 10, 20);
            Assert.Equal(("Shown", 10, 20, 86, 78), (Flyout.State, Flyout.X, Flyout.Y, Flyout.Width, Flyout.Height));
            // A second ShowOverflow while the flyout is shown is expected to keep the first
            // position and height (X 10, Height 78), not move to 30,40.
            script.Invoke("ShowOverflow", OverflowFlyout.GetXml(new List<string> { "Web" }, "Web"), 30, 40);
            Assert.Equal((10, 78), (Flyout.X, Flyout.Height));

            script.Invoke("ClosePopUp", false, false);
            // After closing, an empty list is expected to give a 6 by 6 flyout, against 86 by 78
            // for three verticals.
            script.Invoke("ShowOverflow", OverflowFlyout.GetXml(new List<string>(), null), 0, 0);
            Assert.Equal((6, 6), (Flyout.Width, Flyout.Height));
        }

        [Fact]
        public void ClickEscapeDeactivationAndShutdownCloseTheFlyout()
        {
            using Host host = new Host();
            host.Init();
            OverflowFlyout flyout = Create(host, "Images");
            Buttons(flyout)[0].button.RaiseKeyDown(Key.Enter);
            Buttons(flyout)[0].button.RaiseKeyDown(Key.Escape);
            Assert.Equal("DispInvokeAsync(OnCloseMoreFlyout, [False])", host.Extension.Calls.Last());
            Assert.Equal("Hidden", Flyout.State);
            // The flyout is already hidden, so this deactivation must not send a second
            // OnCloseMoreFlyout call; Assert.Single checks that.
            WindowEvents.Instance.RaiseWindowDeactivated();
            Assert.Single(host.Extension.Calls, "DispInvokeAsync(OnCloseMoreFlyout, [False])");

            ScriptObject script = host.Node("SearchAppOverflowFlyout", "SearchAppOverflowFlyout" + host.Extension.NodeId);
            script.Invoke("ShowOverflow", OverflowFlyout.GetXml(new List<string> { "News" }, null), 0, 0);
            // A click is expected to report the vertical first and then close with True, unlike
            // Escape, which closes with False.
            Buttons(flyout)[0].button.RaiseClick();
            Assert.Equal(
                new[] { "DispInvokeAsync(OnVerticalClick, [News])", "DispInvokeAsync(OnCloseMoreFlyout, [True])" },
                host.Extension.Calls.TakeLast(2));

            // After this close the script node is expected to be gone, and a later deactivation
            // must not throw.
            script.Invoke("ClosePopUp", false, true);
            Assert.Equal("Closed", Flyout.State);
            Assert.Null(host.Node("SearchAppOverflowFlyout", "SearchAppOverflowFlyout" + host.Extension.NodeId));
            WindowEvents.Instance.RaiseWindowDeactivated();
        }
    }
}
