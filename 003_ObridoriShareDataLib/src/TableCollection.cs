using System;
using System.Collections;
using System.Xml;

namespace Obridor.iShareData.Lib
{
	/// <summary>
	/// A strongly-typed collection of TableDefinition, used to hold
	/// data from the iShareDataTables.config file
	/// </summary>
	public class TableCollection : CollectionBase
	{
        /// <summary>
        /// Constructor
        /// </summary>
		public TableCollection()
		{
		}

		/// <summary>
		/// Gets a item at a particular location
		/// </summary>
		public TableDefinition this[int iIndex]
		{
			get 
			{ 
				TableDefinition dfRes = null;
                // An empty collection returns null for any index. Otherwise an index outside the
                // list throws from InnerList.
                if (Count > 0) 
					dfRes = (TableDefinition)InnerList[iIndex];            
				return dfRes;
			}
		}

		/// <summary>
		/// Loads the tables collection
		/// </summary>
		public void Load(XmlNode xnTables)
		{
			// A null node leaves the collection unchanged. Children that are not elements named
			// "Table", comments included, are dropped because TableDefinition.Load returns false
			// for them.
			if (xnTables != null && xnTables.ChildNodes != null)
			{
				foreach (XmlNode xnTable in xnTables.ChildNodes)
				{
					TableDefinition tbDef = new TableDefinition();
					
					if ( tbDef.Load(xnTable) )
						Add(tbDef);
				}
			}
		}
        
		/// <summary>
		/// Adds a TableDefinition to the list
		/// </summary>
		public void Add(TableDefinition table)
		{
			this.InnerList.Add(table);
		}
	}

	/// <summary>
	/// Holds data relating to a table setting.
	/// </summary>
	public class TableDefinition
	{
		#region Public Properties

		/// <summary>
		/// Gets or sets the table name.
		/// </summary>
		public string Name
		{
			get{ return _sName; }
			set{ _sName = value; }
		}
		/// <summary>
		/// Gets or sets the parent table.
		/// </summary>
		public string ParentTable
		{
			get{ return _sParentTable; }
			set{ _sParentTable = value; }
		}
		/// <summary>
		/// Gets or sets the link column.
		/// </summary>
		public string LinkColumn
		{
			get{ return _sLinkColumn; }
			set{ _sLinkColumn = value; }
		}
		/// <summary>
		/// Gets or sets the parent table column.
		/// </summary>
		public string ParentColumn
		{
			get{ return _sParentColumn; }
			set{ _sParentColumn = value; }
        }
		#endregion

        /// <summary>
        /// Member variables.
        /// </summary>
        private string _sName = string.Empty;
		private string _sParentTable = string.Empty;
		private string _sLinkColumn = string.Empty;
		private string _sParentColumn = string.Empty;

        /// <summary>
        /// Constructor
        /// </summary>
        public TableDefinition()
		{
		}

		public TableDefinition(string sName, string sParentTable, string sLinkColumn, string sParentColumn)
		{
			_sName = sName;
			_sParentTable = sParentTable;
			_sLinkColumn = sLinkColumn;
			_sParentColumn = sParentColumn;            
		}

		public override string ToString()
		{
			return Name;
		}

		public bool Load(XmlNode xNode)
		{
			bool bResult = false;

			// Only an element named exactly "Table" is accepted. It counts as loaded even with no
			// attributes, leaving every field empty. Unknown attributes are ignored, and xNode
			// must not be null.
			if (xNode.Name == "Table")
			{
				bResult = true;
				if (xNode.Attributes.Count > 0)
				{
					foreach (XmlAttribute xAttr in xNode.Attributes)
					{
						switch (xAttr.Name)
						{
							case "name":
								_sName = xAttr.InnerText;
								break;
							case "parentTable":
								_sParentTable = xAttr.InnerText;
								break;
							case "linkCol":
								_sLinkColumn = xAttr.InnerText;
								break;
							case "parentCol":
								_sParentColumn = xAttr.InnerText;
								break;
						}
					}
				}
			}

			return bResult;
		}
	}

