using System;
using System.Collections.Generic;
using System.Globalization;

namespace Briradex.Tools.Licensing
{
    /// <summary>
    /// The licence server's answer to a LicenseRequest. Only ProductLicenseManager makes one; an
    /// answer that cannot be read is an invalid licence.
    /// </summary>
    [Serializable]
    public class ProductLicense
    {
        /// <summary>
        /// Days until the licence must be fetched again; negative means at once.
        /// </summary>
        public int ReactivateDaysLeft { get; private set; }

        public bool LicenseValid { get; private set; }

        internal ProductLicense()
        {
            ReactivateDaysLeft = -1;
            LicenseValid = false;
        }

        // The answer holds one "Name=Value" per line; LicenseValid and ReactivateDaysLeft are read.
        internal static ProductLicense Parse(string answer)
        {
            ProductLicense license = new ProductLicense();
            Dictionary<string, string> values = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);

            foreach (string line in (answer ?? String.Empty).Split('\n'))
            {
                int split = line.IndexOf('=');
                if (split > 0) values[line.Substring(0, split).Trim()] = line.Substring(split + 1).Trim();
            }

            bool valid;
            int days;
            string value;
            if (values.TryGetValue("ReactivateDaysLeft", out value) && Int32.TryParse(value, NumberStyles.Integer, CultureInfo.InvariantCulture, out days))
                license.ReactivateDaysLeft = days;
            if (values.TryGetValue("LicenseValid", out value) && Boolean.TryParse(value, out valid))
                license.LicenseValid = valid;

            return license;
        }
    }
}
