using System;
using Briradex.DynamicRetail.Signature;
using NATHashLib;
using System.Runtime.InteropServices;

namespace Briradex.DynamicRetail.SignatureComWrapper
{
    [ComVisible(true)]
    [Guid("ABE236DF-4D88-6000-B089-E8478BCE49FF")]
    [ClassInterface(ClassInterfaceType.None)]
    public class SignatureHandler : ISignatureHandler
    {
        /// <summary>
        /// Holds the most recently signed receipt. It stays null until the first Sign call, and
        /// until then UmsatzZaehler, SignatureValid, ZertifikatsSerienNr and
        /// ZertifikatsdienstAnbieter throw a NullReferenceException.
        /// </summary>
        private Belegdaten _BelegDaten;

        /// <summary>
        /// Liefert den Fehlertext des letzten Fehlers.
        /// </summary>
        public string LastErrorText { get { return Signature.SignatureHandler.LastErrorText; } }
        
        /// <summary>
        /// Setze die interne Statusanzeige des Moduls SignatureHandler zurück.
        /// </summary>
        /// <returns><b>true</b> wenn erfolgreich, <b>false</b> wenn es ein Problem gab.</returns>
        public bool ResetSignatureHandler()
        {
            // Only the static handler is reset. _BelegDaten keeps the last receipt.
            return Signature.SignatureHandler.ResetSignatureHandler();
        }

        /// <summary>
        /// Ermittlung des QR Datenstrings eines Beleges.
        /// </summary>
        /// <param name="signedDocumentData">dokumentenspezifischer Abschnitt des signierten Belegdokuments</param>
        /// <returns>QR Datenstring.</returns>
        public string GetQRCodeData(string signedDocumentData)
        {
            return Belegdaten.GetQrCodeData(signedDocumentData);
        }

        /// <summary>
        /// Ermittlung des OCR Datenstring eines Beleges.
        /// </summary>
        /// <param name="signedDocumentData">dokumentenspezifischer Abschnitt des signierten Belegdokuments</param>
        /// <returns>OCR Datenstring.</returns>
        public string GetOCRData(string signedDocumentData)
        {
            return Belegdaten.GetOcrCodeData(signedDocumentData);
        }

        /// <summary>
        /// Versehe ein Belegdokument mit einer Signatur.
        /// </summary>
        /// <param name="signedDocumentData">dokumentenspezifischer Abschnitt des signierten Belegdokuments</param>
        /// <param name="aesKey">AES-Verschlüsselungsschlüssel der Kasse (B_Key).</param>
        /// <param name="belegNummer">Fortlaufende Belegnummer.</param>
        /// <param name="datumUhrzeit">Datum / Uhrzeit im Format yyyy-MM-ddTHH:mm:ss</param>
        /// <param name="betragNormal">Bruttobetrag zum Normalsteuersatz.</param>
        /// <param name="betragErm1">Bruttobetrag zum ermäßigten Steuersatz 1.</param>
        /// <param name="betragErm2">Bruttobetrag zum ermäßigten Steuersatz 2.</param>
        /// <param name="betragNull">Bruttobetrag zum Steuersatz 0%.</param>
        /// <param name="betragBesonders">Bruttobetrag zum Steuersatz für besondere Umsätze nach § 24 UstG.</param>
        /// <returns>Signierte Belegdaten (siehe Kapitel 5)</returns>
        public string SignDocument(string signedDocumentData, string aesKey, string belegNummer, string datumUhrzeit, 
            double betragNormal, double betragErm1, double betragErm2, double betragNull, double betragBesonders)
        {
            // The constructor's object is replaced by the return value of SignDocument. Only the
            // returned object contains the signed data and the counter status.
            _BelegDaten = new Belegdaten(signedDocumentData, aesKey, belegNummer, datumUhrzeit, betragNormal, betragErm1, betragErm2, betragNull, betragBesonders);
            _BelegDaten = Signature.SignatureHandler.SignDocument(_BelegDaten); 
            return _BelegDaten.SignedDocumentData;
        }

        /// <summary>
        /// Statusanzeige Umsatzzähler im AES256ICM verschlüsselten Format in Base64 Darstellung
        /// </summary>
        public string UmsatzZaehler
        {
            // Reads the counter of the last signed receipt. Before the first sign call _BelegDaten
            // is null, and this access throws.
            get { return _BelegDaten.StandUmsatzZaehlerAES256ICM; }
        }

        /// <summary>
        /// Gibt den Status der Prüfung des Signaturwertes letzter Beleg wieder
        /// </summary>
        public bool SignatureValid
        {
            // Returns true only for status Valid. Every other status gives false.
            get { return (_BelegDaten.SignatureValid == Belegdaten.SignatureStatus.Valid); }
        }


