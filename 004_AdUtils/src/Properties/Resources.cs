/*
 * Gives typed access to two embedded resource sets: Resources yields images cast to Bitmap and
 * Resource yields strings. Each getter looks its name up on every call through its class's static
 * ResourceManager, so nothing is cached here.
 */
namespace UnattendedMassDeploymentTool.Properties
{
    using System.Drawing;
    using System.Resources;

    /// <summary>
    /// Strongly typed access to Resources.resx (the tool's images).
    /// </summary>
    internal class Resources
    {
        /// <summary>
        /// If no embedded resource set has exactly this base name, the first getter called throws
        /// MissingManifestResourceException.
        /// </summary>
        private static readonly ResourceManager resourceMan = new ResourceManager("UnattendedMassDeploymentTool.Properties.Resources", typeof(Resources).Assembly);

        /// <summary>
        /// A name missing from the set gives null from GetObject, and the cast passes that null
        /// through.
        /// </summary>
        internal static Bitmap add_computer { get { return (Bitmap)resourceMan.GetObject("add_computer"); } }
        internal static Bitmap close_hover { get { return (Bitmap)resourceMan.GetObject("close_hover"); } }
        internal static Bitmap close_normal { get { return (Bitmap)resourceMan.GetObject("close_normal"); } }
        internal static Bitmap loading_gif { get { return (Bitmap)resourceMan.GetObject("loading_gif"); } }
        internal static Bitmap renamecomp { get { return (Bitmap)resourceMan.GetObject("renamecomp"); } }
        internal static Bitmap search_icon { get { return (Bitmap)resourceMan.GetObject("search_icon"); } }
    }

    /// <summary>
    /// Strongly typed access to Resource.resx (the tool's texts).
    /// </summary>
    internal class Resource
    {
        private static readonly ResourceManager resourceMan = new ResourceManager("UnattendedMassDeploymentTool.Properties.Resource", typeof(Resource).Assembly);

        internal static string manual_comp_txt { get { return resourceMan.GetString("manual_comp_txt"); } }
    }
}
