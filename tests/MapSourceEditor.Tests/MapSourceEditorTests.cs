using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using System.Xml;
using Obridor.iShareMaps.Studio;
using Obridor.iShareMaps.Studio.Interfaces;
using Obridor.MapSource.Editor;
using Xunit;

namespace Obridor.Tests
{
    /// <summary>
    /// The Map Sources module as the Studio shell registers it. It runs over a copy of the shipped
    /// config (the rest of the repository linked beside it), so its saves leave the shipped files as
    /// they are; the Security stand-in answers for the Studio's client user on a port of its own.
    /// </summary>
    public class MapSourceEditorTests : IDisposable
    {
        /// <summary>
        /// The mirror's paths.xml is rewritten from localhost:8731/ to localhost:8741/ so the shell
        /// reaches the security server started here.
        /// </summary>
        private const int Port = 8741;
        /// <summary>
        /// Static, so the mirror is built once for the class and not per test. Saves made by one
        /// test are still on disk for the tests after it.
        /// </summary>
        private static readonly string Mirror = MirrorRepoRoot();
        private readonly SecurityService.SecurityServer security;
        private readonly MainForm shell;
        private readonly TreeNode mapSources;

        public MapSourceEditorTests()
        {
            // The relative paths below (stubs/ here, config/ in the tests) resolve against the
            // mirror, so this has to come first.
            Environment.CurrentDirectory = Mirror;
            security = new SecurityService.SecurityServer("stubs/SecurityService/roles.xml", Port);
            shell = new MainForm();
            shell.Show();
            // Single throws unless exactly one top-level node carries the editor's full type name.
            mapSources = shell.TheTreeView.Nodes.Cast<TreeNode>().Single(n => n.Name == typeof(MapSourceEditor).FullName);
        }

        public void Dispose()
        {
            shell.Dispose();
            security.Dispose();
        }

        private static string MirrorRepoRoot()
        {
            string mirror = Path.Combine(Path.GetTempPath(), "MapSourceEditor.Tests");
            // Every top-level entry is symlinked except config, which is swapped for a real copy
            // so saves land in the copy. rm -rf first clears a mirror from an earlier run.
            // WaitForExit ensures the copy exists before paths.xml is rewritten.
            Process.Start("sh", string.Format("-c 'rm -rf {0} && mkdir {0} && ln -s {1}/* {0}/ && rm {0}/config && cp -r {1}/config {0}/'", mirror, RepoRoot.Path)).WaitForExit();
            string paths = Path.Combine(mirror, "config", "paths.xml");
            File.WriteAllText(paths, File.ReadAllText(paths).Replace("http://localhost:8731/", "http://localhost:" + Port + "/"));
            return mirror;
        }

        private T Select<T>(TreeNode node) where T : Control
        {
            // Activating the node loads its module. Single throws if the module's first container
            // has no visible T, or more than one.
            Form module = (Form)shell.ActivateAndGetModule(((StudioTreeNode)node.Tag).TypeIndex, node);
            return module.Controls[0].Controls.OfType<T>().Single(c => c.Visible);
        }

        /// <summary>
        /// Answers the next modal window whose type has the given name, once it is open.
        /// </summary>
        private static void WhenOpen(string typeName, Action<Form> answer)
        {
            // The dialog opens modally from the click that follows, and that click does not return
            // until the dialog closes. This WinForms timer ticks on the UI thread through the
            // modal loop, so this has to be called before the click.
            Timer timer = new Timer { Interval = 50 };
            timer.Tick += (s, e) =>
            {
                // Matching by type name spares referencing the dialog classes. Only a visible
                // instance counts.
                Form form = Application.OpenForms.Cast<Form>().FirstOrDefault(f => f.GetType().Name == typeName && f.Visible);
                if (form == null) return;
                // Disposed before answering, so each call answers only one window.
                timer.Dispose();
                answer(form);
            };
            timer.Start();
        }

        private static void Click(Control pane, string button)
        {
            ((Button)pane.Controls[button]).PerformClick();
        }

        /// <summary>
        /// File > Save of the shell.
        /// </summary>
        private void Save()
        {
            // Found by its text, ampersand included. Renaming the menu item breaks every save
            // here.
            shell.Menu.MenuItems[0].MenuItems.Cast<MenuItem>().Single(m => m.Text == "&Save").PerformClick();
        }

        private static XmlDocument Load(string file)
        {
            XmlDocument doc = new XmlDocument();
            doc.Load(file);
            return doc;
        }

