// Stand-in for the Windows data-link dialog (MSDASC) and the ADO connection (ADODB), COM parts
// that Mono does not have. PromptEdit shows a plain window in which the user edits the
// connection string of the connection that is handed in.
using System.Windows.Forms;

namespace ADODB
{
    public class ConnectionClass
    {
        public string ConnectionString { get; set; } = "";
    }
}

namespace MSDASC
{
    public class DataLinksClass
    {
        public bool PromptEdit(ref object connection)
        {
            var conn = (ADODB.ConnectionClass)connection;
            using (var form = new Form { Text = "Data Link Properties", Width = 520, Height = 130, StartPosition = FormStartPosition.CenterParent })
            {
                var text = new TextBox { Text = conn.ConnectionString, Dock = DockStyle.Top };
                var ok = new Button { Text = "OK", DialogResult = DialogResult.OK, Dock = DockStyle.Bottom };
                form.Controls.Add(text);
                form.Controls.Add(ok);
                form.AcceptButton = ok;
                if (form.ShowDialog() != DialogResult.OK)
                    return false;
                conn.ConnectionString = text.Text;
                return true;
            }
        }
    }

    public class DataLinks : DataLinksClass { }
}
