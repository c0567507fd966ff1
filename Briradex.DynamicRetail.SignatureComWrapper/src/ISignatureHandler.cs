using System;
using System.Runtime.InteropServices;
using NATHashLib;

namespace Briradex.DynamicRetail.SignatureComWrapper
{
    /// <summary>
    /// The POS system calls through IDispatch, so these DispIds and the Guid form the contract.
    /// Renumbering a member or changing the Guid breaks callers that are already built against
    /// them. The gaps in the numbering are part of that contract, so new members need unused ids.
    /// </summary>
    [ComVisible(true)]
    [Guid("ABE236DF-4D88-6000-B087-E8478BCE49FF")]
    [InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
    public interface ISignatureHandler
    {
        /// <summary>
        /// Lese Kartdendaten aus.
        /// </summary>
        /// <remarks>
        /// Vor dem Auslesen der Kartendaten, muss der Kartenleser falls nicht bereits bekannt ist und die Daten noch nicht verfügbar sind, initialisiert werden!
        /// (siehe auch <see cref="Signature.SignatureHandler.Initialize"/>)
        /// </remarks>
        /// <returns>Liefert die Kartendaten ("ZertifikatsSerienNr" / "ZertifikatsdienstAnbieter") als string zurück.</returns>
        [ComVisible(true)]
        [DispId(1)]
        string ReadCard();

        /// <summary>
        /// Setze die interne Statusanzeige des Moduls SignatureHandler zurück.
        /// </summary>
        /// <returns><b>true</b> wenn erfolgreich, <b>false</b> wenn es ein Problem gab.</returns>
        [ComVisible(true)]
        [DispId(2)]
        bool ResetSignatureHandler();

        /// <summary>
        /// Versehe ein Belegdokument mit einer Signatur.
        /// </summary>
        /// <param name="signedDocumentData">dokumentenspezifischer Abschnitt des signierten Belegdokuments.</param>
        /// <param name="aesKey">AES-Verschlüsselungsschlüssel der Kasse (B_Key).</param>
        /// <param name="belegNummer">Fortlaufende Belegnummer.</param>
        /// <param name="datumUhrzeit">Datum / Uhrzeit im Format yyyy-MM-ddTHH:mm:ss</param>
        /// <param name="betragNormal">Bruttobetrag zum Normalsteuersatz.</param>
        /// <param name="betragErm1">Bruttobetrag zum ermäßigten Steuersatz 1.</param>
        /// <param name="betragErm2">Bruttobetrag zum ermäßigten Steuersatz 2.</param>
        /// <param name="betragNull">Bruttobetrag zum Steuersatz 0%.</param>
        /// <param name="betragBesonders">Bruttobetrag zum Steuersatz für besondere Umsätze nach § 24 UstG.</param>
        /// <returns>Signierte Belegdaten (siehe Kapitel 5)</returns>
        [ComVisible(true)]
        [DispId(4)]
        string SignDocument(string signedDocumentData, string aesKey, string belegNummer, string datumUhrzeit,
            double betragNormal, double betragErm1, double betragErm2, double betragNull, double betragBesonders);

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
        [ComVisible(true)]
        [DispId(5)]
        string SignStartBeleg(string kassenId, string aesKey, string zertifikatsSerienNr, string zertikatsdienstAnbieter, string belegNummer, string datumUhrzeit);

        /// <summary>
        /// Signiere einen Nullbeleg.
        /// </summary>
        /// <param name="signedDocumentData">dokumentenspezifischer Abschnitt des signierten Belegdokuments</param>
        /// <param name="aesKey">AES-Verschlüsselungsschlüssel der Kasse (B_Key).</param>
        /// <param name="belegNummer">Fortlaufende Belegnummer.</param>
        /// <param name="datumUhrzeit">Datum / Uhrzeit im Format yyyy-MM-ddTHH:mm:ss</param>
        /// <returns>Signierter Nullbeleg (vgl. Kapitel 7.1).</returns>
        [ComVisible(true)]
        [DispId(6)]
        string SignNullBeleg(string signedDocumentData, string aesKey, string belegNummer, string datumUhrzeit);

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
        [ComVisible(true)]
        [DispId(7)]
        string SignTrainingsbeleg(string signedDocumentData, string aesKey, string belegNummer, string datumUhrzeit,
            double betragNormal, double betragErm1, double betragErm2, double betragNull, double betragBesonders);

        /// <summary>
        /// Verifiziere die Signatur der Belegdaten.
        /// </summary>
        /// <param name="signedDocumentData">dokumentenspezifischer Abschnitt des signierten Belegdokuments</param>
        /// <returns>true wenn dokumentenspezifische Signatur korrekt, sonst false</returns>
        [ComVisible(true)]
        [DispId(10)]
        bool VerifySignature(string signedDocumentData);

        /// <summary>
        /// Ermittlung des QR Datenstrings eines Beleges.
        /// </summary>
        /// <param name="signedDocumentData">dokumentenspezifischer Abschnitt des signierten Belegdokuments</param>
        /// <returns>QR Datenstring.</returns>
        [ComVisible(true)]
        [DispId(20)]
        string GetQRCodeData(string signedDocumentData);

        /// <summary>
        /// Ermittlung des OCR Datenstring eines Beleges.
        /// </summary>
        /// <param name="signedDocumentData">dokumentenspezifischer Abschnitt des signierten Belegdokuments</param>
        /// <returns>OCR Datenstring.</returns>
        [ComVisible(true)]
        [DispId(21)]
        string GetOCRData(string signedDocumentData);

        /// <summary>
        /// Baut eine neue Netzwerkverbindung zum HSM auf (über Standard TCP/IP).
        /// </summary>
        /// <param name="ipAddress">Adresse des HSM Netzwerkgerätes</param>
        /// <param name="portNumber">Port des HSM Netzwerkgerätes</param>
        /// <returns>true bei erfolgreicher Verbindung, sonst false.</returns>
        [ComVisible(true)]
        [DispId(40)]
        bool ConnectToTcp(string ipAddress, int portNumber);

        /// <summary>
        /// Baut eine neue Netzwerkverbindung zum HSM auf (über HTTP).
        /// </summary>
        /// <param name="ipAddress">Adresse des HSM Netzwerkgerätes</param>
        /// <param name="portNumber">Port des HSM Netzwerkgerätes</param>
        /// <returns>true bei erfolgreicher Verbindung, sonst false.</returns>
        [ComVisible(true)]
        [DispId(41)]
        bool ConnectToHttp(string ipAddress, int portNumber);

        /// <summary>
        /// Baut eine neue Netzwerkverbindung zum HSM auf (über ATrust-Online).
        /// </summary>
        /// <param name="username">Username für ATrust Online HSM</param>
        /// <param name="password">Password für ATrust Online HSM</param>
        /// <param name="address">URL für ATrust Online HSM, leere Zeichenkette für default</param>
        /// <returns>true bei erfolgreicher Verbindung, sonst false.</returns>
        [ComVisible(true)]
        [DispId(42)]
        bool ConnectToATrustOnline(string username, string password, string address);

        /// <summary>
        /// Erstellt ein WebProxy für die signierenden HTTP-Verbindungen.
        /// </summary>
        /// <param name="server">Server:Port oder einfach Server</param>
        /// <param name="user">Benutzername des WebProxies</param>
        /// <param name="password">Passwort des WebProxies</param>
        /// <param name="domain">Domäne des WebProxies</param>
        [ComVisible(true)]
        [DispId(43)]
        void CreateWebProxy(string server, string user, string password, string domain);

        /// <summary>
        /// Ermittlung des Signaturzertifikats im PEM kodierten Format.
        /// </summary>
        /// <param name="certificate">Rückgabe des Signaturzertifikate</param>
        [ComVisible(true)]
        [DispId(30)]
        void GetSigningCertificate(ref BSTRConverter certificate);

        /// <summary>
        /// Ermittlung des Ausstellerzertifikats im PEM kodierten Format.
        /// </summary>
        /// <param name="certificate">Rückgabe des Signaturzertifikate</param>
        [ComVisible(true)]
        [DispId(31)]
        void GetIssuerCertificate(ref BSTRConverter certificate);

        /// <summary>
        /// Liefert die Zertifikatsresiennummer.
        /// </summary>
        [ComVisible(true)]
        [DispId(100)]
        string ZertifikatsSerienNr { get; }

        /// <summary>
        /// Liefert den Anbieter des Zertifikatsdienstes.
        /// </summary>
        [ComVisible(true)]
        [DispId(101)]
        string ZertifikatsdienstAnbieter { get; }

        /// <summary>
        /// Liefert den Fehlertext letzte Fehlers.
        /// </summary>
        [ComVisible(true)]
        [DispId(102)]
        string LastErrorText { get; }

     
        /// <summary>
        /// Liefert das Signaturzertifikat eines Signiervorgangs im PEM kodierten Format.
        /// </summary>
        [ComVisible(true)]
        [DispId(130)]
        string SigningCertificate { get; }

        /// <summary>
        /// Liefert das Zertfizierungsstellenzertifikat eines Signiervorgangs im PEM kodierten Format.
        /// </summary>
        [ComVisible(true)]
        [DispId(131)]
        string IssuerCertificate { get; }

        /// <summary>
        /// Gibt den Status der Prüfung des Signaturwertes letzter Beleg wieder.
        /// </summary>
        [ComVisible(true)]
        [DispId(140)]
        bool SignatureValid { get; }

        /// <summary>
        /// Liefert den Stand des Umsatzzählers des letzten Belegs im AES256ICM verschlüsselten Format.
        /// </summary>
        [ComVisible(true)]
        [DispId(141)]
        string UmsatzZaehler { get; }
    }
}
