using System;

namespace Briradex.DynamicRetail.Signature.Properties
{
    internal sealed partial class Settings
    {
        /// <summary>
        /// Die Adressen aus der Konfigurationsdatei können durch Umgebungsvariablen ersetzt werden
        /// (FINANZONLINE_SESSION_URL, FINANZONLINE_RKDB_URL, SIGNATURKARTE_LESER).
        /// </summary>
        public Settings()
        {
            Ersetze("Briradex_DynamicRetail_Signature_BMFCommunication_SessionService_sessionService", "FINANZONLINE_SESSION_URL");
            Ersetze("Briradex_DynamicRetail_Signature_BMFCommunication_RkdbService_rkdbService", "FINANZONLINE_RKDB_URL");
            Ersetze("Kartenleser", "SIGNATURKARTE_LESER");
        }

        private void Ersetze(string setting, string variable)
        {
            string value = Environment.GetEnvironmentVariable(variable);
            if (!string.IsNullOrEmpty(value))
                this[setting] = value;
        }
    }
}
