using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace Obridor.Studio.Controls.ColouredComboBox
{
    /// <summary>
    /// One entry of a ColouredComboBox, carrying its own colours and an optional font; the combo
    /// box shows ToString, which is Text.
    /// </summary>
    public class ColouredComboBoxItem
    {
        public ColouredComboBoxItem(string text, Color forecolour, Color backcolour, Font font)
        {
            ForeColour = forecolour;
            BackColour = backcolour;
            Font = font;
            Text = text;
        }
        /// <summary>
        /// Defaults to black on white, and a null font means the combo box's own Font is used when
        /// drawing.
        /// </summary>
        public ColouredComboBoxItem(string text) : this(text, Color.Black, Color.White, null) {}
        public ColouredComboBoxItem(string text, Color forecolour) : this(text, forecolour, Color.White) { }
        public ColouredComboBoxItem(string text, Color forecolour, Color backcolour) : this(text, forecolour, backcolour, null) { }

        public Color ForeColour { get; set; }
        public Color BackColour { get; set; }
        public Font Font { get; set; }
        public string Text { get; set; }

        public override string ToString()
        {
            return Text;
        }
    }
    /// <summary>
    /// A ComboBox that paints each entry with the colours and font held by its
    /// ColouredComboBoxItem.
    /// </summary>
    public class ColouredComboBox : ComboBox
    {
        private List<ColouredComboBoxItem> items = new List<ColouredComboBoxItem>();
        public ColouredComboBox()
        {
            InitializeComponent();
            // Owner drawing is needed so that OnDrawItem is called for every entry; at a fixed
            // mode all rows share one height, so a larger item font can be clipped.
            DrawMode = DrawMode.OwnerDrawFixed;
        }
        /// <summary>
        /// Adds an item for the Combo Box. 
        /// </summary>
        /// <param name="item"></param>
        public void Add(ColouredComboBoxItem item)
        {
            Items.Add(item);
        }
        /// <summary>
        /// Removes an item from the drop down list.
        /// </summary>
        /// <param name="item"></param>
        public void Remove(ColouredComboBoxItem item)
        {
            Items.Remove(item);
        }
        /// <summary>
        /// Paints an item of the combo box with the colours and font specified in its ColouredComboBoxItem.
        /// Uses the system highlight colours when the item is selected.
        /// </summary>
        /// <param name="e"></param>
        protected override void OnDrawItem(DrawItemEventArgs e)
        {
            base.OnDrawItem(e);
            // Index is -1 when there is no entry to paint, such as an empty edit area, so nothing
            // is drawn.
            if (e.Index < 0)
            {
                return;
            }
            // Entries are expected to be ColouredComboBoxItem; anything else added through Items
            // gives null here and the next lines fail.
            ColouredComboBoxItem item = Items[e.Index] as ColouredComboBoxItem;
            bool selected = (e.State & DrawItemState.Selected) == DrawItemState.Selected;
            Graphics g = e.Graphics;
            // A selected row takes the system colours in place of its own, so the entry's colours
            // show only when it is not selected.
            Color color = selected ? SystemColors.HotTrack : item.BackColour;
            Color forecolor = selected ? SystemColors.HighlightText : item.ForeColour;
            Font font = item.Font != null ? item.Font : this.Font;
            g.FillRectangle(new SolidBrush(color), e.Bounds);
            g.DrawString(item.Text, font, new SolidBrush(forecolor), e.Bounds.Location);
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Component Designer generated code
        /// <summary> 
        /// Required designer variable.
        /// </summary>
        private IContainer components;

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            components = new Container();
        }
        #endregion
    }
}
