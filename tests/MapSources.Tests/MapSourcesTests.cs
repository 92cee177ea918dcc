/*
 * Checks how the shipped map sources are filtered, refused and edited for each user. The static
 * constructor moves to the repository root and starts a security server on the port of the
 * configured web service URL; AuthenticatedUser role lookups then go through that port. The tests
 * compare map source names in order, role use, rule settings, language strings and saved XML. The
 * tests that save work on temporary copies, so the shipped config files are not rewritten.
 */
using System;
using System.IO;
using System.Linq;
using System.Xml;
using Obridor.MyAlerts.LanguageAccess;
using Obridor.MyAlerts.NotifyRule;
using Obridor.Shared.Config;
using Obridor.Shared.MapSource;
using Obridor.Tests;
using Xunit;

namespace MapSources.Tests
{
    /// <summary>
    /// The shipped map sources (config/mapsources/): Basic has no roles, Planning needs the role
    /// Planner and its layers hold Planner and Highways. The users' roles come from the Security
    /// service stand-in's role map (alice: Planner, bob: Highways, admin: iShareAdmin).
    /// </summary>
    public class MapSourcesTests
    {
        /// <summary>
        /// Runs once, before the first test. The security server must be listening before any
        /// AuthenticatedUser below is built.
        /// </summary>
        static MapSourcesTests()
        {
            RepoRoot.Enter();
            // The port is parsed from App.Config's web service URL, so the server listens where
            // the code under test connects.
            new SecurityService.SecurityServer("stubs/SecurityService/roles.xml", new Uri(App.Config.WebService.URL).Port);
        }

        /// <summary>
        /// Lists MapName values in enumeration order, so the assertions check order as well as
        /// membership.
        /// </summary>
        private static string[] Names(MapSourcesCollection mapSources)
        {
            return mapSources.Cast<MapSourceDefinition>().Select(ms => ms.MapName).ToArray();
        }

        [Fact]
        public void MapSourcesAreFilteredByTheUsersRoles()
        {
            // An empty user name has no roles, so only Basic, the map source without roles, is
            // listed.
            Assert.Equal(new[] { "Basic" }, Names(new MapSourcesCollection(new AuthenticatedUser(""))));
            Assert.Equal(new[] { "Basic", "Planning" }, Names(new MapSourcesCollection(new AuthenticatedUser("alice"))));
            // Highways is held only by Planning's layers, not by the map source itself, so it does
            // not make Planning visible.
            Assert.Equal(new[] { "Basic" }, Names(new MapSourcesCollection(new AuthenticatedUser("bob"))));
            // The admin user's role is iShareAdmin, not Planner, yet Planning is listed.
            Assert.Equal(new[] { "Basic", "Planning" }, Names(new MapSourcesCollection(new AuthenticatedUser("admin"))));
        }

        [Fact]
        public void AMapSourceTheUserMayNotSeeRaisesMapSourceSecurityException()
        {
            // A config is refused both for a user without Planner and for a bare name with no
            // user.
            Assert.Throws<MapSourceSecurityException>(() => new MapSourceConfig("Planning", new AuthenticatedUser("bob")));
            Assert.Throws<MapSourceSecurityException>(() => new MapSourceConfig("Planning"));
            // In the "user:name" form the user part is dropped from MapName, which comes out as
            // Planning.
            Assert.Equal("Planning", new MapSourceConfig("alice:Planning").MapName);
            Assert.False(new MapSourceConfig(App.Config.WebService.ConfigRootFile).HasRoles());
        }

        [Fact]
        public void RoleIsInUseLooksAtMapSourceAndLayerRolesAndRemoveRoleTakesItOut()
        {
            // Built for admin so that Planning and its map source and layer roles are loaded.
            MapSourcesCollection mapSources = new MapSourcesCollection(new AuthenticatedUser("admin"));
            Assert.True(mapSources.RoleIsInUse("Planner"));
            Assert.True(mapSources.RoleIsInUse("Highways"));
            Assert.False(mapSources.RoleIsInUse("Editor"));

            // Index 1 is Highways, as the saved order Planner, Highways, Editor in the save test
            // shows. After removal, Highways no longer counts as in use, although a Planning layer
            // held it.
            mapSources.RemoveRole(1);
            Assert.False(mapSources.RoleIsInUse("Highways"));
            Assert.True(mapSources.RoleIsInUse("Planner"));
        }

