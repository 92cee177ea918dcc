using Obridor.Shared.Core;
using log4net;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.IO;
using System.Net;
using System.Text.RegularExpressions;
using System.Threading;
using System.Web;
using System.Windows.Forms;

using Obridor.Studio.Controls.SplitContainerWithGrip;
using Obridor.Shared.Config;
using Obridor.Studio.Controls.Webbrowser;

namespace Obridor.Studio.Controls.MapViewer
{
	public partial class MapViewer : UserControl
	{
		private bool mapviewerIssueReported;
		private System.Windows.Forms.Timer _Timer;
		private bool _AlreadyErrored=false;
		private string htmlToLoad;
		#region Declarations
		private static readonly log4net.ILog logger = LogManager.GetLogger("MapViewer");
		private MapViewerStateControl _MapViewerStateControl = new MapViewerStateControl();
		private string _MapFile = "";
		private List<Layer> _CurrentLayers = new List<Layer>();
		private List<Layer> _Layers = new List<Layer>();
		private List<EventHandler> _ParentChanges = new List<EventHandler>();
		#endregion
		public MapViewer()
		{
			InitializeComponent();
			// Disabled until the first LoadHtml, so no polling happens before a page exists.
			_Timer = new System.Windows.Forms.Timer
			{
				Enabled=false,
				Interval=500
			};
			_Timer.Tick += _Timer_Tick;
			layerControl.Scroll += LayerControl_Scroll;
			browserControl.BrowserReady += Webbrowser_BrowserReady;
			browserControl.HandleCreated += Webbrowser_HandleCreated;
			browserControl.HandleDestroyed += Webbrowser_HandleDestroyed;
			browserControl.AttachTo(browserPanel);
		}
		public void Webbrowser_HandleDestroyed(object sender, EventArgs e)
		{
			logger.Debug("Handle Destroyed");
		}
		public void Webbrowser_HandleCreated(object sender, EventArgs e)
		{
			logger.Debug("Handle Created");
		}
		public void Webbrowser_Shown(object sender, EventArgs e)
		{
			browserControl.Present(this.ParentForm);
		}
		void Webbrowser_BrowserReady(object sender, EventArgs e) {
			// After 100 ms, navigates to URL if one is set.
			pauseTimer = new System.Threading.Timer(new System.Threading.TimerCallback(GoCallBack), null, 100, System.Threading.Timeout.Infinite);
		}
		private void _Timer_Tick(Object sender,EventArgs e)
		{
			CheckForMapError();
		}
		public void ShowMap(string mapFile, int[] startupBounds)
		{
			_MapFile = mapFile;
			string url = MapServerUrl.Trim();
			if (!url.EndsWith("?"))
			{
				url += "?";
			}
			string bounds = string.Join(" ", startupBounds);
			// Example: bounds {0, 0, 100, 50} give mapext=0 0 100 50. Backslashes in the map path
			// become forward slashes.
			url += "mode=browse&template=openlayers&map=" + _MapFile.Replace(@"\", "/")+ @"&mapext="+ bounds;
			logger.DebugFormat("Requesting map browser: {0}", url);
			string html = "";
			var request = (HttpWebRequest)WebRequest.Create(url);
			// Redirects are not followed, so a 3xx status counts as a failure below.
			request.AllowAutoRedirect = false;
			//Needed to stop it being cached, stops the map being reset
			request.CachePolicy = new System.Net.Cache.RequestCachePolicy(System.Net.Cache.RequestCacheLevel.BypassCache);
			request.Method = "GET";
			HttpWebResponse response = null;

			HttpStatusCode statusCode;

            string errorMessage = "";
			try
			{
				response = (HttpWebResponse)request.GetResponse();
				statusCode = response.StatusCode;
			}
			catch (WebException exception)
			{
				var errorResponse = exception.Response as HttpWebResponse;
				// With no HTTP response at all, ServiceUnavailable is reported in its place.
				statusCode = errorResponse != null ? errorResponse.StatusCode : HttpStatusCode.ServiceUnavailable;
                errorMessage = exception.Message;
				logger.Error("Exception while fetching map browser", exception);
			}

			if (statusCode != HttpStatusCode.OK)
			{
                string message = string.Format("There was a problem communicating with MapServer. Please check the Url in the configuration\r\n[Status code: {0}]\r\n{1}", statusCode, errorMessage);
                logger.DebugFormat(message);

				AutoMessageBox.Show(this, message, "Communication problem", MessageBoxButtons.OK, MessageBoxIcon.Warning);
				// On failure htmlToLoad keeps its old page and the error timer is not started.
				return;
			}

			using (var receiveStream = response.GetResponseStream())
			using (var readStream = new StreamReader(receiveStream))
			{
				html = readStream.ReadToEnd();
			}

			//Insert this here, and make sure it's before the map is initialised!

			int index = html.IndexOf("</script>", System.StringComparison.OrdinalIgnoreCase) + 9;
			string toInsert = @"
		<script type='text/javascript'>
			OpenLayers.Tile.Image.prototype.positionImage2 = OpenLayers.Tile.Image.prototype.positionImage;
			
			OpenLayers.Tile.Image.prototype.positionImage = function() {{			
				if (this.url.indexOf('?') === -1)
					this.url += '?';
				else
					this.url += '&';					
					
				this.url += 'rnd=' + Math.random()

				this.positionImage2();
			}};
		</script>
		<base href='{0}mapserver/openlayers/' />
        <style>
            #map {{
                width: 100% !important;
                height: 100% !important;
            }}
        </style>
			";
			 // Inserted right after the first closing script tag so the tile patch runs before the
			 // map is built. The patch appends a random rnd parameter to every tile URL so tiles
			 // are never served from cache. The base tag resolves the page's relative paths under
			 // the web service URL plus "mapserver/openlayers/", with a slash added when the URL
			 // lacks one. Braces are doubled because the block passes through string.Format.
			 htmlToLoad = html.Insert(index, string.Format(toInsert, App.Config.WebService.URL + (App.Config.WebService.URL.EndsWith("/")?"":"/")));

