/*
 * Renders a style preview by posting an SLD to a map server's WMS GetMap endpoint and showing the
 * returned image as the panel's background. UpdateImage, called directly or through the
 * UpdatePreview event, stores the mapfile, layer name and style in fields. When no style is given,
 * it substitutes a built-in style for Point, LineString or Polygon, or draws a "No styles
 * currently defined" message for any other type. It then fires the arguments into an EventBuffer,
 * whose Tick handler builds the request URL from those fields and GetBounds, normalises the style
 * with GetSLDData and posts it. When the request finishes, a successful image response is copied
 * into a panel-sized bitmap. The tick reads the shared fields, so UpdateImage must have set them
 * first.
 */
using System;
using System.Threading;
using System.Windows.Forms;
using System.Drawing;
using System.Collections.Generic;
using static Obridor.Shared.Core.GeometryTables;
using Obridor.Shared.Config;
using System.Xml;
using Obridor.Shared.Core;
using System.IO;
using System.Xml.Xsl;
using System.Reflection;
using System.Text;
using System.Net;
using System.Xml.Linq;
using System.Text.RegularExpressions;

namespace Obridor.Studio.Controls.Preview
{
    public class Preview : Panel
    {
        public delegate void UpdatePreviewHandler(object sender, UpdatePreviewEventArgs e);
        public event UpdatePreviewHandler UpdatePreview;

        /// <summary>
        /// Receives each update from UpdateImage; its Tick handler, UpdatePreview_Tick, performs
        /// the actual map request.
        /// </summary>
        private EventBuffer<UpdatePreviewEventArgs> buffer;
        private const int BUFFER_SIZE = 1024; // 1KB
        /// <summary>
        /// Carries the POST to the map server; its RequestFinished handler turns the response into
        /// the background image.
        /// </summary>
        private AsyncWebRequest webrequest;
        private System.ComponentModel.IContainer components;

        // NOTE: The seemingly unnecessary fields are set when updating the map from outside this
        // class, but local variables cannot be used (download update fails).
        internal string mapfile = "";
        internal GeometryTypeEnum geometryType = (GeometryTypeEnum)9999;
        internal string[] layerNames = new string[] { };
        internal string sld = "";

        /// <summary>
        /// Keyed by geometry type name and filled by AddDefaultStyle; a repeated key overwrites the
        /// earlier style.
        /// </summary>
        private Dictionary<string, string> defaultStyles = new Dictionary<string, string>();

        #region Constructor

        public Preview()
        {
            InitializeComponent();

            DoubleBuffered = true;
            BackColor = System.Drawing.Color.White;
            Dock = DockStyle.Fill;

            // The control handles its own event, so raising UpdatePreview from outside ends in
            // UpdateImage.
            UpdatePreview += new UpdatePreviewHandler(Preview_UpdatePreview);
            Updating = false;

            // The buffer is created after the event wiring, so every update path already leads to
            // the Tick handler.
            buffer = new EventBuffer<UpdatePreviewEventArgs>(this);
            buffer.Tick += new EventBuffer<UpdatePreviewEventArgs>.EventBufferTickHandler(UpdatePreview_Tick);

            webrequest = new AsyncWebRequest();
            webrequest.Timeout = 5;
            webrequest.RequestFinished += new AsyncWebRequest.AsyncWebRequestFinishedHandler(webrequest_RequestFinished);
        }

        protected void Preview_UpdatePreview(object sender, UpdatePreviewEventArgs e)
        {
            UpdateImage(e.Mapfile, e.GeometryType, e.SLD);
        }