        /// <summary>
        /// Liefert den Anbieter des Zertifikatsdienstes.
        /// </summary>
        public string ZertifikatsdienstAnbieter
        {
            // Comes from the last receipt, not from the card. Before a sign call this access
            // throws. ReadCard works without a prior signature.
            get { return _BelegDaten.ZertifikatsdienstAnbieter; }
        }
     
        /// <summary>
        /// Liefert die Zertifikatsresiennummer.
        /// </summary>
        public string ZertifikatsSerienNr
        {
            get { return _BelegDaten.ZertifikatsSerienNr; }
        }

        /// <summary>
        /// Signiere einen Startbeleg.
        /// </summary>
        /// <param name="kassenId">Identifikationsnummer der Kasse.</param>
        /// <param name="aesKey">AES-Verschlüsselungsschlüssel der Kasse (B_Key).</param>
        /// <param name="zertifikatsSerienNr">Seriennummer des Zertifikats.</param>
        /// <param name="zertikatsdienstAnbieter">Name des Zertifikatsdienstanbieters (Zertifizierungsstelle).</param>
        /// <param name="belegNummer">Fortlaufende Belegnummer.</param>
        /// <param name="datumUhrzeit">Datum / Uhrzeit im Format yyyy-MM-ddTHH:mm:ss</param>
        /// <returns>Signierter Startbeleg (vgl. Kapitel 5.2).</returns>
        public string SignStartBeleg(string kassenId, string aesKey, string zertifikatsSerienNr, string zertikatsdienstAnbieter, string belegNummer, string datumUhrzeit)
        {
            // Here the static handler builds the receipt itself. No Belegdaten is created
            // beforehand as in SignDocument.
            _BelegDaten = Signature.SignatureHandler.SignStartBeleg(kassenId, aesKey, zertifikatsSerienNr, zertikatsdienstAnbieter, belegNummer, datumUhrzeit);
            return _BelegDaten.SignedDocumentData;
        }

        /// <summary>
        /// Signiere einen Nullbeleg.
        /// </summary>
        /// <param name="signedDocumentData">dokumentenspezifischer Abschnitt des signierten Belegdokuments</param>
        /// <param name="aesKey">AES-Verschlüsselungsschlüssel der Kasse (B_Key).</param>
        /// <param name="belegNummer">Fortlaufende Belegnummer.</param>
        /// <param name="datumUhrzeit">Datum / Uhrzeit im Format yyyy-MM-ddTHH:mm:ss</param>
        /// <returns>Signierter Nullbeleg (vgl. Kapitel 7.1).</returns>
        public string SignNullBeleg(string signedDocumentData, string aesKey, string belegNummer, string datumUhrzeit)
        {
            // A Nullbeleg goes through the normal SignDocument path with all five amounts set to
            // 0.0.
            _BelegDaten = new Belegdaten(signedDocumentData, aesKey, belegNummer, datumUhrzeit, default(double), default(double), default(double), default(double), default(double));
            _BelegDaten = Signature.SignatureHandler.SignDocument(_BelegDaten);
            return _BelegDaten.SignedDocumentData;
        }

        /// <summary>
        /// Signiere einen Trainingsbeleg.
        /// </summary>
        /// <param name="signedDocumentData">dokumentenspezifischer Abschnitt des signierten Belegdokuments</param>
        /// <param name="aesKey">AES-Verschlüsselungsschlüssel der Kasse (B_Key).</param>
        /// <param name="belegNummer">Fortlaufende Belegnummer.</param>
        /// <param name="datumUhrzeit">Datum / Uhrzeit im Format yyyy-MM-ddTHH:mm:ss</param>
        /// <param name="betragNormal">Trainingsbruttobetrag zum Normalsteuersatz.</param>
        /// <param name="betragErm1">Trainingsbruttobetrag zum ermäßigten Steuersatz 1.</param>
        /// <param name="betragErm2">Trainingsbruttobetrag zum ermäßigten Steuersatz 2.</param>
        /// <param name="betragNull">Trainingsbruttobetrag zum Steuersatz 0%.</param>
        /// <param name="betragBesonders">Trainingsbruttobetrag zum Steuersatz für besondere Umsätze nach § 24 UstG.</param>
        /// <returns>Trainingsbeleg.</returns>
        public string SignTrainingsbeleg(string signedDocumentData, string aesKey, string belegNummer, string datumUhrzeit,
            double betragNormal, double betragErm1, double betragErm2, double betragNull, double betragBesonders)
        {
            // First created with amounts of 0, then the training amounts are set with
            // SetzeBetraege(false, ...). This must happen before SignDocument, otherwise the
            // amounts are signed as 0.
            _BelegDaten = new Belegdaten(signedDocumentData, aesKey, belegNummer, datumUhrzeit, default(double), default(double), default(double), default(double), default(double));
            _BelegDaten.SetzeBetraege(false, betragNormal, betragErm1, betragErm2, betragNull, betragBesonders);
            _BelegDaten = Signature.SignatureHandler.SignDocument(_BelegDaten);
            return _BelegDaten.SignedDocumentData;
        }

