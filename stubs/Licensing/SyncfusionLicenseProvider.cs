// Stand-in for the licence provider of the Syncfusion spreadsheet component, which the package
// registry does not serve; written from its callers in this project.
namespace Syncfusion.Licensing
{
    /// <summary>
    /// Takes the component's licence key
    /// </summary>
    public static class SyncfusionLicenseProvider
    {
        /// <summary>
        /// This stand-in can validate no key, so it accepts none and the component stays unlicensed.
        /// </summary>
        internal static bool IsLicensed => false;

        public static void RegisterLicense(string licenseKey)
        {
        }
    }
}
