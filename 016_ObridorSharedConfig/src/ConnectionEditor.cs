using System;
using System.ComponentModel;
using System.Drawing.Design;
using System.Runtime.InteropServices;
using System.Windows.Forms;

using ADODB;
using MSDASC;

namespace Obridor.Shared.Config
{
    /// <summary>
    /// Editor that allows you to edit connection string using the MSFT UI in design mode
    /// </summary>
    [ComVisible(false)]
    public class ConnectionEditor : UITypeEditor
    {
        public override UITypeEditorEditStyle GetEditStyle(ITypeDescriptorContext context)
        {
            // The modal dialog is offered only when there is a component instance to edit.
            return (context == null || context.Instance == null) ? base.GetEditStyle(context)  : UITypeEditorEditStyle.Modal; 
        }

        public override object EditValue(ITypeDescriptorContext context, IServiceProvider provider, object value)
        { 
            if(context == null || context.Instance == null || provider == null)
                return value;

            // instantiate the data link and ADO Connection objects
            var dataLink = new MSDASC.DataLinks();
            var conn = new ConnectionClass();

            // PromptEdit takes a ref object, so the connection is passed through an object
            // variable.
            object connectionObject = conn;
            // set the initial connection string
            conn.ConnectionString = value == null ? "" : value.ToString();
            try
            {
                dataLink.PromptEdit(ref connectionObject);
            }
            catch (Exception ex)
            {
                // When the dialog fails on the given string, it is reopened with a blank
                // connection, and the error message is shown after that second dialog closes.
                ex.ToString();
                conn.ConnectionString = "";
                dataLink.PromptEdit(ref connectionObject);
                MessageBox.Show("Cannot establish database connection\n\n" + ex.Message);
            }
            return conn.ConnectionString;
        }
    }
}
