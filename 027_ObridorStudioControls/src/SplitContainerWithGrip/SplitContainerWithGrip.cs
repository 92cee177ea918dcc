using System.Drawing;
using System.Windows.Forms;

namespace Obridor.Studio.Controls.SplitContainerWithGrip
{
    public partial class SplitContainerWithGrip : SplitContainer
    {
        /// <summary>
        /// Turns the grip on and widens the bar to 10 px, so the 3 px dimples drawn at its middle
        /// fit inside it.
        /// </summary>
        public SplitContainerWithGrip()
        {
            InitializeComponent();
            ShowGrip = true;
            SplitterWidth = 10;
            Paint += new System.Windows.Forms.PaintEventHandler(splitContainer_Paint);
        }

        public bool ShowGrip { get; set; }

        private void splitContainer_Paint(object sender, PaintEventArgs e)
        {
            SplitContainer splitContainer = sender as SplitContainer;
            // One set of three dimples, in the center of the splitter.

            Point[] dimplesCentre = new Point[3];
            int width = splitContainer.Width;
            int height = splitContainer.Height;
            int position = splitContainer.SplitterDistance;
            int size = splitContainer.SplitterWidth;
            if (splitContainer.Orientation == System.Windows.Forms.Orientation.Horizontal)
            {
                // A horizontal bar runs across the full width, so the dimples sit at mid-width and
                // are spaced 10 px along X. With width 277, SplitterDistance 100 and SplitterWidth
                // 10, the centre is (138, 105) and the dimples are at x 128, 138 and 148.
                dimplesCentre[0] = new Point(width / 2, position + size / 2); // Middle Point
                dimplesCentre[1] = new Point(dimplesCentre[0].X - 10, dimplesCentre[0].Y); // Left Point
                dimplesCentre[2] = new Point(dimplesCentre[0].X + 10, dimplesCentre[0].Y); //Right Point
            }
            else
            {
                dimplesCentre[0] = new Point(position + size / 2, height / 2);
                dimplesCentre[1] = new Point(dimplesCentre[0].X, dimplesCentre[0].Y - 10);
                dimplesCentre[2] = new Point(dimplesCentre[0].X, dimplesCentre[0].Y + 10);
            }

            // define our grip dimples
            foreach (Point sourcePoint in dimplesCentre)
            {
                Point dimplePoint = sourcePoint;
                // The dark dot is drawn one pixel up and left, and then the light dot is drawn
                // over it one pixel lower. The order matters: swapping the two fills would hide
                // the dark edge.
                dimplePoint.Offset(-2, -2);
                    e.Graphics.FillEllipse(
                        SystemBrushes.ControlDark,
                        new
                        Rectangle(dimplePoint, new Size(3, 3)));

                dimplePoint.Offset(1, 1);
                e.Graphics.FillEllipse(
                    SystemBrushes.ControlLight,
                    new
                    Rectangle(dimplePoint, new Size(3, 3)));
            }
        }
    }
}
