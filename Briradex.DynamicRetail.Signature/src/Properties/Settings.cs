/*
 * Lets environment variables override three configured settings, two service addresses and the
 * card reader, each time Settings is constructed; a variable that is missing or empty leaves the
 * configured value unchanged.
 */
using System;

namespace Briradex.DynamicRetail.Signature.Properties
{
    internal sealed partial class Settings
    {
        /// <summary>
        /// Environment variables can replace the addresses from the configuration file
        /// (FINANZONLINE_SESSION_URL, FINANZONLINE_RKDB_URL, SIGNATURKARTE_LESER).
        /// </summary>
        public Settings()
        {
            Replace("Briradex_DynamicRetail_Signature_BMFCommunication_SessionService_sessionService", "FINANZONLINE_SESSION_URL");
            Replace("Briradex_DynamicRetail_Signature_BMFCommunication_RkdbService_rkdbService", "FINANZONLINE_RKDB_URL");
            Replace("Kartenleser", "SIGNATURKARTE_LESER");
        }

        private void Replace(string setting, string variable)
        {
            string value = Environment.GetEnvironmentVariable(variable);
            // An empty variable counts as unset, so it cannot blank out a configured value.
            if (!string.IsNullOrEmpty(value))
                this[setting] = value;
        }
    }
}
