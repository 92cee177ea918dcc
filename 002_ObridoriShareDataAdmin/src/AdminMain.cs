using System.ComponentModel;
using System.Windows.Forms;
using Obridor.Shared.Core;
using Obridor.iShareData.Lib;
using Obridor.iShareMaps.Studio;
using Obridor.iShareMaps.Studio.Interfaces;

namespace Obridor.iShareData.Admin
{
	/// <summary>
	/// The DataShare administration module of the Studio: its tree holds the active DataShare
	/// configuration's groups, data sources (with their Fields, charts and nested lookup sources),
	/// and each node shows its screen: the settings grid (root), FormFields, FormChart, FormGroup.
	/// </summary>
	public class AdminMain : StudioBaseForm
	{
		private readonly FormFields _formFields = new FormFields();
		private readonly FormChart _formChart = new FormChart();
		private readonly FormGroup _formGroup = new FormGroup();
		private readonly PropertyGrid _gridSettings = new PropertyGrid { Dock = DockStyle.Fill };
		private readonly Ancilliary _ancilliary = new Ancilliary();
		private readonly ContextMenu _menuGroups = new ContextMenu();
		private TreeNode _tnRoot;
		private bool _bDirty;
		/// <summary>
		/// Set when a grid setting kept in the shared settings (ConfigFile, RecursiveQueryTimes)
		/// changes, so Save writes those too.
		/// </summary>
		private bool _bSettingsDirty;

		/// <summary>
		/// The active DataShare configuration, as edited by the screens.
		/// </summary>
		public iShareDataConfig DataShareConfig { get; private set; }

		/// <summary>
		/// Whether a group rename offers to save and refresh (FormGroup turns it off on request).
		/// </summary>
		public bool WarnOnGroups { get; set; } = true;

		public AdminMain()
		{
			foreach (FormAdminBase form in new FormAdminBase[] { _formFields, _formChart, _formGroup })
			{
				form.TopLevel = false;
				form.FormBorderStyle = FormBorderStyle.None;
				form.Dock = DockStyle.Fill;
				form.CallingForm = this;
				Controls.Add(form);
			}
			Controls.Add(_gridSettings);
			_gridSettings.PropertyValueChanged += (s, e) =>
			{
				StoreSettings();
				_bSettingsDirty |= e.ChangedItem?.Label == "ConfigFile" || e.ChangedItem?.Label == "RecursiveQueryTimes";
				SetDirtyTag();
			};
			_menuGroups.MenuItems.Add("Edit Groups...", (s, e) => EditGroups());
			ShowScreen(null);
		}

		public override void Initialize(IShell shell, TreeNode tn)
		{
			base.Initialize(shell, tn);
			_tnRoot = tn;
			_ancilliary.RootNode = tn;
			DataShareConfig = new DataShare().GetActiveConfig();
			BuildTree();
		}

		/// <summary>
		/// Groups first, then each data source under its group (or the root) with its Fields node,
		/// its charts and its lookup sources as nested data sources.
		/// </summary>
		private void BuildTree()
		{
			_tnRoot.Nodes.Clear();
			foreach (string group in DataShareConfig.isdGroups)
			{
				AddNode(_tnRoot, group, StudioTreeNodeType.DataShareGroup, group);
			}
			foreach (iShareDataSource ds in DataShareConfig.iShareDataSources)
			{
				TreeNode tnSource = AddNode(_shell.FindChildNode(_tnRoot, ds.sGroupName) ?? _tnRoot, ds.sDisplayName, StudioTreeNodeType.DataShareChild, ds.sName);
				AddNode(tnSource, "Fields", StudioTreeNodeType.DataShareFields, ds.sName);
				if (ds.viewCharts != null)
				{
					foreach (ViewChartDefinition chart in ds.viewCharts)
					{
						AddNode(tnSource, chart.Name, StudioTreeNodeType.DataShareViewChart, ds.sName);
					}
				}
				foreach (LookupDataSource lookup in ds.LookupDataSources)
				{
					AddNode(tnSource, lookup.Name, StudioTreeNodeType.DataShareChild, lookup.Name);
				}
			}
			_tnRoot.Expand();
		}

		private TreeNode AddNode(TreeNode parent, string text, StudioTreeNodeType type, string tag)
		{
			TreeNode tn = parent.Nodes.Add(text);
			tn.Tag = new StudioTreeNode { Type = type, Tag = tag, TypeIndex = ((StudioTreeNode)_tnRoot.Tag).TypeIndex };
			return tn;
		}

		private void ShowScreen(Control screen)
		{
			foreach (Control c in new Control[] { _formFields, _formChart, _formGroup, _gridSettings })
			{
				c.Visible = c == screen;
			}
		}

