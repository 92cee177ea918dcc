namespace Obridor.Studio.Controls.SLDPickers
{
    using System.ComponentModel;
    using System.Drawing;
    using System.Windows.Forms;
    using Controls.SLDPickers.Symbolizers;
    using Controls.ZoomScaleMinMax;
    using Point = System.Drawing.Point;
    using Label = System.Windows.Forms.Label;

    partial class PointPicker
    {
        /// <summary> 
        /// Required designer variable.
        /// </summary>
        private IContainer components = null;

        /// <summary> 
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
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
        /// Required method for Designer support - do not modify the
        /// contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            ComponentResourceManager resources = new ComponentResourceManager(typeof(PointPicker));
            txtStyleName = new TextBox();
            label2 = new Label();
            point1 = new Controls.SLDPickers.Symbolizers.Point();
            label1 = new Controls.SLDPickers.Symbolizers.Label();
            zoomScaleMinMax = new ZoomScaleMinMax();
            SuspendLayout();
            // 
            // txtStyleName
            // 
            txtStyleName.Anchor = (AnchorStyles)(((AnchorStyles.Top | AnchorStyles.Left)
                        | AnchorStyles.Right));
            txtStyleName.Location = new Point(3, 16);
            txtStyleName.Name = "txtStyleName";
            txtStyleName.Size = new Size(499, 20);
            txtStyleName.TabIndex = 1;
            // 
            // label2
            // 
            label2.AutoSize = true;
            label2.Location = new Point(3, 0);
            label2.Name = "label2";
            label2.Size = new Size(66, 13);
            label2.TabIndex = 0;
            label2.Text = "Legend Title";
            label2.TextAlign = ContentAlignment.TopRight;
            // 
            // point1
            // 
            point1.Anchor = (AnchorStyles)(((AnchorStyles.Top | AnchorStyles.Left)
                        | AnchorStyles.Right));
            point1.Location = new Point(3, 111);
            point1.Name = "point1";
            point1.PointColour = Color.Red;
            point1.PointOpacity = 100;
            point1.PointRotation = 0;
            point1.PointSize = 20;
            point1.Size = new Size(499, 202);
            point1.StrokeColour = Color.Transparent;
            point1.StrokeOpacity = 0;
            point1.StrokeWidth = 0;
            point1.TabIndex = 3;
            point1.Title = "Point";
            point1.WellKnownName = "";
            // 
            // label1
            // 
            label1.Anchor = (AnchorStyles)(((AnchorStyles.Top | AnchorStyles.Left)
                        | AnchorStyles.Right));
            label1.AnchorPoint = (PointF)resources.GetObject("label1.AnchorPoint");
            label1.Displacement = new Point(0, 0);
            label1.Field = "";
            label1.FontColour = Color.Black;
            label1.FontFilename = "";
            label1.FontIdentifier = "";
            label1.FontRotation = 0;
            label1.FontSize = 8;
            label1.HaloColour = Color.White;
            label1.HaloSize = 0;
            label1.Location = new Point(3, 319);
            label1.Name = "label1";
            label1.Size = new Size(499, 214);
            label1.TabIndex = 4;
            label1.Title = "Label";
            // 
            // zoomScaleMinMax
            // 
            zoomScaleMinMax.Anchor = (AnchorStyles)(((AnchorStyles.Top | AnchorStyles.Left)
                        | AnchorStyles.Right));
            zoomScaleMinMax.Location = new Point(3, 42);
            zoomScaleMinMax.MaxScaleDenominator = "";
            zoomScaleMinMax.MinScaleDenominator = "";
            zoomScaleMinMax.Name = "zoomScaleMinMax";
            zoomScaleMinMax.Size = new Size(499, 63);
            zoomScaleMinMax.TabIndex = 2;
            // 
            // PointPicker
            // 
            AutoScaleDimensions = new SizeF(6F, 13F);
            AutoScaleMode = AutoScaleMode.Font;
            AutoScroll = true;
            Controls.Add(zoomScaleMinMax);
            Controls.Add(label1);
            Controls.Add(point1);
            Controls.Add(txtStyleName);
            Controls.Add(label2);
            Name = "PointPicker";
            Size = new Size(505, 688);
            ResumeLayout(false);
            PerformLayout();

        }

        #endregion

        private TextBox txtStyleName;
        private Label label2;
        private Controls.SLDPickers.Symbolizers.Point point1;
        private Controls.SLDPickers.Symbolizers.Label label1;
        private ZoomScaleMinMax zoomScaleMinMax;
    }
}
