/*
 * Exercises the Windows Forms editing controls against the shipped map, symbol and SLD files: the
 * map editor and its parser, map server validation, the style pickers and preview, an async web
 * request, a collapsible group box and a connection panel. The constructor enters the repo root
 * and loads the tag definitions into the static MapFileDefinition.Tags, which the parser and
 * editor tests read. All() walks the control tree, so tests can reach private child controls by
 * type. WaitFor pumps the message loop until a parse result or image arrives, and StartMapServer
 * runs the serve script before tests that call the server.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using Obridor.Shared.Core;
using Obridor.Studio.Controls.ScintillaMapEditor;
using Obridor.Studio.Controls.ScintillaSldEditor;
using Obridor.Studio.Controls.SLDPickers;
using Xunit;
using static Obridor.Shared.Config.App;

namespace Obridor.Tests
{
    public class ControlsTests
    {
        public ControlsTests()
        {
            RepoRoot.Enter();
            // Tags is static and shared by every MapFileDefinition. Loading it in the constructor,
            // which xUnit runs before each test, guarantees the definitions are present before any
            // editor or definition is built.
            MapFileDefinition.Tags = Tag.LoadTags(Path.GetFullPath(Config.MapEditor.MapDefinitionFile));
        }

        /// <summary>
        /// Depth-first: each child is followed by all its descendants. The parent itself is not
        /// included.
        /// </summary>
        private static IEnumerable<Control> All(Control parent) =>
            parent.Controls.Cast<Control>().SelectMany(c => new[] { c }.Concat(All(c)));

        /// <summary>
        /// Runs the serve script with bash directly, not through the shell, and blocks until the
        /// script's process exits.
        /// </summary>
        private static void StartMapServer() =>
            Process.Start(new ProcessStartInfo("bash", "config/mapserver/serve.sh") { UseShellExecute = false }).WaitForExit();

        private static void WaitFor(Func<bool> done)
        {
            // At most 100 rounds of 100 ms, about ten seconds. Each round pumps the message loop
            // so timers and UI-thread callbacks can run. On timeout it returns quietly and the
            // assertion that follows reports the failure.
            for (int i = 0; i < 100 && !done(); i++) { Application.DoEvents(); Thread.Sleep(100); }
        }

        [Fact]
        public void MapEditor_LoadsShippedMap_ListsLayers_ReportsUnbalancedEnd_AndUndoes()
        {
            using (var form = new Form())
            {
                var editor = new MapEditor { Dock = DockStyle.Fill };
                form.Controls.Add(editor);
                // The definition paths are set before MapFilename, and the test relies on that
                // order.
                editor.ScintillaDefinitionsPath = Path.GetFullPath(Config.MapEditor.ScintillaDefinitionsPath);
                editor.MapServerDefinitionFile = Path.GetFullPath(Config.MapEditor.MapDefinitionFile);
                editor.MapFilename = Path.GetFullPath("config/mapeditor/sample.map");
                form.Show();

                // sample.map declares these three layers, in this order, all enabled, and the
                // layers tab shows the count.
                Assert.Equal(new[] { "parks", "roads", "places" }, editor.Layers.Select(l => l.Name));
                Assert.All(editor.Layers, l => Assert.True(l.Enabled));
                Assert.Equal("Layers (3)", All(editor).OfType<TabPage>().First(t => t.Name == "tabLayers").Text);

                var text = All(editor).OfType<ScintillaNET.Scintilla>().Single();
                // The extra END closes a block that was never opened, which unbalances the file.
                text.AppendText(Environment.NewLine + "END");
                // the new line, before the next parse: Ctrl+Enter and the context menu offer no edit
                text.SelectionStart = text.TextLength;
                var own = System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance;
                // Both private entry points are invoked directly, with the caret on the unparsed
                // line. The menu item must end up disabled.
                typeof(MapEditor).GetMethod("OpenEditDialog", own).Invoke(editor, null);
                typeof(MapEditor).GetMethod("ctxtmnuEditor_Opening", own).Invoke(editor, new object[] { null, new System.ComponentModel.CancelEventArgs() });
                Assert.False(((ToolStripMenuItem)typeof(MapEditor).GetField("mnuEdit", own).GetValue(editor)).Enabled);
                TabPage errors = All(editor).OfType<TabPage>().First(t => t.Name == "tabErrors");
                // The error count updates after a background parse rather than on the append, so
                // the test waits for the tab title.
                WaitFor(() => errors.Text == "Errors (1)");
                Assert.Equal("Errors (1)", errors.Text);

                while (text.UndoRedo.CanUndo) text.UndoRedo.Undo();
                WaitFor(() => errors.Text == "Errors (0)");
                Assert.Equal(File.ReadAllText("config/mapeditor/sample.map"), editor.Text);
                Assert.Equal("Errors (0)", errors.Text);
            }
        }

        [Fact]
        public void MapFileDefinition_ParsesBlocks_AndFlagsBalanceErrors()
        {
            var definition = new MapFileDefinition();
            definition.MapFile = "MAP\n  LAYER\n    NAME \"a\"\n    FOO 1\n    FEATURE\n      POINTS 1 1 END\n    END\n  END\nEND";
            Assert.True(definition.MapFileIsBalanced);
            Assert.Empty(definition.Errors);
            Assert.Equal(3, definition.Warnings.Single().LineNumber);
            DomElement layer = definition.GetDomElementsByTag(Tag.GetTagByPath("MAP/LAYER")[0]).Single();
            Assert.Equal(7, layer.ClosingLineNumber);
            // The layer's first child is the NAME line, and its property keeps the quotes.
            Assert.Equal("\"a\"", layer.Children[0].Properties[0]);

            definition.MapFile = "MAP\n  NAME \"x\"\nEND\nEND";
            Assert.False(definition.MapFileIsBalanced);
            Assert.Equal(3, definition.Errors.Single().LineNumber);

            definition.MapFile = "MAP\nLAYER\nNAME \"x\"\nEND";
            Assert.False(definition.MapFileIsBalanced);
            Assert.Contains("missing END", definition.Errors.Single().ErrorMessage);
            Assert.Equal(0, definition.Errors.Single().LineNumber);

            definition.MapFile = "MAP\nLAYER\nNAME \"x\"\nEND\nEND";
            // Formatting indents two spaces per nesting level and joins lines with
            // Environment.NewLine.
            Assert.Equal("MAP\n  LAYER\n    NAME \"x\"\n  END\nEND".Replace("\n", Environment.NewLine), definition.FormatMapFile());
        }

        [Fact]
        public void ValidateCurrentMapFile_ReportsMapServerParseError()
        {
            StartMapServer();
            string bad = Path.Combine(Path.GetTempPath(), "controls-test-bad.map");
            File.WriteAllText(bad, "MAP\n  SIZE 10 10\n  EXTENT 0 0 1 1\n  LAYER\n    NAME \"a\"\n    TYPE POINT\n    FOO 1\n  END\nEND\n");
            var editor = new MapEditor { MapServerUrl = Config.MapServer.URL };

            Assert.False(editor.ValidateCurrentMapFile(bad));
            Assert.Equal(6, editor.MapErrorLine);
            Assert.Contains("Unknown identifier", editor.MapError);
            Assert.True(editor.ValidateCurrentMapFile(Path.GetFullPath("config/mapeditor/sample.map")));
        }

        [Fact]
        public void PolygonPicker_ColourChange_GivesNewSld_AndPreviewDrawsIt()
        {
            StartMapServer();
            var picker = new PolygonPicker();
            picker.UpdateControls(GeometryTables.GeometryTypeEnum.Polygon,
                "<FeatureTypeStyle><Rule><Name>Parks</Name><PolygonSymbolizer><Fill><CssParameter name=\"fill\">#78C878</CssParameter></Fill>" +
                "<Stroke><CssParameter name=\"stroke\">#287828</CssParameter><CssParameter name=\"stroke-width\">2</CssParameter></Stroke></PolygonSymbolizer></Rule></FeatureTypeStyle>");
            // GetSLD rebuilds the style from the controls, so the name, fill and stroke width must
            // survive the load.
            string sld = picker.GetSLD();
            Assert.Contains("<Name>Parks</Name>", sld);
            Assert.Contains("<CssParameter name=\"fill\">#78C878</CssParameter>", sld);
            Assert.Contains("<CssParameter name=\"stroke-width\">2</CssParameter>", sld);

            string changed = null;
            // The handler runs synchronously when the colour is set, so changed is filled before
            // the next line reads it.
            picker.OnStylingChanged += (s, e) => changed = picker.GetSLD();
            // Sets the first colour button inside the fill symbolizer, which is the fill colour.
            All(All(picker).OfType<Obridor.Studio.Controls.SLDPickers.Symbolizers.Fill>().Single()).OfType<Obridor.Studio.Controls.ColourPickerButton.ColourPickerButton>().First().Colour = Color.Blue;
            Assert.Contains("<CssParameter name=\"fill\">#0000FF</CssParameter>", changed);

            using (var form = new Form { ClientSize = new Size(300, 250) })
            {
                var preview = new Obridor.Studio.Controls.Preview.Preview();
                form.Controls.Add(preview);
                form.Show();
                // The preview renders the changed style through preview.map. The pixel at the
                // middle of the 300 by 250 client area is expected to be pure blue.
                preview.UpdateImage(Path.GetFullPath("config/mapeditor/preview.map"), GeometryTables.GeometryTypeEnum.Polygon, changed);
                WaitFor(() => preview.BackgroundImage != null);
                Assert.Equal(Color.Blue.ToArgb(), ((Bitmap)preview.BackgroundImage).GetPixel(150, 125).ToArgb());
            }
        }

        [Fact]
        public void PointPicker_ListsTheSymbolsUnderTheirGroup_AndTheChosenOneGoesIntoTheSld()
        {
            var picker = new PointPicker();
            picker.SetSymbols(new Obridor.Studio.Controls.SymbolParser.SymbolSet(Path.GetFullPath("config/mapeditor/symbols.sym")).Symbols, new Size(120, 16));
            var combo = All(picker).OfType<Obridor.Studio.Controls.ComboBoxWithImage.ComboBoxWithImage>().Single(c => c.Parent.Text == "Point");
            // The first entry is None, then the Vector group header, then the symbol names from
            // symbols.sym.
            Assert.Equal(new object[] { "None", "Vector", "circle", "cross", "hatch", "square", "triangle" },
                combo.Items.ItemsBase.Cast<Obridor.Studio.Controls.ComboBoxWithImage.ComboBoxItem>().Select(i => i.Value));

            combo.SelectedIndex = 1;   // the group's header passes the choice on to its first symbol
            Assert.Equal("circle", combo.Text);
            // Setting Text selects the item with that name, and the SLD then names it as the
            // well-known mark.
            combo.Text = "triangle";
            Assert.Contains("<WellKnownName>triangle</WellKnownName>", picker.GetSLD());
        }

        [Fact]
        public void AsyncWebRequest_ReportsAnErrorStatus()
        {
            StartMapServer();
            var request = new Obridor.Studio.Controls.AsyncWebRequest();
            var finished = new ManualResetEvent(false);
            var status = System.Net.HttpStatusCode.OK;
            request.RequestFinished += (s, e) => { status = e.StatusCode; finished.Set(); };

            // The server started above answers on port 80, and this path does not exist, so the
            // reply is 404.
            request.MakeWebRequest("http://127.0.0.1/no-such-page");

            // WaitOne returns false after 30 seconds, so a request that never finishes fails the
            // test instead of hanging it.
            Assert.True(finished.WaitOne(30000));
            Assert.Equal(System.Net.HttpStatusCode.NotFound, status);
        }

        [Fact]
        public void CollapsibleGroupBox_DisabledDisablesItsChildren()
        {
            var group = new Obridor.Studio.Controls.CollapsibleGroupBox.CollapsibleGroupBox();
            var child = new TextBox();
            group.Controls.Add(child);

            group.Enabled = false;

            Assert.False(child.Enabled);
        }

        [Fact]
        public void ConfigureDBConn_LabelsHoldTheirTextLine()
        {
            var conn = new Obridor.Studio.Controls.ConfigureDBConn.ConfigureDBConn();
            // Each label's height, less its vertical padding, must exceed its font height so one
            // line of text is not clipped. The label name is the failure message.
            Assert.All(All(conn).OfType<Label>(), l => Assert.True(l.Height - l.Padding.Vertical > l.Font.Height, l.Name));
        }

        [Fact]
        public void SldEditor_ShowsImportedRules_AndReportsInvalidEdits()
        {
            var editor = new SldEditor();
            // ImportSLD turns the full SLD document into the editor's rule text, which starts with
            // <Rule>.
            editor.Text = SldEditor.ImportSLD(File.ReadAllText("config/sldeditor/sample.sld"));
            var text = All(editor).OfType<ScintillaNET.Scintilla>().Single();
            Assert.StartsWith("<Rule>", text.Text.Trim());
            Assert.Contains("#78c878", editor.Text);
            Assert.True(editor.SldValid);

            // An unclosed element makes the XML invalid. Validity updates synchronously on the
            // edit, and a single undo restores it.
            text.AppendText("<Bad>");
            Assert.False(editor.SldValid);
            Assert.Equal(ErrorType.Error, editor.Errors.Single().Type);
            text.UndoRedo.Undo();
            Assert.True(editor.SldValid);
        }
    }
}
