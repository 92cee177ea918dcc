// Shows the Studio controls library in one window: a mapfile in the MapEditor, an SLD in the
// SldEditor, the point and polygon pickers with their MapServer previews, and the smaller
// controls. Run from the repository root: mono examples/ControlsExample/bin/Debug/net48/ControlsExample.exe [mapfile]
// The previews and "Validate" need the local MapServer: bash config/mapserver/serve.sh
using System;
using System.Drawing;
using System.IO;
using System.Windows.Forms;
using Obridor.Shared.Core;
using Obridor.Studio.Controls.ComboBoxWithImage;
using Obridor.Studio.Controls.FontsetParser;
using Obridor.Studio.Controls.SLDPickers;
using Obridor.Studio.Controls.SymbolParser;
using static Obridor.Shared.Config.App;

namespace ControlsExample
{
    internal static class Program
    {
        [STAThread]
        private static void Main(string[] args)
        {
            Application.EnableVisualStyles();
            // The default mapfile is relative to the current directory, so run from the repository
            // root.
            Application.Run(new MainForm(Path.GetFullPath(args.Length > 0 ? args[0] : "config/mapeditor/sample.map")));
        }
    }

    internal class MainForm : Form
    {
        /// <summary>
        /// Resolved against the current directory when the form is built.
        /// </summary>
        private readonly string previewMap = Path.GetFullPath("config/mapeditor/preview.map");
        private readonly TabControl tabs = new TabControl { Dock = DockStyle.Fill };
        private readonly TextBox sldText = new TextBox { Multiline = true, ReadOnly = true, ScrollBars = ScrollBars.Both, Dock = DockStyle.Fill, Font = new Font(FontFamily.GenericMonospace, 8) };
        private readonly Label status = new Label { Dock = DockStyle.Bottom, Height = 40 };

