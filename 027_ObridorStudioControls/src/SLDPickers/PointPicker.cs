/*
 * Builds a point style by gathering the legend title, the min and max scale denominators and the
 * SLD fragments from the point and label symbolizer controls. These are passed as XSLT parameters
 * to the base picker's GetSLD overload. The constructor fills the base format string with the
 * picker name to form the stylesheet text. DefaultSLD gives a fixed red circle of size 6.
 */
namespace Obridor.Studio.Controls.SLDPickers
{
    using System.Windows.Forms;
    using System.Xml.Xsl;
    using log4net;
    using Controls.SLDPickers.Symbolizers;
    using Controls.ZoomScaleMinMax;

    #region PointPicker
    public partial class PointPicker : BasePicker
    {
        private static readonly ILog logger = LogManager.GetLogger("Obridor.Studio.Controls");

        public PointPicker()
        {
            logger.Debug("Creating PointPicker() control");
            
            xslt = string.Format(baseXslt, "PointPicker");

            InitializeComponent();
           
        }

        public string GetSLD()
        {
            logger.Debug("Getting PointPicker SLD");

            point1.GetSLD();

            // Each parameter is added with an empty namespace URI, so the stylesheet must declare
            // these exact names with no namespace prefix.
            XsltArgumentList arguments = new XsltArgumentList();
            arguments.AddParam("min-scale-denom", "", zoomScaleMinMax.MinScaleDenominator);
            arguments.AddParam("max-scale-denom", "", zoomScaleMinMax.MaxScaleDenominator);
            arguments.AddParam("style-name", "", txtStyleName.Text);
            arguments.AddParam("point", "", point1.GetSLD());
            arguments.AddParam("label", "", label1.GetSLD());

            return GetSLD(arguments);
        }

        public string DefaultSLD
        {
            get
            {
                return @"<FeatureTypeStyle><Rule><PointSymbolizer><Graphic><Mark><WellKnownName>circle</WellKnownName><Fill><CssParameter name=""fill"">#FF0000</CssParameter></Fill></Mark><Size>6</Size></Graphic></PointSymbolizer></Rule></FeatureTypeStyle>";
            }
        }
    }
    #endregion
}
