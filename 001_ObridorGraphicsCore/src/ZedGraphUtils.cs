/*
 * Turns pairs of DataTable columns into ZedGraph charts and renders them as a PNG image into a
 * memory stream. Callers set the size, titles and display flags, add one or more series with
 * AddLinePlot, then call RefreshChart to draw. RemoveAll or ClearChart starts over. Non-pie series
 * all go onto one shared working pane, which is listed once in GraphPanes, while each pie series
 * builds and lists its own pane. Running X and Y extremes are kept across series and drive the
 * optional Y step.
 */
using System;
using System.Collections;
using System.Data;
using System.IO;
using System.Drawing;
using System.Drawing.Imaging;
using System.Drawing.Drawing2D;
using ZedGraph;

using Obridor.Shared.Core;
using log4net;


namespace Obridor.Graphics.Core
{
	public class ZedGraphUtils
	{
		#region Attributes
		/// <summary>
		/// Pixel size of the rendered bitmap. Both must be positive before RefreshChart, because a
		/// Bitmap cannot be created with a zero or negative side.
		/// </summary>
		private int _width;
		private int _height;
		private bool _showLegend;
		private bool _showXGrid;
		private bool _showYGrid;
		private MemoryStream _chartStream;
		/// <summary>
		/// Panes that RefreshChart draws: the shared working pane once for non-pie series, or one
		/// pane per pie series.
		/// </summary>
		private ArrayList _graphPanes;
		private LegendPosPlace _legendPos;
		private Legend _legend;
		#endregion

		#region Defined Enums
		public enum LegendPosPlace{TopRight, BottomLeft};
		#endregion

		#region Constructor
		public ZedGraphUtils()
		{
			this._graphPanes = new ArrayList();
			this._legend = new Legend();
			this._chartStream = new MemoryStream();
			this._graphPane = new GraphPane();
			this._masterPane = new MasterPane();
		}
		#endregion

		#region Properties
		public int Width
		{
			get{return this._width;}
			set{this._width=value;}
		}

		public int Height
		{
			get{return this._height;}
			set{this._height=value;}
		}

		public bool ShowLegend
		{
			get{return this._showLegend;}
			set{this._showLegend=value;}
		}

		/// <summary>
		/// Sets both grid flags at once. The flags only take effect in RefreshChart.
		/// </summary>
		public bool ShowGrid {
			set {
				this._showXGrid=value;
				this._showYGrid=value;
			}
		}

		public bool ShowXGrid {
			set {this._showXGrid=value;}
		}

		public bool ShowYGrid {
			set{this._showYGrid=value;}
		}

		public MemoryStream ChartStream{
			get{return this._chartStream;}
			set{this._chartStream = value;}
		}

		public ArrayList GraphPanes{
			get{return this._graphPanes;}
			set{this._graphPanes=value;}
		}

		public LegendPosPlace LegendReg
		{
			get{return this._legendPos;}
			set{this._legendPos=value;}
		}

		/// <summary>
		/// Writes straight into the current working pane. ClearChart replaces that pane and so
		/// discards the setting, so set it after clearing.
		/// </summary>
		public bool ShowBorder
		{
			set{this._graphPane.Border.IsVisible = value;}
		}

		/// <summary>
		/// Like ShowBorder, this goes to the current pane and is lost when ClearChart replaces it.
		/// </summary>
		public float XAxisFontSize{
			set{this._graphPane.XAxis.Scale.FontSpec.Size=value;}
		}

		public float YAxisFontSize{
			set{this._graphPane.YAxis.Scale.FontSpec.Size=value;}
		}
		#endregion

		#region Common Methods
		/// <summary>
		/// Empties the pane list before resetting the panes and extremes, so the next AddLinePlot
		/// seeds fresh min/max values.
		/// </summary>
		public void RemoveAll(){
			this.GraphPanes.Clear();
			this.ClearChart();
		}

