using System;
using System.ComponentModel;
using System.Data;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using System.Xml.Linq;
using Npgsql;
using Obridor.iShareData.Admin;
using Obridor.iShareData.Lib;
using Obridor.iShareMaps.Studio;
using Obridor.iShareMaps.Studio.Interfaces;
using Obridor.Tests;
using Xunit;
using static Obridor.Shared.Config.App;
using NodeType = Obridor.iShareData.Admin.Ancilliary.NodeType;

namespace Obridor.DataShareAdmin.Tests
{
    /// <summary>
    /// The DataShare module in the Studio shell, as 024 reaches it (node "Obridor.iShareData.Admin.AdminMain",
    /// ActivateAndGetModule), over a copy of the shipped DataShare config with a group (Statistics holding
    /// population) and a nested source (population as a lookup of places), population read from its own copy (schema datashareadmin).
    /// </summary>
    public class DataShareAdminTests
    {
        private const string Folder = "Temp/datashareadmin";
        private const string SavedPath = Folder + "/saved.xml";
        private static readonly MainForm Studio;
        private static readonly TreeNode Root;
        private static readonly AdminMain Admin;

        static DataShareAdminTests()
        {
            RepoRoot.Enter();
            Directory.CreateDirectory(Folder);
            var doc = XDocument.Load("config/datashare/iShareData.xml");
            var sources = doc.Root.Element("DataSources");
            XElement Source(string name) => sources.Elements("DataSource").First(d => (string)d.Element("Name") == name);
            // Groupings goes first among the DataSources, and population joins the group through
            // its GroupName.
            sources.AddFirst(new XElement("Groupings", new XElement("Group", "Statistics")));
            Source("population").Add(new XElement("GroupName", "Statistics"));
            var dsn = doc.Root.Element("iShareDataBase").Element("DSN");
            // Appending the schema list makes population resolve to the datashareadmin copy before
            // public.
            dsn.ReplaceNodes(new XCData(dsn.Value + ";Schema=datashareadmin,public"));
            Source("places").Element("Results").Add(new XElement("LookupDatasources",
                new XElement("Lookup", new XElement("Name", "population"), new XElement("UniqueField", "area"))));
            // PopulationLine as the chart editor saves a blue chart: without a Colour
            Source("population").Descendants("Colour").First().Remove();
            doc.Save(Folder + "/iShareData.xml");
            File.WriteAllText(Folder + "/DataShares.xml", "<Configurations><Config>iShareData.xml</Config></Configurations>");
            using (var conn = new NpgsqlConnection("Server=localhost;Port=5432;Database=obridor;User Id=obridor;Password=obridor;"))
            {
                conn.Open();
                // The population copy is rebuilt from datashare_source on every run, so edits made
                // here never touch the source table.
                new NpgsqlCommand("CREATE SCHEMA IF NOT EXISTS datashareadmin; DROP TABLE IF EXISTS datashareadmin.population; " +
                    "CREATE TABLE datashareadmin.population AS SELECT * FROM datashare_source.population", conn).ExecuteNonQuery();
            }
            // This is set before the Studio is created and the module activated, so the module
            // loads this copy of the config.
            Config.DataShare.ConfigFile = Folder + "/DataShares.xml";

            Studio = new MainForm();
            Studio.Show();
            Root = Studio.TheTreeView.Nodes.Cast<TreeNode>().First(n => n.Name == "Obridor.iShareData.Admin.AdminMain");
            Admin = (AdminMain)Studio.ActivateAndGetModule(Root.Index, Root);
            // saves go beside the loaded file, which the chart's DataShare client keeps reading
            Admin.DataShareConfig.sConfigFilePath = SavedPath;
        }

