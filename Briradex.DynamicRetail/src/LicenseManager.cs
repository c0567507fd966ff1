/*
 * Builds a license request from caller-supplied store details and the running assembly's version,
 * then validates it through a cached license. SetLicenseInformation must run before CheckLicense,
 * because CheckLicense fetches a new license with the stored request whenever none is cached or
 * the cached one is past its reactivation window.
 */
using System;
using Briradex.Tools.Licensing;
using Briradex.Tools.UIControls;

namespace Briradex.DynamicRetail
{
    internal static class LicenseManager
    {
        /// <summary>
        /// Cached license shared by every caller, cleared by CheckLicense once ReactivateDaysLeft
        /// goes negative.
        /// </summary>
        internal static ProductLicense _License = null;
        internal static LicenseRequest _LicenseRequest;

        [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes", Justification = "If not possible to get the version of the assembly, a default version number will be set.")]
        internal static bool SetLicenseInformation(string licenseNumber, string storeCode, string databaseCode, string companyName, string typeName)
        {
            Version ver;
            try
            {
                ver = System.Reflection.Assembly.GetExecutingAssembly().GetName().Version;
            }
            catch (System.Exception)
            {
                ver = new Version("0.0.0.0");
            }

            _LicenseRequest = new LicenseRequest()
            {
                CompanyName = companyName,
                LicenseNumber = licenseNumber,
                StoreCode = storeCode,
                DatabaseCode = databaseCode,
                ProductName = "Dynamic Retail",
                ProductVersion = ver,
                TypeName = typeName
            };
        
            return CheckLicense();

        }

        internal static bool CheckLicense()
        {

            if (_License != null)
            {
                // A value of 0 still keeps the cache; only -1 or lower forces a fresh fetch.
                if (_License.ReactivateDaysLeft < 0)
                {
                    _License = null;
                }
            }

            if (_License == null)
            {
                // The manager is disposed right after the fetch, and only the returned license is
                // kept.
                using (ProductLicenseManager _Manager = new ProductLicenseManager())
                {
                    _License = _Manager.GetLicense(_LicenseRequest);
                }
            }

            return _License.LicenseValid;
        }


    }
}
