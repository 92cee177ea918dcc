using System;
using System.IO;

namespace Obridor.Tests
{
    /// <summary>
    /// The shipped settings (config/Settings.xml, named by each test project's App.config) hold paths
    /// relative to the repository root, where the programs are started: tests run from there too.
    /// </summary>
    public static class RepoRoot
    {
        public static readonly string Path = Find();

        private static string Find()
        {
            var dir = new DirectoryInfo(AppDomain.CurrentDomain.BaseDirectory);
            while (dir != null && !File.Exists(System.IO.Path.Combine(dir.FullName, "Obridor.sln")))
                dir = dir.Parent;
            return dir.FullName;
        }

        /// <summary>Moves the working folder to the repository root; call before App is first used.</summary>
        public static void Enter() { Environment.CurrentDirectory = Path; }

        public const string ConnectionString = "Provider=PostgreSQL OLE DB Provider;Data Source=localhost;location=obridor;User ID=obridor;password=obridor;Extended Properties=5432";
    }
}
