namespace Obridor.Studio.Controls.SLDPickers.Symbolizers
{
    using ColourPickerButton;

    partial class Label
    {
        /// <summary> 
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;
        private System.Windows.Forms.Label label18;
        private System.Windows.Forms.ToolTip toolTip1;
        private Obridor.Studio.Controls.ColourPickerButton.ColourPickerButton btnColour;
        private Obridor.Studio.Controls.ColourPickerButton.ColourPickerButton btnHaloColour;
        private System.Windows.Forms.ComboBox lstAnchorPoint;
        private System.Windows.Forms.Label label3;
        private System.Windows.Forms.Label label4;
        private System.Windows.Forms.NumericUpDown numDisplacementX;
        private System.Windows.Forms.NumericUpDown numDisplacementY;
        private System.Windows.Forms.NumericUpDown numSize;
        private System.Windows.Forms.GroupBox groupBox1;
        private System.Windows.Forms.Label label7;
        private System.Windows.Forms.NumericUpDown numHaloSize;
        private System.Windows.Forms.Label label6;
        private System.Windows.Forms.Label label5;
        private Obridor.Studio.Controls.ComboBoxWithImage.ComboBoxWithImage lstFont;
        private System.Windows.Forms.Label label1;
        private Obridor.Studio.Controls.ColouredComboBox.ColouredComboBox cbxField;
        private System.Windows.Forms.NumericUpDown numRotation;
        private System.Windows.Forms.Label label2;

