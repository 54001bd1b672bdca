// Stand-in of the rewards client (Microsoft.Msn.BRManagedExtension): it tells the native library that it was
// created, with its button position and locale, and answers its own state.
namespace Microsoft.Msn.BRManagedExtension
{
    using System;
    using System.Windows.Browser;

    public enum BingRewardsClientState
    {
        None,
        Created
    }

    public class BingRewardsEvents
    {
    }

    public class BRClient : IDisposable
    {
        private readonly ScriptObject nativeLibrary;
        private readonly int buttonPosition;
        private readonly string locale;
        private BingRewardsClientState state;

        public BRClient(ScriptObject nativeLibrary, BingRewardsEvents events, int buttonPosition, string locale)
        {
            this.nativeLibrary = nativeLibrary;
            this.buttonPosition = buttonPosition;
            this.locale = locale;
        }

        public void CreateBingRewardsClient()
        {
            this.nativeLibrary.Invoke("CreateBingRewardsClient", this.buttonPosition, this.locale);
            this.state = BingRewardsClientState.Created;
        }

        public BingRewardsClientState GetBingRewardsClientState() => this.state;

        public void Dispose() => this.state = BingRewardsClientState.None;
    }
}
