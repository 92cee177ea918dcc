using System;
using System.Drawing;
using System.Windows.Forms;
using System.ComponentModel;

namespace Obridor.iShareMaps.Studio
{
	/// <summary>
	/// Interface that must be implemented by all shell modules
	/// </summary>
	public interface IModule
	{
		/// <summary>
		/// The shell hands itself and the module's tree node, so modules can reach the toolbar,
		/// tree and config.
		/// </summary>
		void Initialize(Obridor.iShareMaps.Studio.IShell shell, TreeNode tn);

		void Activate();
		void Deactivate();

		/// <summary>
		/// Tells the module that the shell is resizing itself
		/// </summary>
		void Move(Point topLeft, Point bottomRight);

		/// <summary>
		/// Tells the module that one of its tree nodes is selected
		/// </summary>
		void TreeNodeSelected(TreeNode tn);

		/// <summary>
		/// Tree editing hooks; IsTreeNodeEditable lets a module refuse an in-place label edit
		/// before AfterTreeNodeEdit sees the new value.
		/// </summary>
		void RenameTreeNode(TreeNode tn, string newName);

		bool IsTreeNodeEditable(TreeNode tn);

		void AfterTreeNodeEdit(TreeNode tn, string newValue);

		/// <summary>
		/// Tells the module that one of its tree nodes has been right clicked
		/// </summary>
		ContextMenu ModuleContextMenu(TreeNode tn);

		/// <summary>
		/// Called by the shell when usr trying to close form
		/// </summary>
		void TryClosing(CancelEventArgs e);

		/// <summary>
		/// Called when the users choose to revert any changes (Will allow user to reselect module)
		/// </summary>
		void ResetClosing();

		/// <summary>
		/// Draw tree node primarily for images.
		/// </summary>
		void DrawTreeNode(object sender, DrawTreeNodeEventArgs e, ImageList treeIcons);

		/// <summary>
		/// Called by the Shell when a module needs to be persisted to file
		/// </summary>
		void Save(TreeNode tn);

		/// <summary>
		/// Called by the Shell when exiting to save to file
		/// </summary>
		void SaveBeforeQuit();

		/// <summary>
		/// The overload with layerType lets a caller say what kind of layer to add under the node.
		/// </summary>
		void Add(TreeNode tn);

		void Add(TreeNode tn, String layerType);

		void Remove(TreeNode tn);

		void MoveUp(TreeNode tn);

		void MoveDown(TreeNode tn);

		void Delete(TreeNode tn);

        /// <summary>
        /// Creates new module content with no tree node given.
        /// </summary>
        void Create();

        /// <summary>
        /// Lets the shell ask whether unsaved changes remain, such as before closing.
        /// </summary>
        bool IsDirty();
    }
}
