using System;
using System.Drawing;
using System.Windows.Forms;

namespace Obridor.Studio.Controls.ZoomScaleMinMax
{
    /// <summary>
    /// The scale range of a rule: minimum and maximum scale denominators as text (empty for no
    /// limit). ValueChanged is raised when either box changes.
    /// </summary>
    public class ZoomScaleMinMax : UserControl
    {
        public delegate void ValueChangedEventHandler(object sender, ValueChangedEventArgs e);

        public event ValueChangedEventHandler ValueChanged;

        private readonly TextBox txtMin = new TextBox();
        private readonly TextBox txtMax = new TextBox();

        public ZoomScaleMinMax()
        {
            var group = new GroupBox { Text = "Scale range (1:n)", Dock = DockStyle.Fill };
            group.Controls.Add(new System.Windows.Forms.Label { Text = "Visible from", AutoSize = true, Location = new Point(6, 22) });
            txtMin.Location = new Point(80, 19);
            txtMin.Width = 100;
            group.Controls.Add(txtMin);
            group.Controls.Add(new System.Windows.Forms.Label { Text = "to", AutoSize = true, Location = new Point(190, 22) });
            txtMax.Location = new Point(210, 19);
            txtMax.Width = 100;
            group.Controls.Add(txtMax);
            Controls.Add(group);

            // Setting either property from code also raises ValueChanged when the text differs,
            // since TextChanged fires.
            txtMin.TextChanged += OnValueChanged;
            txtMax.TextChanged += OnValueChanged;
        }

        private void OnValueChanged(object sender, EventArgs e)
        {
            // Raised on every text change in either box and carries both texts. Neither is checked
            // as a number, so either may be empty or any text.
            ValueChanged?.Invoke(this, new ValueChangedEventArgs(MinScaleDenominator, MaxScaleDenominator));
        }

        public string MinScaleDenominator
        {
            get { return txtMin.Text; }
            set { txtMin.Text = value; }
        }

        public string MaxScaleDenominator
        {
            get { return txtMax.Text; }
            set { txtMax.Text = value; }
        }
    }
}
