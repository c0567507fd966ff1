using System;
using System.Collections.Generic;
using System.Net;
using System.Text;
using Org.BouncyCastle.Crypto;
using Org.BouncyCastle.Security;
using Org.BouncyCastle.X509;

namespace Briradex.DynamicRetail.Signature
{
    /// <summary>
    /// Signiert Belege nach der Registrierkassensicherheitsverordnung (R1: ES256, SHA-256,
    /// AES-256-ICM) mit der gewählten Signaturerstellungseinheit. Ohne gewählte Verbindung wird
    /// die Signaturkarte im Kartenleser (Einstellung Kartenleser) verwendet.
    /// </summary>
    public static class SignatureHandler
    {
        private static Signatureinheit _einheit;
        private static WebProxy _proxy;
        private static readonly Dictionary<string, long> _umsatzzaehler = new Dictionary<string, long>();

        public static string LastErrorText { get; private set; } = "";

        private static Signatureinheit Einheit
        {
            get
            {
                if (_einheit == null)
                    _einheit = new Signaturkarte(Properties.Settings.Default.Kartenleser);
                return _einheit;
            }
        }

        /// <summary>Signaturzertifikat der Signaturerstellungseinheit im PEM-Format.</summary>
        public static string SigningCertificate
        {
            get
            {
                try { return Pem(Einheit.Zertifikat); }
                catch (Exception e) { return Fehler(e, ""); }
            }
        }

        /// <summary>Zertifikat der Zertifizierungsstelle im PEM-Format.</summary>
        public static string IssuerCertificate
        {
            get
            {
                try { return Einheit.Aussteller.Count == 0 ? "" : Pem(Einheit.Aussteller[0]); }
                catch (Exception e) { return Fehler(e, ""); }
            }
        }

        public static bool ResetSignatureHandler()
        {
            LastErrorText = "";
            if (_einheit != null)
                _einheit.Zuruecksetzen();
            return true;
        }

        public static bool CreateTcpEndpoint(string ipAddress, int portNumber)
        {
            return Verbinde(new NetzwerkHsmTcp(ipAddress, portNumber));
        }

        public static bool CreateHttpEndpoint(string ipAddress, int portNumber)
        {
            return Verbinde(new NetzwerkHsmHttp(ipAddress, portNumber) { Proxy = _proxy });
        }

        public static bool CreateATrustOnlineEndpoint(string username, string password, string address)
        {
            return Verbinde(new ATrustOnline(username, password, address) { Proxy = _proxy });
        }

        /// <summary>
        /// Web-Proxy für die HTTP-Verbindungen zur Signaturerstellungseinheit; gilt für die
        /// danach aufgebauten Verbindungen.
        /// </summary>
        public static void CreateWebProxy(string server, string user, string password, string domain)
        {
            _proxy = new WebProxy(server);
            if (!string.IsNullOrEmpty(user))
                _proxy.Credentials = string.IsNullOrEmpty(domain) ? new NetworkCredential(user, password) : new NetworkCredential(user, password, domain);
        }

        /// <summary>
        /// Liefert Seriennummer des Signaturzertifikats und Zertifizierungsdiensteanbieter
        /// ("Seriennummer;ZDA"), bei einem Fehler eine leere Zeichenkette.
        /// </summary>
        public static string ReadCard()
        {
            try { return Einheit.SerienNr + ";" + Einheit.ZdaId; }
            catch (Exception e) { return Fehler(e, ""); }
        }

        /// <summary>
        /// Signiert den Startbeleg einer Kasse: Beträge und Umsatzzähler 0, verkettet mit der Kassen-ID.
        /// </summary>
        public static Belegdaten SignStartBeleg(string kassenId, string aesKey, string zertSerienNr, string zdAnbieter, string belegNr, string datumUhrzeit)
        {
            Belegdaten beleg = new Belegdaten(null, aesKey, belegNr, datumUhrzeit, 0, 0, 0, 0, 0);
            try
            {
                beleg.KassenId = kassenId;
                beleg.ZertifikatsSerienNr = zertSerienNr;
                beleg.ZertifikatsdienstAnbieter = zdAnbieter;
                beleg.SetzeUmsatzzaehler(0);
                Signiere(beleg, Jws.Verkettungswert(kassenId));
            }
            catch (Exception e)
            {
                Fehler(e, beleg);
            }
            return beleg;
        }