        /// <summary>
        /// Stores the request state in fields for the later tick, fills in a default style when
        /// none is given, and fires the buffer unless no style is available.
        /// </summary>
        public void UpdateImage(string mapfile, GeometryTypeEnum type, string sld)
        {
            this.mapfile = mapfile;
            this.geometryType = type;

            // The type must be a defined enum member, because GetName returns null for any other
            // value and ToLower would then fail.
            string layer = System.Enum.GetName(typeof(GeometryTypeEnum), type);
            this.layerNames = new[] { layer.ToLower() };

            this.sld = sld;

            bool doUpdate = true;

            // A null or empty style picks a built-in default by geometry type; any other type
            // shows the message and skips the request.
            if (string.IsNullOrEmpty(this.sld))
            {
                // If empty, check if there is a defined style to use. Else, say there are no styles.
                switch (type)
                {
                    case GeometryTypeEnum.Point:
                        // Default point style: a filled black square of size 7.
                        this.sld = @"<FeatureTypeStyle><Rule><Name>.</Name><PointSymbolizer><Graphic><Mark><WellKnownName>square</WellKnownName><Fill><CssParameter name=""fill"">#000000</CssParameter><CssParameter name=""fill-opacity"">1</CssParameter></Fill></Mark><Size>7</Size><Rotation>0</Rotation></Graphic></PointSymbolizer></Rule></FeatureTypeStyle>";
                        break;
                    case GeometryTypeEnum.LineString:
                        // Default line style: a white stroke 2 wide drawn over a black stroke 4
                        // wide, giving a black-cased white line.
                        this.sld = @"<FeatureTypeStyle><Rule><Name>.</Name><LineSymbolizer><Stroke><CssParameter name=""stroke"">#000000</CssParameter><CssParameter name=""stroke-width"">4</CssParameter><CssParameter name=""stroke-opacity"">1</CssParameter></Stroke></LineSymbolizer><LineSymbolizer><Stroke><CssParameter name=""stroke"">#FFFFFF</CssParameter><CssParameter name=""stroke-width"">2</CssParameter><CssParameter name=""stroke-opacity"">1</CssParameter></Stroke></LineSymbolizer></Rule></FeatureTypeStyle>";
                        break;
                    case GeometryTypeEnum.Polygon:
                        // Default polygon style: a white fill with a black outline 2 wide.
                        this.sld = @"<FeatureTypeStyle><Rule><Name>.</Name><PolygonSymbolizer><Fill><CssParameter name=""fill"">#FFFFFF</CssParameter><CssParameter name=""fill-opacity"">1</CssParameter></Fill><Stroke><CssParameter name=""stroke"">#000000</CssParameter><CssParameter name=""stroke-width"">2</CssParameter><CssParameter name=""stroke-opacity"">1</CssParameter></Stroke></PolygonSymbolizer></Rule></FeatureTypeStyle>";
                        break;
                    // Any type without a default gets the message image and no request.
                    default:
                        ShowNoStylesDefinedMessage();
                        doUpdate = false;
                        break;
                }
            }

            // The event carries the caller's sld argument rather than the field, so with an empty
            // argument the tick falls back to the default stored in this.sld.
            if (doUpdate)
            {
                var bounds = GetBounds();

                buffer.Fire(new UpdatePreviewEventArgs(mapfile,
                    bounds[0], bounds[1], type, "", sld));
            }
        }

        /// <summary>
        /// Runs the embedded SLD.xsl stylesheet over the style text to drop elements the map server
        /// cannot process.
        /// </summary>
        private string RemoveUnwantedSLDElements(string sld)
        {
            // LoadXml throws on text that is not well formed, before the transform runs.
            XmlDocument document = new XmlDocument();
            document.LoadXml(sld);
            return XmlUtils.PerformXslTransformation(EmbeddedResources.GetEmbeddedString(Assembly.GetExecutingAssembly(), "Obridor.Studio.Controls.Preview.xsl.SLD.xsl"), sld, "", false, new XsltArgumentList());
        }

        /// <summary>
        /// Re-serialises the style without an XML declaration and with indentation, so the result
        /// can sit inside the SLD wrapper built in GetSLDData.
        /// </summary>
        private string RemoveXMLDeclaration(string sld)
        {
            XmlDocument document = new XmlDocument();
            document.LoadXml(sld);
            StringBuilder builder = new StringBuilder();
            XmlWriterSettings settings = new XmlWriterSettings();
            settings.OmitXmlDeclaration = true;
            settings.Indent = true;
            using (StringWriter textWriter = new StringWriter(builder))
            {
                using (XmlWriter writer = XmlWriter.Create(textWriter, settings))
                {
                    document.Save(writer);
                }
            }
            return builder.ToString();
        }

