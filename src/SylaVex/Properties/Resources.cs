namespace SylaVex.Properties
{
    /// <summary>
    /// The project's images (SylaVex.Properties.Resources.resources).
    /// </summary>
    internal class Resources
    {
        private static global::System.Resources.ResourceManager resourceMan;

        internal static global::System.Resources.ResourceManager ResourceManager
        {
            get
            {
                if (object.ReferenceEquals(resourceMan, null))
                {
                    resourceMan = new global::System.Resources.ResourceManager("SylaVex.Properties.Resources", typeof(Resources).Assembly);
                }
                return resourceMan;
            }
        }

        internal static global::System.Drawing.Bitmap deviceDefinition
        {
            get { return (global::System.Drawing.Bitmap)ResourceManager.GetObject("deviceDefinition"); }
        }
    }
}
