using System;

// Manually maintained.
//
// PrereleaseId should be an empty string for a release version.

namespace Obridor.Shared.Version {
    public static class Version {
        public static
        int Major { get{ return Numbers[0]; } }

        public static
        int Minor { get{ return Numbers[1]; } }

        public static
        int Patch { get{ return Numbers[2]; } }

        public static
        string Full { get{
            string version=string.Join(".",Array.ConvertAll(Numbers,Convert.ToString));
            if (IsRelease) return version;
            // A prerelease id is appended after a hyphen, e.g. "6.0.7-beta".
            return version+"-"+PrereleaseId;
        } }

        public static
        bool IsRelease { get { return string.IsNullOrEmpty(PrereleaseId); } }

        public static
        string Product { get{
            string type = IsRelease ? "release" : "development";
            // Gives e.g. "6.0.7 (release)" or "6.0.7-beta (development)".
            return string.Format("{0} ({1})",Full,type);
        } }

        private static string GetFileVersions(bool bWeb)
        {
            string s;
            string vers = Product;
            var FileInfoList = new System.Collections.Generic.List<string>();
            // Copies the assembly array into a list before the loop runs.
            foreach (var assembly in new System.Collections.Generic.List<System.Reflection.Assembly>(AppDomain.CurrentDomain.GetAssemblies())) {
                // A failure on one assembly is logged and the loop moves on to the rest.
                try {
                    // Dynamic or in-memory assemblies have no file on disk, so they are skipped
                    // rather than passed to GetVersionInfo.
                    if (System.IO.File.Exists(assembly.Location)) {
                        var FileInfo = System.Diagnostics.FileVersionInfo.GetVersionInfo(assembly.Location);
                        // Only modules whose company name starts with "obridor", in any case, are
                        // listed; a missing or empty company name skips the module.
                        if (string.IsNullOrEmpty(FileInfo.CompanyName) || (FileInfo.CompanyName.StartsWith("obridor", StringComparison.OrdinalIgnoreCase) == false))
                            continue;

                        var m = System.IO.Path.GetFileNameWithoutExtension(FileInfo.FileName);
                        var v = FileInfo.ProductVersion.ToString();
                        if (bWeb)
                            FileInfoList.Add("<tr><td>" + m + "</td><td>" + v + "</td></tr>");
                        else       // String format
                            FileInfoList.Add(m + ": " + v);
                    }
                } catch (Exception E) {
                    Console.WriteLine("Unable to load DLL");
                    logger.Error(E);
                }
            }
            if (bWeb) {
                // The product version is the first table row, ahead of one row per module.
                s = "<tr><td><strong>Product Version:</strong></td><td>" + vers + "</td></tr>" + string.Join("", FileInfoList.ToArray());
                return "<h1>The following Obridor modules are loaded:</h1><table>" + s + "</table>";
            }
            else {
                s = "Product Version: " + vers;
                // Lines are split by a bare carriage return, with a blank line before and after
                // the product version.
                return "The following Obridor modules are loaded:-\r\r" + s + "\r\r" + string.Join("\r", FileInfoList.ToArray());
            }
        }

        static private readonly log4net.ILog logger = log4net.LogManager.GetLogger("Obridor.Shared.Version");

        /// <summary>
        /// Returns a string containing the product version and the file version numbers of currently loaded
        /// files whose company name starts with "Obridor".
        /// Lines are separated by carriage returns.
        /// </summary>
        public static string FileVersions => GetFileVersions(false);

        /// <summary>
        /// Used to serve up the file versions to a web page. They are formatted as an HTML table under a heading.
        /// </summary>
        public static string WebFileVersions => GetFileVersions(true);

        /// <summary>
        /// Read by Major, Minor and Patch at indices 0 to 2, so keep at least three entries; Full
        /// joins every entry with dots, so { 6, 0, 7 } gives "6.0.7".
        /// </summary>
        public static readonly int[] Numbers = new int[]{ 6, 0, 7 };
        public static readonly string PrereleaseId = "";
    }
}
