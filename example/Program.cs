// The start: does the toolbar host's part with the stand-ins, and prints what the host sees.
// dotnet run --project example -- Images News
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Automation.Peers;
using System.Windows.Controls;
using Microsoft.Msn.PlatformExtension;
using Microsoft.Msn.Toolbar.Common.ToolbarControls;
using Microsoft.Msn.Toolbar.Search;

// Each run gets a new, uniquely named temporary folder for the platform's storage files.
PlatformStorageFile.Folder = Directory.CreateTempSubdirectory("SearchApp").FullName;
// Sets an active browser session before the app and its controls are created.
PlatformApplicationBase.StateManager.ActiveSession = new BrowserSession { SessionId = 1, Browser = new Browser { Name = "Internet Explorer", Language = "en-US" } };

App app = new App();
// Registers the assembly that defines CustomDll as the extension; its Load result is used below.
CustomDll extensionDll = new CustomDll("SearchAppExtension", typeof(CustomDll).Assembly.Location);
app.CustomDllList.Add(extensionDll);
Guid componentId = Guid.NewGuid();
app.InitializeUIComponent(componentId);

foreach (ControlType type in new[] { ControlType.LiveSearch, ControlType.Jewel, ControlType.Options })
{
    Show(type, app.CreateControl(type, null, componentId, 0));
}

// The cast throws InvalidCastException if Load returns any other type.
NativeSearchExtension nativeExtension = (NativeSearchExtension)extensionDll.Load();
// The XML comes from the command-line arguments and the first of them, or null when there are
// none: "Images News" gives [Images, News] and "Images".
Dictionary<string, string> flyoutData = new Dictionary<string, string>
{
    { "flyoutType", "OverflowFlyout" },
    { "remoteObjectId", nativeExtension.NodeId },
    { "xml", OverflowFlyout.GetXml(args.ToList(), args.FirstOrDefault()) },
};
Show(ControlType.FlyoutScreen, app.CreateControl(ControlType.FlyoutScreen, flyoutData, componentId, 0));
Console.WriteLine($"Flyout window: {Flyout.State} {Flyout.Width}x{Flyout.Height}");

Console.WriteLine("Calls the native search extension got:");
nativeExtension.Calls.ForEach(call => Console.WriteLine("  " + call));
Console.WriteLine("Telemetry:");
File.ReadAllLines(Logging.LogPath).ToList().ForEach(line => Console.WriteLine("  " + line));

// Controls are torn down before the component that created them is disposed.
app.DestroyControls();
app.DisposeUIComponent();

// Raises Loaded as a host showing the control would, then measures with unbounded space; Measure
// keeps the smaller of measured and offered size, so DesiredSize is the natural size.
static void Show(ControlType type, FrameworkElement wrapper)
{
    FrameworkElement root = ((PlatformControlWrapper)wrapper).ControlRootVisual;
    root.RaiseLoaded();
    root.Measure(new Size(double.PositiveInfinity, double.PositiveInfinity));
    Console.WriteLine(type + ":");
    Print(root, "  ");
}

// Writes the tree depth first, indenting two more spaces per level; the cast throws for an element
// that is not a FrameworkElement.
static void Print(UIElement element, string indent)
{
    FrameworkElement framework = (FrameworkElement)element;
    AutomationPeer peer = FrameworkElementAutomationPeer.CreatePeerForElement(element);
    Console.WriteLine(indent + element.GetType().Name
        + (framework.Name != null ? " x:Name=" + framework.Name : string.Empty)
        + (element is TextBlock text ? " \"" + text.Text + "\"" : string.Empty)
        + (element is Control control && control.CurrentState != null ? " state=" + control.CurrentState : string.Empty)
        + $" size={element.DesiredSize.Width}x{element.DesiredSize.Height}"
        + (peer != null ? $" automation={peer.GetClassName()}/{peer.GetAutomationId()}/{peer.GetName()}" : string.Empty));
    // A ContentControl counts as having a child only when its Content is a UIElement, so text
    // content is not visited.
    IEnumerable<UIElement> children = element is Panel panel ? panel.Children
        : element is ContentControl content && content.Content is UIElement child ? new[] { child } : Array.Empty<UIElement>();
    foreach (UIElement each in children)
    {
        Print(each, indent + "  ");
    }
}
