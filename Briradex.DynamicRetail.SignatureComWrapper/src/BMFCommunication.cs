using System;
using System.Globalization;
using System.Runtime.InteropServices;
using Briradex.DynamicRetail.Signature;
using NATHashLib;

namespace Briradex.DynamicRetail.SignatureComWrapper
{

    /// <summary>
    /// COM contract to the BMF client with fixed DispIds. Changing a Guid or DispId breaks existing
    /// late-bound callers.
    /// </summary>
    [ComVisible(true)]
    [Guid("ABE236DF-4D88-6000-B091-E8478BCE49FF")]
    [InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
    public interface IBMFCommunication
    {
        /// <summary>
        /// The four error properties reflect the state of the last BMF call in the static
        /// Signature.BMFCommunication, shared by all instances.
        /// </summary>
        [ComVisible(true)]
        [DispId(101)]
        string LastErrorText { get; }

        [ComVisible(true)]
        [DispId(102)]
        string LastErrorCode { get; }

        [ComVisible(true)]
        [DispId(103)]
        string LastErrorTrace { get; }

        [ComVisible(true)]
        [DispId(104)]
        string LastVerificationResult { get; }

        /// <summary>
        /// The parameters go unchanged to the static login. Calls after it run in that session
        /// until Logout.
        /// </summary>
        [ComVisible(true)]
        [DispId(1)]
        string Login(string tid, string benid, string pin, bool testMode, string kundenInfo, string fastnr);

        [ComVisible(true)]
        [DispId(2)]
        bool Logout();

        [ComVisible(true)]
        [DispId(3)]
        void CreateWebProxy(string server, string user, string password, string domain);

        /// <summary>
        /// Registriere ein Sicherheitselement.
        /// </summary>
        /// <param name="zertifikatsseriennr">Zertifikatsseriennummer.</param>
        /// <param name="provider">Name des Zertifikatsdiensteanbieters (Zertifizierungsstelle).</param>
        /// <returns>bool</returns>
        [ComVisible(true)]
        [DispId(10)]
        bool SendRegistrierungSE(string zertifikatsseriennr, string provider);

        /// <summary>
        /// Melde den Ausfall eines Sicherheitselements.
        /// </summary>
        /// <param name="zertifikatsseriennr">Zertifikatsseriennummer.</param>
        /// <param name="beginnAusfall">Beginn der Ausfallzeit - Format yyyy-MM-ddTHH:mm:ss</param>
        /// <param name="begruendung">Briradex.DynamicRetail.Signature.EOutOfOperationReason</param>
        /// <returns>bool</returns>
        [ComVisible(true)]
        [DispId(12)]
        bool SendAusfallSE(string zertifikatsseriennr, string beginnAusfall, int begruendung);

        /// <summary>
        /// Melde die Wiederinbetriebnahme eines ausgefallenes Sicherheitselements.
        /// </summary>
        /// <param name="zertifikatsseriennr">Zertifikatsseriennummer.</param>
        /// <param name="endeAusfall">Ende der Ausfallzeit - Format yyyy-MM-ddTHH:mm:ss</param>
        /// <returns>bool</returns>
        [ComVisible(true)]
        [DispId(13)]
        bool SendWiederinbetriebnahmeSE(string zertifikatsseriennr, string endeAusfall);

        /// <summary>
        /// Melde die Ausserbetriebnahme eines Sicherheitselements.
        /// </summary>
        /// <param name="zertifikatsseriennr">Zertifikatsseriennummer.</param>
        /// <param name="begruendung">Briradex.DynamicRetail.Signature.EOutOfOperationReason</param>
        /// <returns>bool</returns>
        [ComVisible(true)]
        [DispId(14)]
        bool SendAusserbetriebnahme_SE(string zertifikatsseriennr, int begruendung);

        /// <summary>
        /// Registrieren einer Registrierkasse.
        /// </summary>
        /// <param name="kassenId">Kassen-ID.</param>
        /// <param name="anmerkung">Anmerkung z. B. mit Name der Kasse</param>
        /// <param name="benutzerschluessel">AES-Verschlüsselungsschlüssel der Kasse (B_Key).</param>
        /// <returns>bool</returns>
        [ComVisible(true)]
        [DispId(20)]
        bool SendRegistrierungKasse(string kassenId, string anmerkung, string benutzerschluessel);

        /// <summary>
        /// Melde den Ausfall einer Registrierkasse.
        /// </summary>
        /// <param name="kassenId">Kassen-ID.</param>
        /// <param name="beginnAusfall">Beginn der Ausfallzeit - Format yyyy-MM-ddTHH:mm:ss</param>
        /// <param name="begruendung">Briradex.DynamicRetail.Signature.EOutOfOperationReason</param>
        /// <returns>bool</returns>
        [ComVisible(true)]
        [DispId(22)]
        bool SendAusfallRegKasse(string kassenId, string beginnAusfall, int begruendung);

        /// <summary>
        /// Melde die Wiederinbetriebnahme einer ausgefallenen Registrierkasse.
        /// </summary>
        /// <param name="kassenId">Kassen-ID.</param>
        /// <param name="endeAusfall">Ende der Ausfallzeit - Format yyyy-MM-ddTHH:mm:ss</param>
        /// <returns>bool</returns>
        [ComVisible(true)]
        [DispId(23)]
        bool SendWiederinbetriebnahmeKasse(string kassenId, string endeAusfall);

        /// <summary>
        /// Melde die Ausserbetriebnahme einer Registrierkasse.
        /// </summary>
        /// <param name="kassenId">Kassen-ID.</param>
        /// <param name="begruendung">Briradex.DynamicRetail.Signature.EOutOfOperationReason</param>
        /// <returns>bool</returns>
        [ComVisible(true)]
        [DispId(24)]
        bool SendAusserbetriebnahmeRegKasse(string kassenId, int begruendung);

        /// <summary>
        /// Übermittelt den QR Datenstring eines Beleges an das BMF.
        /// </summary>
        /// <param name="BelegString">dokumentenspezifischer Abschnitt des signierten Belegdokuments</param>
        /// <returns>bool</returns>
        [ComVisible(true)]
        [DispId(30)]
        bool SendBeleg(string BelegString);

        /// <summary>
        /// Derives a Base64 AES key from the passphrase. CalcCheckSumFromAesKey and CheckValSum
        /// expect this Base64 form.
        /// </summary>
        [ComVisible(true)]
        [DispId(90)]
        string GetAesKeyFromPassPhrase(string passPhrase);

        /// <summary>
        /// N is passed unchanged to the static implementation, which determines what it controls.
        /// </summary>
        [ComVisible(true)]
        [DispId(91)]
        string CalcCheckSumFromAesKey(string base64AESKey, int N);

        /// <summary>
        /// Note that the parameter order differs from CalcCheckSumFromAesKey: N comes first here.
        /// </summary>
        [ComVisible(true)]
        [DispId(92)]
        bool CheckValSum(int N, string base64AESKey, string userCheckSum);
    }

    /// <summary>
    /// Thin COM facade over the static Signature.BMFCommunication. All state, including the login
    /// and error information, is process-wide.
    /// </summary>
    [ComVisible(true)]
    [Guid("ABE236DF-4D88-6000-B093-E8478BCE49FF")]
    [ClassInterface(ClassInterfaceType.None)]
    public class BMFCommunication : IBMFCommunication
    {
        public string LastErrorCode { get { return Signature.BMFCommunication.LastErrorCode; } }

        public string LastErrorText { get { return Signature.BMFCommunication.LastErrorText; } }

        public string LastVerificationResult { get { return Signature.BMFCommunication.LastVerificationResult; } }

        public string LastErrorTrace { get { return Signature.BMFCommunication.LastErrorTrace; } }


        /// <summary>
        /// Returns the string result of the static login unchanged.
        /// </summary>
        public string Login(string tid, string benid, string pin, bool testMode, string kundenInfo, string fastnr)
        {
            return Signature.BMFCommunication.Login(tid, benid, pin, testMode, kundenInfo, fastnr);
        }

        public bool Logout()
        {
            return Signature.BMFCommunication.Logout();
        }

        /// <summary>
        /// Melde den Ausfall einer Registrierkasse.
        /// </summary>
        /// <param name="kassenId">Kassen-ID.</param>
        /// <param name="beginnAusfall">Beginn der Ausfallzeit - Format yyyy-MM-ddTHH:mm:ss</param>
        /// <param name="begruendung">Briradex.DynamicRetail.Signature.EOutOfOperationReason</param>
        /// <returns>bool</returns>
        public bool SendAusfallRegKasse(string kassenId, string beginnAusfall, int begruendung)
        {
            // ParseExact throws a FormatException if the format does not match, instead of
            // returning false. The invariant culture keeps ":" the time separator on every machine;
            // "-" and "T" are literals. AssumeLocal treats the time as local time. Example:
            // "2016-04-01T08:30:00" becomes 08:30 local time.
            DateTime ausfall = DateTime.ParseExact(beginnAusfall, "yyyy-MM-ddTHH:mm:ss", System.Globalization.CultureInfo.InvariantCulture, DateTimeStyles.AssumeLocal);
            return Signature.BMFCommunication.SendAusfallRegKasse(kassenId, ausfall, begruendung);
        }

        /// <summary>
        /// Melde den Ausfall eines Sicherheitselements.
        /// </summary>
        /// <param name="zertifikatsseriennr">Zertifikatsseriennummer.</param>
        /// <param name="beginnAusfall">Beginn der Ausfallzeit - Format yyyy-MM-ddTHH:mm:ss</param>
        /// <param name="begruendung">Briradex.DynamicRetail.Signature.EOutOfOperationReason</param>
        /// <returns>bool</returns>
        public bool SendAusfallSE(string zertifikatsseriennr, string beginnAusfall, int begruendung)
        {
            // Same parsing as SendAusfallRegKasse. A wrongly formatted string throws an exception
            // rather than returning false.
            DateTime ausfall = DateTime.ParseExact(beginnAusfall, "yyyy-MM-ddTHH:mm:ss", System.Globalization.CultureInfo.InvariantCulture, DateTimeStyles.AssumeLocal);
            return Signature.BMFCommunication.SendAusfallSE(zertifikatsseriennr, ausfall, begruendung);
        }

        /// <summary>
        /// Melde die Ausserbetriebnahme einer Registrierkasse.
        /// </summary>
        /// <param name="kassenId">Kassen-ID.</param>
        /// <param name="begruendung">Briradex.DynamicRetail.Signature.EOutOfOperationReason</param>
        /// <returns>bool</returns>
        public bool SendAusserbetriebnahmeRegKasse(string kassenId, int begruendung)
        {
            // begruendung arrives as an int from COM and is passed on unchecked. It should match a
            // value of EOutOfOperationReason.
            return Signature.BMFCommunication.SendAusserbetriebnahmeRegKasse(kassenId, begruendung);
        }

        /// <summary>
        /// Melde die Ausserbetriebnahme eines Sicherheitselements.
        /// </summary>
        /// <param name="zertifikatsseriennr">Zertifikatsseriennummer.</param>
        /// <param name="begruendung">Briradex.DynamicRetail.Signature.EOutOfOperationReason</param>
        /// <returns>bool</returns>
        public bool SendAusserbetriebnahme_SE(string zertifikatsseriennr, int begruendung)
        {
            return Signature.BMFCommunication.SendAusserbetriebnahme_SE(zertifikatsseriennr, begruendung);
        }

        /// <summary>
        /// benutzerschluessel is the B_Key of the till and is passed on unchanged.
        /// </summary>
        public bool SendRegistrierungKasse(string kassenId, string anmerkung, string benutzerschluessel)
        {
            return Signature.BMFCommunication.SendRegistrierungKasse(kassenId, anmerkung, benutzerschluessel);
        }

        public bool SendRegistrierungSE(string zertifikatsseriennr, string provider)
        {
            return Signature.BMFCommunication.SendRegistrierungSE(zertifikatsseriennr, provider);
        }

        public bool SendWiederinbetriebnahmeKasse(string kassenId, string endeAusfall)
        {
            // The end of the outage is parsed with the same rules as the start. Format errors
            // throw an exception.
            DateTime ausfall = DateTime.ParseExact(endeAusfall, "yyyy-MM-ddTHH:mm:ss", System.Globalization.CultureInfo.InvariantCulture, DateTimeStyles.AssumeLocal);
            return Signature.BMFCommunication.SendWiederinbetriebnahmeKasse( kassenId, ausfall);
        }

        public bool SendWiederinbetriebnahmeSE(string zertifikatsseriennr, string endeAusfall)
        {
            // Same parsing as SendWiederinbetriebnahmeKasse.
            DateTime ausfall = DateTime.ParseExact(endeAusfall, "yyyy-MM-ddTHH:mm:ss", System.Globalization.CultureInfo.InvariantCulture, DateTimeStyles.AssumeLocal);
            return Signature.BMFCommunication.SendWiederinbetriebnahmeSE(zertifikatsseriennr, ausfall);
        }


        public bool SendBeleg(string signedDocumentData)
        {
            // The BMF receives the QR data string, not the compact receipt. It is derived from the
            // passed receipt before sending.
            return Signature.BMFCommunication.SendBeleg(Belegdaten.GetQrCodeData(signedDocumentData));
        }
        
        public string GetAesKeyFromPassPhrase(string passPhrase)
        {
            return Signature.BMFCommunication.GetAesKeyFromPassPhrase(passPhrase);
        }

        public string CalcCheckSumFromAesKey(string base64AESKey, int N)
        {
            return Signature.BMFCommunication.CalcCheckSumFromAesKey(base64AESKey, N);
        }

        public bool CheckValSum(int N, string base64AESKey, string userCheckSum)
        {
            return Signature.BMFCommunication.CheckValSum(N, base64AESKey, userCheckSum);
        }

         /// <summary>
        /// Erstellt ein WebProxy für die signierenden HTTP-Verbindungen.
        /// </summary>
        /// <param name="server">Server:Port oder einfach Server</param>
        /// <param name="user">Benutzername des WebProxies</param>
        /// <param name="password">Passwort des WebProxies</param>
        /// <param name="domain">Domäne des WebProxies</param>
        public void CreateWebProxy(string server, string user, string password, string domain)
        {
            // Sets the proxy only for the BMF connection. The signing side configures its own
            // proxy.
            Signature.BMFCommunication.CreateWebProxy(server, 0, user, password, domain);
        }
    }
}