			if (browserControl.IsHandleCreated)
            {
                LoadHtml();
            }
            else
            {
				logger.Debug("Assigning HandleCreated for loading HTML - browser control handle is not created");
                // Loading waits until the browser has a handle. The handler removes itself, so it
                // runs once.
                browserControl.HandleCreated += LoadHtml_HandleCreated;
			}
		}
		private void LoadHtml_HandleCreated(object sender, EventArgs e)
		{
			logger.Debug("Unassigning handler for HandleCreated for loading HTML");
			browserControl.HandleCreated -= LoadHtml_HandleCreated;
			logger.Debug("Creating pause timer and using callback for loading HTML");
			// One-shot 100 ms delay. The callback runs on a thread-pool thread, not the UI thread.
			pauseTimer = new System.Threading.Timer(new System.Threading.TimerCallback(LoadHtmlCallBack), null, 100, System.Threading.Timeout.Infinite);

		}
		public void LoadHtmlCallBack(object stateinfo)
		{
			logger.Debug("HTML loading callback - disposing of pause timer");
			pauseTimer.Dispose();
			BeginInvoke(new MethodInvoker(LoadHtml));
		}
		private void LoadHtml()
		{
			logger.Debug("Loading HTML in MapViewer");
			browserControl.LoadHtml(htmlToLoad, "http://webbrowser/");
			// From here on, CheckForMapError polls every 500 ms.
			_Timer.Enabled = true;
			logger.Debug("Timer enabled");
		}
		public void SetLayers()
		{
			_CurrentLayers.Clear();
			foreach (CheckBox c in layerControl.Controls)
			{
				// The layer must already be registered for _MapFile under this name. Storing
				// Enabled keeps the checks when the list is rebuilt.
				Layer layer=_MapViewerStateControl[_MapFile][((Layer)c.Tag).Name];
				layer.Enabled = (c.CheckState == CheckState.Checked);
				if (c.CheckState == CheckState.Checked)
				{
					_CurrentLayers.Add(layer);
				}
			}
			RefreshMap();
		}
		public void ResizeMap()
		{
			if(browserControl.Visible){
			}
		}
		public async void RefreshMap()
		{
			// Until the page has loaded, the selection is saved but the map is not redrawn.
			if (!browserControl.IsHandleCreated || browserControl.IsLoading || !browserControl.HasContext || !browserControl.MainFrameLoaded)
			{
				logger.Debug("Not refreshing map - browser control not ready");
				return;
			}

			logger.Debug("Refreshing map");

			// Saves center and zoom, removes every non-base layer, adds one single-tile MapServer
			// layer per selected name, then moves back to the saved view. Non-base layers are
			// collected first so removal does not disturb the loop over map.layers.
			string script
				= @"
                var layerNames = [{2}];
                var debug = false;

                if (!window.map) {{
                    alert('No map found!');
                    return null;
                }}
                

	            window.longitude = window.map.getCenter().lon;
	            if (debug) {{ alert('Long: ' + window.longitude); }}

	            window.latitude =  window.map.getCenter().lat;
	            if (debug) {{ alert('Lat: ' + window.latitude); }}
							
	            window.zoom =  window.map.getZoom();
	            if (debug) {{ alert('Zoom: ' + window.zoom); }}

	            window.maxExtents =  window.map.getMaxExtent().toArray();
	            if (debug) {{ alert('Max. extents: ' + window.maxExtents); }}

	            window.maxResolution =  window.map.getMaxResolution();
	            if (debug) {{ alert('Max. resolution: ' + window.maxResolution); }}

                const removableLayers = [];
				for (const layer of map.layers) {{
                    if (layer.isBaseLayer) {{  
                        if (debug) {{ alert(`skipping base layer: '${{layer.name}}'`); }}
                        continue; 
                    }}
                    removableLayers.push(layer);
                }}

                for (const removable of removableLayers) {{                
                    if (debug) {{ alert(`removing layer: '${{removable.name}}'`); }}
                    window.map.removeLayer(removable);
                }}

                for (const layerName of layerNames) {{
                    let newLayer = new OpenLayers.Layer.MapServer('MapServer Layer - ' + layerName,
	                    '{0}map={1}&',
	                    {{layers: layerName }},
	                    {{singleTile: 'true', ratio:1 }} );

                    if (debug) {{ alert(`new layer created: '${{layerName}}'`); }}
                    newLayer.setIsBaseLayer(false);
                    window.map.addLayer(newLayer);
                    newLayer.setVisibility(true);  
                    if (debug) {{ alert(`new layer added to map: '${{layerName}}'`); }}
                }}

                window.map.moveTo(new OpenLayers.LonLat(window.longitude, window.latitude), window.zoom, {{}});
                if (debug) {{ alert(`Moved map to (${{window.longitude}}, ${{window.latitude}}) at zoom level ${{window.zoom}}`); }}
	
                if (debug) {{ alert('finished meddling with the map'); }}
                
                return {{
                    'latitude': window.latitude,
                    'longitude': window.longitude,
                    'zoom': window.zoom
                }} ";



			List<string> layerNames = new List<string>();
			foreach (Layer layer in _CurrentLayers)
			{
				// Names are escaped for JavaScript and quoted, e.g. roads and rivers give 'roads','rivers'.
				// With nothing checked the list is empty and all overlays are removed.
				layerNames.Add("'" + HttpUtility.JavaScriptStringEncode(layer.Name) + "'");
			}
			script = string.Format(script, MapServerUrl, HttpUtility.JavaScriptStringEncode(_MapFile), string.Join("," ,layerNames));

			double? longitude = null;
			double? latitude = null;
			int? zoom = null;
			try
			{
				logger.Debug("Running map refresh Javascript");
				// A missing or non-numeric result throws in these casts and is handled below.
				dynamic returnValue =( await browserControl.RunScriptWithReturnAsync(script)).Result;
				longitude = (double)returnValue.longitude;
				latitude = (double)returnValue.latitude;
				zoom = (int)returnValue.zoom;
				logger.Debug(string.Format("Map refresh Javascript returned: longitude '{0}', latitude '{1}', zoom '{2}'", longitude, latitude, zoom));
			}
			catch (Exception e)
			{
				string userFriendlyMessage =
					"It appears that the viewer is having problems creating the view when refreshing the map";
				logger.Error(userFriendlyMessage, e);
				// The box appears only once per viewer because the flag is never cleared.
				if (!mapviewerIssueReported)
				{
					AutoMessageBox.Show(this,
										userFriendlyMessage,
										Application.ProductName, MessageBoxButtons.OK, MessageBoxIcon.Information);
					mapviewerIssueReported = true;
				}
			}

 			// The view is stored only when all three values came back.
 			if (longitude != null && latitude != null && zoom != null)
			{
				_MapViewerStateControl[_MapFile].MapState.Longitude = Convert.ToDouble(longitude);
				_MapViewerStateControl[_MapFile].MapState.Latitude = Convert.ToDouble(latitude);
				_MapViewerStateControl[_MapFile].MapState.Zoom = Convert.ToInt32(zoom);
			}
		}
		void LayerSelection_Changed(object sender, EventArgs e)
		{
			SetLayers();
		}
		#region Properties
		public List<Layer> Layers
		{
			set
			{
				// Registers the list under the current _MapFile, so the map file must be set
				// first.
				_MapViewerStateControl.Add(_MapFile, value);
				if (bgw == null)
				{
					bgw = new BackgroundWorker();
					bgw.DoWork += new DoWorkEventHandler(Layers_DoWork);
					bgw.RunWorkerCompleted += new RunWorkerCompletedEventHandler(Layers_RunWorkerCompleted);
				}
				bgw.RunWorkerAsync();
			}
		}
		void Layers_DoWork(object sender, DoWorkEventArgs e)
		{
			List<Control> control = new List<Control>();
			foreach (Layer layer in _MapViewerStateControl[_MapFile].Layers)
			{
				// Layers without a name get no checkbox.
				if (string.IsNullOrEmpty(layer.Name))
				{
					continue;
				}
				CheckBox cb = new CheckBox();
				cb.Text = layer.Name;
				cb.Tag = layer;
				cb.AutoSize = true;
				if (layer.Enabled)
				{
					cb.Checked = true;
				}
				// Attached after Checked is set, so building the list does not trigger SetLayers.
				cb.CheckStateChanged += LayerSelection_Changed;
				control.Add(cb);
			}
			_Layers = (List<Layer>)e.Argument; ;
			e.Result = control;
		}
		void Layers_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
		{
			bgw.Dispose();

			layerControl.SuspendLayout();
			layerControl.Controls.Clear();
			layerControl.Controls.AddRange(((List<Control>)e.Result).ToArray());
			layerControl.ResumeLayout(true);
			layerControl.PerformLayout();
			layerControl.Refresh();
		}
		void LayerControl_Scroll(object sender, ScrollEventArgs e)
		{
			layerControl.PerformLayout();
		}
		public string MapServerUrl { get; set; }
		public string MapFilename { get; set; }
		#endregion
		#region Map Browser stuff
		private async void CheckForMapError()
		{
			if (!browserControl.HasContext || !browserControl.IsHandleCreated)
			{
				logger.Debug(string.Format("Browser control not ready (hasContext: {0}; IsHandleCreated: {1}", browserControl.HasContext, browserControl.IsHandleCreated));
				return;
			}
			// OpenLayers marks tiles that failed to load with the olImageLoadError class.
			string wbrScript = @"
                errorImages = document.querySelectorAll(""img.olImageLoadError"");
                if (errorImages)
                {
                    return errorImages[0].src;
                }
                else {
                    return null;
                }";
            string errorImageUrl = (string)(await browserControl.RunScriptWithReturnAsync(wbrScript)).Result;
			if (string.IsNullOrEmpty(errorImageUrl))
			{
				// Clearing the flag lets the next failure be reported again.
				_AlreadyErrored = false;
				return;
			}
			if (_AlreadyErrored)
			{
				return;
			}

			// The failing tile URL is fetched again to read MapServer's error page.
			string html=RequestMapImage(errorImageUrl);
			if (string.IsNullOrEmpty(html))
			{
				return;
			}

            // Takes the text between the body tags. Singleline lets it span lines.
            Match match = Regex.Match(html, @"(?<=<body[^>]*>)(.*?)(?=</body>)", RegexOptions.IgnoreCase | RegexOptions.Singleline);
			if (!match.Success)
			{
				return;
			}

			string errorText = match.Value;
			errorText = HttpUtility.HtmlDecode(errorText).Trim();

			// Set before the modal box opens, so timer ticks while it is shown return early.
			_AlreadyErrored = true;
			logger.ErrorFormat("Error rendering the map image:\r\n{0}", errorText);
			AutoMessageBox.Show(errorText, "Map Render Error", MessageBoxButtons.OK, MessageBoxIcon.Warning);
		}
		private string RequestMapImage(string url)
		{
			logger.DebugFormat("Received request to load map image: {0}", url);
			Uri uri = new Uri(url);
			// Relative tile URLs are resolved against the web URL from the configuration.
			if (!uri.IsAbsoluteUri)
			{
				logger.DebugFormat("Url isn't absolute, merging with Web Url: {0}", App.Config.Web.URL);
				uri = new Uri(new Uri(App.Config.Web.URL, UriKind.Absolute), uri);
				url = uri.AbsoluteUri;
				logger.DebugFormat("Merged Urls together: {0}", url);
			}

			logger.DebugFormat("Requesting map image: {0}", url);

			return WebUtils.GetUrlResponse(url);
		}
		#endregion
		#region Map Browser events
		private void chkListLayers_ItemCheck(object sender, EventArgs e)
		{
			SetLayers();
		}
		private void wbrMapViewer_Navigated(object sender, WebBrowserNavigatedEventArgs e)
		{
			SetLayers();

		}
		private void wbrMapViewer_Navigating(object sender, WebBrowserNavigatingEventArgs e)
		{
			System.Console.Write("Hello World!");
		}
		#endregion
		public void StopTimer()
		{
			// LoadHtml turns polling back on.
			_Timer.Enabled = false;
			logger.Debug("Timer disabled");

		}
	}
}
