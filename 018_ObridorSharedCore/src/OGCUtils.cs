/*
 * Recognizes catalogue service (CSW) requests and reads the operation name and version from a CSW
 * XML request body. CheckForCSWRequest uses the HTTP method and content type to decide whether to
 * check query parameters or the posted XML. GetCSWRequestDetails reads the root element and the
 * ows:Version element of a posted document.
 */
using System.IO;
using System.Xml.XPath;

namespace Obridor.Shared.Core
{
  public static class OGCUtils
  {
    public static bool CheckForCSWRequest( string requestType, string contentType, System.Collections.Specialized.NameValueCollection parameters, byte[] inputStream)
    {
      bool success = false;
      // GET requests and form-encoded bodies are judged by the SERVICE parameter alone. Any other
      // method, or a POST with an empty body, gives false.
      if (requestType.Equals("GET", System.StringComparison.OrdinalIgnoreCase) || contentType.Equals("application/x-www-form-urlencoded", System.StringComparison.OrdinalIgnoreCase))
      {
        if (!string.IsNullOrEmpty(parameters["SERVICE"]) && parameters["service"].Equals("CSW", System.StringComparison.OrdinalIgnoreCase))
        {
          success = true;
        }
      }
      else if (requestType.Equals("POST", System.StringComparison.OrdinalIgnoreCase) && inputStream != null && inputStream.Length != 0)
      {
        using (StreamReader reader = new StreamReader(new MemoryStream(inputStream)))
        {
          XDocumentUtils xml = XDocumentUtils.Create(reader);
          if (xml != null)
          {
            xml.AddNamespace("csw", "http://www.opengis.net/cat/csw/2.0.2");
            xml.AddNamespace("ows", "http://www.opengis.net/ows");
            // Only a root GetCapabilities element in the CSW namespace counts, so other CSW
            // operations posted as XML return false.
            if (xml.ElementExists("/csw:GetCapabilities"))
            {
              success = true;
            }
          }
        }
      }

      return success;
    }

    public static string[] GetCSWRequestDetails(Stream stream)
    {
      var requestDetails = new System.Collections.Generic.List<string>(2);
      using (var reader = new StreamReader(stream))
      {
        XDocumentUtils xmlDoc = XDocumentUtils.Create(reader);
        xmlDoc.AddNamespace("csw", "http://www.opengis.net/cat/csw/2.0.2");
        xmlDoc.AddNamespace("ows", "http://www.opengis.net/ows");

        var operationName = xmlDoc.Document.Root.Name;
        requestDetails.Add(operationName.LocalName);

        var version = xmlDoc.XPathSelectElement("//ows:Version");
        if (version != null)
        {
          requestDetails.Add(version.Value);
        }
        else
        {
          requestDetails.Add("");
        }
      }

      // On return there are two entries: the operation name, then the version or an empty string.
      return requestDetails.ToArray();
    }
  }
}
