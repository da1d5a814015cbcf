/*
 * Gives typed access to embedded images: one ResourceManager, made on first use, serves every
 * property, and each property looks up its bitmap by key.
 */
namespace VelleRix.Properties
{
    /// <summary>
    /// The project's images (VelleRix.Properties.Resources.resources).
    /// </summary>
    internal class Resources
    {
        private static global::System.Resources.ResourceManager resourceMan;

        internal static global::System.Resources.ResourceManager ResourceManager
        {
            get
            {
                // The manager is built once, on first access, and reused by every later lookup.
                if (object.ReferenceEquals(resourceMan, null))
                {
                    resourceMan = new global::System.Resources.ResourceManager("VelleRix.Properties.Resources", typeof(Resources).Assembly);
                }
                return resourceMan;
            }
        }

        internal static global::System.Drawing.Bitmap pfeil
        {
            // The cast throws InvalidCastException if the entry under this key is not a Bitmap.
            get { return (global::System.Drawing.Bitmap)ResourceManager.GetObject("pfeil"); }
        }

        internal static global::System.Drawing.Bitmap kontaktbehaftete_chipkarte
        {
            get { return (global::System.Drawing.Bitmap)ResourceManager.GetObject("kontaktbehaftete_chipkarte"); }
        }
    }
}
