using System;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using System.Xml;
using Obridor.iShareMaps.Studio;
using Obridor.iShareMaps.Studio.Interfaces;
using Obridor.Languages.Core;
using Obridor.Roles.Editor;
using Obridor.Shared.MapSource;
using Xunit;
using static Obridor.Shared.Config.App;

namespace Obridor.Tests
{
    /// <summary>
    /// The Studio shell with its registered modules, built as Main builds it, over the shipped
    /// settings. Tests that save put the root config back afterwards.
    /// </summary>
    [Collection("Studio")]
    public class StudioTests
    {
        /// <summary>
        /// xUnit builds a new instance for every test, so each test gets its own shell with freshly
        /// registered modules.
        /// </summary>
        private readonly MainForm shell;

        public StudioTests()
        {
            // Entered before the shell is built, so the shell reads the shipped settings and the
            // relative paths used below, such as logs and Temp, resolve from the same place.
            RepoRoot.Enter();
            shell = new MainForm();
        }

        private TreeNode Top(string text)
        {
            // A trailing '*' is stripped, so "Roles*" still matches "Roles". First throws if no
            // top node matches.
            return shell.TheTreeView.Nodes.Cast<TreeNode>().First(n => n.Text.TrimEnd('*') == text);
        }

        private static void KeepRootConfig(Action test)
        {
            // The whole file is read before the test runs and written back in finally, so a failed
            // assertion still restores it. Other files the test creates are not covered.
            string root = Config.GetRootMapSourcePath();
            string saved = File.ReadAllText(root);
            try { test(); }
            finally { File.WriteAllText(root, saved); }
        }

        private static string RootConfig()
        {
            return File.ReadAllText(Config.GetRootMapSourcePath());
        }

        [Fact]
        public void Shell_registers_each_module_and_activates_it_for_its_nodes()
        {
            TreeNode languages = Top("Languages"), roles = Top("Roles");
            Assert.Equal("Obridor.Languages.Studio.StudioMain", languages.Name);
            Assert.Equal("Obridor.Roles.Editor.RolesEditor", roles.Name);
            // The index a module's nodes are tagged with is the top node's index.
            // ActivateAndGetModule and Modules are both keyed by it.
            Assert.Equal(roles.Index, ((StudioTreeNode)roles.Tag).TypeIndex);
            Assert.Contains("Cymraeg", languages.Nodes.Cast<TreeNode>().Select(n => n.Text));

            // Activating with a child node puts that node's path in the status bar. Activating
            // another module hides the form of the one shown before.
            Assert.IsType<Obridor.Languages.Studio.StudioMain>(shell.ActivateAndGetModule(languages.Index, languages.Nodes[0]));
            Assert.Equal("Languages > Cymraeg", shell.TheStatusBar.Text);
            Assert.IsType<RolesEditor>(shell.ActivateAndGetModule(roles.Index, roles));
            Assert.False(((Form)shell.Modules[languages.Index]).Visible);
            Assert.Equal("Roles", shell.TheStatusBar.Text);
        }

        [Fact]
        public void About_opens_from_the_Help_menu_lists_the_versions_and_OK_closes_it()
        {
            string versions = null;
            // PerformClick below blocks while About runs modally. This handler runs from the
            // dialog's own message loop, skips idle ticks that come before the form is visible,
            // then reads the text and closes the form.
            EventHandler ok = (s, e) =>
            {
                var about = Application.OpenForms.OfType<Obridor.iShareMaps.Studio.About.About>().FirstOrDefault(f => f.Visible);
                if (about == null) return;
                versions = about.Controls.OfType<TextBox>().Single().Text;
                ((Button)about.AcceptButton).PerformClick();
            };
            Application.Idle += ok;
            try { shell.Menu.MenuItems.Cast<MenuItem>().Single(m => m.Text == "&Help").MenuItems[0].PerformClick(); }
            finally { Application.Idle -= ok; }
            Assert.Contains("Obridor.Languages.Studio", versions);
        }