		public void RefreshChart(string graphType){
			// With no series added, nothing is drawn and the stream is left untouched.
			if (this.GraphPanes.Count > 0){
				this._graphPane.Title.Text = this.Title;
				this._graphPane.XAxis.Title.Text = this.XAxisTitle;
				this._graphPane.YAxis.Title.Text = this.YAxisTitle;
				this._graphPane.Fill = new Fill(BackColor);
				// These flags only switch grids on. A false grid flag leaves the pane's existing
				// setting, while the legend is set both ways.
				if (this._showXGrid){
					this._graphPane.XAxis.MajorGrid.IsVisible = true;
				}
				if (this._showYGrid){
					this._graphPane.YAxis.MajorGrid.IsVisible = true;
				}
				if (this._showLegend){
					this._graphPane.Legend.IsVisible = true;
				}
				else{
					this._graphPane.Legend.IsVisible = false;
				}
				// AxisChange recomputes the automatic scale ranges from the current data before
				// drawing.
				this._masterPane.AxisChange();
				this._graphPane.AxisChange();
				Bitmap bmpImage = new Bitmap(this.Width,this.Height);
				System.Drawing.Graphics g = System.Drawing.Graphics.FromImage(bmpImage);
				g.SmoothingMode = SmoothingMode.HighQuality;
				// Pie mode draws every pane in GraphPanes side by side through the master pane.
				// The titles and fill set above belong to the working pane, which pie calls do not
				// add to the list.
				if (graphType == "Pie"){
					foreach (GraphPane pane in this.GraphPanes) {
						this._masterPane.Add(pane);
					}
					this._masterPane.SetLayout(g, PaneLayout.SingleRow);
					this._masterPane.Draw(g);
				}
				else{
					// Other types draw only the working pane, sized to 98% of the bitmap; for
					// example, 500x300 gives a 490x294 rectangle.
					Rectangle rect = new Rectangle(0,0,Convert.ToInt32(this.Width*0.98),Convert.ToInt32(this.Height*0.98));
					this._graphPane.ReSize(g,rect);
					this._graphPane.Draw(g);
				}
				// The PNG bytes are written at the stream's current position, and the position is
				// left after them, so a reader must seek back before reading.
				bmpImage.Save(this._chartStream,System.Drawing.Imaging.ImageFormat.Png);
			}
		}

		/// <summary>
		/// Adds one series (xColumn against yColumn) to the chart in the given graph type: Line,
		/// Line-Symbol-Fill, Line-Symbol-Band (a band from bandMin to bandMax behind the line),
		/// Bar, Bar-Pic (bars filled with the picture at picUrl) or Pie (one pane per call).
		/// yStep is the number of major steps on the Y axis (0 leaves it automatic).
		/// </summary>
		public void AddLinePlot(ref DataTable table, string sPlotTitle, string xColumn, string yColumn, Color plotColor, bool XDate, string graphType, double bandMin, double bandMax, int lineWidth, bool smooth, uint yStep, string picUrl){
			// Remembered for SimplifyXAxis, which only acts on Line-Symbol-Fill.
			this._sGraphType = graphType;
			// Classifying a column also sets the matching axis type on the working pane, even for
			// pie calls that then draw on their own pane.
			fieldType XfieldType = DetermineFieldType(table.Columns[xColumn].DataType.ToString(), this._graphPane, "X", XDate);
			fieldType YfieldType = DetermineFieldType(table.Columns[yColumn].DataType.ToString(), this._graphPane, "Y", XDate);
			if (graphType == "Pie"){
				this.GraphPanes.Add(DrawPieInPane(ref table, sPlotTitle, xColumn, yColumn, this._showLegend, XDate, XfieldType, YfieldType));
				return;
			}
			PointPairList points = new PointPairList();
			string[] labels = new string[table.Rows.Count];
			for (int i = 0; i < table.Rows.Count; i++){
				double x;
				// Dates become XDate values. Text columns get ordinal positions 1, 2, 3 that are
				// labelled with the text, and any other column must convert to double.
				if (XfieldType == fieldType.Date)
					x = new XDate(Convert.ToDateTime(table.Rows[i][xColumn]));
				else if (XfieldType == fieldType.String)
					x = i + 1;
				else
					x = Convert.ToDouble(table.Rows[i][xColumn]);
				labels[i] = table.Rows[i][xColumn].ToString();
				double y = Convert.ToDouble(table.Rows[i][yColumn]);
				// Extremes are seeded from the first row only while GraphPanes is empty, so they
				// accumulate over later series. For example, a first series with y values 3 and 7
				// gives 3..7, and a second series with y 10 widens this to 3..10.
				if (this.GraphPanes.Count == 0 && i == 0){
					this.Xgmin = this.Xgmax = x;
					this.Ygmin = this.Ygmax = y;
				}
				this.Xgmin = Math.Min(this.Xgmin, x); this.Xgmax = Math.Max(this.Xgmax, x);
				this.Ygmin = Math.Min(this.Ygmin, y); this.Ygmax = Math.Max(this.Ygmax, y);
				points.Add(x, y);
			}
			// The text labels come from this series alone, so a later text series overwrites them.
			if (XfieldType == fieldType.String)
				this._graphPane.XAxis.Scale.TextLabels = labels;
			// Holds only the row count of the latest date series, for SimplifyXAxis.
			if (XfieldType == fieldType.Date)
				this._iNumXDatePoints = table.Rows.Count;

			switch (graphType){
				case "Bar":
				case "Bar-Pic":
					BarItem bar = this._graphPane.AddBar(sPlotTitle, points, plotColor);
					// If the picture file is missing, the bar falls back to a solid fill in
					// plotColor.
					if (graphType == "Bar-Pic" && File.Exists(picUrl))
						bar.Bar.Fill = new Fill(Image.FromFile(picUrl), System.Drawing.Drawing2D.WrapMode.Tile);
					else
						bar.Bar.Fill = new Fill(plotColor);
					break;
				case "Line-Symbol-Fill":
					LineItem filled = this._graphPane.AddCurve(sPlotTitle, points, plotColor, SymbolType.Circle);
					filled.Symbol.Fill = new Fill(Color.White);
					// The area under the line is a vertical gradient from white to the plot color.
					filled.Line.Fill = new Fill(Color.White, plotColor, 90F);
					filled.Line.Width = lineWidth;
					filled.Line.IsSmooth = smooth;
					break;
				case "Line-Symbol-Band":
					LineItem banded = this._graphPane.AddCurve(sPlotTitle, points, plotColor, SymbolType.Circle);
					banded.Symbol.Fill = new Fill(plotColor);
					banded.Line.Width = lineWidth;
					banded.Line.IsSmooth = smooth;
					if (bandMax > bandMin){
						// X is a chart fraction and Y is a scale value, so the box spans the full
						// width from bandMax down by the band height. For example, bandMin 10 and
						// bandMax 20 shade 10..20 with a translucent plot color.
						BoxObj band = new BoxObj(0, bandMax, 1, bandMax - bandMin, Color.Empty, Color.FromArgb(60, plotColor));
						band.Location.CoordinateFrame = CoordType.XChartFractionYScale;
						band.ZOrder = ZOrder.E_BehindCurves;
						this._graphPane.GraphObjList.Add(band);
					}
					break;
				// Covers Line and any unrecognised type name: a plain line with no symbols.
				default:
					LineItem line = this._graphPane.AddCurve(sPlotTitle, points, plotColor, SymbolType.None);
					line.Line.Width = lineWidth;
					line.Line.IsSmooth = smooth;
					break;
			}
			// Uses the extremes of all series so far. For example, Y from 3 to 50 with yStep 4
			// gives ceil(47/4) = 12. A zero range is skipped, so the step never becomes 0.
			if (yStep > 0 && this.Ygmax > this.Ygmin)
				this._graphPane.YAxis.Scale.MajorStep = Math.Ceiling((this.Ygmax - this.Ygmin) / yStep);
			// Every non-pie series shares the working pane, so the pane is listed only once.
			if (!this.GraphPanes.Contains(this._graphPane))
				this.GraphPanes.Add(this._graphPane);
		}