	/// <summary>
	/// A strongly-typed collection of ViewChartDefinition, used to hold
	/// data from the iShareDataCharts.config file
	/// </summary>
	public class ViewChartCollection : CollectionBase
	{
        /// <summary>
        /// Constructor
        /// </summary>
        public ViewChartCollection()
        {
        }

        /// <summary>
        /// Gets a item at a particular location
        /// </summary>
        public ViewChartDefinition this[int iIndex]
        {
            get
            {
                ViewChartDefinition vcRes = null;
                // An index at or past Count gives null instead of throwing, but a negative index
                // still throws from InnerList.
                if (Count > 0 && iIndex < Count)
                {
                    vcRes = (ViewChartDefinition)InnerList[iIndex];
                }
                return vcRes;
            }
            set
            {
                // An index past the end is ignored rather than added, so the setter can only
                // replace.
                if (Count > 0 && iIndex < Count)
                {                    
                    InnerList[iIndex] = value;
                }
            }
        }

		public ViewChartDefinition this[string sChartName]
		{
			get
			{
				// Lookup is an exact, case-sensitive match on Name. The first match is returned,
				// or null when there is none.
				ViewChartDefinition vChart = null;

				foreach (ViewChartDefinition chart in InnerList)
				{
					if (chart.Name == sChartName)
					{
						vChart = chart;
						break;
					}
				}
				return vChart;
			}
			set
			{
				// Only the first chart with the name is replaced in place, and nothing is added
				// when none matches. If the new value has another Name, lookups by the old name no
				// longer find it.
				for (int i=0; i < Count; i++)
				{
					if (this[i].Name == sChartName)
					{
						this[i] = value;
						break;
					}
				}
			}
		}

        /// <summary>
        /// Loads the views charts collection
        /// </summary>
        public void Load(XmlNodeList xnlCharts)
        {            
			// Every node in the list is added, because ViewChartDefinition.Load never returns
			// false. A node with no recognised children, such as a comment, becomes a definition
			// holding only the defaults. A null list throws.
			foreach (XmlNode xnChart in xnlCharts)
			{	
				ViewChartDefinition vchart = new ViewChartDefinition();
					
				if ( vchart.Load(xnChart) )
					Add(vchart);
			}            
        }

        /// <summary>
        /// Adds a ViewChartDefinition to the list
        /// </summary>
        /// <param name="vChart">View chart</param>
        public void Add(ViewChartDefinition vChart)
		{
			this.InnerList.Add(vChart);
		}

        /// <summary>
        /// Remove an item by name rather than index
        /// </summary>
        public void Remove(string sChartName)
        {
            // The break straight after Remove keeps the foreach from going on over a list it has
            // just changed. Only the first chart with that name is removed.
            foreach (ViewChartDefinition vChart in InnerList)
            {
                if (vChart.Name == sChartName)
                {
                    InnerList.Remove(vChart);
                    break;
                }
            }
        }
    }

	/// <summary>
	/// Holds data relating to a view chart setting.
	/// </summary>
	public class ViewChartDefinition
	{
		#region private members
		private string _sName = string.Empty;
		/// <summary>
		/// Type and Size start non-empty, so ToParams emits type= and size= even for a chart whose
		/// config sets neither.
		/// </summary>
		private string _sType = "Line";
		private string _sChosen = string.Empty;
		private string _sXField = string.Empty;
		private string _sSelected = string.Empty;
		private string _sYStep = string.Empty;
		private string _sColour = string.Empty;
		private string _sFilter = string.Empty;
		private string _sTitle = string.Empty;
		private string _sSize = "100|100";
		private string _sPic = string.Empty;
		private string _sBandMin = string.Empty;
		private string _sBandMax = string.Empty;
		private string _sAxisFontSize = string.Empty;
		private string _sNoBorder = string.Empty;
		private string _sSimplify = string.Empty;
		private string _sShowGrid = string.Empty;
		private string _sShowTitle = string.Empty;
		private string _sShowLegend = string.Empty;
        #endregion

