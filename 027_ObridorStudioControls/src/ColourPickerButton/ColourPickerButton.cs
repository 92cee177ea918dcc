using System;
using System.Drawing;
using System.Windows.Forms;

namespace Obridor.Studio.Controls.ColourPickerButton
{
    /// <summary>
    /// A button showing a colour; clicking it opens the colour picker. Clearing the colour gives
    /// Color.Transparent. ColourChanged is raised whenever the colour changes.
    /// </summary>
    public class ColourPickerButton : Button
    {
        public delegate void ColourChangedHandler(object sender, EventArgs e);

        public event ColourChangedHandler ColourChanged;

        private Color _colour = Color.Transparent;

        public Color Colour
        {
            get { return _colour; }
            set
            {
                // Setting the same colour returns here, so there is no repaint and no event;
                // listeners only hear real changes.
                if (_colour == value)
                    return;
                _colour = value;
                Invalidate();
                ColourChanged?.Invoke(this, EventArgs.Empty);
            }
        }

        protected override void OnClick(EventArgs e)
        {
            base.OnClick(e);
            using (var picker = new FormColourPicker.FormColourPicker(Colour))
            {
                // Colour changes only on OK, so cancelling raises no ColourChanged.
                if (picker.ShowDialog(FindForm()) == DialogResult.OK)
                    Colour = picker.Colour;
            }
        }

        protected override void OnPaint(PaintEventArgs pevent)
        {
            base.OnPaint(pevent);
            // The swatch is inset 4px. It uses 9 rather than 8 because DrawRectangle covers one
            // extra pixel: width 44 gives a box from x 4 to x 39.
            var swatch = new Rectangle(4, 4, Width - 9, Height - 9);
            if (Colour == Color.Transparent)
            {
                // Transparent means no colour and is shown as a diagonal line instead of a fill.
                pevent.Graphics.DrawLine(Enabled ? Pens.Red : Pens.Gray, swatch.Left, swatch.Bottom, swatch.Right, swatch.Top);
            }
            else
            {
                using (var brush = new SolidBrush(Enabled ? Colour : Color.LightGray))
                    pevent.Graphics.FillRectangle(brush, swatch);
            }
            pevent.Graphics.DrawRectangle(Pens.Black, swatch);
        }
    }
}