        /// <summary>
        /// Inserts or replaces the style for a geometry type key, compared case-sensitively.
        /// </summary>
        public void AddDefaultStyle(string geometryType, string style)
        {
            if (defaultStyles.ContainsKey(geometryType))
            {
                defaultStyles[geometryType] = style;
            }
            else
            {
                defaultStyles.Add(geometryType, style);
            }
        }
        
        /// <summary>
        /// Builds the WMS GetMap URL, always requesting Basemap before the given layers, at the
        /// panel's pixel size.
        /// </summary>
        private string GetPreviewImageUrl(string mapfile, string layerNames, Point bottomLeft, Point topRight)
        {
            // Trailing commas are trimmed so the joined list does not end in an empty layer name.
            string layers = layerNames.TrimEnd(",".ToCharArray());
            // Trim removes '?' from both ends of the configured URL, so the format string can
            // append exactly one '?'.
            string mapserverUrl = App.Config.MapServer.URL.Trim("?".ToCharArray());
            // A leading "multi" is removed case-insensitively from the start of the whole list
            // only, so "multipolygon" becomes "polygon" but "point,multiline" is unchanged.
            // NOCACHEID gets a new random number on each call, so repeated requests get distinct
            // URLs.
            return string.Format("{0}?map={1}&layers=Basemap,{2}&VERSION=1.1.1&SERVICE=WMS&REQUEST=GetMap&SRS=EPSG:27700&BBOX={3},{4},{5},{6}&FORMAT=image/png&WIDTH={7}&HEIGHT={8}&NOCACHEID={9}",
                mapserverUrl,
                mapfile,
                Regex.Replace(layers, "^multi", "", RegexOptions.IgnoreCase),
                bottomLeft.X, bottomLeft.Y, topRight.X, topRight.Y,
                Width, Height, new Random((int)DateTime.Now.Ticks).Next(int.MaxValue));
        }

        /// <summary>
        /// Normalises any style text into a complete StyledLayerDescriptor and returns it as a
        /// UTF-8 "SLD_BODY=" form body; the steps run in order because each one expects the output
        /// of the step before it.
        /// </summary>
        private byte[] GetSLDData(string sld)
        {
            // Text that fails to parse is replaced by an empty FeatureTypeStyle, so the later
            // steps that load XML receive well-formed input.
            if (!CheckValidXMLDocument(sld))
            {
                sld = "<FeatureTypeStyle></FeatureTypeStyle>";
            }

            // Would keep original StyledLayerDescriptor element but Mapserver SLD cannot process it.
            sld = XmlUtils.RemoveAllNamespaceDeclarations(sld);

            // Namespace declarations were stripped just before, so each exact "<Rule>" tag is
            // given the ogc prefix that its filter and property elements need; Rule tags that
            // already carry attributes are not matched.
            sld = AddOGCNamespace(sld);

            // need to replace any data fields in TextSymbolizer elements with label field, else mapserver will crash
            sld = ReplaceTextSymbolizerField(sld);

            // need to trim out any elements mapserver is not designed to process, else some styles will cause mapserver to crash
            sld = RemoveUnwantedSLDElements(sld);

            // The indentation added here puts line breaks into the text, which is why the checks
            // below use Singleline.
            sld = RemoveXMLDeclaration(sld);

            // Wraps bare content as needed: "<Rule>…</Rule>" becomes
            // "<FeatureTypeStyle><Rule>…</Rule></FeatureTypeStyle>", and a lone
            // "<PointSymbolizer>…</PointSymbolizer>" is wrapped in both a Rule and a
            // FeatureTypeStyle.
            if (!Regex.Match(sld.Trim(), @"^<FeatureTypeStyle.*?</FeatureTypeStyle>$", RegexOptions.Multiline | RegexOptions.Singleline).Success)
            {
                if (!Regex.Match(sld.Trim(), @"^<Rule.*?</Rule>$", RegexOptions.Multiline | RegexOptions.Singleline).Success)
                {
                    sld = string.Format("<FeatureTypeStyle><Rule>{0}</Rule></FeatureTypeStyle>", sld);
                }
                else
                {
                    sld = string.Format("<FeatureTypeStyle>{0}</FeatureTypeStyle>", sld);
                }
            }

            // create a complete SLD
            string layer = System.Enum.GetName(typeof(GeometryTypeEnum), geometryType);
            // The NamedLayer name is the enum name as declared, not the lower-cased form used in
            // the URL's layer list.
            string xml = string.Format("<StyledLayerDescriptor version=\"1.0.0\" xsi:schemaLocation=\"http://www.opengis.net/sld StyledLayerDescriptor.xsd\" xmlns=\"http://www.opengis.net/sld\" xmlns:ogc=\"http://www.opengis.net/ogc\" xmlns:xlink=\"http://www.w3.org/1999/xlink\" xmlns:xsi=\"http://www.w3.org/2001/XMLSchema-instance\"><NamedLayer><Name>{0}</Name><UserStyle><Title>Incidents_AS</Title>{1}</UserStyle></NamedLayer></StyledLayerDescriptor>",
                layer,
                 sld);

            // Re-parsing only reformats the document; if it fails, the unformatted string is sent
            // as it is.
            try
            {
                xml = System.Xml.Linq.XDocument.Parse(xml).ToString();
            }
            catch { }

            // The XML is appended as is after "SLD_BODY=", encoded as UTF-8.
            return System.Text.ASCIIEncoding.UTF8.GetBytes(string.Format("SLD_BODY={0}", xml));
        }

