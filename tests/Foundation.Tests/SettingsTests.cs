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
        }
    }
}