		/// <summary>
		/// Replaces the working and master panes and zeroes the extremes, but leaves GraphPanes
		/// unchanged; RemoveAll also empties that list.
		/// </summary>
		public void ClearChart(){
			if (this._graphPane != null){
				this._graphPane = null;
				this._graphPane = new GraphPane();
			}
			this._masterPane = new MasterPane();
			// A zero gap and zero bottom margin pack the pie panes together. The master pane made
			// in the constructor does not get these settings.
			this._masterPane.InnerPaneGap = 0.0f;
			this._masterPane.Margin.Bottom = 0.0f;
			this.Xgmax = 0;
			this.Xgmin = 0;
			this.Ygmax = 0;
			this.Ygmin = 0;
		}
		#endregion
		#region Private/Utility/Helper methods
		private enum fieldType{Date, Numeric, String, Initialized}
		private static Random randomclr = new Random();
		
		/// <summary>
		/// Running extremes over every series added since GraphPanes was last emptied. ClearChart
		/// zeroes them.
		/// </summary>
		private double Xgmin;
		private double Xgmax;
		private double Ygmin;
		private double Ygmax;

		private GraphPane _graphPane;
		private MasterPane _masterPane;

		/// <summary>
		/// Only acts on a Line-Symbol-Fill chart. It sets monthly major X ticks with a step chosen
		/// from the date row count and splits the Y range into two major steps. It reads the Y
		/// scale's current Min and Max, so call it after those have been computed.
		/// </summary>
		public void SimplifyXAxis() {
			if (this._sGraphType == "Line-Symbol-Fill"){
                this._graphPane.XAxis.Scale.MajorUnit = DateUnit.Month;
                if (_iNumXDatePoints > 3) {
                    // An odd count uses integer half, so 7 points give a step of 3. An even count
                    // uses n-1, so 6 points give 5.
                    if (MathUtils.IsOdd(_iNumXDatePoints)) {
                        this._graphPane.XAxis.Scale.MajorStep = Convert.ToDouble(_iNumXDatePoints / 2 );
                    }
                    else {
                        this._graphPane.XAxis.Scale.MajorStep = Convert.ToDouble(_iNumXDatePoints - 1);
                    }
                }
                else {
                    this._graphPane.XAxis.Scale.MajorStep = 1;
                }
                this._graphPane.YAxis.Scale.MajorStep = (this._graphPane.YAxis.Scale.Max - this._graphPane.YAxis.Scale.Min)/2;
                if (string.IsNullOrEmpty(Title))
                {
                    // With no title, the top is raised by a twelfth; for example, a max of 120
                    // becomes 130.
                    this._graphPane.YAxis.Scale.Max += this._graphPane.YAxis.Scale.Max / 12;
                }
            }
		}

