using System.Windows.Forms;

namespace Obridor.Languages.Studio
{
    /// <summary>
    /// Base of the forms the Languages studio shows in its panels.
    /// </summary>
    public class FormBase : Form
    {
        protected static readonly log4net.ILog logger = log4net.LogManager.GetLogger("Obridor.Languages.Studio");

        public bool notifyTreeFormIsDirty;
        public TreeNode tnSelected;
        public int ActiveNodeIndex = -1;
        public TreeNode nodeRoot;

        public FormBase()
        {
            // frmLangDef sets a transparent BackColor.
            SetStyle(ControlStyles.SupportsTransparentBackColor, true);
        }

        public virtual void RefreshDisplay()
        {
            Refresh();
        }
    }
}
