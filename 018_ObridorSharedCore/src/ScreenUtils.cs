using System.Drawing;
using System.Windows.Forms;

namespace Obridor.Shared.Core
{
    /// <summary>
    /// Static helpers only; the constructor is private.
    /// </summary>
    public class ScreenUtils
    {
        ScreenUtils()
        {
        }

        /// <summary>
        /// Width and Height end up holding the right and bottom edges, not sizes. The origin is
        /// always included. Example: screens at (0,0,1920,1080) and (-1280,0,1280,1024) give X
        /// -1280, Width 1920, Height 1080.
        /// </summary>
        public static Rectangle GetEntireDesktopBounds()
        {
            Rectangle resultBounds;
            resultBounds = new Rectangle();

            foreach (Screen screen in Screen.AllScreens)
            {
                if (screen.Bounds.X < resultBounds.X)
                {
                    resultBounds.X = screen.Bounds.X;
                }

                if (screen.Bounds.Y < resultBounds.Y)
                {
                    resultBounds.Y = screen.Bounds.Y;
                }

                if ((screen.Bounds.X + screen.Bounds.Width) > resultBounds.Width)
                {
                    resultBounds.Width = screen.Bounds.X + screen.Bounds.Width;
                }

                if ((screen.Bounds.Y + screen.Bounds.Height) > resultBounds.Height)
                {
                    resultBounds.Height = screen.Bounds.Y + screen.Bounds.Height;
                }
            }

            return resultBounds;
        }

        public static bool IsWindowContainedInScreen(Rectangle window)
        {
            Rectangle desktopBounds = GetEntireDesktopBounds();
            return Rectangle.FromLTRB(desktopBounds.X, desktopBounds.Y, desktopBounds.Width, desktopBounds.Height).Contains(window);
        }

        public static Rectangle EnsureWindowIsVisible(Rectangle window)
        {
            return EnsureWindowIsVisible(window, 0, 0);
        }

        /// <summary>
        /// First grows the window to the minimum size, then clamps it to the desktop edges. The
        /// window is never moved left or up, only shrunk. Example: right edge 1920 with X 1800 and
        /// width 400 gives width 120, which can end up below minWidth.
        /// </summary>
        public static Rectangle EnsureWindowIsVisible(Rectangle window, int minWidth, int minHeight)
        {
            if (window.Width < minWidth)
            {
                window.Width = minWidth;
            }
            if (window.Height < minHeight)
            {
                window.Height = minHeight;
            }

            if (IsWindowContainedInScreen(window))
            {
                return window;
            }

            Rectangle desktopBounds = GetEntireDesktopBounds();

            // X is clamped before the width check so the new width is measured from the moved left
            // edge.
            if (window.X < desktopBounds.X)
            {
                window.X = desktopBounds.X;
            }
            if ((window.X + window.Width) > desktopBounds.Width)
            {
                window.Width = desktopBounds.Width - window.X;
            }

            if (window.Y < desktopBounds.Y)
            {
                window.Y = desktopBounds.Y;
            }
            if ((window.Y + window.Height) > desktopBounds.Height)
            {
                window.Height = desktopBounds.Height - window.Y;
            }

            return window;
        }
    }
}
