namespace Microsoft.Msn.Toolbar.Search
{
    using System;
    using Microsoft.Msn.PlatformExtension;

    /// <summary>
    /// Storage helpers of the search app.
    /// </summary>
    internal static class SearchAppUtils
    {
        /// <summary>
        /// Storage path of the ping schedule.
        /// </summary>
        private const string PingStoragePath = "Telemetry";

        /// <summary>
        /// Stores the first contact in progress flag.
        /// </summary>
        /// <param name="isInProgress">whether first contact is in progress</param>
        /// <param name="globalId">parent globalId</param>
        /// <param name="storage">the app's storage</param>
        internal static void SetFirstContactInProgress(bool isInProgress, string globalId, Storage storage)
        {
            storage.SetBooleanValue(AppStrings.FirstContactStoragePath, AppStrings.FirstContactInProgress, isInProgress);
        }

        /// <summary>
        /// Stores when the daily ping is next due.
        /// </summary>
        /// <param name="storage">the app's storage</param>
        /// <param name="systemInfo">information about the host system</param>
        /// <param name="interval">hours until the next ping</param>
        internal static void SetDailyPingDoneOnLoad(Storage storage, SystemInformation systemInfo, int interval)
        {
            SetNextPing(storage, AppStrings.DailyPingDoneOnLoad, interval);
        }

        /// <summary>
        /// Stores when the daily Atlas ping is next due.
        /// </summary>
        /// <param name="storage">the app's storage</param>
        /// <param name="systemInfo">information about the host system</param>
        /// <param name="interval">hours until the next ping</param>
        internal static void SetDailyAtlasPingDoneOnLoad(Storage storage, SystemInformation systemInfo, int interval)
        {
            SetNextPing(storage, AppStrings.DailyAtlasPingDoneOnLoad, interval);
        }

        /// <summary>
        /// Determines whether the ping stored under the key is due.
        /// </summary>
        /// <param name="systemInfo">information about the host system</param>
        /// <param name="key">storage key of the ping</param>
        /// <returns>true when no time is stored or the stored time has passed</returns>
        internal static bool DailyPingRequired(SystemInformation systemInfo, string key)
        {
            return App.Storage.GetDateTimeValue(PingStoragePath, key, DateTime.MinValue) <= DateTime.UtcNow;
        }

        /// <summary>
        /// Stores the time the ping is next due.
        /// </summary>
        /// <param name="storage">the app's storage</param>
        /// <param name="key">storage key of the ping</param>
        /// <param name="interval">hours until the next ping</param>
        private static void SetNextPing(Storage storage, string key, int interval)
        {
            storage.SetDateTimeValue(PingStoragePath, key, DateTime.UtcNow.AddHours(interval));
        }
    }
}