        public MainForm(string mapfile)
        {
            Text = "Studio controls example";
            Size = new Size(1280, 900);
            Controls.Add(tabs);
            // The Fill control is added before the Bottom one. WinForms docks from the last-added
            // control, so the status label takes its 40 px first and the tabs fill the rest.
            Controls.Add(status);

            // Both files are read in these constructors, so a missing file throws before the
            // window opens.
            var symbols = new SymbolSet(Path.GetFullPath("config/mapeditor/symbols.sym"));
            var fonts = new FontSet(Path.GetFullPath("config/mapeditor/fonts.list"));

            // Map file
            var mapEditor = new Obridor.Studio.Controls.ScintillaMapEditor.MapEditor { Dock = DockStyle.Fill, Name = "mapEditor" };
            mapEditor.MapServerUrl = Config.MapServer.URL;
            mapEditor.ScintillaDefinitionsPath = Path.GetFullPath(Config.MapEditor.ScintillaDefinitionsPath);
            mapEditor.SnippetDefinitionPath = Path.GetFullPath(Config.MapEditor.SnippetDefinitionPath);
            mapEditor.MapServerDefinitionFile = Path.GetFullPath(Config.MapEditor.MapDefinitionFile);
            mapEditor.MapFilename = mapfile;
            var validate = new Button { Text = "Validate with MapServer", Dock = DockStyle.Top, Height = 28 };
            // When validation fails, the status shows MapServer's error text in place of the
            // success message.
            validate.Click += (s, e) => status.Text = mapEditor.ValidateCurrentMapFile(mapfile) ? "MapServer read " + mapfile + " without errors." : mapEditor.MapError;
            AddTab("Map file", mapEditor, validate);

            // SLD
            var sldEditor = new Obridor.Studio.Controls.ScintillaSldEditor.SldEditor { Dock = DockStyle.Fill };
            sldEditor.ScintillaDefinitionsPath = Path.GetFullPath(Config.OwsEditor.SldScintillaDefinitionsPath);
            sldEditor.SnippetDefinitionPath = Path.GetFullPath(Config.OwsEditor.SldSnippetDefinitionPath);
            sldEditor.Text = Obridor.Studio.Controls.ScintillaSldEditor.SldEditor.ImportSLD(File.ReadAllText("config/sldeditor/sample.sld"));
            // Errors[0] is read only when SldValid is false.
            sldEditor.SldTextChanged += (s, e) => status.Text = "SLD changed: " + (sldEditor.SldValid ? "valid" : sldEditor.Errors[0].ToString());
            AddTab("SLD", sldEditor);

            // Pickers with previews
            var pointPicker = new PointPicker { Dock = DockStyle.Fill };
            var polygonPicker = new PolygonPicker { Dock = DockStyle.Fill };
            var pointPreview = new Obridor.Studio.Controls.Preview.Preview { Name = "pointPreview" };
            var polygonPreview = new Obridor.Studio.Controls.Preview.Preview { Name = "polygonPreview" };
            foreach (BasePicker picker in new BasePicker[] { pointPicker, polygonPicker })
            {
                picker.SetSymbols(symbols.Symbols, new Size(120, 16));
                picker.SetFonts(fonts.Fonts, new Size(120, 16));
                picker.SetFields(new[] { "Label" });
            }
            // Each change rebuilds the SLD, writes it to the shared text box and asks MapServer
            // for a new preview. The box shows whichever picker changed last.
            pointPicker.OnStylingChanged += (s, e) => ShowStyle(pointPicker.GetSLD(), pointPreview, GeometryTables.GeometryTypeEnum.Point);
            polygonPicker.OnStylingChanged += (s, e) => ShowStyle(polygonPicker.GetSLD(), polygonPreview, GeometryTables.GeometryTypeEnum.Polygon);
            var pickers = new TableLayoutPanel { Dock = DockStyle.Fill, ColumnCount = 3, RowCount = 2 };
            pickers.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 33));
            pickers.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 33));
            pickers.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 34));
            pickers.RowStyles.Add(new RowStyle(SizeType.Percent, 60));
            pickers.RowStyles.Add(new RowStyle(SizeType.Percent, 40));
            pickers.Controls.Add(pointPicker, 0, 0);
            pickers.Controls.Add(polygonPicker, 1, 0);
            pickers.Controls.Add(sldText, 2, 0);
            // The previews are not docked, so each keeps its own size inside the bordered panel.
            pickers.Controls.Add(Framed(pointPreview), 0, 1);
            pickers.Controls.Add(Framed(polygonPreview), 1, 1);
            AddTab("Pickers", pickers);
            // Fills both previews with the pickers' starting style without waiting for a change.
            // Polygon runs last, so its SLD is the one left in the text box.
            Shown += (s, e) =>
            {
                ShowStyle(pointPicker.GetSLD(), pointPreview, GeometryTables.GeometryTypeEnum.Point);
                ShowStyle(polygonPicker.GetSLD(), polygonPreview, GeometryTables.GeometryTypeEnum.Polygon);
            };

            // The other controls
            var others = new FlowLayoutPanel { Dock = DockStyle.Fill, AutoScroll = true };
            var basemaps = new Obridor.Studio.Controls.AvailableBasemaps.AvailableBasemapsControl { Size = new Size(560, 260) };
            basemaps.BasemapChanged += (s, e) => status.Text = "Basemaps: " + string.Join(", ", basemaps.SelectedBasemaps) + " (default " + basemaps.DefaultBasemap + ")";
            // Three basemaps are offered and one starts as selected, so both lists have items.
            foreach (string name in new[] { "Streets", "Aerial", "Outdoor" }) basemaps.AddAvailableBasemap(name);
            basemaps.AddSelectedBasemap("Light");
            others.Controls.Add(basemaps);
            var dbConn = new Obridor.Studio.Controls.ConfigureDBConn.ConfigureDBConn { Size = new Size(420, 260) };
            dbConn.LoadConnection(new Obridor.Shared.DbConnection.ObridorPGDBConnection("Provider=PostgreSQL OLE DB Provider;Data Source=localhost;location=obridor;User ID=obridor;password=obridor;Extended Properties=5432"));
            others.Controls.Add(dbConn);
            var group = new Obridor.Studio.Controls.CollapsibleGroupBox.CollapsibleGroupBox { Text = "Combo boxes, fonts and symbols", Size = new Size(560, 300) };
            var coloured = new Obridor.Studio.Controls.ColouredComboBox.ColouredComboBox { Location = new Point(10, 25), Width = 250 };
            coloured.Items.Add(new Obridor.Studio.Controls.ColouredComboBox.ColouredComboBoxItem("None", Color.Red));
            coloured.Items.Add(new Obridor.Studio.Controls.ColouredComboBox.ColouredComboBoxItem("Label"));
            coloured.SelectedIndex = 0;
            var symbolCombo = new ComboBoxWithImage { Location = new Point(10, 60), Width = 250 };
            BasePicker.PopulateSymbolCombo(symbolCombo, symbols.Symbols, new Size(200, 18), "", true, true);
            var fontList = new ListBox { Location = new Point(280, 25), Size = new Size(260, 120) };
            foreach (MapserverFont font in fonts.Fonts) fontList.Items.Add(font.Identifier + ": " + font.FamilyName);
            var symbolList = new ListView { Location = new Point(10, 150), Size = new Size(530, 130), View = View.SmallIcon, SmallImageList = new ImageList() };
            foreach (MapserverSymbol symbol in symbols.Symbols)
            {
                symbolList.SmallImageList.Images.Add(symbol.Name, symbol.Graphic);
                symbolList.Items.Add(symbol.Name, symbol.Name);
            }
            group.Controls.AddRange(new Control[] { coloured, symbolCombo, fontList, symbolList });
            others.Controls.Add(group);
            AddTab("Other controls", others);

            // EXAMPLE_TAB picks the starting tab by index, 0 to 3 in the order added. A value that
            // is not a number throws FormatException.
            if (Environment.GetEnvironmentVariable("EXAMPLE_TAB") is string tab)
                tabs.SelectedIndex = int.Parse(tab);
        }

        private void ShowStyle(string sld, Obridor.Studio.Controls.Preview.Preview preview, GeometryTables.GeometryTypeEnum type)
        {
            sldText.Text = sld;
            preview.UpdateImage(previewMap, type, sld);
        }

        private static Control Framed(Control control)
        {
            var panel = new Panel { Dock = DockStyle.Fill, BorderStyle = BorderStyle.FixedSingle };
            panel.Controls.Add(control);
            return panel;
        }

        private void AddTab(string title, params Control[] controls)
        {
            var page = new TabPage(title);
            page.Controls.AddRange(controls);
            tabs.TabPages.Add(page);
        }
    }
}