        #region public properties
        /// <summary>
        /// Gets or sets the name.
        /// </summary>
        public string Name
        {
            get{ return _sName; }
            set{ _sName = value; }
        }
		/// <summary>
		/// Gets or sets the chart type.
		/// </summary>
		public string Type
        {
            get{ return _sType; }
            set{ _sType = value; }
        }
        /// <summary>
        /// Gets or sets the chosen data range.
        /// </summary>
        public string Chosen
        {
            get{ return _sChosen; }
            set{ _sChosen = value; }
        }
        /// <summary>
        /// Gets or sets the X field.
        /// </summary>
        public string XField
        {
            get{ return _sXField; }
            set{ _sXField = value; }
        }
		/// <summary>
		/// Gets or sets the selected items.
		/// </summary>
		public string Selected
        {
            get{ return _sSelected; }
            set{ _sSelected = value; }
        }
		/// <summary>
		/// Gets or sets the Y step.
		/// </summary>
		public string YStep
        {
            get{ return _sYStep; }
            set{ _sYStep = value; }
        }
		/// <summary>
		/// Gets or sets the colour.
		/// </summary>
		public string Colour
        {
            get { return _sColour; }
            set { _sColour = value; }
        }
		/// <summary>
		/// Gets or sets the filter.
		/// </summary>
		public string Filter
		{
			get{ return _sFilter; }
			set{ _sFilter = value; }
		}
		/// <summary>
		/// Gets or sets the title.
		/// </summary>
		public string Title
		{
			get{ return _sTitle; }
			set{ _sTitle = value; }
		}

        public string Pic
        {
            get { return _sPic; }
            set { _sPic = value; }
        }

        public string Size
        {
            get { return _sSize; }
            set { _sSize = value; }
        }

        public string BandMin
        {
            get { return _sBandMin; }
            set { _sBandMin = value; }
        }

		public string BandMax
		{
			get { return _sBandMax; }
			set { _sBandMax = value; }
		}


        public string NoBorder
        {
            get { return _sNoBorder; }
            set { _sNoBorder = value; }
        }

        public string ShowTitle
        {
            get { return _sShowTitle; }
            set { _sShowTitle = value; }
        }


        public string ShowLegend
        {
            get { return _sShowLegend; }
            set { _sShowLegend = value; }
        }


        /// <summary>
        /// Gets or sets the axis font size.
        /// </summary>
        public string AxisFontSize
        {
            get { return _sAxisFontSize; }
            set { _sAxisFontSize = value; }
        }

        /// <summary>
        /// Gets or sets a value if the chart should be simpliified.
        /// </summary>
        public string Simplify
        {
            get { return _sSimplify; }
            set { _sSimplify = value; }
        }

        /// <summary>
        /// Gets or sets a value if the chart should show a grid.
        /// </summary>
        public string ShowGrid
        {
            get { return _sShowGrid; }
            set { _sShowGrid = value; }
        }
        #endregion

        /// <summary>
        /// Default constructor
        /// </summary>
        public ViewChartDefinition()
        {
        }

        /// <summary>
        /// String representation of this object.
        /// </summary>
        public override string ToString()
        {
            return _sName;
        }

		/// <summary>
		/// Loads the item from the config file using an XmlNode.
		/// </summary>
		public bool Load(XmlNode xnChart)
		{
			// Load never returns false and accepts a null node, leaving the defaults. A child
			// element that appears twice overwrites the earlier value.
			bool bResult = true;
            if (xnChart != null && xnChart.ChildNodes != null)
            {
                foreach (XmlNode xnDetail in xnChart.ChildNodes)
                {
                    _ProcessNode(xnDetail);
                }
            }
            return bResult;
		}