        /// <summary>
        /// Plain text replacement, so it touches only Rule start tags written exactly as
        /// "&lt;Rule&gt;".
        /// </summary>
        private string AddOGCNamespace(string sld)
        {
            return sld.Replace("<Rule>", "<Rule xmlns:ogc=\"http://www.opengis.net/ogc\">");
        }

        /// <summary>
        /// Replaces the content of every ogc:PropertyName, in any element, with Label, so the
        /// server is only asked for that field.
        /// </summary>
        private string ReplaceTextSymbolizerField(string sld)
        {
            // Matches only names without child elements; "[^<]{0,}" stops at the next tag.
            Regex pattern = new Regex(@"<ogc:PropertyName>[^<]{0,}</ogc:PropertyName>", RegexOptions.IgnoreCase | RegexOptions.Singleline);

            return pattern.Replace(sld, "<ogc:PropertyName>Label</ogc:PropertyName>");
        }

        /// <summary>
        /// Works out the map bounding box that fills the panel at a fixed scale, centred on a
        /// per-type point.
        /// </summary>
        private Point[] GetBounds()
        {
            // Define real world bounds.
            var realWorldBounds = Rectangle.FromLTRB(520045, 160158, 521359, 161133);

            // Size of stage (in pixels), as we have one image we don't bother looking up what each one should be.

            var stageSize = new Size(3538, 2630);

            // Calculate scale factor.
            float scaleX = (float)stageSize.Width / (float)realWorldBounds.Width;
            float scaleY = (float)stageSize.Height / (float)realWorldBounds.Height;

            Size panelSize = this.Size;

            Point start = Point.Empty;
            Point end = Point.Empty;
            switch (this.geometryType)
            {
                case GeometryTypeEnum.Point:
                    start = new Point(520487, 160731);
                    break;
                case GeometryTypeEnum.LineString:
                    start = new Point(520572, 160686);
                    break;
                case GeometryTypeEnum.Polygon:
                    start = new Point(520581, 160636);
                    break;
            }

            // With scaleX = 3538/1314 ≈ 2.6925 and scaleY = 2630/975 ≈ 2.6974, a 400×300 panel
            // centred at (520487, 160731) gives X = (int)(520487 - 200/2.6925) = 520412, Y =
            // 160675, width 148 and height 111. Half sizes use integer division, and the casts
            // truncate. A type outside the three cases keeps start at (0, 0).
            var viewBounds = new Rectangle((int)(start.X - ((panelSize.Width / 2) / scaleX)),
                (int)(start.Y - ((panelSize.Height / 2) / scaleY)),
                (int)(panelSize.Width / scaleX),
                (int)(panelSize.Height / scaleY));

            // Returns the minimum corner and then the maximum corner, which GetPreviewImageUrl
            // writes as the BBOX values in that order.
            return new Point[] { new Point(viewBounds.X, viewBounds.Top), new Point(viewBounds.Right, viewBounds.Bottom) };
        }