        /// <summary>
        /// These reach private instance fields and methods by name; a renamed member gives null and
        /// fails the test with NullReferenceException.
        /// </summary>
        private static T Get<T>(object o, string field) => (T)o.GetType().GetField(field, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(o);
        private static void Call(object o, string method, params object[] args) => o.GetType().GetMethod(method, BindingFlags.NonPublic | BindingFlags.Instance).Invoke(o, args);
        /// <summary>
        /// Walks from Root one level per text, and First throws if any step is missing.
        /// </summary>
        private static TreeNode Node(params string[] path) => path.Aggregate(Root, (n, text) => n.Nodes.Cast<TreeNode>().First(c => c.Text == text));
        private static string[] Texts(TreeNode tn) => tn.Nodes.Cast<TreeNode>().Select(n => n.Text).ToArray();
        /// <summary>
        /// Selection goes through the shell with the node's own TypeIndex, the same way the tree
        /// activates a module.
        /// </summary>
        private static void Select(TreeNode tn) => Studio.ActivateModule(((StudioTreeNode)tn.Tag).TypeIndex, tn);

        [Fact]
        public void DataShareNodeListsGroupsSourcesChartsAndNestedSources()
        {
            // The group is listed before the ungrouped sources, and Population sits under
            // Statistics.
            Assert.Equal(new[] { "Statistics", "Places", "News" }, Texts(Root));
            Assert.Equal(new[] { "Fields", "PopulationLine", "PopulationBar" }, Texts(Node("Statistics", "Population")));
            Assert.Equal(new[] { "Fields", "population" }, Texts(Node("Places")));
        }

        [Fact]
        public void GetNodeTypeTellsRootGroupsSourcesAndNesting()
        {
            var ancilliary = new Ancilliary { RootNode = Root };
            Assert.Equal(NodeType.AdminRoot, ancilliary.GetNodeType(Root));
            Assert.Equal(NodeType.Group, ancilliary.GetNodeType(Node("Statistics")));
            // a source under a group stays a DataSource; under another source it is nested
            Assert.Equal(NodeType.DataSource, ancilliary.GetNodeType(Node("Statistics", "Population")));
            Assert.Equal(NodeType.NestedDataSource, ancilliary.GetNodeType(Node("Places", "population")));
            Assert.Equal(NodeType.Fields, ancilliary.GetNodeType(Node("Places", "Fields")));
            Assert.Equal(NodeType.ChartView, ancilliary.GetNodeType(Node("Statistics", "Population", "PopulationBar")));
            Assert.Equal(NodeType.Unknown, ancilliary.GetNodeType(null));
        }

        [Fact]
        public void FieldsAreChosenPreviewedFromPostgresAndSaved()
        {
            Select(Node("Places", "Fields"));
            var form = Get<FormFields>(Admin, "_formFields");
            Get<ListView>(form, "lstViewAvailableFields").Items.Cast<ListViewItem>().First(i => i.Text == "opened").Selected = true;
            Call(form, "btnAddField_Click", null, EventArgs.Empty);

            var preview = (DataTable)Get<DataGrid>(form, "dataGridPreview").DataSource;
            Assert.Equal(6, preview.Rows.Count);
            Assert.Equal("opened", preview.Columns[preview.Columns.Count - 1].ColumnName);
            Admin.Save(Root);
            // opened is added at the end of the existing field order.
            Assert.Equal("id,name,category,description,opened", new iShareDataConfig(SavedPath).GetDataSource("places").FieldsOrder);
        }

        [Fact]
        public void ChangedChartPropertyRedrawsTheSample()
        {
            Select(Node("Statistics", "Population", "PopulationLine"));
            var form = Get<FormChart>(Admin, "_formChart");
            byte[] before = Sample(form);
            using (var drawn = new System.Drawing.Bitmap(new MemoryStream(before)))
                Assert.Contains(System.Drawing.Color.Blue.ToArgb(), Enumerable.Range(0, drawn.Width * drawn.Height).Select(i => drawn.GetPixel(i % drawn.Width, i / drawn.Width).ToArgb()));
            Get<ViewChartProperties>(form, "_vChartProps").Chosen = "^area^'South'";
            Call(form, "propertyGrid1_PropertyValueChanged", null, null);

            Assert.Equal("^area^'South'", Admin.DataShareConfig.GetDataSource("population").viewCharts["PopulationLine"].Chosen);
            // Changing Chosen must redraw the sample, so its bytes differ.
            Assert.NotEqual(before, Sample(form));
        }

        [Fact]
        public void ChartRenamedInItsNameBoxKeepsTheEditsMadeAfterwards()
        {
            Select(Node("Statistics", "Population", "PopulationBar"));
            var form = Get<FormChart>(Admin, "_formChart");
            RenameChart(form, "Pop bars");
            // The finally block renames the chart back so the other tests still find
            // PopulationBar.
            try
            {
                // False means the new name was accepted and validating again without entering the
                // box does not refuse it.
                Assert.False(Revalidate(form));
                Get<ViewChartProperties>(form, "_vChartProps").Title = "Bars by year";
                Call(form, "propertyGrid1_PropertyValueChanged", null, null);
                Admin.Save(Root);
                Assert.Equal("Bars by year", new iShareDataConfig(SavedPath).GetDataSource("population").viewCharts["Pop bars"].Title);
                Select(Node("Statistics", "Population", "PopulationLine"));
                // After another chart is selected, the name box holds that chart's name and
                // validating it again keeps it.
                Assert.False(Revalidate(form));
                Assert.Equal("PopulationLine", Get<TextBox>(form, "txtboxChartName").Text);
                Select(Node("Statistics", "Population", "Pop bars"));
            }
            finally
            {
                RenameChart(form, "PopulationBar");
            }
        }

        private static void RenameChart(FormChart form, string name)
        {
            Call(form, "txtboxChartName_Enter", null, EventArgs.Empty);
            Get<TextBox>(form, "txtboxChartName").Text = name;
            Call(form, "txtboxChartName_Validating", null, new CancelEventArgs());
        }

        // as Mono's close does: the name box validated again without being entered; a refusal is written out, not shown
        private static bool Revalidate(FormChart form)
        {
            var e = new CancelEventArgs();
            string display = Environment.GetEnvironmentVariable("DISPLAY");
            Environment.SetEnvironmentVariable("DISPLAY", null);
            try { Call(form, "txtboxChartName_Validating", null, e); }
            finally { Environment.SetEnvironmentVariable("DISPLAY", display); }
            return e.Cancel;
        }

        private static byte[] Sample(FormChart form)
        {
            Call(form, "btnSample_Click", null, EventArgs.Empty);
            Assert.True(Get<Label>(form, "labelMessage").Text.Length == 0, Get<Label>(form, "labelMessage").Text);
            var png = new MemoryStream();
            Get<PictureBox>(form, "pboxSample").Image.Save(png, ImageFormat.Png);
            return png.ToArray();
        }

        [Fact]
        public void GroupRenameMovesItsSourcesAndWarnsOnce()
        {
            int warnings = 0;
            EventHandler answer = (s, e) =>
            {
                // The handler answers the modal dialog from the idle loop: it finds the visible
                // undecided FormSaveAndRefresh, counts it, clears its check box and answers Yes.
                var dialog = Application.OpenForms.OfType<FormSaveAndRefresh>().FirstOrDefault(f => f.Visible && f.DialogResult == DialogResult.None);
                if (dialog == null) return;
                warnings++;
                dialog.Controls.OfType<CheckBox>().Single().Checked = false;
                dialog.DialogResult = DialogResult.Yes;
            };
            Application.Idle += answer;
            try
            {
                Rename("Statistics", "Figures");   // warned: Yes saves and rebuilds the tree
                Rename("Figures", "Statistics");   // not warned again
            }
            finally
            {
                Application.Idle -= answer;
            }

            Assert.Equal(1, warnings);
            var saved = new iShareDataConfig(SavedPath);
            // The saved file holds Figures because the save happened at the first rename. The
            // second rename only changes the loaded config, which is why the two disagree below.
            Assert.Equal("Figures", saved.isdGroups[0]);
            Assert.Equal("Figures", saved.GetDataSource("population").sGroupName);
            Assert.Equal("Statistics", Admin.DataShareConfig.GetDataSource("population").sGroupName);
        }

        [Fact]
        public void EditGroupsOffersNoMovePastEitherEnd()
        {
            var one = new iShareDataGroups();
            one.Add("Statistics");
            using (var dialog = new EditGroups { Groups = one, iShareDataSources = Admin.DataShareConfig.iShareDataSources })
            {
                // With a single group, Down has nowhere to move it.
                Assert.False(Get<Button>(dialog, "btnDown").Enabled);
                dialog.Groups = new iShareDataGroups();
                // With no groups at all, Up stays disabled.
                Assert.False(Get<Button>(dialog, "btnUp").Enabled);
            }
        }

        private static void Rename(string from, string to)
        {
            Select(Node(from));
            var form = Get<FormGroup>(Admin, "_formGroup");
            Call(form, "tbGroupName_Enter", null, EventArgs.Empty);
            Get<TextBox>(form, "tbGroupName").Text = to;
            Call(form, "tbGroupName_Validating", null, new CancelEventArgs());
        }

        [Fact]
        public void SettingsGridSavesIntoTheDataShareConfig()
        {
            Select(Root);
            var grid = Get<PropertyGrid>(Admin, "_gridSettings");
            var settings = (PropertyGridSettings)grid.SelectedObject;
            // as the grid's drop-down sets it: the text of a listed value, through the property's converter
            TypeConverter queryTimes = TypeDescriptor.GetProperties(settings)["MaxQueryTimes"].Converter;
            // ElementAt(2) picks the third listed value, which is saved as 3, and it passes
            // through the converter's string form.
            string third = queryTimes.ConvertToString(queryTimes.GetStandardValues().Cast<object>().ElementAt(2));
            TypeDescriptor.GetProperties(settings)["MaxQueryTimes"].SetValue(settings, queryTimes.ConvertFromString(third));
            settings.SslMode = "Prefer";
            settings.IncludeSourceResult = false;
            // Calling the grid's protected OnPropertyValueChanged raises the same event a user
            // edit would raise.
            Call(grid, "OnPropertyValueChanged", new PropertyValueChangedEventArgs(null, null));
            Admin.Save(Root);

            var saved = new iShareDataConfig(SavedPath);
            Assert.Equal(3, saved.iMaxQueryTimes);
            Assert.Equal("Prefer", saved.sSslMode);
            Assert.False(saved.bIncludeSourceResult);
        }

        [Fact]
        public void FieldListsComeFromSqlRssAndTables()
        {
            var form = new FormAdminBase();
            Assert.Equal(new[] { "area", "year" }, form.getFieldListStandard(new IShareDbInfo(RepoRoot.ConnectionString), "SELECT area, year FROM datashare_source.population"));
            Assert.Equal(new[] { "title", "link" }, form.getFieldListRSS("<items><item><title>a</title><link>b</link></item></items>"));
            // A null table gives an empty list rather than an exception.
            Assert.Empty(form.getFieldListFromDT(null));
        }
    }
}