        /// <summary>
        /// Converts to a string[] for parameter passing. 
        /// </summary>
        public string[] ToParams(string [] saParams)
        {
            // Only non-empty settings are passed on, each as "key=value" through ExpandArray in
            // the fixed order below, with the returned array replacing saParams. With only a Name
            // of "sales" set, the entries are chartname=sales, type=Line and size=100|100.
            Obridor.Shared.Core.ArrayUtils ar = new Obridor.Shared.Core.ArrayUtils();
            if (_sName.Length > 0)
                saParams = (string[])ar.ExpandArray(saParams, "chartname=" + _sName);
            if (_sType.Length > 0)
                saParams = (string[])ar.ExpandArray(saParams, "type=" + _sType);
            if (_sChosen.Length > 0)
                saParams = (string[])ar.ExpandArray(saParams, "chosen=" + _sChosen);
            if (_sXField.Length > 0)
                saParams = (string[])ar.ExpandArray(saParams, "xfield=" + _sXField);
            if (_sSelected.Length > 0)
                saParams = (string[])ar.ExpandArray(saParams, "selected=" + _sSelected);
            if (_sYStep.Length > 0)
                saParams = (string[])ar.ExpandArray(saParams, "ystep=" + _sYStep);
            if (_sColour.Length > 0)
                saParams = (string[])ar.ExpandArray(saParams, "colour=" + _sColour);
            if (_sShowTitle.Length > 0)
                saParams = (string[])ar.ExpandArray(saParams, "showtitle=" + _sShowTitle);
            if (_sShowLegend.Length > 0)
                saParams = (string[])ar.ExpandArray(saParams, "showlegend=" + _sShowLegend);
            if (_sFilter.Length > 0)
                saParams = (string[])ar.ExpandArray(saParams, "filter=" + _sFilter);
            if (_sTitle.Length > 0)
                saParams = (string[])ar.ExpandArray(saParams, "title=" + _sTitle);
            if (_sSize.Length > 0)
                saParams = (string[])ar.ExpandArray(saParams, "size=" + _sSize);
            if (_sBandMin.Length > 0)
                saParams = (string[])ar.ExpandArray(saParams, "bandmin=" + _sBandMin);
            if (_sBandMax.Length > 0)
                saParams = (string[])ar.ExpandArray(saParams, "bandmax=" + _sBandMax);
            if (_sPic.Length > 0)
                saParams = (string[])ar.ExpandArray(saParams, "pic=" + _sPic);
            if (_sNoBorder.Length > 0)
                saParams = (string[])ar.ExpandArray(saParams, "noborder=" + _sNoBorder);
            if (_sAxisFontSize.Length > 0)
                saParams = (string[])ar.ExpandArray(saParams, "axisfontsize=" + _sAxisFontSize);
            if (_sSimplify.Length > 0)
                saParams = (string[])ar.ExpandArray(saParams, "simplify=" + _sSimplify);
            if (_sShowGrid.Length > 0)
                saParams = (string[])ar.ExpandArray(saParams, "showgrid=" + _sShowGrid);
            return saParams;
        }

        private void _ProcessNode(XmlNode xNode)
		{
			// Element names match case-sensitively and unknown ones are ignored. InnerText also
			// takes the text of any nested nodes.
			switch (xNode.Name)
			{
				case "Name":
					_sName = xNode.InnerText;
					break;
				case "Type":
					_sType = xNode.InnerText;
					break;
                case "Chosen":
                    _sChosen = xNode.InnerText;
                    break;
                case "XField":
                    _sXField = xNode.InnerText;
                    break;
                case "Selected":
                    _sSelected = xNode.InnerText;
                    break;
                case "YStep":
                    _sYStep = xNode.InnerText;
                    break;
                case "Colour":
                    _sColour = xNode.InnerText;
                    break;
                case "ShowTitle":
                    _sShowTitle = xNode.InnerText;
                    break;
                case "ShowLegend":
                    _sShowLegend = xNode.InnerText;
                    break;
                case "Filter":
                    _sFilter = xNode.InnerText;
                    break;
                case "Title":
                    _sTitle = xNode.InnerText;
                    break;
                case "Size":
                    _sSize = xNode.InnerText;
                    break;
                case "BandMin":
                    _sBandMin = xNode.InnerText;
                    break;
                case "BandMax":
                    _sBandMax = xNode.InnerText;
                    break;
                case "Pic":
                    _sPic = xNode.InnerText;
                    break;
                case "NoBorder":
                    _sNoBorder = xNode.InnerText;
                    break;
                case "AxisFontSize":
                    _sAxisFontSize = xNode.InnerText;
                    break;
                case "Simplify":
                    _sSimplify = xNode.InnerText;
                    break;
                case "ShowGrid":
                    _sShowGrid = xNode.InnerText;
                    break;
            }
        } 
    }

