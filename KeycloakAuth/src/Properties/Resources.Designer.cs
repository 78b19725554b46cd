namespace KeycloakAuth.Properties
{
    /// <summary>
    /// Strongly typed access to Resources.resx.
    /// </summary>
    internal class Resources
    {
        private static global::System.Resources.ResourceManager resourceMan;

        internal static global::System.Resources.ResourceManager ResourceManager
        {
            get
            {
                if (resourceMan == null)
                {
                    resourceMan = new global::System.Resources.ResourceManager("KeycloakAuth.Properties.Resources", typeof(Resources).Assembly);
                }
                return resourceMan;
            }
        }

        internal static global::System.Drawing.Bitmap logo_ralmetec
        {
            get { return (global::System.Drawing.Bitmap)ResourceManager.GetObject("logo_ralmetec"); }
        }
    }
}