		/// <summary>
		/// Fills the node's screen, then shows it (so a screen's first box takes focus holding the
		/// filled text).
		/// </summary>
		public override void TreeNodeSelected(TreeNode tn)
		{
			string sTag = (tn.Tag as StudioTreeNode)?.Tag as string;
			iShareDataSource ds = sTag == null ? null : DataShareConfig.iShareDataSources[sTag];
			switch (_ancilliary.GetNodeType(tn))
			{
				case Ancilliary.NodeType.AdminRoot:
					_gridSettings.SelectedObject = new PropertyGridSettings
					{
						SSL = DataShareConfig.bSSL,
						SslMode = DataShareConfig.sSslMode,
						DefaultSchema = DataShareConfig.sDefaultSchema,
						IncludeSourceResult = DataShareConfig.bIncludeSourceResult,
						MaxQueryTimes = DataShareConfig.iMaxQueryTimes,
						NewslettersEnabled = DataShareConfig.bMyNewslettersEnabled
					};
					ShowScreen(_gridSettings);
					break;
				case Ancilliary.NodeType.DataSource:
				case Ancilliary.NodeType.NestedDataSource:
				case Ancilliary.NodeType.Fields:
					_formFields.tnSelected = tn;
					_formFields.InitializeForm();
					_formFields.FillInForm(ds, DataShareConfig);
					ShowScreen(_formFields);
					break;
				case Ancilliary.NodeType.ChartView:
					_formChart.tnSelected = tn;
					_formChart.InitializeForm();
					_formChart.FillInForm(ds, DataShareConfig, tn.Text);
					ShowScreen(_formChart);
					break;
				case Ancilliary.NodeType.Group:
					_formGroup.tnSelected = tn;
					_formGroup.InitializeForm();
					_formGroup.FillInForm(DataShareConfig);
					ShowScreen(_formGroup);
					break;
				default:
					ShowScreen(null);
					break;
			}
			_shell.EnableToolbarButtons(new[] { 1, 1, 0, 1 });
		}

		/// <summary>
		/// The grid's DataShare settings go into the configuration (ConfigFile and
		/// RecursiveQueryTimes are the shared settings' own).
		/// </summary>
		private void StoreSettings()
		{
			PropertyGridSettings settings = (PropertyGridSettings)_gridSettings.SelectedObject;
			DataShareConfig.bSSL = settings.SSL;
			DataShareConfig.sSslMode = settings.SslMode;
			DataShareConfig.sDefaultSchema = settings.DefaultSchema;
			DataShareConfig.bIncludeSourceResult = settings.IncludeSourceResult;
			DataShareConfig.iMaxQueryTimes = settings.MaxQueryTimes;
			DataShareConfig.bMyNewslettersEnabled = settings.NewslettersEnabled;
		}

		public void SetDirtyTag()
		{
			_bDirty = true;
			((StudioTreeNode)_tnRoot.Tag).IsDirty = true;
		}

		public override bool IsDirty()
		{
			return _bDirty;
		}

		public override void Save(TreeNode tn)
		{
			DataShareConfig.Save();
			if (_bSettingsDirty)
			{
				Obridor.Shared.Config.App.SaveConfiguration();
			}
			_bDirty = _bSettingsDirty = false;
			((StudioTreeNode)_tnRoot.Tag).IsDirty = false;
		}

		/// <summary>
		/// Saves, then shows the root and rebuilds the tree from the configuration (the root is
		/// selected first, so no node being cleared gets selected).
		/// </summary>
		public void SaveAndRefresh()
		{
			Save(_tnRoot);
			_shell.TheTreeView.SelectedNode = _tnRoot;
			BuildTree();
		}

		public override void TryClosing(CancelEventArgs e)
		{
			if (_bDirty)
			{
				DialogResult r = AutoMessageBox.Show(this, "DataShare changes have not been saved, save now?", Application.ProductName, MessageBoxButtons.YesNoCancel, MessageBoxIcon.Question);
				if (r == DialogResult.Yes)
				{
					Save(_tnRoot);
				}
				e.Cancel = r == DialogResult.Cancel;
			}
		}

		public override ContextMenu ModuleContextMenu(TreeNode tn)
		{
			Ancilliary.NodeType type = _ancilliary.GetNodeType(tn);
			return type == Ancilliary.NodeType.AdminRoot || type == Ancilliary.NodeType.Group ? _menuGroups : null;
		}

		/// <summary>
		/// The EditGroups dialog over the configuration's groups; a change rebuilds the tree.
		/// </summary>
		private void EditGroups()
		{
			using (EditGroups dlg = new EditGroups { Groups = DataShareConfig.isdGroups, iShareDataSources = DataShareConfig.iShareDataSources })
			{
				dlg.ShowDialog(this);
				if (dlg.Changes)
				{
					DataShareConfig.isdGroups = dlg.Groups;
					SetDirtyTag();
					_shell.TheTreeView.SelectedNode = _tnRoot;
					BuildTree();
				}
			}
		}
	}
}
