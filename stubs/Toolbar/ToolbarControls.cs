// Stand-in of the toolbar's shared controls (Microsoft.Msn.Toolbar.Common.ToolbarControls): window events, the
// flyout window and the telemetry client, which sends nothing and appends each event to a log file.
namespace Microsoft.Msn.Toolbar.Common.ToolbarControls
{
    using System;
    using System.IO;
    using Microsoft.Msn.PlatformExtension;

    public class WindowEvents
    {
        public delegate void WindowDeactivatedHandler(object sender, EventArgs e);

        public event WindowDeactivatedHandler WindowDeactivated;

        public static WindowEvents Instance { get; set; } = new WindowEvents();

        // The host's part: the flyout window loses activation.
        public void RaiseWindowDeactivated() => this.WindowDeactivated?.Invoke(this, EventArgs.Empty);
    }

    public static class Flyout
    {
        // The window's state (Shown, Hidden, Closed) and bounds, for the host to read.
        public static string State { get; private set; } = "Hidden";

        public static int X { get; private set; }

        public static int Y { get; private set; }

        public static int Width { get; private set; }

        public static int Height { get; private set; }

        public static void Show() => State = "Shown";

        public static void Hide() => State = "Hidden";

        public static void Close() => State = "Closed";

        public static void MoveWindow(int x, int y, int width, int height)
        {
            X = x;
            Y = y;
            Resize(width, height);
        }

        public static void Resize(int width, int height)
        {
            Width = width;
            Height = height;
        }
    }

    public class Logging : IDisposable
    {
        private Version version;
        private string locale;

        public static Logging Current { get; } = new Logging();

        public static string LogPath => Path.Combine(PlatformStorageFile.Folder, "telemetry.log");

        public string BrowserLanguage { get; set; }

        public int BRCClientState { get; set; }

        public void Initialize(SystemInformation systemInfo, Version version)
        {
            this.locale = systemInfo.Locale;
            this.version = version;
        }

        public void Dispose()
        {
            this.locale = null;
            this.version = null;
        }

        public void LogToolbarEnableDisable(bool isIE, long linkId, long status) =>
            this.Write("ToolbarEnableDisable isIE=" + isIE + " linkId=" + linkId + " status=" + status);

        public void LogDailyPing(long linkId, long eventId) =>
            this.Write("DailyPing linkId=" + linkId + " eventId=" + eventId + " browserLanguage=" + this.BrowserLanguage + " brcClientState=" + this.BRCClientState);

        public void LogDailyAtlasPing(string url) => this.Write("DailyAtlasPing url=" + url);

        private void Write(string line) =>
            File.AppendAllText(LogPath, line + " version=" + this.version + " locale=" + this.locale + Environment.NewLine);
    }
}
