/*
 * Signs RKSV Belege through one process-wide Signaturerstellungseinheit held in static state. A
 * Create*Endpoint call replaces that unit, and the first use without one creates the card reader
 * unit. SignStartBeleg and SignDocument fill a Belegdaten with Kassen-ID, Umsatzzähler and
 * certificate data, then call SignBeleg, which builds the JWS Signatureingabe, signs it, checks
 * the result and records the Umsatzzähler per Kasse. Failures do not throw to callers: they return
 * empty or false values, set LastErrorText and mostly log to the event log.
 */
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
    /// Signs Belege under the Registrierkassensicherheitsverordnung (R1: ES256, SHA-256,
    /// AES-256-ICM) with the chosen Signaturerstellungseinheit. Without a chosen connection the
    /// Signaturkarte in the card reader (setting Kartenleser) is used.
    /// </summary>
    public static class SignatureHandler
    {
        /// <summary>
        /// Chosen unit; null until a Create*Endpoint call or the first read of Einheit.
        /// </summary>
        private static Signatureinheit _einheit;
        /// <summary>
        /// Only handed to HTTP units created after CreateWebProxy; units that already exist keep
        /// the proxy they got.
        /// </summary>
        private static WebProxy _proxy;
        /// <summary>
        /// Last Umsatzzähler per Kassen-ID, written by each SignBeleg. SignDocument reads it when
        /// the previous Beleg is a Trainingsbeleg, whose field holds the mark and not the encrypted
        /// value. It lives only as long as the process.
        /// </summary>
        private static readonly Dictionary<string, long> _umsatzzaehler = new Dictionary<string, long>();

        /// <summary>
        /// Set by every failing call; cleared by ResetSignatureHandler and by each Connect.
        /// </summary>
        public static string LastErrorText { get; private set; } = "";

        private static Signatureinheit Einheit
        {
            get
            {
                // Lazily falls back to the card reader named in the settings.
                if (_einheit == null)
                    _einheit = new Signaturkarte(Properties.Settings.Default.Kartenleser);
                return _einheit;
            }
        }

        /// <summary>Signaturzertifikat of the Signaturerstellungseinheit in PEM format.</summary>
        public static string SigningCertificate
        {
            get
            {
                // Reading Zertifikat may load the certificates from the unit, so this can do
                // network I/O.
                try { return Pem(Einheit.Zertifikat); }
                catch (Exception e) { return SetError(e, ""); }
            }
        }

        /// <summary>Certificate of the Zertifizierungsstelle in PEM format.</summary>
        public static string IssuerCertificate
        {
            get
            {
                // Empty string when the unit supplies no issuer certificates.
                try { return Einheit.Aussteller.Count == 0 ? "" : Pem(Einheit.Aussteller[0]); }
                catch (Exception e) { return SetError(e, ""); }
            }
        }

        public static bool ResetSignatureHandler()
        {
            LastErrorText = "";
            // Only drops the cached certificate, so the next access reloads it; the unit itself is
            // kept.
            if (_einheit != null)
                _einheit.Reset();
            return true;
        }

        public static bool CreateTcpEndpoint(string ipAddress, int portNumber)
        {
            return Connect(new NetzwerkHsmTcp(ipAddress, portNumber));
        }

        public static bool CreateHttpEndpoint(string ipAddress, int portNumber)
        {
            return Connect(new NetzwerkHsmHttp(ipAddress, portNumber) { Proxy = _proxy });
        }

        public static bool CreateATrustOnlineEndpoint(string username, string password, string address)
        {
            return Connect(new ATrustOnline(username, password, address) { Proxy = _proxy });
        }

        /// <summary>
        /// Web proxy for the HTTP connections to the Signaturerstellungseinheit; applies to the
        /// connections made after it.
        /// </summary>
        public static void CreateWebProxy(string server, string user, string password, string domain)
        {
            _proxy = new WebProxy(server);
            // Credentials are set only when a user is given, with the domain overload only when a
            // domain is given.
            if (!string.IsNullOrEmpty(user))
                _proxy.Credentials = string.IsNullOrEmpty(domain) ? new NetworkCredential(user, password) : new NetworkCredential(user, password, domain);
        }

        /// <summary>
        /// Returns the serial number of the Signaturzertifikat and the Zertifizierungsdiensteanbieter
        /// ("Seriennummer;ZDA"), on an error an empty string.
        /// </summary>
        public static string ReadCard()
        {
            // Both properties need the certificate, so the first call can contact the unit.
            try { return Einheit.SerienNr + ";" + Einheit.ZdaId; }
            catch (Exception e) { return SetError(e, ""); }
        }

        /// <summary>
        /// Signs the Startbeleg of a Kasse: amounts and Umsatzzähler 0, chained to the Kassen-ID.
        /// </summary>
        public static Belegdaten SignStartBeleg(string kassenId, string aesKey, string zertSerienNr, string zdAnbieter, string belegNr, string datumUhrzeit)
        {
            // VorigerBeleg is null because a Startbeleg has no predecessor.
            Belegdaten beleg = new Belegdaten(null, aesKey, belegNr, datumUhrzeit, 0, 0, 0, 0, 0);
            try
            {
                beleg.KassenId = kassenId;
                beleg.ZertifikatsSerienNr = zertSerienNr;
                beleg.ZertifikatsdienstAnbieter = zdAnbieter;
                // Must come before SignBeleg, since the payload contains the encrypted
                // Umsatzzähler; here it is 0 encrypted with the Kassen-ID and Belegnummer.
                beleg.SetUmsatzzaehler(0);
                // A Startbeleg is chained to the hash of the Kassen-ID instead of to a previous
                // Beleg.
                SignBeleg(beleg, Jws.CalcVerkettungswert(kassenId));
            }
            catch (Exception e)
            {
                // The returned Beleg then has empty SignedDocumentData and status NichtSigniert.
                SetError(e, beleg);
            }
            return beleg;
        }

        /// <summary>
        /// Signs a Beleg that follows the previous Beleg (beleg.VorigerBeleg): Kassen-ID and
        /// Umsatzzähler come from the previous Beleg, the chaining is its hash.
        /// </summary>
        public static Belegdaten SignDocument(Belegdaten beleg)
        {
            try
            {
                string payload;
                byte[] signatur;
                Jws.Split(beleg.VorigerBeleg, out payload, out signatur);
                // Fields of the previous Beleg used below: 1 "R1-" plus ZDA, 2 Kassen-ID, 3
                // Belegnummer, 10 Umsatzzähler, 11 certificate serial number.
                string[] felder = Jws.GetFelder(payload);
                beleg.KassenId = felder[2];
                long stand;
                // After a Trainingsbeleg the value comes from _umsatzzaehler; it throws if this
                // process has not signed for that Kasse yet.
                if (felder[10] != Belegdaten.Trainingsbuchung)
                    stand = Belegdaten.ReadUmsatzzaehler(beleg.AesKey, felder[2], felder[3], felder[10]);
                else if (!_umsatzzaehler.TryGetValue(felder[2], out stand))
                    throw new InvalidOperationException("Der Umsatzzähler vor dem Trainingsbeleg " + felder[3] + " ist nicht bekannt.");
                // Example: previous stand 12345 cents and SummeCent 1050 give 13395; a
                // Trainingsbeleg keeps 12345.
                beleg.SetUmsatzzaehler(beleg.UmsatzZaehlen ? stand + beleg.SummeCent : stand);
                // If the unit cannot be reached, the serial number and ZDA of the previous Beleg
                // are reused (Substring(3) drops "R1-"). SignBeleg then records the failure as
                // Ausgefallen.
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
                // Trim keeps surrounding whitespace out of the chaining hash; Jws.Split also
                // trims.
                SignBeleg(beleg, Jws.CalcVerkettungswert(beleg.VorigerBeleg.Trim()));
            }
            catch (Exception e)
            {
                SetError(e, beleg);
            }
            return beleg;
        }

        /// <summary>
        /// Verifies the Signaturwert of a Beleg with the Signaturzertifikat of the Signaturerstellungseinheit.
        /// </summary>
        public static bool VerifySignature(string signedDocumentData)
        {
            try
            {
                string payload;
                byte[] signatur;
                string eingabe = Jws.Split(signedDocumentData, out payload, out signatur);
                string[] felder = Jws.GetFelder(payload);
                // A Beleg carrying the failure notice has no signature to check.
                if (Encoding.UTF8.GetString(signatur) == Belegdaten.SignaturAusgefallen)
                    throw new InvalidOperationException("Der Beleg wurde bei ausgefallener Sicherheitseinrichtung erstellt.");
                // The comparison ignores case because SerienNr is upper-case hexadecimal.
                if (!string.Equals(felder[11], Einheit.SerienNr, StringComparison.OrdinalIgnoreCase))
                    throw new InvalidOperationException("Der Beleg ist mit dem Zertifikat " + felder[11] + " signiert, nicht mit " + Einheit.SerienNr + ".");
                if (!VerifySignaturwert(Einheit.Zertifikat, eingabe, signatur))
                    throw new InvalidOperationException("Der Signaturwert des Belegs ist ungültig.");
                return true;
            }
            catch (Exception e)
            {
                // Unlike SetError, no event log entry is written here.
                LastErrorText = e.Message;
                return false;
            }
        }

        private static void SignBeleg(Belegdaten beleg, string sigVorigerBeleg)
        {
            // If GetMaschinenlesbarerCode throws, the exception bypasses the catch below and
            // reaches the caller's SetError, so the Beleg stays unsigned.
            string eingabe = Jws.Header + "." + Jws.Base64UrlEncode(Encoding.UTF8.GetBytes(beleg.GetMaschinenlesbarerCode(sigVorigerBeleg)));
            byte[] signatur;
            try
            {
                // Any exception while signing or while reading the certificate for the check marks
                // the Beleg Ausgefallen instead of failing the call.
                signatur = Einheit.Sign(eingabe);
                beleg.SignatureValid = VerifySignaturwert(Einheit.Zertifikat, eingabe, signatur) ? Belegdaten.SignatureStatus.Valid : Belegdaten.SignatureStatus.Invalid;
                if (beleg.SignatureValid == Belegdaten.SignatureStatus.Invalid)
                    LastErrorText = "Der Signaturwert der Signaturerstellungseinheit ist ungültig.";
            }
            catch (Exception e)
            {
                // The Signaturerstellungseinheit has failed: the Beleg carries the notice instead of the signature.
                EventLog.WriteEventLogError("", 0, 910, e);
                LastErrorText = e.Message;
                signatur = Encoding.UTF8.GetBytes(Belegdaten.SignaturAusgefallen);
                beleg.SignatureValid = Belegdaten.SignatureStatus.Ausgefallen;
            }
            // The Signaturwert, or the notice bytes, becomes the third JWS part in BASE64-URL.
            beleg.SignedDocumentData = eingabe + "." + Jws.Base64UrlEncode(signatur);
            // Recorded for Valid, Invalid and Ausgefallen Belege alike.
            _umsatzzaehler[beleg.KassenId] = beleg.Umsatzzaehler;
        }

        private static bool VerifySignaturwert(X509Certificate zertifikat, string eingabe, byte[] signatur)
        {
            // PLAIN-ECDSA takes the raw 64-byte R || S form that Sign returns, not DER.
            ISigner signer = SignerUtilities.GetSigner("SHA-256withPLAIN-ECDSA");
            signer.Init(false, zertifikat.GetPublicKey());
            // ASCII is enough because the Signatureingabe holds only BASE64-URL characters and
            // '.'.
            byte[] daten = Encoding.ASCII.GetBytes(eingabe);
            signer.BlockUpdate(daten, 0, daten.Length);
            return signer.VerifySignature(signatur);
        }

        private static bool Connect(Signatureinheit einheit)
        {
            // The unit is kept even if loading its certificate fails below.
            _einheit = einheit;
            try
            {
                LastErrorText = "";
                // Loading the certificate is the connection test.
                return einheit.Zertifikat != null;
            }
            catch (Exception e)
            {
                SetError(e, "");
                return false;
            }
        }

        private static string Pem(X509Certificate zertifikat)
        {
            // InsertLineBreaks wraps at 76 characters with CRLF; these are turned into LF.
            string base64 = Convert.ToBase64String(zertifikat.GetEncoded(), Base64FormattingOptions.InsertLineBreaks);
            return "-----BEGIN CERTIFICATE-----\n" + base64.Replace("\r\n", "\n") + "\n-----END CERTIFICATE-----";
        }

        /// <summary>
        /// Returns its argument so that getters can log and return in one expression.
        /// </summary>
        private static string SetError(Exception e, string ergebnis)
        {
            EventLog.WriteEventLogError("", 0, 911, e);
            LastErrorText = e.Message;
            return ergebnis;
        }

        private static void SetError(Exception e, Belegdaten beleg)
        {
            SetError(e, "");
            // Clears any partial output so a failed Beleg never looks signed.
            beleg.SignedDocumentData = "";
            beleg.SignatureValid = Belegdaten.SignatureStatus.NichtSigniert;
        }
    }
}
