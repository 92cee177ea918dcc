/*
 * Shows a semi-transparent black panel with a centred loader GIF read from an embedded resource. A
 * WinForms timer swaps BackgroundImage for the next frame every 100 ms to animate it. Dispose
 * unhooks and disposes that timer before the base disposal.
 */
using Obridor.Shared.Core;
using System;
using System.ComponentModel;
using System.Drawing;
using System.Reflection;
using System.Windows.Forms;

namespace Obridor.Studio.Controls.Webbrowser
{
    public class WebbrowserLoadingOverlay : Panel
    {
        GifImage image;
        Timer timer;
        IContainer components;

        public WebbrowserLoadingOverlay()
        {
            InitializeComponent();

            // Double buffering cuts flicker when the background image is replaced on each tick.
            DoubleBuffered = true;

            // An alpha of 128 out of 255 makes the black fill about half transparent.
            BackColor = Color.FromArgb(128, 0, 0, 0);

            image = new GifImage(Assembly.GetExecutingAssembly(), "Obridor.Studio.Controls.Webbrowser.Resources.loader.gif");

            //Center it
            BackgroundImageLayout = ImageLayout.Center;
            BackgroundImage = image.GetNextFrame();

            //Lets animate the gif, it doesn't animate by default
            timer = new Timer();
            // The interval is in milliseconds, so 100 gives about ten frame changes per second.
            timer.Interval = 100;
            timer.Tick += timer_Tick;
            // The timer is not added to components, so Dispose below stops it separately.
            timer.Enabled = true;
        }

        void timer_Tick(object sender, EventArgs e)
        {
            BackgroundImage = image.GetNextFrame();
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && timer != null)
            {
                timer.Tick -= timer_Tick;
                timer.Dispose();
            }
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        void InitializeComponent()
        {
            SuspendLayout();
            Name = "WebbrowserLoadingOverlay";
            Size = new Size(892, 840);
            ResumeLayout(false);
        }
    }
}
