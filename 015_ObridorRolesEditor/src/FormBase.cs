using System.Windows.Forms;

namespace Obridor.Roles.Editor
{
    /// <summary>
    /// Base of the forms the Roles editor shows in its panel.
    /// </summary>
    public class FormBase : Form
    {
        public virtual void RefreshDisplay()
        {
            Refresh();
        }
    }
}