    /// <summary>
    /// Typed, editable view of a ViewChartDefinition for a property grid. The constructor parses
    /// the config strings and falls back to defaults on bad input, and Result turns the values back
    /// into strings.
    /// </summary>
    public class ViewChartProperties
    {
        #region private members
        private uint _uiYStep = 0;
        private string _sName = string.Empty;
        private string _sType = "Line";
        private string _sChosen = string.Empty;
        private string _sXField = string.Empty;
        private string _sSelected = string.Empty;
        private string _sShowTitle = string.Empty;
        private string _sShowLegend = string.Empty;
        private string _sFilter = string.Empty;
        private string _sTitle = string.Empty;
        private string _sPic = string.Empty;
        private string _sNoBorder = string.Empty;
        private string _sSimplify = string.Empty;
        private string _sShowGrid = string.Empty;
        private System.Drawing.Color _Colour = System.Drawing.Color.Blue;
        private System.Drawing.Size _Size = new System.Drawing.Size(100, 100);
        private double _dfBandMin = 0;
        private double _dfBandMax = 0;
        private float _fAxisFontSize = 0;
        #endregion

        /// <summary>
        /// Assignment constructor
        /// </summary>
        public ViewChartProperties(ViewChartDefinition vChart, string [] saColumns)
        {
            // This static array is shared across the process. The last ViewChartProperties built
            // decides which columns every ChartFields drop-down offers, including those of earlier
            // instances.
            GlobalChartFieldsClass.ChartFieldsStringArray = saColumns;
            if (vChart != null)
            {
                _sName = vChart.Name;
                _sType = vChart.Type;
                _sChosen = vChart.Chosen;
                _sXField = vChart.XField;
                _sSelected = vChart.Selected;
                _sFilter = vChart.Filter;
                _sTitle = vChart.Title;
                _sPic = vChart.Pic;

                if (vChart.YStep.Length > 0)
                {
                    try
                    {
                        // A value that is not a whole number, or is negative and so overflows
                        // uint, is ignored and YStep stays 0.
                        _uiYStep = uint.Parse(vChart.YStep);
                    }
                    catch
                    {
                    }
                }

                // Flags match case-insensitively and are stored as "True" or "False". Any other
                // text leaves the flag empty, which keeps it within the BooleanBlank choices. The
                // four flags below follow the same rule.
                if ( vChart.ShowTitle.Length > 0)
                {
                    if (vChart.ShowTitle.ToLower() == "true")
                        _sShowTitle = "True";
                    else if (vChart.ShowTitle.ToLower() == "false")
                        _sShowTitle = "False";
                }
                if (vChart.ShowLegend.Length > 0)
                {
                    if (vChart.ShowLegend.ToLower() == "true")
                        _sShowLegend = "True";
                    else if (vChart.ShowLegend.ToLower() == "false")
                        _sShowLegend = "False";
                }
                if (vChart.NoBorder.Length > 0)
                {
                    if (vChart.NoBorder.ToLower() == "true")
                        _sNoBorder = "True";
                    else if (vChart.NoBorder.ToLower() == "false")
                        _sNoBorder = "False";
                }

                if (vChart.Simplify.Length > 0)
                {
                    if (vChart.Simplify.ToLower() == "true")
                        _sSimplify = "True";
                    else if (vChart.Simplify.ToLower() == "false")
                        _sSimplify = "False";
                }
                if (vChart.ShowGrid.Length > 0)
                {
                    if (vChart.ShowGrid.ToLower() == "true")
                        _sShowGrid = "True";
                    else if (vChart.ShowGrid.ToLower() == "false")
                        _sShowGrid = "False";
                }

                // Size is "width|height", split at the first '|', so "300|200" gives 300 by 200. A
                // missing '|', or either part not an integer, leaves 100 by 100, because the size
                // is replaced only after both parse.
                int iPos = vChart.Size.IndexOf("|");
                if (iPos > -1)
                {
                    try
                    {
                        int w = int.Parse(vChart.Size.Substring(0, iPos));
                        int h = int.Parse(vChart.Size.Substring(iPos + 1));
                        _Size = new System.Drawing.Size(w, h);
                       
                    }
                    catch
                    {
                    }
                }

                if (vChart.Colour.Length > 0)
                {
                    // A known colour name wins. Otherwise the text is tried as hexadecimal ARGB,
                    // so "FF00FF00" gives opaque green while a six-digit "00FF00" leaves alpha at
                    // 0. A leading "#" fails the hex parse. If neither works, the unrecognised
                    // name from FromName is kept.
                    _Colour = System.Drawing.Color.FromName(vChart.Colour);
                    int iArgb;
                    if (!_Colour.IsKnownColor && int.TryParse(vChart.Colour, System.Globalization.NumberStyles.HexNumber, null, out iArgb))
                        _Colour = System.Drawing.Color.FromArgb(iArgb);
                }

                // double.Parse here and ToString in Result both use the current culture, so a
                // value such as "1.5" round-trips only when written and read under the same
                // culture.
                if (vChart.BandMin.Length > 0)
                {
                    try
                    {
                        _dfBandMin = double.Parse(vChart.BandMin);
                    }
                    catch
                    {
                    }
                }

                if (vChart.BandMax.Length > 0)
                {
                    try
                    {
                        _dfBandMax = double.Parse(vChart.BandMax);
                    }
                    catch
                    {
                    }
                }

                if (vChart.AxisFontSize.Length > 0)
                {
                    try
                    {
                        _fAxisFontSize = float.Parse(vChart.AxisFontSize);
                    }
                    catch {}
                }
            }
        }

