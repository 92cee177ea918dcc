/*
 * Checks the app settings against the shipped files: the values they load, a save that splits path
 * settings and data settings into two files, a partial Update, encryption with a short salt, and
 * the version listing. The constructor enters the repo root so App's relative file paths resolve.
 * The save test rewrites both files, so it restores them and reloads in finally, leaving later
 * tests with the shipped values.
 */
using System.IO;
using System.Xml;
using Obridor.Shared.Config;
using Xunit;

namespace Obridor.Tests
{
    public class SettingsTests
    {
        public SettingsTests() { RepoRoot.Enter(); }

        [Fact]
        public void AppLoadsTheShippedSettings()
        {
            Assert.Equal(7.6m, App.Config.MapServer.Version);
            Assert.Equal("/usr/bin", App.Config.External.OgrPath);
            Assert.True(Directory.Exists(App.Config.RootPath));
        }

        [Fact]
        public void SaveConfigurationSplitsPathsAndDataAndReloads()
        {
            // Both files' text and the current DSN are captured before anything changes, for the
            // restore and the comparisons.
            string paths = File.ReadAllText(App.PathsFile), data = File.ReadAllText(App.DataFile);
            string dsn = App.Config.MyAlertsService.DSN;
            try
            {
                App.Config.External.PythonPath = "/usr/bin/python3-test";
                App.SaveConfiguration();

                var savedPaths = new XmlDocument(); savedPaths.Load(App.PathsFile);
                var savedData = new XmlDocument(); savedData.Load(App.DataFile);
                // PythonPath is written only to the paths file, and the DSN only to the data file.
                Assert.Equal("/usr/bin/python3-test", savedPaths.SelectSingleNode("/ConfigurationDefinition/External/PythonPath").InnerText);
                Assert.Null(savedData.SelectSingleNode("/ConfigurationDefinition/External/PythonPath"));
                Assert.Null(savedPaths.SelectSingleNode("/ConfigurationDefinition/MyAlertsService/DSN"));
                Assert.Equal(dsn, savedData.SelectSingleNode("/ConfigurationDefinition/MyAlertsService/DSN").InnerText);

                // Reloading reads both files back and merges them into one configuration.
                App.LoadConfiguration();
                Assert.Equal("/usr/bin/python3-test", App.Config.External.PythonPath);
                Assert.Equal(dsn, App.Config.MyAlertsService.DSN);
            }
            finally
            {
                File.WriteAllText(App.PathsFile, paths);
                File.WriteAllText(App.DataFile, data);
                App.LoadConfiguration();
            }
        }

        [Fact]
        public void UpdateTakesOnlyWhatAPartialConfigSets()
        {
            // The target already holds isExternal, the version and LastLoaded. The partial sets
            // only PythonPath, and the assertion checks that nothing it leaves unset overwrites
            // those values.
            var config = new ConfigurationDefinition { isExternal = true };
            config.MapServer.Version = 7.6m;
            config.LastLoaded = new System.DateTime(2026, 1, 2, 3, 4, 5, System.DateTimeKind.Utc);
            var partial = new ConfigurationDefinition();
            partial.External.PythonPath = "/usr/bin/python3";

            config.Update(partial);

            Assert.Equal("/usr/bin/python3", config.External.PythonPath);
            Assert.Equal((true, 7.6m, new System.DateTime(2026, 1, 2, 3, 4, 5, System.DateTimeKind.Utc)), (config.isExternal, config.MapServer.Version, config.LastLoaded));
        }

        [Fact]
        public void EncryptAndDecryptTakeASaltShorterThanEightCharacters()
        {
            // "abc" is a salt shorter than eight characters, and the decrypt with it must return
            // the plain text.
            string secret = Obridor.Shared.Core.StringUtils.Encrypt("map key", "abc");
            Assert.Equal("map key", Obridor.Shared.Core.StringUtils.Decrypt(secret, "abc"));
        }

        [Fact]
        public void FileVersionsListsTheObridorAssemblies()
        {
            // App.Config is accessed first. The listing must then include the config assembly and
            // the product version, and must leave out the xunit assemblies.
            Assert.NotNull(App.Config);
            string versions = Obridor.Shared.Version.Version.FileVersions;
            Assert.Contains("Product Version: 6.0.7 (release)", versions);
            Assert.Contains("Obridor.Shared.Config: 6.0.7", versions);
            Assert.DoesNotContain("xunit", versions);
        }
    }
}
