using System;
using System.Drawing;
using System.Windows.Forms;
using System.Linq;
using System.ComponentModel;

namespace Obridor.Studio.Controls.ComboBoxWithImage
{
    /// <summary>
    /// Owner-drawn drop-down list showing an image beside each item, with bold unselectable group
    /// header rows.
    /// </summary>
    public class ComboBoxWithImage : ComboBox
    {
        private ComboCollection<ComboBoxItem> _items;
        private System.ComponentModel.IContainer components;

        /// <summary>
        /// Hidden from designer serialization since the collection is rebuilt from code.
        /// </summary>
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public ComboCollection<ComboBoxItem> Items
        {
            get { return _items; }
            set { _items = value; }
        }

        public Color HighlightColour { get; set; }

        /// <summary>
        /// Create default display Image list.
        /// </summary>
        public ComboBoxWithImage()
            : base()
        {
            // Under Mono base.Items only exists once ComboBox's constructor has run, after
            // CreateControlsInstance, so the displayed list is taken again here.
            _items.ItemsBase = base.Items;
            SelectedIndexChanged += ComboBoxWithImage_SelectedIndexChanged;

            // Items are only selectable, not typed, so header skipping below controls the choice.
            this.DropDownStyle = ComboBoxStyle.DropDownList;
            this.DrawMode = DrawMode.OwnerDrawVariable;
            this.DrawItem += ComboBoxDrawItemEvent;
            this.MeasureItem += ComboBox1_MeasureItem;
            this.HighlightColour = Color.Gray;
            this.GroupFont = new Font(this.Font.FontFamily, this.Font.Size, FontStyle.Bold);
        }

        /// <summary>
        /// handle disabling of the group headers from being selected
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void ComboBoxWithImage_SelectedIndexChanged(object sender, EventArgs e)
        {
            // Header rows carry the string tag "group".
            if (this.SelectedItem == null) { return; }

            ComboBoxItem item = (ComboBoxItem)this.SelectedItem;

            if (!(item.Tag is string)) { return; }
            if (!item.Tag.ToString().Equals("group", StringComparison.OrdinalIgnoreCase)) { return; }

            //oh we're a group header, we don't want to be selected, select next
            //the group header is immediately followed by items of the group
            this.SelectedIndex = this.SelectedIndex + 1;
        }

        public Font GroupFont
        {
            get;
            set;
        }

        /// <summary>
        /// The item collection is created here because the base constructor calls this method
        /// before this constructor body runs.
        /// </summary>
        protected override Control.ControlCollection CreateControlsInstance()
        {
            _items = new ComboCollection<ComboBoxItem>(this);
            _items.ItemsBase = base.Items;
            _items.UpdateItems += UpdateItems;
            return base.CreateControlsInstance();
        }

        private void UpdateItems(object sender, EventArgs e)
        {

        }

        private void ComboBox1_MeasureItem(object sender, MeasureItemEventArgs e)
        {
            // Sets the drop-down width to the widest item text plus 20 pixels; item heights are
            // left unchanged.
            using (Graphics g = this.CreateGraphics())
            {
                var myValues =
                    from element in Items.ItemsBase.Cast<object>()
                    select (int)g.MeasureString(element.ToString(), this.Font).Width;
                int maxWidth = 0;
                foreach (int width in myValues.Where(width => width > maxWidth)) { maxWidth = width; }
                DropDownWidth = maxWidth + 20;
            }
        }

        /// <summary>
        /// Display Image in ComboBox. 
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void ComboBoxDrawItemEvent(object sender, DrawItemEventArgs e)
        {
            // Index is -1 when drawing the empty edit area.
            if (e.Index < 0)
            {
                return;
            }

            ComboBoxItem itemData = this.Items[e.Index];

            //image position
            Point imagePoint = new Point();
            imagePoint.X = e.Bounds.X;
            // Centres the image vertically within ItemHeight. Example: ItemHeight 16, image 10
            // high gives offset 8 - 5 = 3.
            imagePoint.Y = (Items[e.Index].Image == null) ? e.Bounds.Y : e.Bounds.Y + ((this.ItemHeight / 2) - (Items[e.Index].Image.Height / 2));

            // Header rows get no highlight and no image, only bold text at the left edge.
            if ((itemData.Tag is string) && (itemData.Tag.ToString().Equals("group", StringComparison.OrdinalIgnoreCase)))
            {
                //background
                e.Graphics.FillRectangle(
                    Brushes.White,
                    imagePoint.X + 1,
                    imagePoint.Y + 1,
                    Items[e.Index].Image.Width - 2,
                    Items[e.Index].Image.Height - 2);

                //draw bold text for group 
                SizeF tsize = e.Graphics.MeasureString(Items[e.Index].Value.ToString(), this.Font);
                Point point = new Point();
                point.Y = e.Bounds.Y + ((this.ItemHeight / 2) - ((int)tsize.Height / 2));
                e.Graphics.DrawString(itemData.Value.ToString(), this.GroupFont, new SolidBrush(Color.Black), point);

                return; //done drawing this item
            }

            bool selected = (e.State & DrawItemState.Selected) == DrawItemState.Selected;

            //draw highlight
            if (selected)
            {
                e.Graphics.FillRectangle(new SolidBrush(this.HighlightColour), e.Bounds);
            }
            else
            {
                e.Graphics.FillRectangle(new SolidBrush(((ComboBoxWithImage)sender).BackColor), e.Bounds);
            }

            if (Items[e.Index].Image != null)
            {
                //background
                e.Graphics.FillRectangle(
                    Brushes.White,
                    imagePoint.X + 1,
                    imagePoint.Y + 1,
                    Items[e.Index].Image.Width - 2,
                    Items[e.Index].Image.Height - 2);

                //draw the image or disabled image
                if (((ComboBoxWithImage)sender).Enabled)
                {
                    //image
                    e.Graphics.DrawImage(itemData.Image, imagePoint);
                }
                else
                {
                    e.Graphics.DrawImage(itemData.DisabledImage, imagePoint);
                }
            }

            // Display Text at the center of itemHeight 
            SizeF size = e.Graphics.MeasureString(Items[e.Index].Value.ToString(), this.Font);
            Point point2 = new Point();

            // Text starts 8 pixels after the image.
            point2.X = (imagePoint.X + ((itemData.Image == null) ? (0) : (itemData.Image.Width + 8)));
            point2.Y = e.Bounds.Y + ((this.ItemHeight / 2) - ((int)size.Height / 2));

            //TEXT BRUSH
            Brush brush = Brushes.Black;
            if (this.Enabled)
            {
                if (selected) { brush = Brushes.White; }
            }
            else
            {
                brush = Brushes.Gray;
            }
            e.Graphics.DrawString(Items[e.Index].Value.ToString(), this.Font, brush, point2);
            e.DrawFocusRectangle();
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            components = new System.ComponentModel.Container();
        }
    }
}