        /// <summary>
        /// What type of chart to display.
        /// </summary>
        [System.ComponentModel.Category("Properties"),
        System.ComponentModel.Description("What type of chart you require."),
        System.ComponentModel.TypeConverterAttribute(typeof(ChartType)),
        System.ComponentModel.DefaultValue("Line")]
        public string Type
        {
            get { return _sType; }
            set { _sType = value; }
        }

        [System.ComponentModel.Category("Data"),
        System.ComponentModel.Description("What data to display in the chart.")]
        public string Chosen
        {
            get { return _sChosen; }
            set { _sChosen = value; }
        }

        [System.ComponentModel.Category("Data"),
        System.ComponentModel.Description("The X axis field."),
        System.ComponentModel.TypeConverterAttribute(typeof(ChartFields))]
        public string XField
        {
            get { return _sXField; }
            set { _sXField = value; }
        }

        [System.ComponentModel.Category("Data"),
        System.ComponentModel.Description("The Y axis fields."),
        System.ComponentModel.TypeConverterAttribute(typeof(ChartFields))]
        public string Selected
        {
            get { return _sSelected; }
            set { _sSelected = value; }
        }
        
        [System.ComponentModel.Category("Properties"),
        System.ComponentModel.Description("The Y axis step value.")]
        public uint YStep
        {
            get { return _uiYStep; }
            set { _uiYStep = value; }
        }

        [System.ComponentModel.Category("Properties"),
        System.ComponentModel.Description("Color of the chart.")]
        public System.Drawing.Color Colour
        {
            get { return _Colour; }
            set { _Colour = value; }
        }

        [System.ComponentModel.Category("Properties"),
        System.ComponentModel.Description("Whether to show the chart title."),
        System.ComponentModel.TypeConverterAttribute(typeof(BooleanBlank))]
        public string ShowTitle
        {
            get { return _sShowTitle; }
            set { _sShowTitle = value; }
        }

        [System.ComponentModel.Category("Properties"),
        System.ComponentModel.Description("Whether to show the chart legend."),
        System.ComponentModel.TypeConverterAttribute(typeof(BooleanBlank))]
        public string ShowLegend
        {
            get { return _sShowLegend; }
            set { _sShowLegend = value; }
        }

        [System.ComponentModel.Category("Data"),
        System.ComponentModel.Description("The filter clause to narrow the data we want to display.")]
        public string Filter
        {
            get { return _sFilter; }
            set { _sFilter = value; }
        }

        [System.ComponentModel.Category("Properties"),
        System.ComponentModel.Description("The chart title.")]
        public string Title
        {
            get { return _sTitle; }
            set { _sTitle = value; }
        }