        #region Component Designer generated code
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

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            this.label18 = new System.Windows.Forms.Label();
            this.toolTip1 = new System.Windows.Forms.ToolTip(this.components);
            this.lstAnchorPoint = new System.Windows.Forms.ComboBox();
            this.label3 = new System.Windows.Forms.Label();
            this.label4 = new System.Windows.Forms.Label();
            this.numDisplacementX = new System.Windows.Forms.NumericUpDown();
            this.numDisplacementY = new System.Windows.Forms.NumericUpDown();
            this.numSize = new System.Windows.Forms.NumericUpDown();
            this.btnHaloColour = new Obridor.Studio.Controls.ColourPickerButton.ColourPickerButton();
            this.btnColour = new Obridor.Studio.Controls.ColourPickerButton.ColourPickerButton();
            this.groupBox1 = new System.Windows.Forms.GroupBox();
            this.numRotation = new System.Windows.Forms.NumericUpDown();
            this.label2 = new System.Windows.Forms.Label();
            this.cbxField = new Obridor.Studio.Controls.ColouredComboBox.ColouredComboBox();
            this.numHaloSize = new System.Windows.Forms.NumericUpDown();
            this.lstFont = new Obridor.Studio.Controls.ComboBoxWithImage.ComboBoxWithImage();
            this.label7 = new System.Windows.Forms.Label();
            this.label6 = new System.Windows.Forms.Label();
            this.label5 = new System.Windows.Forms.Label();
            this.label1 = new System.Windows.Forms.Label();
            ((System.ComponentModel.ISupportInitialize)(this.numDisplacementX)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.numDisplacementY)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.numSize)).BeginInit();
            this.groupBox1.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.numRotation)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.numHaloSize)).BeginInit();
            this.SuspendLayout();
            // 
            // label18
            // 
            this.label18.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.label18.Location = new System.Drawing.Point(56, 114);
            this.label18.Name = "label18";
            this.label18.Size = new System.Drawing.Size(34, 12);
            this.label18.TabIndex = 5;
            this.label18.Text = "Size";
            // 
            // lstAnchorPoint
            // 
            this.lstAnchorPoint.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.lstAnchorPoint.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lstAnchorPoint.FormattingEnabled = true;
            this.lstAnchorPoint.Items.AddRange(new object[] {
            "top-left",
            "top-centre",
            "top-right",
            "middle-left",
            "middle-centre",
            "middle-right",
            "bottom-left",
            "bottom-centre",
            "bottom-right"});
            this.lstAnchorPoint.Location = new System.Drawing.Point(9, 169);
            this.lstAnchorPoint.Name = "lstAnchorPoint";
            this.lstAnchorPoint.Size = new System.Drawing.Size(92, 21);
            this.lstAnchorPoint.TabIndex = 14;
            // 
            // label3
            // 
            this.label3.AutoSize = true;
            this.label3.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.label3.Location = new System.Drawing.Point(6, 153);
            this.label3.Name = "label3";
            this.label3.Size = new System.Drawing.Size(68, 13);
            this.label3.TabIndex = 13;
            this.label3.Text = "Anchor Point";
            // 
            // label4
            // 
            this.label4.AutoSize = true;
            this.label4.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.label4.Location = new System.Drawing.Point(104, 153);
            this.label4.Name = "label4";
            this.label4.Size = new System.Drawing.Size(71, 13);
            this.label4.TabIndex = 15;
            this.label4.Text = "Displacement";
            // 
            // numDisplacementX
            // 
            this.numDisplacementX.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.numDisplacementX.Location = new System.Drawing.Point(107, 169);
            this.numDisplacementX.Maximum = new decimal(new int[] {
            500,
            0,
            0,
            0});
            this.numDisplacementX.Minimum = new decimal(new int[] {
            500,
            0,
            0,
            -2147483648});
            this.numDisplacementX.Name = "numDisplacementX";
            this.numDisplacementX.Size = new System.Drawing.Size(52, 20);
            this.numDisplacementX.TabIndex = 16;
            // 
            // numDisplacementY
            // 
            this.numDisplacementY.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.numDisplacementY.Location = new System.Drawing.Point(165, 169);
            this.numDisplacementY.Maximum = new decimal(new int[] {
            500,
            0,
            0,
            0});
            this.numDisplacementY.Minimum = new decimal(new int[] {
            500,
            0,
            0,
            -2147483648});
            this.numDisplacementY.Name = "numDisplacementY";
            this.numDisplacementY.Size = new System.Drawing.Size(52, 20);
            this.numDisplacementY.TabIndex = 17;
            // 
            // numSize
            // 
            this.numSize.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.numSize.Location = new System.Drawing.Point(59, 130);
            this.numSize.Maximum = new decimal(new int[] {
            240,
            0,
            0,
            0});
            this.numSize.Minimum = new decimal(new int[] {
            6,
            0,
            0,
            0});
            this.numSize.Name = "numSize";
            this.numSize.Size = new System.Drawing.Size(40, 20);
            this.numSize.TabIndex = 6;
            this.numSize.Value = new decimal(new int[] {
            8,
            0,
            0,
            0});
            // 
            // btnHaloColour
            // 
            this.btnHaloColour.Colour = System.Drawing.Color.White;
            this.btnHaloColour.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.btnHaloColour.Location = new System.Drawing.Point(216, 131);
            this.btnHaloColour.Name = "btnHaloColour";
            this.btnHaloColour.Size = new System.Drawing.Size(44, 20);
            this.btnHaloColour.TabIndex = 12;
            // 
            // btnColour
            // 
            this.btnColour.Colour = System.Drawing.Color.Black;
            this.btnColour.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.btnColour.Location = new System.Drawing.Point(9, 130);
            this.btnColour.Name = "btnColour";
            this.btnColour.Size = new System.Drawing.Size(44, 20);
            this.btnColour.TabIndex = 4;
            // 
            // groupBox1
            // 
            this.groupBox1.Controls.Add(this.numRotation);
            this.groupBox1.Controls.Add(this.label2);
            this.groupBox1.Controls.Add(this.cbxField);
            this.groupBox1.Controls.Add(this.numSize);
            this.groupBox1.Controls.Add(this.numDisplacementY);
            this.groupBox1.Controls.Add(this.numDisplacementX);
            this.groupBox1.Controls.Add(this.btnColour);
            this.groupBox1.Controls.Add(this.lstAnchorPoint);
            this.groupBox1.Controls.Add(this.numHaloSize);
            this.groupBox1.Controls.Add(this.btnHaloColour);
            this.groupBox1.Controls.Add(this.lstFont);
            this.groupBox1.Controls.Add(this.label7);
            this.groupBox1.Controls.Add(this.label6);
            this.groupBox1.Controls.Add(this.label5);
            this.groupBox1.Controls.Add(this.label18);
            this.groupBox1.Controls.Add(this.label4);
            this.groupBox1.Controls.Add(this.label3);
            this.groupBox1.Controls.Add(this.label1);
            this.groupBox1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.groupBox1.Font = new System.Drawing.Font("Microsoft Sans Serif", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.groupBox1.Location = new System.Drawing.Point(0, 0);
            this.groupBox1.Name = "groupBox1";
            this.groupBox1.Size = new System.Drawing.Size(447, 202);
            this.groupBox1.TabIndex = 0;
            this.groupBox1.TabStop = false;
            this.groupBox1.Text = "Label";
            // 
            // numRotation
            // 
            this.numRotation.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.numRotation.Location = new System.Drawing.Point(105, 131);
            this.numRotation.Maximum = new decimal(new int[] {
            359,
            0,
            0,
            0});
            this.numRotation.Minimum = new decimal(new int[] {
            359,
            0,
            0,
            -2147483648});
            this.numRotation.Name = "numRotation";
            this.numRotation.Size = new System.Drawing.Size(45, 20);
            this.numRotation.TabIndex = 8;
            // 
            // label2
            // 
            this.label2.AutoSize = true;
            this.label2.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.label2.Location = new System.Drawing.Point(102, 115);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(47, 13);
            this.label2.TabIndex = 7;
            this.label2.Text = "Rotation";
            // 
            // cbxField
            // 
            this.cbxField.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.cbxField.DrawMode = System.Windows.Forms.DrawMode.OwnerDrawFixed;
            this.cbxField.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cbxField.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.cbxField.FormattingEnabled = true;
            this.cbxField.Location = new System.Drawing.Point(6, 38);
            this.cbxField.Name = "cbxField";
            this.cbxField.Size = new System.Drawing.Size(435, 21);
            this.cbxField.TabIndex = 1;
            // 
            // numHaloSize
            // 
            this.numHaloSize.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.numHaloSize.Location = new System.Drawing.Point(158, 131);
            this.numHaloSize.Maximum = new decimal(new int[] {
            24,
            0,
            0,
            0});
            this.numHaloSize.Name = "numHaloSize";
            this.numHaloSize.Size = new System.Drawing.Size(40, 20);
            this.numHaloSize.TabIndex = 10;
            // 
            // lstFont
            // 
            this.lstFont.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.lstFont.DrawMode = System.Windows.Forms.DrawMode.OwnerDrawVariable;
            this.lstFont.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.lstFont.FormattingEnabled = true;
            this.lstFont.GroupFont = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold);
            this.lstFont.HighlightColour = System.Drawing.Color.Gray;
            this.lstFont.ItemHeight = 40;
            this.lstFont.Location = new System.Drawing.Point(6, 65);
            this.lstFont.Name = "lstFont";
            this.lstFont.Size = new System.Drawing.Size(435, 46);
            this.lstFont.TabIndex = 2;
            // 
            // label7
            // 
            this.label7.AutoSize = true;
            this.label7.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.label7.Location = new System.Drawing.Point(155, 115);
            this.label7.Name = "label7";
            this.label7.Size = new System.Drawing.Size(52, 13);
            this.label7.TabIndex = 9;
            this.label7.Text = "Halo Size";
            // 
            // label6
            // 
            this.label6.AutoSize = true;
            this.label6.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.label6.Location = new System.Drawing.Point(213, 115);
            this.label6.Name = "label6";
            this.label6.Size = new System.Drawing.Size(62, 13);
            this.label6.TabIndex = 11;
            this.label6.Text = "Halo Colour";
            // 
            // label5
            // 
            this.label5.AutoSize = true;
            this.label5.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.label5.Location = new System.Drawing.Point(6, 114);
            this.label5.Name = "label5";
            this.label5.Size = new System.Drawing.Size(37, 13);
            this.label5.TabIndex = 3;
            this.label5.Text = "Colour";
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.label1.Location = new System.Drawing.Point(6, 22);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(29, 13);
            this.label1.TabIndex = 0;
            this.label1.Text = "Field";
            // 
            // Label
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.groupBox1);
            this.Name = "Label";
            this.Size = new System.Drawing.Size(447, 202);
            ((System.ComponentModel.ISupportInitialize)(this.numDisplacementX)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.numDisplacementY)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.numSize)).EndInit();
            this.groupBox1.ResumeLayout(false);
            this.groupBox1.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.numRotation)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.numHaloSize)).EndInit();
            this.ResumeLayout(false);

        }
        #endregion
    }
}
