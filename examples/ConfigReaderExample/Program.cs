// Example: reads the metadata service through ConfigReader as its web callers do, printing the
// JSON the web client would get. Run from the repository root:
//   mono examples/ConfigReaderExample/bin/Debug/net48/ConfigReaderExample.exe [URL|none] [query]
// The metadata service URL comes from config/paths.xml (WebService/MetadataWebServiceURL); a URL
// argument replaces it and "none" clears it.
using System;
using Obridor.Shared.Config;
using Obridor.Shared.ConfigReader;

namespace ConfigReaderExample
{
    public static class Program
    {
        public static void Main(string[] args)
        {
            if (args.Length > 0)
                App.Config.WebService.MetadataWebServiceURL = args[0] == "none" ? "" : args[0];
            string query = args.Length > 1 ? args[1] : "bus";
            // IIS gives the web callers their application pool name (a "ws<name>" pool limits the
            // search to that workspace); a console has none.
            if (Environment.GetEnvironmentVariable("APP_POOL_ID") == null)
                Environment.SetEnvironmentVariable("APP_POOL_ID", "DefaultAppPool");

            Console.WriteLine("Metadata service URL: '{0}'", App.Config.WebService.MetadataWebServiceURL);
            Console.WriteLine("CreateInstance(): {0}", ConfigReader.SerializeObject(ConfigReader.CreateInstance()));
            if (string.IsNullOrEmpty(App.Config.WebService.MetadataWebServiceURL))
                return;

            ConfigReader.PopulateStaticData();
            Console.WriteLine("Search(\"{0}\"): {1}", query, ConfigReader.SerializeObject(ConfigReader.Search(query)));
            Console.WriteLine("SearchLocalMetadata(\"{0}\"): {1}", query, ConfigReader.SerializeObject(ConfigReader.SearchLocalMetadata(query)));
            foreach (MapSource mapSource in ConfigReader.MapSources)
                Console.WriteLine("GetLayersForMapSource({0}) [{1}]: {2}", mapSource.Id, mapSource.Name,
                    ConfigReader.SerializeObject(ConfigReader.GetLayersForMapSource(mapSource.Id)));
        }
    }
}