        [Fact]
        public void Map_sources_of_the_root_config_are_listed_each_with_its_panes()
        {
            Assert.Equal(new[] { "Basic", "Planning" }, mapSources.Nodes.Cast<TreeNode>().Select(n => n.Text));
            Assert.All(mapSources.Nodes.Cast<TreeNode>(), ms => Assert.Equal(new[] { "Find Address", "Log Fault" }, ms.Nodes.Cast<TreeNode>().Select(n => n.Text)));
        }

        [Fact]
        public void Find_address_lookups_are_added_given_fields_reordered_removed_and_saved_to_the_map_source()
        {
            FindAddressLookups pane = Select<FindAddressLookups>(mapSources.Nodes[0].Nodes[0]);
            foreach (string name in new[] { "places", "population", "news" })
            {
                WhenOpen("AddDataSource", d => { ((ComboBox)d.Controls.Find("cboDataSource", true)[0]).SelectedItem = name; d.AcceptButton.PerformClick(); });
                Click(pane, "buttonNewLayer");
            }
            ListBox list = (ListBox)pane.Controls["lstDataSources"];
            // The list now holds places, population, news. After news moves up it is places, news,
            // population. Deleting index 2 then removes population, which leaves places, news.
            list.SelectedIndex = 0;
            WhenOpen("FieldsSettingsForm", f => { ((CheckedListBox)f.Controls.Find("lstFields", true)[0]).SetItemChecked(1, true); f.AcceptButton.PerformClick(); });
            Click(pane, "btnFields");
            list.SelectedIndex = 2;
            Click(pane, "buttonLayerUp");
            list.SelectedIndex = 2;
            Click(pane, "buttonDeleteLayer");
            Save();

            XmlNode lookups = Load("config/mapsources/Basic.xml").SelectSingleNode("/MapSource/FindAddress/DataSourceGroup/LookupDataSources");
            Assert.Equal(new[] { "places", "news" }, lookups.SelectNodes("LookupDataSource/Name").Cast<XmlNode>().Select(n => n.InnerText));
            Assert.Equal("id", lookups.SelectSingleNode("LookupDataSource[Name='places']/UniqueField").InnerText);
            Assert.Equal("name", lookups.SelectSingleNode("LookupDataSource[Name='places']/Fields/Field").InnerText);

            // The module is rebuilt from disk, so the checks below read what was saved and not the
            // panes still in memory.
            shell.RefreshMapSourceModule();
            shell.ActivateModule(0, shell.TheTreeView.Nodes[0]);
            pane = Select<FindAddressLookups>(mapSources.Nodes[0].Nodes[0]);
            Assert.Equal(new[] { "places", "news" }, ((ListBox)pane.Controls["lstDataSources"]).Items.Cast<string>());
            Assert.Equal("name", pane.LayerGroups[0].Layers[0].Fields[0].Name);
        }

        [Fact]
        public void Log_fault_setting_changed_in_its_grid_is_saved_to_the_settings_file()
        {
            PropertyGrid grid = Select<BaseEditor>(mapSources.Nodes[1].Nodes[1]).Controls.OfType<PropertyGrid>().Single();
            GridItem username = grid.SelectedGridItem.Parent.GridItems["AccountUsername"];
            username.PropertyDescriptor.SetValue(grid.SelectedObject, "faultuser");
            // Setting the value through its descriptor does not raise the grid's
            // PropertyValueChanged. The protected handler is called by reflection so the editor
            // sees the change.
            typeof(PropertyGrid).GetMethod("OnPropertyValueChanged", BindingFlags.NonPublic | BindingFlags.Instance)
                .Invoke(grid, new object[] { new PropertyValueChangedEventArgs(username, string.Empty) });
            Save();

            Assert.Equal("faultuser", Load("config/data.xml").SelectSingleNode("//FaultLogging/Account/Username").InnerText);
        }

        [Fact]
        public void Closing_with_unsaved_changes_asks_and_cancel_keeps_the_studio_open()
        {
            FindAddressLookups pane = Select<FindAddressLookups>(mapSources.Nodes[1].Nodes[0]);
            // Accepting the dialog adds a lookup that is not saved, and that is what makes Close
            // ask.
            WhenOpen("AddDataSource", d => d.AcceptButton.PerformClick());
            Click(pane, "buttonNewLayer");

            bool asked = false;
            // Cancel abandons the close, so the shell must stay undisposed.
            WhenOpen("MessageBoxForm", box => { asked = true; box.DialogResult = DialogResult.Cancel; });
            shell.Close();
            Assert.True(asked);
            Assert.False(shell.IsDisposed);
        }
    }
}
