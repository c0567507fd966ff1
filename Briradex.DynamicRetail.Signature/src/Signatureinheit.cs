/*
 * Implements the Signaturerstellungseinheiten behind SignatureHandler: a card in a network card
 * reader, a network HSM over TCP or HTTP, and an online REST service. The abstract base lazily
 * loads and caches the Signaturzertifikat and its issuers through LoadZertifikate and derives
 * serial number and ZDA from it. Each subclass supplies its own transport for loading certificates
 * and for Sign, which must return the 64-byte R || S Signaturwert. Transport errors, error fields
 * in responses and bad status words surface as IOException.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Security.Cryptography;
using System.Text;
using Newtonsoft.Json.Linq;
using Org.BouncyCastle.X509;

namespace Briradex.DynamicRetail.Signature
{
    /// <summary>
    /// Signaturerstellungseinheit (Signaturkarte, Netzwerk-HSM, A-Trust Online): supplies the
    /// Signaturzertifikat with its Zertifizierungsstellen and signs the JWS Signatureingabe (ES256).
    /// </summary>
    internal abstract class Signatureinheit
    {
        /// <summary>
        /// Cache of the parsed Signaturzertifikat; null means load on the next access.
        /// </summary>
        private X509Certificate _zertifikat;
        /// <summary>
        /// Parsed issuer certificates, filled together with _zertifikat.
        /// </summary>
        private List<X509Certificate> _aussteller;

        public X509Certificate Zertifikat
        {
            get
            {
                // Loads on first access and again after Reset, which clears only _zertifikat; both
                // lists are then reloaded.
                if (_zertifikat == null)
                {
                    List<byte[]> aussteller;
                    byte[] zertifikat = LoadZertifikate(out aussteller);
                    X509CertificateParser parser = new X509CertificateParser();
                    // Assigned before _zertifikat, so if parsing the main certificate throws,
                    // _zertifikat stays null and the next access retries.
                    _aussteller = aussteller.Select(a => parser.ReadCertificate(a)).ToList();
                    _zertifikat = parser.ReadCertificate(zertifikat);
                }
                return _zertifikat;
            }
        }

        public List<X509Certificate> Aussteller
        {
            // Reading Zertifikat triggers the load, so _aussteller is filled when this returns.
            get { return Zertifikat == null ? null : _aussteller; }
        }

        /// <summary>Serial number of the Signaturzertifikat (hexadecimal).</summary>
        public string SerienNr
        {
            // Hexadecimal without leading zeros, upper case, as compared in VerifySignature.
            get { return Zertifikat.SerialNumber.ToString(16).ToUpperInvariant(); }
        }

        /// <summary>
        /// Id of the Zertifizierungsdiensteanbieter, taken from the issuer of the certificate
        /// (AT0 for a certificate without a Zertifizierungsdiensteanbieter).
        /// </summary>
        public virtual string ZdaId
        {
            get
            {
                string aussteller = Zertifikat.IssuerDN.ToString();
                // The first name found in the issuer DN, case-insensitively and in this order,
                // decides; no match gives AT0.
                if (aussteller.IndexOf("A-Trust", StringComparison.OrdinalIgnoreCase) >= 0) return "AT1";
                if (aussteller.IndexOf("GLOBALTRUST", StringComparison.OrdinalIgnoreCase) >= 0) return "AT2";
                if (aussteller.IndexOf("PrimeSign", StringComparison.OrdinalIgnoreCase) >= 0) return "AT3";
                return "AT0";
            }
        }

        public void Reset()
        {
            _zertifikat = null;
        }

        /// <summary>Returns the Signaturzertifikat (DER) and the certificates of its issuers.</summary>
        protected abstract byte[] LoadZertifikate(out List<byte[]> aussteller);

        /// <summary>Signs the Signatureingabe; the result is the ES256 Signaturwert (R || S, 64 bytes).</summary>
        public abstract byte[] Sign(string signatureingabe);

        protected static List<byte[]> DecodeZertifikate(JToken liste)
        {
            // A missing list gives an empty list; each entry must be a BASE64 string.
            return liste == null ? new List<byte[]>() : liste.Select(z => Convert.FromBase64String((string)z)).ToList();
        }
    }

    /// <summary>
    /// Signaturkarte in a network card reader: APDUs with a two-byte length over TCP.
    /// </summary>
    internal class Signaturkarte : Signatureinheit
    {
        /// <summary>
        /// Card reader as "host:port".
        /// </summary>
        private readonly string _leser;

        public Signaturkarte(string leser)
        {
            _leser = leser;
        }

        protected override byte[] LoadZertifikate(out List<byte[]> aussteller)
        {
            using (TcpClient client = Connect())
            {
                NetworkStream stream = client.GetStream();
                // The file ids are fixed; the card yields exactly one issuer certificate.
                byte[] zertifikat = ReadFile(stream, 0xC000);
                aussteller = new List<byte[]> { ReadFile(stream, 0xC001) };
                return zertifikat;
            }
        }

        public override byte[] Sign(string signatureingabe)
        {
            // The card signs the SHA-256 of the Signatureingabe, so the hash is computed here.
            // ASCII is enough for BASE64-URL and '.'.
            byte[] hash;
            using (SHA256 sha = SHA256.Create())
                hash = sha.ComputeHash(Encoding.ASCII.GetBytes(signatureingabe));
            using (TcpClient client = Connect())
            {
                // PERFORM SECURITY OPERATION: COMPUTE DIGITAL SIGNATURE over the hash
                byte[] apdu = new byte[] { 0x00, 0x2A, 0x9E, 0x9A, 0x20 }.Concat(hash).Concat(new byte[] { 0x00 }).ToArray();
                // Lc 0x20 is the 32-byte hash and the trailing 0x00 asks for the response. Send
                // strips the status word, so the 64 bytes left must be R || S.
                byte[] signatur = Send(client.GetStream(), apdu);
                if (signatur.Length != 64)
                    throw new IOException("Signaturkarte: ungültiger Signaturwert.");
                return signatur;
            }
        }

        private TcpClient Connect()
        {
            // Split at the last ':', so a host containing colons still works; without a colon
            // Substring throws.
            int trenner = _leser.LastIndexOf(':');
            TcpClient client = new TcpClient();
            // 5 seconds to connect, then 10 seconds for each receive.
            if (!client.ConnectAsync(_leser.Substring(0, trenner), int.Parse(_leser.Substring(trenner + 1))).Wait(5000))
                throw new IOException("Kartenleser " + _leser + " antwortet nicht.");
            client.ReceiveTimeout = 10000;
            return client;
        }

        private static byte[] ReadFile(NetworkStream stream, int dateiId)
        {
            // SELECT FILE (EF) and READ BINARY in blocks of 256 bytes
            Send(stream, new byte[] { 0x00, 0xA4, 0x02, 0x0C, 0x02, (byte)(dateiId >> 8), (byte)dateiId });
            // The first Send selects the file; the loop then reads it from offset 0.
            MemoryStream inhalt = new MemoryStream();
            byte[] block;
            do
            {
                // The offset goes big-endian into P1/P2, and Le 0x00 asks for up to 256 bytes.
                int offset = (int)inhalt.Length;
                block = Send(stream, new byte[] { 0x00, 0xB0, (byte)(offset >> 8), (byte)offset, 0x00 });
                inhalt.Write(block, 0, block.Length);
            } while (block.Length == 256);
            return inhalt.ToArray();
        }

        private static byte[] Send(NetworkStream stream, byte[] apdu)
        {
            // Each APDU is framed with a two-byte big-endian length, for example 0x00 0x05 for a
            // 5-byte APDU; the response uses the same framing.
            stream.Write(new byte[] { (byte)(apdu.Length >> 8), (byte)apdu.Length }, 0, 2);
            stream.Write(apdu, 0, apdu.Length);
            byte[] laenge = Read(stream, 2);
            byte[] antwort = Read(stream, (laenge[0] << 8) | laenge[1]);
            if (antwort.Length < 2)
                throw new IOException("Signaturkarte: keine Antwort.");
            // The last two bytes are the status word; only 0x9000 counts as success.
            int sw = (antwort[antwort.Length - 2] << 8) | antwort[antwort.Length - 1];
            if (sw != 0x9000)
                throw new IOException("Signaturkarte: Fehler " + sw.ToString("X4"));
            // Returns the data without the status word.
            return antwort.Take(antwort.Length - 2).ToArray();
        }

        private static byte[] Read(NetworkStream stream, int anzahl)
        {
            // Loops because NetworkStream.Read may return fewer bytes than asked for; end of
            // stream throws.
            byte[] puffer = new byte[anzahl];
            int gelesen = 0;
            while (gelesen < anzahl)
            {
                int n = stream.Read(puffer, gelesen, anzahl - gelesen);
                if (n <= 0)
                    throw new IOException("Kartenleser: Verbindung beendet.");
                gelesen += n;
            }
            return puffer;
        }
    }

    /// <summary>
    /// Netzwerk-HSM over TCP: one JSON line per request, one JSON line per response.
    /// </summary>
    internal class NetzwerkHsmTcp : Signatureinheit
    {
        private readonly string _adresse;
        private readonly int _port;

        public NetzwerkHsmTcp(string adresse, int port)
        {
            _adresse = adresse;
            _port = port;
        }

        protected override byte[] LoadZertifikate(out List<byte[]> aussteller)
        {
            // Expects BASE64 "Signaturzertifikat" and an optional "Zertifizierungsstellen" array.
            JObject antwort = SendRequest(new JObject { ["Befehl"] = "Zertifikat" });
            aussteller = DecodeZertifikate(antwort["Zertifizierungsstellen"]);
            return Convert.FromBase64String((string)antwort["Signaturzertifikat"]);
        }

        public override byte[] Sign(string signatureingabe)
        {
            JObject antwort = SendRequest(new JObject { ["Befehl"] = "Signatur", ["Daten"] = signatureingabe });
            // The HSM returns the Signaturwert in BASE64-URL.
            return Jws.Base64UrlDecode((string)antwort["Signatur"]);
        }

        private JObject SendRequest(JObject anfrage)
        {
            using (TcpClient client = new TcpClient())
            {
                // Same timeouts as the card reader: 5 seconds to connect, 10 seconds to receive.
                if (!client.ConnectAsync(_adresse, _port).Wait(5000))
                    throw new IOException("HSM " + _adresse + ":" + _port + " antwortet nicht.");
                client.ReceiveTimeout = 10000;
                NetworkStream stream = client.GetStream();
                // UTF8Encoding(false) writes no byte order mark, so the line starts with the JSON
                // itself.
                StreamWriter writer = new StreamWriter(stream, new UTF8Encoding(false));
                // The newline ends the request; the response is read as one line below.
                writer.Write(anfrage.ToString(Newtonsoft.Json.Formatting.None) + "\n");
                writer.Flush();
                string zeile = new StreamReader(stream, Encoding.UTF8).ReadLine();
                if (zeile == null)
                    throw new IOException("HSM: keine Antwort.");
                // Shares the check for a "Fehler" field with the HTTP units.
                return HttpSignatureinheit.CheckResponse(JObject.Parse(zeile));
            }
        }
    }

    /// <summary>
    /// Common parts of the Signaturerstellungseinheiten reached over HTTP.
    /// </summary>
    internal abstract class HttpSignatureinheit : Signatureinheit
    {
        public WebProxy Proxy { get; set; }

        /// <summary>
        /// GET when inhalt is null, otherwise POST with the JSON body.
        /// </summary>
        protected JObject SendRequest(string url, JObject inhalt)
        {
            HttpWebRequest request = (HttpWebRequest)WebRequest.Create(url);
            // 10-second timeout.
            request.Timeout = 10000;
            if (Proxy != null)
                request.Proxy = Proxy;
            if (inhalt != null)
            {
                request.Method = "POST";
                request.ContentType = "application/json; charset=utf-8";
                byte[] daten = Encoding.UTF8.GetBytes(inhalt.ToString(Newtonsoft.Json.Formatting.None));
                using (Stream s = request.GetRequestStream())
                    s.Write(daten, 0, daten.Length);
            }
            try
            {
                using (WebResponse response = request.GetResponse())
                using (StreamReader reader = new StreamReader(response.GetResponseStream(), Encoding.UTF8))
                    return CheckResponse(JObject.Parse(reader.ReadToEnd()));
            }
            catch (WebException e) when (e.Response != null)
            {
                // An HTTP error that has a response becomes an IOException with status and body;
                // WebExceptions without a response, such as timeouts, propagate unchanged.
                using (StreamReader reader = new StreamReader(e.Response.GetResponseStream(), Encoding.UTF8))
                    throw new IOException(url + ": " + ((HttpWebResponse)e.Response).StatusCode + " " + reader.ReadToEnd());
            }
        }

        internal static JObject CheckResponse(JObject antwort)
        {
            // Any "Fehler" field marks a failed request, whatever the transport.
            if (antwort["Fehler"] != null)
                throw new IOException((string)antwort["Fehler"]);
            return antwort;
        }
    }

    /// <summary>
    /// Netzwerk-HSM over HTTP: GET Zertifikat, POST Signatur.
    /// </summary>
    internal class NetzwerkHsmHttp : HttpSignatureinheit
    {
        private readonly string _url;

        public NetzwerkHsmHttp(string adresse, int port)
        {
            _url = "http://" + adresse + ":" + port + "/";
        }

        protected override byte[] LoadZertifikate(out List<byte[]> aussteller)
        {
            JObject antwort = SendRequest(_url + "Zertifikat", null);
            aussteller = DecodeZertifikate(antwort["Zertifizierungsstellen"]);
            return Convert.FromBase64String((string)antwort["Signaturzertifikat"]);
        }

        public override byte[] Sign(string signatureingabe)
        {
            JObject antwort = SendRequest(_url + "Signatur", new JObject { ["Daten"] = signatureingabe });
            return Jws.Base64UrlDecode((string)antwort["Signatur"]);
        }
    }

    /// <summary>
    /// A-Trust Online (a.sign RK Online, REST): Zertifikat and JWS signature per user.
    /// </summary>
    internal class ATrustOnline : HttpSignatureinheit
    {
        public const string StandardAdresse = "https://www.a-trust.at/asignrkonline/v2";

        private readonly string _url;
        private readonly string _passwort;

        public ATrustOnline(string benutzer, string passwort, string adresse)
        {
            // A trailing '/' of the address is removed and the escaped user name is appended as a
            // path segment, so "x y" becomes "x%20y/". An empty address uses StandardAdresse.
            _url = (string.IsNullOrEmpty(adresse) ? StandardAdresse : adresse).TrimEnd('/') + "/" + Uri.EscapeDataString(benutzer) + "/";
            _passwort = passwort;
        }

        public override string ZdaId
        {
            // Fixed, whatever the issuer of the certificate.
            get { return "AT1"; }
        }

        protected override byte[] LoadZertifikate(out List<byte[]> aussteller)
        {
            JObject antwort = SendRequest(_url + "Certificate", null);
            aussteller = DecodeZertifikate(antwort["Zertifizierungsstellen"]);
            return Convert.FromBase64String((string)antwort["Signaturzertifikat"]);
        }

        public override byte[] Sign(string signatureingabe)
        {
            // The service builds the JWS itself from the payload; it must give the same Signatureingabe.
            string payload = Encoding.UTF8.GetString(Jws.Base64UrlDecode(signatureingabe.Substring(signatureingabe.IndexOf('.') + 1)));
            // The payload is the decoded middle part of the Signatureingabe; the password goes in
            // the request body.
            JObject antwort = SendRequest(_url + "Sign/JWS", new JObject { ["password"] = _passwort, ["jws_payload"] = payload });
            // A missing "result" becomes "" and fails the check below.
            string jws = (string)antwort["result"] ?? "";
            int ende = jws.LastIndexOf('.');
            // Everything before the last '.' must equal our own Signatureingabe, or the returned
            // signature would not match the Beleg.
            if (ende < 0 || jws.Substring(0, ende) != signatureingabe)
                throw new IOException("A-Trust Online: die signierte JWS passt nicht zum Beleg.");
            // The part after the last '.' is the Signaturwert in BASE64-URL.
            return Jws.Base64UrlDecode(jws.Substring(ende + 1));
        }
    }
}