		private string _sGraphType = string.Empty;

		/// <summary>
		/// Swaps in a fresh working pane without touching the master pane or the extremes, unlike
		/// ClearChart.
		/// </summary>
		private void ClearPane() {
			if (this._graphPane != null){
				this._graphPane = null;
				this._graphPane = new GraphPane();
			}
		}

		private int _iNumXDatePoints;

		/// <summary>
		/// Draws until the value lies in (0, 0.2]; for example, 0.57 is rejected and 0.13 is
		/// returned as the pie slice displacement.
		/// </summary>
		private double RandomOffSet() {
			double sVal = 0;
			Random ran = new Random();
			while (sVal>0.2 || sVal == 0) {
				sVal = ran.NextDouble();
			}
			return sVal;
		}

		public string Title;
		public string XAxisTitle;
		public string YAxisTitle;
		public Color BackColor;
		public Color PlotBackColor;

		/// <summary>
		/// Each channel is 0 to 255, because Next's upper bound is exclusive.
		/// </summary>
		private Color GetRandomColor() {
			return Color.FromArgb(randomclr.Next(256),randomclr.Next(256),randomclr.Next(256));
		}

		/// <summary>
		/// Alpha falls in 0 to Opacity-1, so an Opacity of up to 256 keeps it in the valid byte
		/// range.
		/// </summary>
		private Color GetRandomColor(int Opacity) {
			return Color.FromArgb(randomclr.Next(256),randomclr.Next(256),randomclr.Next(256),randomclr.Next(Opacity));
		}

		/// <summary>
		/// Builds one pie pane per call, with one slice per row. Each slice is sized by yColumn,
		/// shaded from a random color to white at 45 degrees, pushed out by a small random offset
		/// and labelled from xColumn.
		/// </summary>
		private GraphPane DrawPieInPane(ref DataTable table, string sPlotTitle, string xColumn, string yColumn, bool showLegend, bool XDate, fieldType XfieldType, fieldType YfieldType){
			GraphPane g = new GraphPane();
			for(int i=0; i<table.Rows.Count; i++)
			{
				string sXval = "";
				double sYval;
				Color btnclr = this.GetRandomColor();
				sYval = Convert.ToDouble(table.Rows[i][yColumn]);
				if (XfieldType == fieldType.Date){
					sXval = Convert.ToDateTime(table.Rows[i][xColumn]).ToShortDateString();
				}
				else {
					sXval = Convert.ToDouble(table.Rows[i][xColumn]).ToString();
				}
				g.AddPieSlice( sYval, btnclr, Color.White, 45.0f, RandomOffSet(),sXval);
			}
			g.Legend.IsVisible = this._showLegend;
			g.AxisChange();
			return g;
		}
		
		/// <summary>
		/// Maps the column's .NET type name: String gives a Text axis, DateTime gives a Date axis
		/// formatted as month and two-digit year, and every other type counts as Numeric.
		/// </summary>
		private fieldType DetermineFieldType(string fieldTypeDesc, GraphPane myPane, string Axis, bool dateFlag){
			fieldType thisFieldType;
			switch (fieldTypeDesc) {
				case "System.String":
					if (Axis == "X"){
						myPane.XAxis.Type = AxisType.Text;
					}
					else {
						myPane.YAxis.Type = AxisType.Text;
					}
					thisFieldType = fieldType.String;
					break;
				case "System.DateTime":
					dateFlag = true;
					if (Axis == "X"){
						myPane.XAxis.Type = AxisType.Date;
						myPane.XAxis.Scale.Format = "MMM yy";
					}
					else {
						myPane.YAxis.Type = AxisType.Date;
						myPane.YAxis.Scale.Format = "MMM yy";
					}
					thisFieldType = fieldType.Date;
					break;
				default:
					myPane.XAxis.Scale.Format="0";
					thisFieldType = fieldType.Numeric;
					break;
			}
			return thisFieldType;
		}
		#endregion
	}
}