        /// <summary>
        /// Runs for each buffered update. Mapfile, layers and bounds come from the fields and the
        /// current panel size; only the style is taken from the event data.
        /// </summary>
        private void UpdatePreview_Tick(object sender, EventBufferTickArgs<UpdatePreviewEventArgs> e)
        {
            var bounds = GetBounds();

            string imageUrl = GetPreviewImageUrl(mapfile, string.Join(",", layerNames), bounds[0], bounds[1]);

            // The event's SLD is preferred; null data or an empty SLD falls back to the style
            // field set by UpdateImage.
            string finalSld = e.Data == null ? sld : string.IsNullOrEmpty(e.Data.SLD) ? sld : e.Data.SLD;

            byte[] sldData = GetSLDData(finalSld);

            // The SLD_BODY payload is sent as a form post, so the content type is set to match.
            List<KeyValuePair<string, string>> headers = new List<KeyValuePair<string, string>>();
            headers.Add(new KeyValuePair<string, string>("Content-Type", "application/x-www-form-urlencoded"));
            webrequest.RequestHeaders = headers.ToArray();

            webrequest.MakePostWebRequest(imageUrl, sldData);
        }

        /// <summary>
        /// Shows the response as the background only for a 200 response whose content type is PNG,
        /// JPEG or GIF.
        /// </summary>
        private void webrequest_RequestFinished(object sender, AsyncWebRequestFinishedArgs e)
        {
            if (e.StatusCode != HttpStatusCode.OK)
            {
                return;
            }

            string contentType = "";

            // Header names are compared case-insensitively; with no content-type header the value
            // stays empty and is treated as a non-image.
            foreach (var kvp in e.ResponseHeaders)
            {
                if (kvp.Key.Equals("content-type", StringComparison.OrdinalIgnoreCase))
                {
                    contentType = kvp.Value;
                    break;
                }
            }

            // A non-image reply, such as a server error document, has its body read to the end,
            // and the method returns with the current background unchanged.
            if (!contentType.Equals("image/png", StringComparison.OrdinalIgnoreCase) &&
                (!contentType.Equals("image/jpeg", StringComparison.OrdinalIgnoreCase)) &&
                (!contentType.Equals("image/gif", StringComparison.OrdinalIgnoreCase)))
            {
                StringBuilder strings = new StringBuilder();

                using (StreamReader reader = new StreamReader(e.responseStream))
                {
                    using (StringWriter writer = new StringWriter(strings))
                    {
                        writer.Write(reader.ReadToEnd());
                    }
                }

                return;
            }

            // Updating is true only while the response is being turned into the new background
            // image.
            Updating = true;

            var realWorldBounds = Rectangle.FromLTRB(520045, 160158, 521359, 161133);

            // Size of stage (in pixels), as we have one image we don't bother looking up what each one should be.

            var stageSize = new Size(3538, 2630);

            // Calculate scale factor.
            float scaleX = (float)stageSize.Width / (float)realWorldBounds.Width;
            float scaleY = (float)stageSize.Height / (float)realWorldBounds.Height;

            Size panelSize = this.Size;

            Point start = Point.Empty;
            Point end = Point.Empty;
            switch (this.geometryType)
            {
                case GeometryTypeEnum.Point:
                    start = new Point(520487, 160731);
                    break;
                case GeometryTypeEnum.LineString:
                    start = new Point(520572, 160686);
                    break;
                case GeometryTypeEnum.Polygon:
                    start = new Point(520628, 160618);
                    break;
            }


            var viewBounds = new Rectangle((int)(start.X - ((panelSize.Width / 2) / scaleX)),
                (int)(start.Y - ((panelSize.Height / 2) / scaleY)),
                (int)(panelSize.Width / scaleX),
                (int)(panelSize.Height / scaleY));

            // The bitmap has the panel's current size, so the displayed image matches the panel
            // even if the response differs in size.
            Bitmap image = new Bitmap(this.Width, this.Height);
            using (Graphics gfx = Graphics.FromImage(image))
            {
                using (Image img = Bitmap.FromStream(e.responseStream))
                {
                    if (img != null)
                    {
                        // Draws using the panel's size from the origin as both source and
                        // destination, so only that part of the response image is copied.
                        gfx.DrawImage(img, new Rectangle(Point.Empty, Size), new Rectangle(Point.Empty, Size), GraphicsUnit.Pixel);
                        BackgroundImage = image;
                    }
                    else
                    {
                        BackgroundImage = null;
                    }

                    e.responseStream.Close();
                }
            }

            // Reset after drawing, so Updating reads false again once the new background is set.
            Updating = false;
        }