        [Fact]
        public void AddedRoleAndMapSourceAreSavedAndLoadBack()
        {
            // The root map source file is copied to a temp file, so Save rewrites only the copy.
            string copy = Path.GetTempFileName();
            File.Copy(App.Config.GetRootMapSourcePath(), copy, true);
            MapSourcesCollection mapSources = new MapSourcesCollection(copy);
            // Admin loads Planning as well. The reload with an empty user hides it again, so
            // getting Basic, Roads back shows the new Roads source has no roles.
            mapSources.LoadMapSourcesCollection("admin");
            mapSources.InsertNewRole(new RoleDefinition { Name = "Editor", Group = "editors" });
            mapSources.InsertNewMapSource(new MapSourceDefinition { MapName = "Roads", DisplayName = "Roads" });
            mapSources.Save();

            MapSourcesCollection reloaded = new MapSourcesCollection(copy);
            reloaded.LoadMapSourcesCollection("");
            Assert.Equal(new[] { "Basic", "Roads" }, Names(reloaded));
            Assert.Equal(new[] { "Planner", "Highways", "Editor" }, reloaded.Roles.Cast<RoleDefinition>().Select(r => r.Name).ToArray());
            XmlDocument saved = new XmlDocument();
            saved.Load(copy);
            // Languages is not edited here, so this checks that Save keeps untouched sections of
            // the file.
            Assert.Equal("Cymraeg", saved.SelectSingleNode("/MapSpur/Languages/Language/DisplayName").InnerText);
            File.Delete(copy);
        }

        [Fact]
        public void NotifyRuleAndSpatialToleranceAreReadFromTheMapSource()
        {
            MapSourceConfig planning = new MapSourceConfig("Planning", new AuthenticatedUser("alice"));
            // Selects the layer by its Name child. The same path feeds both the rule lookup and
            // the tolerance lookup.
            string xpath = "/MapSource/LayerGroups/LayerGroup/Layer[Name=\"Planning Applications\"]";
            HierarchyRulesCollection rules = new HierarchyRulesCollection();

            BaseRuleDefinition rule = rules.GetRuleViaXPath(xpath, ref planning).BaseRule;
            // One tuple checks the rule name, the four change flags and the tolerance of 2.0
            // together.
            Assert.Equal(("IncludeUpdate", true, false, true, true, 2.0),
                (rule.sName, rule.bCheckChildAdd, rule.bCheckChildRemove, rule.bCheckChildNumber, rule.bCheckTextChange, rule.iTolerance));
            Assert.Equal(2.0, rules.GetSpatialTolerance(xpath, ref planning));
            // A layer name with no rule gives null, not a default rule.
            Assert.Null(rules.GetRuleViaXPath("/MapSource/LayerGroups/LayerGroup/Layer[Name=\"None\"]", ref planning));

            // rules read from a rules file are saved with it
            var ruleFile = new XmlDocument();
            ruleFile.LoadXml("<Rules><Rule type=\"default\">FindAddress/Layer[Name=\"Addresses\"]</Rule></Rules>");
            // Builds rules from a rules-file root. The saved copy's root markup must match the
            // input exactly.
            rules.generateAllNodes(ruleFile.DocumentElement);
            string copy = Path.GetTempFileName();
            Assert.True(rules.SaveAs(copy));
            var saved = new XmlDocument();
            saved.Load(copy);
            Assert.Equal(ruleFile.DocumentElement.OuterXml, saved.DocumentElement.OuterXml);
            File.Delete(copy);
        }

        [Fact]
        public void LanguageSettingComesFromTheWorkspacesLanguage()
        {
            LanguageSettings languages = new LanguageSettings();
            // The same key is returned with HTML entities escaped here and decoded by the
            // HTMLDecoded variant.
            Assert.Equal("&lt;b&gt;Croeso&lt;/b&gt; i'r map", languages.GetLanguageSetting("welsh", "welcome"));
            Assert.Equal("<b>Croeso</b> i'r map", languages.GetLanguageSettingHTMLDecoded("welsh", "welcome"));
            // With an empty language name, the search key gives the plain text Search.
            Assert.Equal("Search", languages.GetLanguageSetting("", "search"));
        }
    }
}
