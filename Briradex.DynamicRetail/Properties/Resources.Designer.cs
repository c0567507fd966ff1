namespace Briradex.DynamicRetail.Properties
{
    using System.Globalization;
    using System.Resources;

    /// <summary>
    /// Strongly typed access to the strings in Resources.resx.
    /// </summary>
    internal class Resources
    {
        private static ResourceManager resourceMan;

        internal static ResourceManager ResourceManager
        {
            get
            {
                if (resourceMan == null)
                {
                    resourceMan = new ResourceManager("Briradex.DynamicRetail.Properties.Resources", typeof(Resources).Assembly);
                }
                return resourceMan;
            }
        }

        internal static CultureInfo Culture { get; set; }

        internal static string ErrorCreatingPOSExplorer { get { return ResourceManager.GetString("ErrorCreatingPOSExplorer", Culture); } }
        internal static string ErrorOpeningDevice { get { return ResourceManager.GetString("ErrorOpeningDevice", Culture); } }
        internal static string DeviceDoesNotExist { get { return ResourceManager.GetString("DeviceDoesNotExist", Culture); } }
        internal static string ErrorClosingDevice { get { return ResourceManager.GetString("ErrorClosingDevice", Culture); } }
        internal static string ErrorPrinting { get { return ResourceManager.GetString("ErrorPrinting", Culture); } }
    }
}