        /// <summary>
        /// Draws "No styles" just above the vertical centre and "currently defined" just below it
        /// on a white, panel-sized bitmap; the panel needs a nonzero size for the Bitmap.
        /// </summary>
        public void ShowNoStylesDefinedMessage()
        {
            Bitmap image = new Bitmap(this.Width, this.Height);
            using (Graphics graphics = Graphics.FromImage(image))
            {
                graphics.FillRectangle(new SolidBrush(System.Drawing.Color.White), new Rectangle(0, 0, image.Width, image.Height));

                string text = "No styles";
                SizeF size = graphics.MeasureString(text, Font);
                // For a 300-pixel-high panel and 15-pixel text, the first line's top is at 150 -
                // 15 = 135.
                PointF point = new PointF((image.Width / 2 - size.Width / 2), (image.Height / 2 - size.Height));
                graphics.DrawString(text, Font, new SolidBrush(System.Drawing.Color.Black), point);

                text = "currently defined";
                size = graphics.MeasureString(text, Font);
                // The second line starts at 150 + 15 = 165, leaving a one-line gap between the two
                // lines.
                point = new PointF((image.Width / 2 - size.Width / 2), (image.Height / 2 + size.Height));
                graphics.DrawString(text, Font, new SolidBrush(System.Drawing.Color.Black), point);
            }

            BackgroundImage = image;
        }
        
        /// <summary>
        /// Returns false for any parse failure, including null input, instead of throwing.
        /// </summary>
        private bool CheckValidXMLDocument(string xml)
        {
            try
            {
                XDocument.Parse(xml);
            }
            catch (Exception)
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Set only by webrequest_RequestFinished; callers can read it but not change it.
        /// </summary>
        public bool Updating { get; private set; }

        #endregion Constructor

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }


        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
        }
    }

    #region Event args classes

    /// <summary>
    /// Fixed at construction and read-only afterwards; UpdatePreview_Tick reads only SLD from it.
    /// </summary>
    public class UpdatePreviewEventArgs
    {
        public UpdatePreviewEventArgs(string mapfile, Point bl, Point tr, GeometryTypeEnum geometryType, string baseLayer, string sld)
        {
            Mapfile = mapfile;
            BottomLeft = bl;
            TopRight = tr;
            GeometryType = geometryType;
            BaseLayer = baseLayer;
            SLD = sld;
        }

        public string Mapfile { get; private set; }
        public Point BottomLeft { get; private set; }
        public Point TopRight { get; private set; }
        public GeometryTypeEnum GeometryType { get; private set; }
        public string BaseLayer { get; private set; }
        public string SLD { get; private set; }
    }
    #endregion Event args classes
}
