using System;
using System.Collections;
using System.Windows.Forms;
using System.Collections.Generic;
using Obridor.iShareMaps.Studio.Interfaces;

namespace Obridor.iShareMaps.Studio
{
	/// <summary>
	/// IShell describes the host window that modules plug into: its toolbar, status bar,
	/// tree view and configuration, and the tree navigation helpers it offers to modules.
	/// </summary>
	public interface IShell
	{
		/// <summary>
		/// Event to listen to save before save and quit
		/// </summary>
		event EventHandler<BeforeSaveEventArgs> BeforeSave;

        /// <summary>
        /// These controls belong to the host window and are shared by every module.
        /// </summary>
        ToolStrip TheToolBar
		{
			get;
			set;
		}

		StatusBar TheStatusBar
		{
			get;
			set;
		}

		TreeView TheTreeView
		{
			get;
			set;
		}

		/// <summary>
		/// Read-only to modules: the table reference cannot be replaced through this interface.
		/// </summary>
		Hashtable ConfigTable
		{
			get;
		}

		/// <summary>
		/// The int arrays name toolbar buttons or menu items by index.
		/// </summary>
		void EnableToolbarButtons(int[] buttons);

		/// <summary>
		/// Same as ActivateModule but also returns the module it activated.
		/// </summary>
		IModule ActivateAndGetModule(int moduleIndex, TreeNode tn);

		void ActivateModule(int moduleIndex, TreeNode tn);

		TreeNode FindChildNode(TreeNode parentNode, string name);

		/// <summary>
		/// Without a start node the path search begins from the tree's top.
		/// </summary>
		List<TreeNode> FindNodePath(string path);

		List<TreeNode> FindNodePath(TreeNode startNode, string path);

		List<TreeNode> FindLayerNodes();

        List<TreeNode> FindLayerGroupNodes();

        List<TreeNode> FindAllNodesOfType(List<StudioTreeNodeType> types);

        List<TreeNode> FindAllNodesOfType(TreeNode parent, List<StudioTreeNodeType> types);

        TreeNode FindParentNodeOfType(TreeNode current, StudioTreeNodeType type);

        /// <summary>
        /// The ignoreCurrent flag controls whether the starting node itself may be the match.
        /// </summary>
        TreeNode FindParentNodeOfType(TreeNode current, StudioTreeNodeType type, bool ignoreCurrent);

        void RefreshMapSourceModule();

		void ShowSetup(int index);

		/// <summary>
		/// Marks the root configuration as changed so it is picked up by the next save.
		/// </summary>
		void SetRootConfigDirty();
        void DisableNewLayerMenu();
        void EnableNewLayerMenu(int[] items);

		void DisableTreeview();

		void EnableTreeview();
	}
}
