using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using MetadataService;
using Obridor.Shared.Config;
using Obridor.Shared.ConfigReader;
using SecurityService;
using Xunit;

namespace Obridor.Tests
{
    /// <summary>
    /// Starts the metadata service stand-in on a free localhost port over a copy of its shipped
    /// records (dated in the past, so a test can make them newer), points the settings at it and
    /// loads the static data once.
    /// </summary>
    public class MetadataServiceFixture : IDisposable
    {
        public readonly string Records = Path.Combine(Path.GetTempPath(), "configreader-" + Guid.NewGuid().ToString("N"));
        public readonly MetadataServer Server;

        public MetadataServiceFixture()
        {
            RepoRoot.Enter();
            string shipped = Path.Combine("stubs", "MetadataService", "records");
            foreach (string file in Directory.GetFiles(shipped, "*.json", SearchOption.AllDirectories))
            {
                // Cutting shipped.Length + 1 characters drops the shipped folder and its
                // separator, so stubs/MetadataService/records/layer/1.json lands at
                // Records/layer/1.json.
                string target = Path.Combine(Records, file.Substring(shipped.Length + 1));
                Directory.CreateDirectory(Path.GetDirectoryName(target));
                File.Copy(file, target);
                // Every copy is dated five minutes back, so a test can later move one file's write
                // time into the future and the reader will see it as newer than what it loaded.
                File.SetLastWriteTimeUtc(target, DateTime.UtcNow.AddMinutes(-5));
            }
            // Port 0 lets the server take any free port, so the settings below are read back from
            // BaseUrl rather than fixed.
            Server = new MetadataServer(Records, 0);
            App.Config.WebService.MetadataWebServiceURL = Server.BaseUrl;
            App.Config.WebService.WebStudioURL = Server.BaseUrl;
            // Tests that switch the pool id restore this value, because the fixture is shared by
            // the whole class.
            Environment.SetEnvironmentVariable("APP_POOL_ID", "DefaultAppPool");
            // This runs after the URLs and APP_POOL_ID are set because it reads them, and every
            // test in the class relies on the cache it fills.
            ConfigReader.PopulateStaticData();
        }

        public void Dispose()
        {
            Server.Dispose();
            Directory.Delete(Records, true);
        }
    }

    public class ConfigReaderTests : IClassFixture<MetadataServiceFixture>
    {
        private readonly MetadataServiceFixture service;

        public ConfigReaderTests(MetadataServiceFixture service)
        {
            this.service = service;
        }

        private static string FoundLayers(string query)
        {
            return string.Join(",", ConfigReader.Search(query).SelectMany(m => m.Layers).Select(l => l.Name));
        }

        [Fact]
        public void CreateInstance_ReadsTheServiceElseGivesTheEmptyInstance()
        {
            Instance instance = ConfigReader.CreateInstance();
            Assert.Equal("Obridor demonstration site", instance.Location);
            Assert.Equal(service.Server.BaseUrl + "csw/1", instance.CSWServiceUri);
            Assert.Equal(2, instance.MapSourceUris.Count);
            Assert.Equal("", ConfigReader.CreateInstance(99).Location);
            // With no service URL every field comes back empty; the URL is restored in finally
            // because the other tests share it.
            App.Config.WebService.MetadataWebServiceURL = "";
            try
            {
                Assert.Equal("{\"Location\":\"\",\"MetadataDigestUri\":\"\",\"CSWServiceUri\":\"\",\"MapSourceDigestUri\":\"\",\"WorkspaceDigestUri\":\"\",\"LayerDigestUri\":\"\",\"MapSourceUris\":[],\"WorkspaceUris\":[]}",
                    ConfigReader.SerializeObject(ConfigReader.CreateInstance()));
            }
            finally
            {
                App.Config.WebService.MetadataWebServiceURL = service.Server.BaseUrl;
            }
        }

        [Fact]
        public void PopulateStaticData_CachesTheServiceRecordsAndTheirLinks()
        {
            Assert.Equal(new[] { "Planning", "Transport" }, ConfigReader.MapSources.Select(m => m.Name));
            Assert.Equal(new[] { "Planning" }, ConfigReader.Workspaces.Single().MapSources.Select(m => m.Name));
            Assert.Equal(new[] { "bus_stops", "cycle_routes" }, ConfigReader.GetLayersForMapSource(service.Server.BaseUrl + "mapsource/2").Select(l => l.Name));
            Assert.Equal("listed_buildings", ConfigReader.GetLayerByName(ConfigReader.MapSources.First(), "listed_buildings").Name);
            Assert.Equal(new[] { "Bus stops", "Conservation areas" }, ConfigReader.Metadata.Select(m => m.Title));
            Assert.Equal(new[] { "heritage", "planning" }, ConfigReader.Metadata.Last().Subjects);
        }

