using System.Windows.Forms;

namespace Obridor.MyAlerts.Studio
{
	/// <summary>
	/// The MyAlerts settings page: a property grid over PropertyGridMyAlertsSettings.
	/// </summary>
	public class FormGeneral : FormBase
	{
		private PropertyGrid pgSettings;

		public FormGeneral()
		{
			InitializeComponent();
		}

		#region Windows Form Designer generated code
		private void InitializeComponent()
		{
			this.pgSettings = new System.Windows.Forms.PropertyGrid();
			this.SuspendLayout();
			// 
			// pgSettings
			// 
			this.pgSettings.Dock = System.Windows.Forms.DockStyle.Fill;
			this.pgSettings.Name = "pgSettings";
			this.pgSettings.PropertyValueChanged += new System.Windows.Forms.PropertyValueChangedEventHandler(this.pgSettings_PropertyValueChanged);
			// 
			// FormGeneral
			// 
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.ClientSize = new System.Drawing.Size(694, 380);
			this.Controls.Add(this.pgSettings);
			this.Name = "FormGeneral";
			this.Text = "FormGeneral";
			this.ResumeLayout(false);
		}
		#endregion

		public void FillInForm(Studio studio)
		{
			// IgnoreChanges is set while the settings object is loaded, so loading does not mark
			// the page dirty.
			IgnoreChanges = true;
			pgSettings.SelectedObject = new PropertyGridMyAlertsSettings();
			IgnoreChanges = false;
		}

		private void pgSettings_PropertyValueChanged(object s, PropertyValueChangedEventArgs e)
		{
			// Only user edits mark the module as having unsaved changes.
			if (!IgnoreChanges)
			{
				SetDirtyTag(true);
			}
		}
	}
}