        [System.ComponentModel.Category("Properties"),
        System.ComponentModel.Description("Size of the chart.")]
        public System.Drawing.Size Size
        {
            get { return _Size; }
            set { _Size = value; }
        }

        [System.ComponentModel.Category("Properties"),
        System.ComponentModel.Description("Band minimum values.")]
        public double BandMin
        {
            get { return _dfBandMin; }
            set { _dfBandMin = value; }
        }

        [System.ComponentModel.Category("Properties"),
        System.ComponentModel.Description("Band maximum.")]
        public double BandMax
        {
            get { return _dfBandMax; }
            set { _dfBandMax = value; }
        }

        [System.ComponentModel.Category("Properties"),
        System.ComponentModel.Description("The chart background picture."),
        System.ComponentModel.Editor(
               typeof(FilteredFileNameEditor),
               typeof(System.Drawing.Design.UITypeEditor))]
        public string BackgroundPicture
        {
            // Shown as BackgroundPicture but stored and written back as Pic.
            get { return _sPic; }
            set { _sPic = value; }
        }

        [System.ComponentModel.Category("Properties"),
        System.ComponentModel.Description("Whether to show the chart border."),
        System.ComponentModel.TypeConverterAttribute(typeof(BooleanBlank))]
        public string NoBorder
        {
            get { return _sNoBorder; }
            set { _sNoBorder = value; }
        }

        [System.ComponentModel.Category("Properties"),
        System.ComponentModel.Description("The font size of the text on the axis.")]
        public float AxisFontSize
        {
            get { return _fAxisFontSize; }
            set { _fAxisFontSize = value; }
        }

        [System.ComponentModel.Category("Properties"),
        System.ComponentModel.Description("Whether to simplify the chart, used when a small chart is to be produced"),
        System.ComponentModel.TypeConverterAttribute(typeof(BooleanBlank))]
        public string Simplify
        {
            get { return _sSimplify; }
            set { _sSimplify = value; }
        }

        [System.ComponentModel.Category("Properties"),
        System.ComponentModel.Description("Whether to show the internal grid on the chart."),
        System.ComponentModel.TypeConverterAttribute(typeof(BooleanBlank))]
        public string ShowGrid
        {
            get { return _sShowGrid; }
            set { _sShowGrid = value; }
        }

        public ViewChartDefinition Result()
        {
            ViewChartDefinition vChart = new ViewChartDefinition();
            // Name has no editable property here, so it is carried over unchanged from the
            // definition given to the constructor.
            vChart.Name = _sName;
            vChart.Type = _sType;
            vChart.Chosen = _sChosen;
            vChart.XField = _sXField;
            vChart.Selected = _sSelected;
            vChart.Filter = _sFilter;
            vChart.Title = _sTitle;
            vChart.Pic = _sPic;

            // Zero means "not set". A YStep, BandMin, BandMax or AxisFontSize of 0 is written as
            // empty, and an empty value loads back as 0.
            if (this._uiYStep != 0)
                vChart.YStep = this._uiYStep.ToString();
            // Blue is the default, so it is written as empty and reloads as Blue. Any other colour
            // is written by name. A colour built from ARGB has a hex name such as "ff00ff00",
            // which the constructor's hex branch reads back.
            if ( _Colour != System.Drawing.Color.Blue)
                vChart.Colour = _Colour.Name;
            vChart.ShowTitle = _sShowTitle;
            vChart.ShowLegend = _sShowLegend;
            vChart.NoBorder = _sNoBorder;
            vChart.Simplify = _sSimplify;
            vChart.ShowGrid = _sShowGrid;
            // Size is always written, so even the default gives "100|100" and ToParams then emits
            // a size entry.
            vChart.Size = _Size.Width.ToString() + "|" + _Size.Height.ToString();
            if (_dfBandMin != 0)
                vChart.BandMin = _dfBandMin.ToString();
            if (_dfBandMax != 0)
                vChart.BandMax = _dfBandMax.ToString();
            if (_fAxisFontSize != 0)
                vChart.AxisFontSize = _fAxisFontSize.ToString();
            
            return vChart;
        }
    }

