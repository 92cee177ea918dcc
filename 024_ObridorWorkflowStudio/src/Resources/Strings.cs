using System.Resources;

namespace Obridor.Workflow.Studio.Resources
{
    /// <summary>
    /// The module's texts, read from Strings.resx.
    /// </summary>
    internal class Strings
    {
        private static ResourceManager resourceMan;

        /// <summary>
        /// Created on first use and then kept; the base name has to match the embedded
        /// Strings.resx.
        /// </summary>
        internal static ResourceManager ResourceManager =>
            resourceMan ?? (resourceMan = new ResourceManager("Obridor.Workflow.Studio.Resources.Strings", typeof(Strings).Assembly));

        /// <summary>
        /// GetString gives null when the key is missing.
        /// </summary>
        internal static string MAKE_DEPENDENT => ResourceManager.GetString("MAKE_DEPENDENT");

        internal static string MAKE_INDEPENDENT => ResourceManager.GetString("MAKE_INDEPENDENT");
    }
}
