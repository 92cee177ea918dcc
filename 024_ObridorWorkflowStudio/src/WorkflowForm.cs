using System;
using System.Drawing;
using System.Windows.Forms;
using log4net;
using System.Data.OleDb;
using System.Data.SqlClient;
using System.Windows.Forms.Design;
using log4net.Config;
using Obridor.iShareMaps.Studio.Interfaces;
using Obridor.Workflow.Jobs;

namespace Obridor.Workflow.Studio
{
    public class WorkflowForm : System.Windows.Forms.Form
    {
        private System.Windows.Forms.TreeNode _nodeRoot;
        /// <summary>
        /// -1 means no node is bound, and SetDirtyTag then returns straight away.
        /// </summary>
        private int _activeNodeIndex = -1;
        /// <summary>
        /// treenode of the currently selected node, basically used when we close to refresh the image so its not red if no longer needed
        /// </summary>
        private System.Windows.Forms.TreeNode _tn;
        
        //store some variables used for keep track of any changes to the nodes
        //Indicates whether changes made by a user of the form should be updated to the tree structure
        //or ignored, e.g. when loading a node into the form.
        private bool _bIgnoreChanges = false;

        /// <summary>
        /// Initialize method must be called when dialog first opened
        /// The auto-generated designer code has been removed as
        /// it causes validation errors when opening the form in
        /// VS2010
        /// </summary>
        public WorkflowForm()
        {
            // Mono measures its substitute font wider than the designer's, and scaling the hosted
            // screen by that pushes the right-anchored controls past the panel's edge.
            if (Type.GetType("Mono.Runtime") != null) AutoScale = false;
        }

        protected override void OnLoad(EventArgs e)
        {
            if (Type.GetType("Mono.Runtime") != null) Obridor.Shared.Core.ControlUtilities.FitLabelsToFont(this);
            base.OnLoad(e);
        }

        public int ActiveNodeIndex { set { _activeNodeIndex = value; } }

        public TreeNode nodeRoot { set { _nodeRoot = value; } }

        public TreeNode tnSelected { get { return _tn; } set { _tn = value; } }

        public bool IgnoreChanges { get { return _bIgnoreChanges; } set { _bIgnoreChanges = value;  } }

        private Job _Job;
        public Job Job { get { return _Job; } set { _Job = value;  } }

        public virtual void Initialize()
        {
        }


        private void InitializeComponent()
        {
            //
            // WorkflowForm
            //
            this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
            this.ClientSize = new System.Drawing.Size(344, 229);
            this.Name = "WorkflowForm";
        }

        // set the tag on this node so it displays modified image and name
        public void SetDirtyTag()
        {
            // Does nothing while no node is bound or the index is out of range, for example index
            // 5 when the root has 3 children.
            if ((_activeNodeIndex == -1) || (_nodeRoot == null) || (_activeNodeIndex >= _nodeRoot.Nodes.Count))
            {
                return;
            }

            if (_nodeRoot.Nodes[_activeNodeIndex] != null)
            {
                ((StudioTreeNode)_nodeRoot.Nodes[_activeNodeIndex].Tag).IsDirty = true;

                //add * to denote dirty
                if (!_nodeRoot.Nodes[_activeNodeIndex].Text.EndsWith("*"))
                {
                    _nodeRoot.Nodes[_activeNodeIndex].Text += "*";
                }
            }

            //set parent as dirty too
            ((StudioTreeNode)_nodeRoot.Tag).IsDirty = true;

            //add * to denote dirty
            if (!_nodeRoot.Text.EndsWith("*"))
            {
                _nodeRoot.Text += "*";
            }

            // Subclasses override this to redraw after node text changes; the base version does
            // nothing.
            RefreshDisplay();
        }

        // need to call function when node text is changed
        public virtual void RefreshDisplay()
        {
        }
    }
}
