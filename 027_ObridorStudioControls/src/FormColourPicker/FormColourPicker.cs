using System.Drawing;
using System.Windows.Forms;

namespace Obridor.Studio.Controls.FormColourPicker
{
    /// <summary>
    /// Small colour chooser used by ColourPickerButton: a palette of common colours, "No colour"
    /// (which gives Color.Transparent) and "More colours..." for the full colour dialog.
    /// </summary>
    public class FormColourPicker : Form
    {
        private static readonly Color[] Palette =
        {
            Color.Black, Color.Gray, Color.Silver, Color.White, Color.Red, Color.Maroon, Color.Orange, Color.Yellow,
            Color.Olive, Color.Lime, Color.Green, Color.Cyan, Color.Teal, Color.Blue, Color.Navy, Color.Magenta
        };

        public FormColourPicker(Color colour)
        {
            Colour = colour;
            Text = "Colour";
            FormBorderStyle = FormBorderStyle.FixedToolWindow;
            StartPosition = FormStartPosition.CenterParent;
            // Two rows of eight 24px cells plus an 8px margin, and 40px below for the two buttons,
            // give 200 x 88.
            ClientSize = new Size(8 * 24 + 8, 2 * 24 + 40);
            for (int i = 0; i < Palette.Length; i++)
            {
                // Entry i goes to column i % 8 and row i / 8. For example, i = 9 gives column 1,
                // row 1, at (28, 28).
                var swatch = new Button { BackColor = Palette[i], FlatStyle = FlatStyle.Flat, Size = new Size(22, 22), Location = new Point(4 + (i % 8) * 24, 4 + (i / 8) * 24), Tag = Palette[i] };
                // The colour is read back from Tag, because every handler made in this for loop
                // would share a captured i.
                swatch.Click += (s, e) => Choose((Color)((Control)s).Tag);
                Controls.Add(swatch);
            }
            var clear = new Button { Text = "No colour", Location = new Point(4, 56), Size = new Size(92, 24) };
            clear.Click += (s, e) => Choose(Color.Transparent);
            var more = new Button { Text = "More colours...", Location = new Point(100, 56), Size = new Size(96, 24) };
            more.Click += (s, e) =>
            {
                // Starts from the current colour; cancelling the full dialog leaves this form
                // open.
                using (var dialog = new ColorDialog { Color = Colour, FullOpen = true, AnyColor = true })
                    if (dialog.ShowDialog(this) == DialogResult.OK)
                        Choose(dialog.Color);
            };
            Controls.Add(clear);
            Controls.Add(more);
        }

        public Color Colour { get; private set; }

        private void Choose(Color colour)
        {
            Colour = colour;
            // Setting DialogResult closes the modal form with OK, so the caller can read Colour.
            DialogResult = DialogResult.OK;
        }
    }
}
