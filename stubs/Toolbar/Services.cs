// Stand-in of the toolbar host's platform services (Microsoft.Msn.PlatformExtension): storage, system
// information and the resource manager.
namespace Microsoft.Msn.PlatformExtension
{
    using System;
    using System.Collections.Generic;
    using System.Globalization;
    using System.IO;
    using System.Reflection;
    using System.Text.Json;
    using System.Xml.Linq;

    public class PlatformStorageFile
    {
        public PlatformStorageFile(Guid componentId)
        {
            this.FilePath = System.IO.Path.Combine(Folder, componentId.ToString("N") + ".storage.json");
        }

        // The folder that the host keeps the components' storage and the telemetry log in.
        public static string Folder { get; set; } = System.IO.Path.GetTempPath();

        public string FilePath { get; }
    }

    public class Storage : IDisposable
    {
        private readonly PlatformStorageFile file;
        private readonly Dictionary<string, string> values;

        public Storage(PlatformStorageFile file)
        {
            this.file = file;
            this.values = File.Exists(file.FilePath)
                ? JsonSerializer.Deserialize<Dictionary<string, string>>(File.ReadAllText(file.FilePath))
                : new Dictionary<string, string>();
        }

        public bool GetBooleanValue(string path, string key, bool defaultValue) =>
            this.values.TryGetValue(path + "\\" + key, out string value) ? bool.Parse(value) : defaultValue;

        public void SetBooleanValue(string path, string key, bool value) => this.Set(path, key, value.ToString());

        public DateTime GetDateTimeValue(string path, string key, DateTime defaultValue) =>
            this.values.TryGetValue(path + "\\" + key, out string value) ? DateTime.Parse(value, CultureInfo.InvariantCulture, DateTimeStyles.RoundtripKind) : defaultValue;

        public void SetDateTimeValue(string path, string key, DateTime value) => this.Set(path, key, value.ToString("o", CultureInfo.InvariantCulture));

        public void Dispose()
        {
        }

        private void Set(string path, string key, string value)
        {
            this.values[path + "\\" + key] = value;
            File.WriteAllText(this.file.FilePath, JsonSerializer.Serialize(this.values));
        }
    }

    public class SystemInformation : IDisposable
    {
        public SystemInformation(Guid componentId)
        {
        }

        // What the host sets.
        public static string HostBrand { get; set; }

        public static string HostDistributor { get; set; }

        public string Locale => CultureInfo.CurrentCulture.Name;

        public string Brand => HostBrand;

        public string Distributor => HostDistributor;

        public void Dispose()
        {
        }
    }

    public class ResourceMgr : IDisposable
    {
        private readonly string resourcePath;
        private readonly string resourceAssemblyName;
        private readonly string primaryXmlFileName;
        private readonly ResourcesLoadedDelegate resourcesLoaded;

        public ResourceMgr(string eventNamespace, Storage storage, string resourcePath, string resourceAssemblyName, string panelName, string primaryXmlFileName, ResourcesLoadedDelegate resourcesLoaded)
        {
            this.resourcePath = resourcePath;
            this.resourceAssemblyName = resourceAssemblyName;
            this.primaryXmlFileName = primaryXmlFileName;
            this.resourcesLoaded = resourcesLoaded;
        }

        public XDocument PrimaryXml { get; private set; }

        public void Load(string locale, string brand, string distributor)
        {
            using (Stream stream = Assembly.Load(this.resourceAssemblyName).GetManifestResourceStream(this.resourcePath + "/" + this.primaryXmlFileName))
            {
                this.PrimaryXml = XDocument.Load(stream);
            }

            this.resourcesLoaded();
        }

        public void Dispose() => this.PrimaryXml = null;
    }
}