        [Fact]
        public void FindNodePath_matches_texts_from_the_top_and_stops_at_the_first_miss()
        {
            TreeNode languages = Top("Languages");
            // A trailing separator adds no empty step. On a miss, only the matched prefix comes
            // back, and the rest of the path is ignored.
            Assert.Equal(new[] { languages, languages.Nodes[0] }, shell.FindNodePath(@"Languages\Cymraeg\"));
            Assert.Equal(new[] { languages }, shell.FindNodePath(@"Languages\Klingon\Cymraeg"));
            // Given a start node, the match begins among its children.
            Assert.Equal(new[] { languages.Nodes[0] }, shell.FindNodePath(languages, "Cymraeg"));
            Assert.Same(languages, shell.FindParentNodeOfType(languages.Nodes[0], StudioTreeNodeType.LanguageDefinition));
        }

        [Fact]
        public void Language_is_added_its_keys_saved_and_removed_in_the_root_config()
        {
            string file = Path.Combine(Path.GetDirectoryName(Config.GetRootMapSourcePath()), "Testish.xml");
            KeepRootConfig(() =>
            {
                LanguageDef def = new LanguageDef();
                Assert.True(def.AddNewlanguage("Testish", file));
                // Adding a name that already exists returns false.
                Assert.False(def.AddNewlanguage("Testish", file));
                shell.SetRootConfigDirty();
                shell.Save();
                Assert.Contains("<DisplayName>Testish</DisplayName>", RootConfig());

                def.langs["Testish"].Values["search"] = "Findish";
                // The name is passed with a '*' on the end. The saved value is read back through a
                // new LanguageInstance over the file, not through def.
                def.savefrmLangLocal("Testish*");
                Assert.Equal("Findish", new LanguageInstance(File.ReadAllText(def.langs.BaseKeysFilename), file, def.langs.XslFilename, "Testish").Get("search"));

                Assert.True(def.DeleteLanguage("Testish"));
                shell.SetRootConfigDirty();
                shell.Save();
                Assert.DoesNotContain("Testish", RootConfig());
            });
            // Runs after the root config is restored, because KeepRootConfig does not remove this
            // file.
            File.Delete(file);
        }

        private FormNode ShowRoles(out RolesEditor editor)
        {
            TreeNode roles = Top("Roles");
            editor = (RolesEditor)shell.ActivateAndGetModule(roles.Index, roles);
            // Takes the first FormNode inside any Panel of the editor.
            return editor.Controls.OfType<Panel>().SelectMany(p => p.Controls.OfType<FormNode>()).First();
        }

        [Fact]
        public void Roles_View_Logs_items_open_their_logs_in_Notepad()
        {
            RolesEditor editor;
            ShowRoles(out editor);
            // a notepad.exe ahead of the stand-in on PATH notes each file it is started with
            string bin = Path.GetFullPath("Temp/notepad"), opened = Path.Combine(bin, "opened");
            Directory.CreateDirectory(bin);
            File.Delete(opened);
            // The script appends its first argument as one line. It needs sh and chmod.
            File.WriteAllText(bin + "/notepad.exe", "#!/bin/sh\necho \"$1\" >> " + opened + "\n");
            System.Diagnostics.Process.Start("chmod", "+x " + bin + "/notepad.exe").WaitForExit();
            string[] logs = { "logs/ConsoleApp.log", "logs/iShareDataSyncConsole.log", "logs/Studio.log" };
            Directory.CreateDirectory("logs");
            // Appending an empty string creates a missing log without truncating an existing one.
            foreach (string log in logs) File.AppendAllText(log, "");
            string path = Environment.GetEnvironmentVariable("PATH");
            // ':' is the PATH separator here. PATH is restored straight after the clicks, but each
            // process has already been started by then.
            Environment.SetEnvironmentVariable("PATH", bin + ":" + path);
            try
            {
                foreach (string item in new[] { "menuViewLogsConsoleApp", "menuViewLogsDataShareConsoleApp", "menuViewLogsStudio" })
                    ((MenuItem)typeof(RolesEditor).GetField(item, System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).GetValue(editor)).PerformClick();
            }
            finally { Environment.SetEnvironmentVariable("PATH", path); }
            // The opens run asynchronously. The test polls for three lines for up to 50 × 100 ms =
            // 5 s.
            for (int i = 0; i < 50 && (!File.Exists(opened) || File.ReadAllLines(opened).Length < 3); i++) System.Threading.Thread.Sleep(100);
            // Both sides are sorted because the three processes may write in any order.
            Assert.Equal(logs.OrderBy(l => l), File.ReadAllLines(opened).OrderBy(l => l));
        }

        [Fact]
        public void Role_is_added_renamed_and_removed_in_the_saved_root_config()
        {
            KeepRootConfig(() =>
            {
                RolesEditor editor;
                FormNode form = ShowRoles(out editor);
                TreeNode node = Top("Roles");

                form.AddRole("Tester", "testers");
                Assert.True(editor.IsDirty());
                editor.Save(node);
                Assert.Contains("<Name>Tester</Name>", RootConfig());

                // The role just added is the last one. Its index then serves for both the rename
                // and the removal.
                int index = form._mapSources.Roles.Count - 1;
                form.ModifyRole(index, "Checker", "checkers");
                editor.Save(node);
                Assert.Contains("<Name>Checker</Name>", RootConfig());
                // The rename replaces the old name entirely rather than adding a second entry.
                Assert.DoesNotContain("Tester", RootConfig());

                form.RemoveRole(index);
                editor.Save(node);
                Assert.DoesNotContain("Checker", RootConfig());
                Assert.False(editor.IsDirty());
            });
        }

        [Fact]
        public void Closing_the_Roles_with_unsaved_changes_and_answering_Yes_saves_them()
        {
            KeepRootConfig(() =>
            {
                RolesEditor editor;
                FormNode form = ShowRoles(out editor);
                form.AddRole("Closer", "closers");

                // Without a display the message box answers Yes, the first button.
                string display = Environment.GetEnvironmentVariable("DISPLAY");
                // Console is swapped so the message box text goes nowhere. It is restored in
                // finally together with DISPLAY.
                TextWriter console = Console.Out;
                try
                {
                    Environment.SetEnvironmentVariable("DISPLAY", null);
                    Console.SetOut(new StringWriter());
                    editor.TryClosing(new System.ComponentModel.CancelEventArgs());
                }
                finally
                {
                    Console.SetOut(console);
                    Environment.SetEnvironmentVariable("DISPLAY", display);
                }
                Assert.Contains("<Name>Closer</Name>", RootConfig());
            });
        }

        [Fact]
        public void Removing_a_role_in_use_asks_first_and_an_unused_one_does_not()
        {
            // Nothing is saved in this test, so the root config needs no restore.
            RolesEditor editor;
            FormNode form = ShowRoles(out editor);
            XmlDocument planning = new XmlDocument();
            planning.Load(Config.GetMapSourcePath("Planning"));
            // Loading Planning into AllMapSourceConfigs is what lets RemoveRole see that Planner
            // is in use.
            form._mapSources.AllMapSourceConfigs["Planning"] = new MapSourceConfig(planning);

            // Without a display the message box answers Yes and writes its question out instead.
            string display = Environment.GetEnvironmentVariable("DISPLAY");
            TextWriter console = Console.Out;
            StringWriter asked = new StringWriter();
            try
            {
                Environment.SetEnvironmentVariable("DISPLAY", null);
                Console.SetOut(asked);
                form.AddRole("Unused", "nobody");
                form.RemoveRole(form._mapSources.Roles.Count - 1);
                Assert.DoesNotContain("is used by map sources", asked.ToString());

                int planner = form._mapSources.Roles.Cast<RoleDefinition>().ToList().FindIndex(r => r.Name == "Planner");
                form.RemoveRole(planner);
                Assert.Contains("The role 'Planner' is used by map sources", asked.ToString());
                // Because the question is answered Yes, Planner is removed even though it is in
                // use.
                Assert.DoesNotContain(form._mapSources.Roles.Cast<RoleDefinition>(), r => r.Name == "Planner");
            }
            finally
            {
                Console.SetOut(console);
                Environment.SetEnvironmentVariable("DISPLAY", display);
            }
        }
    }
}