        [Fact]
        public void Search_FindsLayersByNameAndThroughCatalogueMetadata()
        {
            Assert.Equal("bus_stops", FoundLayers("bus"));
            Assert.Equal("conservation_areas", FoundLayers("heritage"));
            Assert.Equal("", FoundLayers("nothingholdsthis"));
            Assert.Contains("\"Name\":\"Transport\",\"DisplayName\":\"Roads and Transport\"", ConfigReader.SerializeObject(ConfigReader.Search("bus")));
        }

        [Fact]
        public void Search_InAWorkspaceLooksOnlyAtItsMapSources()
        {
            Environment.SetEnvironmentVariable("APP_POOL_ID", "wsplanning");
            try
            {
                // In the wsplanning pool only the Planning map source is searched, so bus_stops
                // under Transport is not found.
                Assert.Equal("", FoundLayers("bus"));
                Assert.Equal("conservation_areas", FoundLayers("heritage"));
            }
            finally
            {
                Environment.SetEnvironmentVariable("APP_POOL_ID", "DefaultAppPool");
            }
        }

        [Fact]
        public void SearchLocalMetadata_SearchesOnlyTheMapSourcesTheUserMaySee()
        {
            Func<string, string> found = query => string.Join(",", ConfigReader.SearchLocalMetadata(query).Cast<SearchMapSource>()
                .Select(m => m.Name + "/" + string.Join("+", m.Layers.Select(l => l.Name))));
            Assert.Equal("Basic/streets", found("street"));
            Assert.Equal("", found("conservation"));

            // A loopback listener on port 0 is started and stopped only to learn a free port,
            // because SecurityServer is given a fixed one.
            var probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            int port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            using (var security = new SecurityServer(Path.Combine("stubs", "SecurityService", "roles.xml"), port))
            {
                App.Config.WebService.URL = security.BaseUrl;
                // The prefix is reset in finally so the other tests keep the empty prefix.
                MapSourceSecurity.MapSourcePrefix = "alice:";
                try
                {
                    Assert.Equal("Planning/conservation_areas", found("conservation"));
                }
                finally
                {
                    MapSourceSecurity.MapSourcePrefix = "";
                }
            }
        }

        [Fact]
        public void CheckIfNeedToRefreshData_RefreshesOnlyWhenTheServiceChanged()
        {
            // Auto refresh is enabled only inside this test and switched off in finally.
            App.Config.Web.AutoRefresh = true;
            try
            {
                ConfigReader.PopulateStaticData();
                ConfigReader.CheckIfNeedToRefreshData(false);
                // A refresh stamps its own name into LastUpdatedBy, so still seeing this test's
                // name proves that nothing was reloaded while the records were unchanged.
                Assert.Equal(nameof(CheckIfNeedToRefreshData_RefreshesOnlyWhenTheServiceChanged), ConfigReader.LastUpdatedBy);
                // One minute ahead is later than anything loaded, since the fixture dated all
                // records five minutes back; this is the change the check has to notice.
                File.SetLastWriteTimeUtc(Path.Combine(service.Records, "layer", "1.json"), DateTime.UtcNow.AddMinutes(1));
                ConfigReader.CheckIfNeedToRefreshData(false);
                Assert.Equal("CheckIfNeedToRefreshData", ConfigReader.LastUpdatedBy);
            }
            finally
            {
                App.Config.Web.AutoRefresh = false;
            }
        }

        [Fact]
        public void PopulateStaticData_FetchesEachMapSourceAgain()
        {
            string record = Path.Combine(service.Records, "mapsource", "1.json");
            string saved = File.ReadAllText(record);
            try
            {
                File.WriteAllText(record, saved.Replace("Planning and Building Control", "Planning Services"));
                ConfigReader.PopulateStaticData();
                Assert.Equal("Planning Services", ConfigReader.MapSources.First().DisplayName);
            }
            finally
            {
                File.WriteAllText(record, saved);
                // The shipped display name is reloaded so later tests see the original records.
                ConfigReader.PopulateStaticData();
            }
        }

        [Fact]
        public void SettingsChanged_RefreshesOnlyForAnotherCatalogue()
        {
            try
            {
                ConfigReader.PopulateStaticData();
                // Setting the catalogue already in use must not count as a change.
                App.Config.CatalogueService.URI.Value = ConfigReader.CSWService.ServiceUri;
                ConfigReader.SettingsChanged();
                Assert.Equal(nameof(SettingsChanged_RefreshesOnlyForAnotherCatalogue), ConfigReader.LastUpdatedBy);
                App.Config.CatalogueService.URI.Value = "http://localhost/another-catalogue";
                ConfigReader.SettingsChanged();
                Assert.Equal("SettingsChanged", ConfigReader.LastUpdatedBy);
            }
            finally
            {
                App.Config.CatalogueService.URI.Value = "";
            }
        }
    }
}