    /// <summary>
    /// Limits a property to "", "True" or "False". The blank choice means unset, which ToParams
    /// leaves out.
    /// </summary>
    public class BooleanBlank : System.ComponentModel.StringConverter
    {
        #region BooleanBlank StringConverter

        public override bool GetStandardValuesSupported(System.ComponentModel.ITypeDescriptorContext context)
        {
            return true;
        }
        public override System.ComponentModel.TypeConverter.StandardValuesCollection GetStandardValues(System.ComponentModel.ITypeDescriptorContext context)
        {
                return new StandardValuesCollection(new string[]{
                "",
                "True",
                "False"});
        }
        public override bool GetStandardValuesExclusive(System.ComponentModel.ITypeDescriptorContext context)
        {
            return true;
        }
        #endregion
    }

    public class ChartType : System.ComponentModel.StringConverter
    {
        #region ChartType StringConverter

        public override bool GetStandardValuesSupported(System.ComponentModel.ITypeDescriptorContext context)
        {
            return true;
        }
        public override System.ComponentModel.TypeConverter.StandardValuesCollection GetStandardValues(System.ComponentModel.ITypeDescriptorContext context)
        {
            // These are the only values the Type drop-down offers. "Line" matches the default in
            // ViewChartDefinition and ViewChartProperties.
            return new StandardValuesCollection(new string[]{
                "Line",
                "Line-Symbol-Fill",
                "Line-Symbol-Band",
                "Bar",
                "Bar-Pic",
                "Pie"});
        }
        public override bool GetStandardValuesExclusive(System.ComponentModel.ITypeDescriptorContext context)
        {
            return true;
        }
        #endregion
    }

    public class ChartFields : System.ComponentModel.StringConverter
    {
        #region ChartFields StringConverter

        public override bool GetStandardValuesSupported(System.ComponentModel.ITypeDescriptorContext context)
        {
            return true;
        }
        public override System.ComponentModel.TypeConverter.StandardValuesCollection GetStandardValues(System.ComponentModel.ITypeDescriptorContext context)
        {
            // The shared array is read each time the list is requested, so it reflects the most
            // recently built ViewChartProperties.
            return new StandardValuesCollection(Obridor.iShareData.Lib.GlobalChartFieldsClass.ChartFieldsStringArray);
        }
        public override bool GetStandardValuesExclusive(System.ComponentModel.ITypeDescriptorContext context)
        {
            return true;
        }
        #endregion
    }

    public class GlobalChartFieldsClass
    {
        #region ChartFields global

        /// <summary>
        /// Starts empty so the field drop-down has no entries, rather than null, before any
        /// ViewChartProperties is built.
        /// </summary>
        public static string[] ChartFieldsStringArray = new string[] { };

        #endregion
    }

    /// <summary>
    /// UITypeEditor to show a file dialog with a filter.
    /// </summary>
    public class FilteredFileNameEditor : System.Drawing.Design.UITypeEditor
    {
        public override System.Drawing.Design.UITypeEditorEditStyle GetEditStyle(System.ComponentModel.ITypeDescriptorContext context)
        {
            // Modal makes the grid show a button that opens the dialog in EditValue.
            return System.Drawing.Design.UITypeEditorEditStyle.Modal;
        }

        public override object EditValue(System.ComponentModel.ITypeDescriptorContext context, System.IServiceProvider provider, object value)
        {
            System.Windows.Forms.OpenFileDialog ofd = new System.Windows.Forms.OpenFileDialog();
            // value must not be null.
            ofd.FileName = value.ToString();
            // The filter is pairs of label and pattern separated by '|'. The second pair lets any
            // file be picked.
            ofd.Filter = "Bitmaps(*.bmp;*.gif;*.jpg;*.png;*.ico)|*.bmp;*.gif;*.jpg;*.png;*.ico|All files(*.*)|*.*";
            if (ofd.ShowDialog() == System.Windows.Forms.DialogResult.OK)
                return ofd.FileName;
            // On cancel the base editor returns the value unchanged, so the property keeps its old
            // path.
            return base.EditValue(context, provider, value);
        }
    }
}