        /// <summary>
        /// Ermittlung des Signaturzertifikats im PEM kodierten Format.
        /// </summary>
        /// <param name="certificate">Rückgabe des Signaturzertifikate</param>
        public void GetSigningCertificate(ref BSTRConverter certificate)
        { 
            // Writes into the object passed by the caller. Because of the ref parameter, an object
            // passed as null causes a NullReferenceException.
            certificate.BSTR = Signature.SignatureHandler.SigningCertificate;
        }

        /// <summary>
        /// Ermittlung des Ausstellerzertifikats im PEM kodierten Format.
        /// </summary>
        /// <param name="certificate">Rückgabe des Signaturzertifikate</param>
        public void GetIssuerCertificate(ref BSTRConverter certificate)
        { 
            certificate.BSTR = Signature.SignatureHandler.IssuerCertificate;
        }

        /// <summary>
        /// Liefert das Signaturzertifikat eines Signiervorgangs im PEM kodierten Format.
        /// </summary>
        public string SigningCertificate
        {
            // Unlike ZertifikatsSerienNr, this reads from the static handler and does not need
            // _BelegDaten.
            get {return Signature.SignatureHandler.SigningCertificate; }
        }

        /// <summary>
        /// Liefert das Zertfizierungsstellenzertifikat eines Signiervorgangs im PEM kodierten Format.
        /// </summary>
        public string IssuerCertificate
        {
            get {return Signature.SignatureHandler.IssuerCertificate; }
        }

        /// <summary>
        /// Lese Kartdendaten aus.
        /// </summary>
        /// <remarks>
        /// Vor dem Auslesen der Kartendaten, muss der Kartenleser falls nicht bereits bekannt ist und die Daten noch nicht verfügbar sind, initialisiert werden!
        /// (siehe auch <see cref="Signature.SignatureHandler.Initialize"/>)
        /// </remarks>
        /// <returns>Liefert die Kartendaten ("ZertifikatsSerienNr" / "ZertifikatsdienstAnbieter") als string zurück.</returns>
        public string ReadCard()
        {
            // Reads through the static handler. Per the remarks, the card reader may need to be
            // initialized first.
            return Signature.SignatureHandler.ReadCard();
        }

        /// <summary>
        /// Verifiziere die Signatur der Belegdaten.
        /// </summary>
        /// <param name="signedDocumentData">dokumentenspezifischer Abschnitt des signierten Belegdokuments</param>
        /// <returns>true wenn dokumentenspezifische Signatur korrekt, sonst false</returns>
        public bool VerifySignature(string signedDocumentData)
        {
            // Verifies only the passed string. Neither _BelegDaten nor SignatureValid changes.
            return Signature.SignatureHandler.VerifySignature(signedDocumentData);
        }

        /// <summary>
        /// Baut eine neue Netzwerkverbindung zum HSM auf (über Standard TCP/IP).
        /// </summary>
        /// <param name="ipAddress">Adresse des HSM Netzwerkgerätes</param>
        /// <param name="portNumber">Port des HSM Netzwerkgerätes</param>
        /// <returns>true bei erfolgreicher Verbindung, sonst false.</returns>
        public bool ConnectToTcp(string ipAddress, int portNumber)
        {
            // All three Connect methods change the shared state in the static handler. The most
            // recent call determines the endpoint.
            return Signature.SignatureHandler.CreateTcpEndpoint(ipAddress, portNumber);
        }

        /// <summary>
        /// Baut eine neue Netzwerkverbindung zum HSM auf (über HTTP).
        /// </summary>
        /// <param name="ipAddress">Adresse des HSM Netzwerkgerätes</param>
        /// <param name="portNumber">Port des HSM Netzwerkgerätes</param>
        /// <returns>true bei erfolgreicher Verbindung, sonst false.</returns>
        public bool ConnectToHttp(string ipAddress, int portNumber)
        {
            return Signature.SignatureHandler.CreateHttpEndpoint(ipAddress, portNumber);
        }

        /// <summary>
        /// Baut eine neue Netzwerkverbindung zum HSM auf (über ATrust-Online).
        /// </summary>
        /// <param name="username">Username für ATrust Online HSM</param>
        /// <param name="password">Password für ATrust Online HSM</param>
        /// <param name="address">URL für ATrust Online HSM, leere Zeichenkette für default</param>
        /// <returns>true bei erfolgreicher Verbindung, sonst false.</returns>
        public bool ConnectToATrustOnline(string username, string password, string address)
        {
            return Signature.SignatureHandler.CreateATrustOnlineEndpoint(username, password, address);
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
            // Passes server, user, password and domain through unchanged. The server may contain a
            // port as "Server:Port".
            Signature.SignatureHandler.CreateWebProxy(server, user, password, domain);
        }
    }
}
