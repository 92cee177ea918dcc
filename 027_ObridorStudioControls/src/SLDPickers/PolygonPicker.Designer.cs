namespace Obridor.Studio.Controls.SLDPickers
{
    using System.ComponentModel;
    using System.Drawing;
    using System.Windows.Forms;
    using Controls.SLDPickers.Symbolizers;
    using Controls.ZoomScaleMinMax;
    using Point = System.Drawing.Point;
    using Label = System.Windows.Forms.Label;

    partial class PolygonPicker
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
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            ComponentResourceManager resources = new ComponentResourceManager(typeof(PolygonPicker));
            txtStyleName = new TextBox();
            label2 = new Label();
            fill1 = new Fill();
            label1 = new Controls.SLDPickers.Symbolizers.Label();
            stroke1 = new SimpleStroke();
            zoomScaleMinMax = new ZoomScaleMinMax();
            SuspendLayout();
            // 
            // txtStyleName
            // 
            txtStyleName.Anchor = (AnchorStyles)(((AnchorStyles.Top | AnchorStyles.Left)
                        | AnchorStyles.Right));
            txtStyleName.Location = new Point(3, 16);
            txtStyleName.Name = "txtStyleName";
            txtStyleName.Size = new Size(450, 20);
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
            // fill1
            // 
            fill1.Anchor = (AnchorStyles)(((AnchorStyles.Top | AnchorStyles.Left)
                        | AnchorStyles.Right));
            fill1.FillColour = Color.Green;
            fill1.FillOpacity = 100;
            fill1.FillSize = 20;
            fill1.Location = new Point(3, 111);
            fill1.Name = "fill1";
            fill1.ShowBitmaps = true;
            fill1.ShowVectors = true;
            fill1.Size = new Size(450, 201);
            fill1.StrokeColour = Color.Black;
            fill1.StrokeDashArray = "";
            fill1.StrokeOpacity = 1;
            fill1.StrokeWidth = 1;
            fill1.TabIndex = 3;
            fill1.Title = "Fill";
            fill1.WellKnownName = "";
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
            label1.Location = new Point(3, 393);
            label1.Name = "label1";
            label1.Size = new Size(450, 213);
            label1.TabIndex = 5;
            label1.Title = "Label";
            // 
            // stroke1
            // 
            stroke1.Anchor = (AnchorStyles)(((AnchorStyles.Top | AnchorStyles.Left)
                        | AnchorStyles.Right));
            stroke1.DashArray = "";
            stroke1.Location = new Point(3, 318);
            stroke1.Name = "stroke1";
            stroke1.Size = new Size(450, 69);
            stroke1.StrokeColour = Color.Green;
            stroke1.StrokeOpacity = 100;
            stroke1.StrokeSize = 0;
            stroke1.StrokeWidth = 0;
            stroke1.TabIndex = 4;
            stroke1.Title = "Stroke";
            stroke1.WellKnownName = "";
            // 
            // zoomScaleMinMax
            // 
            zoomScaleMinMax.Anchor = (AnchorStyles)(((AnchorStyles.Top | AnchorStyles.Left)
                        | AnchorStyles.Right));
            zoomScaleMinMax.Location = new Point(3, 42);
            zoomScaleMinMax.MaxScaleDenominator = "";
            zoomScaleMinMax.MinScaleDenominator = "";
            zoomScaleMinMax.Name = "zoomScaleMinMax";
            zoomScaleMinMax.Size = new Size(450, 63);
            zoomScaleMinMax.TabIndex = 2;
            // 
            // PolygonPicker
            // 
            AutoScaleDimensions = new SizeF(6F, 13F);
            AutoScaleMode = AutoScaleMode.Font;
            AutoScroll = true;
            Controls.Add(zoomScaleMinMax);
            Controls.Add(stroke1);
            Controls.Add(label1);
            Controls.Add(txtStyleName);
            Controls.Add(label2);
            Controls.Add(fill1);
            Name = "PolygonPicker";
            Size = new Size(458, 620);
            ResumeLayout(false);
            PerformLayout();

        }

        #endregion

        private TextBox txtStyleName;
        private Label label2;
        private Fill fill1;
        private Controls.SLDPickers.Symbolizers.Label label1;
        private SimpleStroke stroke1;
        private ZoomScaleMinMax zoomScaleMinMax;
    }
}
