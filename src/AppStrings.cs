namespace Microsoft.Msn.Toolbar.Search
{
    using System.Collections.Generic;
    using System.Linq;
    using System.Xml.Linq;
    using Microsoft.Msn.PlatformExtension;

    /// <summary>
    /// Strings and data of the search app.
    /// </summary>
    internal class AppStrings
    {
        /// <summary>
        /// Event namespace of the search app.
        /// </summary>
        internal const string EventNameSpace = "SearchAppEventNamespace";

        /// <summary>
        /// Path of the resources in the resource assembly.
        /// </summary>
        internal const string ResourcePath = "Resources";

        /// <summary>
        /// Name of the assembly that holds the resources.
        /// </summary>
        internal const string ResourceAssemblyName = "SearchApp";

        /// <summary>
        /// Name of the primary resource file.
        /// </summary>
        internal const string PrimaryXmlFileName = "SearchApp.xml";

        /// <summary>
        /// Storage key of the time the daily ping is next due.
        /// </summary>
        internal const string DailyPingDoneOnLoad = "DailyPingDoneOnLoad";

        /// <summary>
        /// Storage key of the time the daily Atlas ping is next due.
        /// </summary>
        internal const string DailyAtlasPingDoneOnLoad = "DailyAtlasPingDoneOnLoad";

        /// <summary>
        /// Storage path of the first contact values.
        /// </summary>
        internal const string FirstContactStoragePath = "FirstContact";

        /// <summary>
        /// Storage key of the first contact in progress flag.
        /// </summary>
        internal const string FirstContactInProgress = "FirstContactInProgress";

        /// <summary>
        /// The single instance.
        /// </summary>
        private static AppStrings instance = new AppStrings();

        /// <summary>
        /// Gets the single instance.
        /// </summary>
        internal static AppStrings Instance
        {
            get
            {
                return instance;
            }
        }

        /// <summary>
        /// Gets the search verticals in order, each an id with its caption.
        /// </summary>
        internal List<KeyValuePair<string, string>> Verticals { get; private set; }

        /// <summary>
        /// Loads the verticals from the resources.
        /// </summary>
        /// <param name="resourceMgr">the loaded resources</param>
        /// <param name="systemInfo">information about the host system</param>
        internal void Initialize(ResourceMgr resourceMgr, SystemInformation systemInfo)
        {
            this.Verticals = resourceMgr.PrimaryXml.Root.Element("Verticals").Elements("Vertical")
                .Select(vertical => new KeyValuePair<string, string>((string)vertical.Attribute("Id"), (string)vertical.Attribute("Caption")))
                .ToList();
        }
    }
}
