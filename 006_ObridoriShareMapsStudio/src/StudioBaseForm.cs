using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;
 
namespace Obridor.iShareMaps.Studio{
	public class StudioBaseForm : Form,IModule
	{
			public ImageList treeIcons;
			
			public IShell _shell;
			
		/// <summary>
		/// Activate the module
		/// </summary>
		public void Activate (){   	    		
   			this.Visible = true;
		}
		
		/// <summary>
		/// Deactivate the module
		/// </summary>
   		public void Deactivate (){
   			this.Visible = false;	   			
   		}
   		
		/// <summary>
		/// Initializes the base form
		/// </summary>
		public virtual void Initialize(IShell shell,TreeNode tn){
   			_shell = shell;
   			this.Visible = false;
   			// Throws InvalidCastException when the shell is not a Form. The module is hidden on
   			// the line above, so it stays out of sight in the parent until Activate is called.
   			MdiParent = (Form)shell;
   			// Under Mono a docked, maximized MDI child resizes itself endlessly; maximized fills
   			// the shell there already.
   			if (Type.GetType("Mono.Runtime") == null) this.Dock = DockStyle.Fill;
		}

		/// <summary>
		/// Tree node selected
		/// </summary>
   		public virtual void TreeNodeSelected(TreeNode tn){}
   		
		/// <summary>
		/// Rename the Tree Node
		/// </summary>
   		public virtual void RenameTreeNode(TreeNode tn,string newName){}
   		
   		public virtual void SaveBeforeQuit(){}
   		
   		/// <summary>
   		/// By default, no node can be renamed in place.
   		/// </summary>
   		public virtual Boolean IsTreeNodeEditable(TreeNode tn){return false;}
   		
   		public virtual void AfterTreeNodeEdit(TreeNode tn,string newValue){}
   		
   		public virtual void Save(TreeNode tn){}
   		
   		public virtual void Add(TreeNode tn){}
   		
   		public virtual void Add(TreeNode tn,string layer){}
   		
   		public virtual void Remove(TreeNode tn){}
   		
   		public virtual void MoveUp(TreeNode tn){}
   		
   		public virtual void MoveDown(TreeNode tn){}
   		
   		public virtual void Delete(TreeNode tn){}
   		
   		public virtual void Create(){}
   		
   		public virtual Boolean IsDirty(){return false;}
   		
   		public virtual void TryClosing(CancelEventArgs e){}
   		
   		public virtual void ResetClosing(){}
   		
   		public virtual ContextMenu ModuleContextMenu(TreeNode tn){
   			// Null means the module adds no context menu for the node.
   			return null;
   		}
   		
   		public virtual void DrawTreeNode( object sender, DrawTreeNodeEventArgs e, ImageList treeIcons ){
				// Hands drawing back to the TreeView, so the icon list passed in is not used here.
				e.DrawDefault = true;
   		}

      public StudioBaseForm()
      {
         //
         // The Designer needs this call.
         //
         InitializeComponent();
      
      }
   	
   	public void Move(System.Drawing.Point topLeft, System.Drawing.Point bottomRight)
   	{
   		// This runs when either dimension is positive. For example, (10,20) to (110,220) gives
   		// Left 10, Top 20, Width 100, Height 200. When neither corner coordinate exceeds the
   		// other, the form is left where it is.
   		if ((topLeft.X < bottomRight.X) || (topLeft.Y < bottomRight.Y))
   		{
   			Top = topLeft.Y;
   			Left = topLeft.X;
   			Height = bottomRight.Y - topLeft.Y;
   			Width = bottomRight.X - topLeft.X;
   		}
   	}
   	
   	private void StudioBaseForm_Load(object sender, EventArgs e)
   	{
   	
   	}
   	#region Windows Form Designer generated code
      /// <summary>
      /// Clean up any resources being used.
      /// </summary>
      protected override void Dispose( bool disposing )
      {
         if( disposing )
         {
            if (components != null) 
            {
               components.Dispose();
            }
         }
         base.Dispose( disposing );
      }
		#region Component Designer generated code
      private System.ComponentModel.IContainer components;

      private void InitializeComponent()
      {
         this.components = new System.ComponentModel.Container();
         this.treeIcons = new System.Windows.Forms.ImageList(this.components);
         this.SuspendLayout();
         // 
         // treeIcons
         // 
         this.treeIcons.ColorDepth = System.Windows.Forms.ColorDepth.Depth32Bit;
         this.treeIcons.ImageSize = new System.Drawing.Size(16, 16);
         this.treeIcons.TransparentColor = System.Drawing.Color.Transparent;
         // 
         // StudioBaseForm
         // 
         this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Inherit;
         this.ClientSize = new System.Drawing.Size(344, 272);
         this.ControlBox = false;
         this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.None;
         this.MaximizeBox = false;
         this.MinimizeBox = false;
         this.Name = "StudioBaseForm";
         this.ShowInTaskbar = false;
         this.WindowState = System.Windows.Forms.FormWindowState.Maximized;
         this.Load += new System.EventHandler(this.StudioBaseForm_Load);
         this.ResumeLayout(false);

      }
		#endregion
		#endregion
	}
}
