using System.Drawing;
using System.Resources;

namespace Obridor.Workflow.Studio.Properties
{
    /// <summary>
    /// The module's images, read from Resources.resx.
    /// </summary>
    internal class Resources
    {
        private static ResourceManager resourceMan;

        /// <summary>
        /// Created on first use and then kept; the base name has to match the embedded
        /// Resources.resx.
        /// </summary>
        internal static ResourceManager ResourceManager =>
            resourceMan ?? (resourceMan = new ResourceManager("Obridor.Workflow.Studio.Properties.Resources", typeof(Resources).Assembly));

        /// <summary>
        /// GetObject gives null for a missing name, and the cast lets that null through.
        /// </summary>
        internal static Bitmap Media_Player_32px => (Bitmap)ResourceManager.GetObject("Media_Player_32px");
    }
}
