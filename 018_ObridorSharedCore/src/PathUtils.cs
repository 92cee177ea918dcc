using System;
using System.IO;

namespace Obridor.Shared.Core
{
    public class PathUtils
    {

        /// <summary>
        /// basePath must be non-empty, because its last character is read. The match is
        /// case-insensitive; when basePath is not found, fullpath comes back unchanged. Example:
        /// base "C:\data", full "C:\data\maps\a.map" gives "maps/a.map".
        /// </summary>
        public static string GetRelativePath(string basePath, string fullpath)
        {
            if (fullpath.ToUpper().IndexOf(basePath.ToUpper()) != -1)
            {
                string relativePath = string.Empty;

                // Without a trailing separator on basePath, one extra character is skipped so the
                // result does not start with a separator.
                if ((basePath[basePath.Length - 1] == '/') || (basePath[basePath.Length - 1] == '\\'))
                {
                    relativePath = fullpath.Substring((fullpath.ToUpper().IndexOf(basePath.ToUpper()) + basePath.Length));
                }
                else
                {
                    relativePath = fullpath.Substring((fullpath.ToUpper().IndexOf(basePath.ToUpper()) + basePath.Length + 1));
                }

                relativePath = relativePath.Replace("\\", "/");

                return relativePath;
            }

            return fullpath;

        }

        /// <summary>
        /// Works like GetRelativePath, then drops a ".xml" extension and a leading "config/".
        /// Example: base "C:\app", full "C:\app\config\site\main.XML" gives "site/main".
        /// </summary>
        public static string GetConfigPath(string basePath, string fullPath)
        {
            if (fullPath.ToUpper().IndexOf(basePath.ToUpper()) != -1)
            {
                string configPath = string.Empty;

                if ((basePath[basePath.Length - 1] == '/') || (basePath[basePath.Length - 1] == '\\'))
                {
                    configPath = fullPath.Substring((fullPath.ToLower().IndexOf(basePath.ToLower()) + basePath.Length));
                }
                else
                {
                    configPath = fullPath.Substring((fullPath.ToLower().IndexOf(basePath.ToLower()) + basePath.Length + 1));
                }

                configPath = configPath.Replace("\\", "/");
                // The relative part must be at least 4 characters long, or Substring throws.
                if (configPath.ToUpper().Substring(configPath.Length - 4) == ".XML")
                {
                    configPath = configPath.Substring(0, configPath.Length - 4);
                }

                // Only the lower-case prefix is stripped. 7 is the length of "config/".
                if (configPath.StartsWith("config/"))
                {
                    configPath = configPath.Substring(7);
                }

                return configPath;
            }

            return fullPath;
        }

        /// <summary>
        /// Uses the current path and the filename of path to create a mapsource name
        /// This name should be unqiue enough to use for a MapSource name
        /// </summary>
        public static string GetMapsourceNameFromPath(string path)
        {
            // Example: "C:\maps\roads\main.map" gives "roads/main". A file directly in a drive
            // root gives an empty folder part, such as "/main".
            string filename = Path.GetFileNameWithoutExtension(path);
            string[] pathSplit = Path.GetDirectoryName(path).Split('\\');

            return String.Format("{0}/{1}", pathSplit[pathSplit.Length - 1], filename);
        }

        /// <summary>
        /// Merges a path and relative path
        /// </summary>
        /// <param name="absolutePath">The base path</param>
        /// <param name="relativePath">The relative path</param>
        /// <returns>A new merged path</returns>
        public static string MergePaths(string absolutePath, string relativePath)
        {
            // This could receive an absolute path instead of a relative one.
            // In that case, the URI's LocalPath property would return the RHS'
            var baseUri = new Uri(absolutePath, UriKind.Absolute);
            // URI resolution replaces the last segment of a base without a trailing separator. So
            // base "C:\data\maps" with "a.map" gives "C:\data\a.map".
            var newUri = new Uri(baseUri, relativePath);

            // Final result
            return newUri.LocalPath;
        }

    }
}
