namespace CAClient.Properties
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
                    resourceMan = new global::System.Resources.ResourceManager("CAClient.Properties.Resources", typeof(Resources).Assembly);
                }
                return resourceMan;
            }
        }

        internal static global::System.Drawing.Icon AppIcon
        {
            get { return (global::System.Drawing.Icon)ResourceManager.GetObject("AppIcon"); }
        }

        /// <summary>
        /// DER certificate of the CA's root.
        /// </summary>
        internal static byte[] ROOT_PMR_CA
        {
            get { return (byte[])ResourceManager.GetObject("ROOT_PMR_CA"); }
        }

        internal static global::System.Drawing.Bitmap Certificate_32x32
        {
            get { return (global::System.Drawing.Bitmap)ResourceManager.GetObject("Certificate_32x32"); }
        }

        /// <summary>
        /// The five 16x16 status images of the certificate grid, side by side.
        /// </summary>
        internal static global::System.Drawing.Bitmap CertificatesGridImages
        {
            get { return (global::System.Drawing.Bitmap)ResourceManager.GetObject("CertificatesGridImages"); }
        }

        /// <summary>
        /// The 16x16 "written to the card" image of the certificate grid.
        /// </summary>
        internal static global::System.Drawing.Bitmap IsCertificateWrittenToSmartCardImages
        {
            get { return (global::System.Drawing.Bitmap)ResourceManager.GetObject("IsCertificateWrittenToSmartCardImages"); }
        }
    }
}
