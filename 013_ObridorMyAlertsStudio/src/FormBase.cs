/*
 * Base form for Studio screens. It holds the tree nodes a screen works on, a flag for ignoring
 * changes and a link back to the StudioMain that hosts it, and offers empty virtual hooks for
 * subclasses. SetDirtyTag passes the dirty state to StudioMain and then calls RefreshDisplay, so
 * CallingForm must be assigned first.
 */
using System.Windows.Forms;

using Obridor.MyAlerts.UserManager;


using log4net;
using System.Drawing;

namespace Obridor.MyAlerts.Studio
{
    public class FormBase : Form
    {
        private static readonly ILog logger = LogManager.GetLogger("Obridor.MyAlerts.Studio");

        TreeNode _tnRoot;
        TreeNode _tn;
        /// <summary>
        /// Both indexes start at -1 and have only setters, and the fields are private, so not even
        /// subclasses can read them back.
        /// </summary>
        int _iActiveNodeIndex = -1;
        int _iUserNodeIndex = -1;
        bool _bIgnoreChanges = false;
        StudioMain _studioMain;

        public int ActiveNodeIndex { set { _iActiveNodeIndex = value; } }
        public int UserNodeIndex { set { _iUserNodeIndex = value; } }

        public TreeNode RootNode { get { return _tnRoot; } set { _tnRoot = value; } }
        public TreeNode SelectedNode { get { return _tn; } set { _tn = value; } }
        public bool IgnoreChanges { get { return _bIgnoreChanges; } set { _bIgnoreChanges = value; } }
        public StudioMain CallingForm { get { return _studioMain; } set { _studioMain = value; } }

        public FormBase()
        {
            // Mono measures its substitute font wider than the designer's, and scaling the hosted
            // screen by that pushes the right-anchored controls past the panel's edge.
            if (System.Type.GetType("Mono.Runtime") != null) AutoScale = false;
        }

        protected override void OnLoad(System.EventArgs e)
        {
            // The Mono-only label fitting runs before base.OnLoad, so Load event handlers run
            // after it.
            if (System.Type.GetType("Mono.Runtime") != null) Obridor.Shared.Core.ControlUtilities.FitLabelsToFont(this);
            base.OnLoad(e);
        }

        private void InitializeComponent()
        {
            this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
            this.ClientSize = new System.Drawing.Size(692, 373);
            this.MinimumSize = new System.Drawing.Size(500, 400);
            this.Name = "FormBase";
        }

        /// <summary>
        /// Throws NullReferenceException if CallingForm was never assigned, and then RefreshDisplay
        /// is not reached.
        /// </summary>
        public void SetDirtyTag(bool bDirty)
        {
            _studioMain.SetDirtyTag(bDirty);
            RefreshDisplay();
        }

        public virtual void Initialise()
        {
        }

        public virtual void RefreshDisplay()
        {
        }

        public virtual void SaveDone()
        {
        }
    }
}
