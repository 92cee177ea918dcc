// Example: the map source callers' part (Studio Roles and Map Source modules, MyAlerts). Run from the
// repository root:
//   mono examples/MapSourcesExample/bin/Debug/net48/MapSourcesExample.exe
// Loads the map sources (config/mapsources/, root file WebService/ConfigRootFile) as an anonymous user
// and as users with roles, asked of the Security service at WebService/URL (config/paths.xml); this
// example starts that service's stand-in (stubs/SecurityService, role map roles.xml) there. Then adds a
// role and a map source to a copy of the root file and saves it, reads a MyAlerts notify rule (012) and a
// language setting (011).
using System;
using System.IO;
using System.Xml;
using Obridor.MyAlerts.LanguageAccess;
using Obridor.MyAlerts.NotifyRule;
using Obridor.Shared.Config;
using Obridor.Shared.MapSource;

namespace MapSourcesExample
{
    public static class Program
    {
        public static void Main(string[] args)
        {
            using (new SecurityService.SecurityServer("stubs/SecurityService/roles.xml", new Uri(App.Config.WebService.URL).Port))
            {
                foreach (string user in new[] { "", "alice", "bob" })
                {
                    MapSourcesCollection mapSources = new MapSourcesCollection(new AuthenticatedUser(user));
                    Console.Write("Map sources for {0}:", user == "" ? "anonymous" : user);
                    foreach (MapSourceDefinition ms in mapSources)
                        Console.Write(" {0} ({1})", ms.MapName, ms.DisplayName);
                    Console.WriteLine();
                }

                // Roles and map sources are added to a copy, so the shipped root file stays as it is.
                string copy = Path.Combine(Path.GetTempPath(), "MapSourcesExample.xml");
                File.Copy(App.Config.GetRootMapSourcePath(), copy, true);
                MapSourcesCollection admin = new MapSourcesCollection(copy);
                admin.LoadMapSourcesCollection("admin");
                Console.WriteLine("RoleIsInUse(Highways): {0}, RoleIsInUse(Editor): {1}", admin.RoleIsInUse("Highways"), admin.RoleIsInUse("Editor"));
                admin.InsertNewRole(new RoleDefinition { Name = "Editor", Group = "editors" });
                admin.InsertNewMapSource(new MapSourceDefinition { MapName = "Roads", DisplayName = "Roads and streets" });
                admin.Save();
                XmlDocument saved = new XmlDocument();
                saved.Load(copy);
                Console.WriteLine("Saved {0}:", copy);
                Console.WriteLine("  Roles: {0}", saved.SelectSingleNode("/MapSpur/Roles").OuterXml);
                Console.WriteLine("  Last MapSource: {0}", saved.SelectSingleNode("/MapSpur/MapSources/MapSource[last()]").OuterXml);

                MapSourceConfig planning = new MapSourceConfig("Planning", new AuthenticatedUser("alice"));
                string xpath = "/MapSource/LayerGroups/LayerGroup/Layer[Name=\"Planning Applications\"]";
                HierarchyRulesCollection rules = new HierarchyRulesCollection();
                HierarchyRuleDefinition rule = rules.GetRuleViaXPath(xpath, ref planning);
                Console.WriteLine("Notify rule at {0}: type {1}, child add {2}, child remove {3}, child number {4}, text change {5}, tolerance {6}; spatial tolerance {7}",
                    rule.Xpath, rule.BaseRule.sName, rule.BaseRule.bCheckChildAdd, rule.BaseRule.bCheckChildRemove, rule.BaseRule.bCheckChildNumber,
                    rule.BaseRule.bCheckTextChange, rule.BaseRule.iTolerance, rules.GetSpatialTolerance(xpath, ref planning));

                LanguageSettings languages = new LanguageSettings();
                Console.WriteLine("Language setting welsh/welcome: {0}", languages.GetLanguageSetting("welsh", "welcome"));
                Console.WriteLine("HTML-decoded: {0}", languages.GetLanguageSettingHTMLDecoded("welsh", "welcome"));
                Console.WriteLine("Default language filterNote: {0}", languages.GetLanguageSetting("", "filterNote"));

                try
                {
                    new MapSourceConfig("Planning", new AuthenticatedUser("bob"));
                }
                catch (MapSourceSecurityException ex)
                {
                    Console.WriteLine("MapSourceSecurityException: {0}", ex.Message);
                }
            }
        }
    }
}
