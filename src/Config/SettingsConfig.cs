namespace Microsoft.Msn.Toolbar.Search.Config
{
    using System.Xml.Linq;
    using Microsoft.Msn.PlatformExtension;

    /// <summary>
    /// Settings of the search app, read from the resources.
    /// </summary>
    internal class SettingsConfig
    {
        /// <summary>
        /// The single instance.
        /// </summary>
        private static SettingsConfig instance = new SettingsConfig();

        /// <summary>
        /// Gets the single instance.
        /// </summary>
        internal static SettingsConfig Instance
        {
            get
            {
                return instance;
            }
        }

        /// <summary>
        /// Gets a value indicating whether the settings have been read.
        /// </summary>
        internal bool Initialized { get; private set; }

        /// <summary>
        /// Gets the rewards settings, or null when the resources have none.
        /// </summary>
        internal RewardsSettings RewardsSettings { get; private set; }

        /// <summary>
        /// Gets the SeaPort logging settings, or null when the resources have none.
        /// </summary>
        internal SeaPortLoggingSettings SeaPortLoggingSettings { get; private set; }

        /// <summary>
        /// Gets the Atlas ping settings, or null when the resources have none.
        /// </summary>
        internal AtlasPingSettings AtlasPingSettings { get; private set; }

        /// <summary>
        /// Reads the settings from the resources.
        /// </summary>
        /// <param name="resourceMgr">the loaded resources</param>
        internal void Initialize(ResourceMgr resourceMgr)
        {
            XElement settings = resourceMgr.PrimaryXml.Root.Element("Settings");
            XElement rewards = settings.Element("Rewards");
            XElement seaPort = settings.Element("SeaPortLogging");
            XElement atlas = settings.Element("AtlasPing");
            this.RewardsSettings = rewards == null ? null : new RewardsSettings { EnableBingRewardsClient = (bool)rewards.Attribute("EnableBingRewardsClient") };
            this.SeaPortLoggingSettings = seaPort == null ? null : new SeaPortLoggingSettings
            {
                ToolbarStatusLinkId = (int)seaPort.Attribute("ToolbarStatusLinkId"),
                DailyReportInterval = (int)seaPort.Attribute("DailyReportInterval"),
                DefaultEventId = (int)seaPort.Attribute("DefaultEventId")
            };
            this.AtlasPingSettings = atlas == null ? null : new AtlasPingSettings
            {
                IsEnabled = (bool)atlas.Attribute("IsEnabled"),
                DailyReportInterval = (int)atlas.Attribute("DailyReportInterval"),
                AtlasPingUrl = (string)atlas.Attribute("AtlasPingUrl")
            };
            this.Initialized = true;
        }
    }

    /// <summary>
    /// Settings of the rewards client.
    /// </summary>
    internal class RewardsSettings
    {
        /// <summary>
        /// Gets or sets a value indicating whether the rewards client is started.
        /// </summary>
        internal bool EnableBingRewardsClient { get; set; }
    }

    /// <summary>
    /// Settings of the SeaPort telemetry.
    /// </summary>
    internal class SeaPortLoggingSettings
    {
        /// <summary>
        /// Gets or sets the link id of the toolbar status events.
        /// </summary>
        internal int ToolbarStatusLinkId { get; set; }

        /// <summary>
        /// Gets or sets the hours between two daily pings.
        /// </summary>
        internal int DailyReportInterval { get; set; }

        /// <summary>
        /// Gets or sets the event id of the daily ping.
        /// </summary>
        internal int DefaultEventId { get; set; }
    }

    /// <summary>
    /// Settings of the Atlas ping.
    /// </summary>
    internal class AtlasPingSettings
    {
        /// <summary>
        /// Gets or sets a value indicating whether the Atlas ping is sent.
        /// </summary>
        internal bool IsEnabled { get; set; }

        /// <summary>
        /// Gets or sets the hours between two Atlas pings.
        /// </summary>
        internal int DailyReportInterval { get; set; }

        /// <summary>
        /// Gets or sets the URL of the Atlas ping.
        /// </summary>
        internal string AtlasPingUrl { get; set; }
    }
}