        /// <summary>
        /// Signiert einen Beleg, der an den vorigen Beleg (beleg.VorigerBeleg) anschließt: Kassen-ID
        /// und Umsatzzähler kommen aus dem vorigen Beleg, die Verkettung ist dessen Hashwert.
        /// </summary>
        public static Belegdaten SignDocument(Belegdaten beleg)
        {
            try
            {
                string payload;
                byte[] signatur;
                Jws.Zerlege(beleg.VorigerBeleg, out payload, out signatur);
                string[] felder = Jws.Felder(payload);
                beleg.KassenId = felder[2];
                long stand;
                if (felder[10] != Belegdaten.Trainingsbuchung)
                    stand = Belegdaten.LeseUmsatzzaehler(beleg.AesKey, felder[2], felder[3], felder[10]);
                else if (!_umsatzzaehler.TryGetValue(felder[2], out stand))
                    throw new InvalidOperationException("Der Umsatzzähler vor dem Trainingsbeleg " + felder[3] + " ist nicht bekannt.");
                beleg.SetzeUmsatzzaehler(beleg.UmsatzZaehlen ? stand + beleg.SummeCent : stand);
                try
                {
                    beleg.ZertifikatsSerienNr = Einheit.SerienNr;
                    beleg.ZertifikatsdienstAnbieter = Einheit.ZdaId;
                }
                catch (Exception)
                {
                    beleg.ZertifikatsSerienNr = felder[11];
                    beleg.ZertifikatsdienstAnbieter = felder[1].Substring(3);
                }
                Signiere(beleg, Jws.Verkettungswert(beleg.VorigerBeleg.Trim()));
            }
            catch (Exception e)
            {
                Fehler(e, beleg);
            }
            return beleg;
        }

        /// <summary>
        /// Prüft den Signaturwert eines Belegs mit dem Signaturzertifikat der Signaturerstellungseinheit.
        /// </summary>
        public static bool VerifySignature(string signedDocumentData)
        {
            try
            {
                string payload;
                byte[] signatur;
                string eingabe = Jws.Zerlege(signedDocumentData, out payload, out signatur);
                string[] felder = Jws.Felder(payload);
                if (Encoding.UTF8.GetString(signatur) == Belegdaten.SignaturAusgefallen)
                    throw new InvalidOperationException("Der Beleg wurde bei ausgefallener Sicherheitseinrichtung erstellt.");
                if (!string.Equals(felder[11], Einheit.SerienNr, StringComparison.OrdinalIgnoreCase))
                    throw new InvalidOperationException("Der Beleg ist mit dem Zertifikat " + felder[11] + " signiert, nicht mit " + Einheit.SerienNr + ".");
                if (!Pruefe(Einheit.Zertifikat, eingabe, signatur))
                    throw new InvalidOperationException("Der Signaturwert des Belegs ist ungültig.");
                return true;
            }
            catch (Exception e)
            {
                LastErrorText = e.Message;
                return false;
            }
        }

        private static void Signiere(Belegdaten beleg, string sigVorigerBeleg)
        {
            string eingabe = Jws.Header + "." + Jws.Base64UrlEncode(Encoding.UTF8.GetBytes(beleg.MaschinenlesbarerCode(sigVorigerBeleg)));
            byte[] signatur;
            try
            {
                signatur = Einheit.Signiere(eingabe);
                beleg.SignatureValid = Pruefe(Einheit.Zertifikat, eingabe, signatur) ? Belegdaten.SignatureStatus.Valid : Belegdaten.SignatureStatus.Invalid;
                if (beleg.SignatureValid == Belegdaten.SignatureStatus.Invalid)
                    LastErrorText = "Der Signaturwert der Signaturerstellungseinheit ist ungültig.";
            }
            catch (Exception e)
            {
                // Ausfall der Signaturerstellungseinheit: der Beleg trägt den Hinweis statt der Signatur.
                EventLog.WriteEventLogError("", 0, 910, e);
                LastErrorText = e.Message;
                signatur = Encoding.UTF8.GetBytes(Belegdaten.SignaturAusgefallen);
                beleg.SignatureValid = Belegdaten.SignatureStatus.Ausgefallen;
            }
            beleg.SignedDocumentData = eingabe + "." + Jws.Base64UrlEncode(signatur);
            _umsatzzaehler[beleg.KassenId] = beleg.Umsatzzaehler;
        }

        private static bool Pruefe(X509Certificate zertifikat, string eingabe, byte[] signatur)
        {
            ISigner signer = SignerUtilities.GetSigner("SHA-256withPLAIN-ECDSA");
            signer.Init(false, zertifikat.GetPublicKey());
            byte[] daten = Encoding.ASCII.GetBytes(eingabe);
            signer.BlockUpdate(daten, 0, daten.Length);
            return signer.VerifySignature(signatur);
        }

        private static bool Verbinde(Signatureinheit einheit)
        {
            _einheit = einheit;
            try
            {
                LastErrorText = "";
                return einheit.Zertifikat != null;
            }
            catch (Exception e)
            {
                Fehler(e, "");
                return false;
            }
        }

        private static string Pem(X509Certificate zertifikat)
        {
            string base64 = Convert.ToBase64String(zertifikat.GetEncoded(), Base64FormattingOptions.InsertLineBreaks);
            return "-----BEGIN CERTIFICATE-----\n" + base64.Replace("\r\n", "\n") + "\n-----END CERTIFICATE-----";
        }

        private static string Fehler(Exception e, string ergebnis)
        {
            EventLog.WriteEventLogError("", 0, 911, e);
            LastErrorText = e.Message;
            return ergebnis;
        }

        private static void Fehler(Exception e, Belegdaten beleg)
        {
            Fehler(e, "");
            beleg.SignedDocumentData = "";
            beleg.SignatureValid = Belegdaten.SignatureStatus.NichtSigniert;
        }
    }
}
