namespace Obridor.Studio.Controls.Webbrowser {
    partial class Webbrowser {
        /// <summary> 
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary> 
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing) {
            if (disposing && (components != null)) {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Component Designer generated code

        /// <summary> 
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent() {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(Webbrowser));
            this.overlay = new WebbrowserLoadingOverlay();
            this.SuspendLayout();
            // 
            // overlay
            // 
            this.overlay.BackColor = System.Drawing.Color.Transparent;
            this.overlay.BackgroundImage = ((System.Drawing.Image)(resources.GetObject("overlay.BackgroundImage")));
            this.overlay.BackgroundImageLayout = System.Windows.Forms.ImageLayout.Center;
            this.overlay.Dock = System.Windows.Forms.DockStyle.Fill;
            this.overlay.Location = new System.Drawing.Point(0, 0);
            this.overlay.Name = "overlay";
            this.overlay.Size = new System.Drawing.Size(736, 674);
            this.overlay.TabIndex = 0;
            // 
            // Webbrowser
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BackColor = System.Drawing.Color.White;
            this.Controls.Add(this.overlay);
            this.Name = "Webbrowser";
            this.Size = new System.Drawing.Size(736, 674);
            this.ResumeLayout(false);

        }

        #endregion
        private WebbrowserLoadingOverlay overlay;
    }
}
