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
    /// Signaturerstellungseinheit (Signaturkarte, Netzwerk-HSM, A-Trust Online): liefert das
    /// Signaturzertifikat samt Zertifizierungsstellen und signiert die JWS-Signatureingabe (ES256).
    /// </summary>
    internal abstract class Signatureinheit
    {
        private X509Certificate _zertifikat;
        private List<X509Certificate> _aussteller;

        public X509Certificate Zertifikat
        {
            get
            {
                if (_zertifikat == null)
                {
                    List<byte[]> aussteller;
                    byte[] zertifikat = LadeZertifikate(out aussteller);
                    X509CertificateParser parser = new X509CertificateParser();
                    _aussteller = aussteller.Select(a => parser.ReadCertificate(a)).ToList();
                    _zertifikat = parser.ReadCertificate(zertifikat);
                }
                return _zertifikat;
            }
        }

        public List<X509Certificate> Aussteller
        {
            get { return Zertifikat == null ? null : _aussteller; }
        }

        /// <summary>Seriennummer des Signaturzertifikats (hexadezimal).</summary>
        public string SerienNr
        {
            get { return Zertifikat.SerialNumber.ToString(16).ToUpperInvariant(); }
        }

        /// <summary>
        /// Kennung des Zertifizierungsdiensteanbieters nach dem Aussteller des Zertifikats
        /// (AT0 für ein Zertifikat ohne Zertifizierungsdiensteanbieter).
        /// </summary>
        public virtual string ZdaId
        {
            get
            {
                string aussteller = Zertifikat.IssuerDN.ToString();
                if (aussteller.IndexOf("A-Trust", StringComparison.OrdinalIgnoreCase) >= 0) return "AT1";
                if (aussteller.IndexOf("GLOBALTRUST", StringComparison.OrdinalIgnoreCase) >= 0) return "AT2";
                if (aussteller.IndexOf("PrimeSign", StringComparison.OrdinalIgnoreCase) >= 0) return "AT3";
                return "AT0";
            }
        }

        public void Zuruecksetzen()
        {
            _zertifikat = null;
        }

        /// <summary>Liefert das Signaturzertifikat (DER) und die Zertifikate der Aussteller.</summary>
        protected abstract byte[] LadeZertifikate(out List<byte[]> aussteller);

        /// <summary>Signiert die Signatureingabe; Ergebnis ist der ES256-Signaturwert (R || S, 64 Bytes).</summary>
        public abstract byte[] Signiere(string signatureingabe);

        protected static List<byte[]> Zertifikate(JToken liste)
        {
            return liste == null ? new List<byte[]>() : liste.Select(z => Convert.FromBase64String((string)z)).ToList();
        }
    }

    /// <summary>
    /// Signaturkarte in einem Kartenleser im Netz: APDUs mit zwei Bytes Längenangabe über TCP.
    /// </summary>
    internal class Signaturkarte : Signatureinheit
    {
        private readonly string _leser;

        public Signaturkarte(string leser)
        {
            _leser = leser;
        }

        protected override byte[] LadeZertifikate(out List<byte[]> aussteller)
        {
            using (TcpClient client = Verbinde())
            {
                NetworkStream stream = client.GetStream();
                byte[] zertifikat = LeseDatei(stream, 0xC000);
                aussteller = new List<byte[]> { LeseDatei(stream, 0xC001) };
                return zertifikat;
            }
        }

        public override byte[] Signiere(string signatureingabe)
        {
            byte[] hash;
            using (SHA256 sha = SHA256.Create())
                hash = sha.ComputeHash(Encoding.ASCII.GetBytes(signatureingabe));
            using (TcpClient client = Verbinde())
            {
                // PERFORM SECURITY OPERATION: COMPUTE DIGITAL SIGNATURE über den Hashwert
                byte[] apdu = new byte[] { 0x00, 0x2A, 0x9E, 0x9A, 0x20 }.Concat(hash).Concat(new byte[] { 0x00 }).ToArray();
                byte[] signatur = Sende(client.GetStream(), apdu);
                if (signatur.Length != 64)
                    throw new IOException("Signaturkarte: ungültiger Signaturwert.");
                return signatur;
            }
        }

        private TcpClient Verbinde()
        {
            int trenner = _leser.LastIndexOf(':');
            TcpClient client = new TcpClient();
            if (!client.ConnectAsync(_leser.Substring(0, trenner), int.Parse(_leser.Substring(trenner + 1))).Wait(5000))
                throw new IOException("Kartenleser " + _leser + " antwortet nicht.");
            client.ReceiveTimeout = 10000;
            return client;
        }

        private static byte[] LeseDatei(NetworkStream stream, int dateiId)
        {
            // SELECT FILE (EF) und READ BINARY in Blöcken zu 256 Bytes
            Sende(stream, new byte[] { 0x00, 0xA4, 0x02, 0x0C, 0x02, (byte)(dateiId >> 8), (byte)dateiId });
            MemoryStream inhalt = new MemoryStream();
            byte[] block;
            do
            {
                int offset = (int)inhalt.Length;
                block = Sende(stream, new byte[] { 0x00, 0xB0, (byte)(offset >> 8), (byte)offset, 0x00 });
                inhalt.Write(block, 0, block.Length);
            } while (block.Length == 256);
            return inhalt.ToArray();
        }

        private static byte[] Sende(NetworkStream stream, byte[] apdu)
        {
            stream.Write(new byte[] { (byte)(apdu.Length >> 8), (byte)apdu.Length }, 0, 2);
            stream.Write(apdu, 0, apdu.Length);
            byte[] laenge = Lese(stream, 2);
            byte[] antwort = Lese(stream, (laenge[0] << 8) | laenge[1]);
            if (antwort.Length < 2)
                throw new IOException("Signaturkarte: keine Antwort.");
            int sw = (antwort[antwort.Length - 2] << 8) | antwort[antwort.Length - 1];
            if (sw != 0x9000)
                throw new IOException("Signaturkarte: Fehler " + sw.ToString("X4"));
            return antwort.Take(antwort.Length - 2).ToArray();
        }

        private static byte[] Lese(NetworkStream stream, int anzahl)
        {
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
    /// Netzwerk-HSM über TCP: je Anfrage eine JSON-Zeile, je Antwort eine JSON-Zeile.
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

        protected override byte[] LadeZertifikate(out List<byte[]> aussteller)
        {
            JObject antwort = Anfrage(new JObject { ["Befehl"] = "Zertifikat" });
            aussteller = Zertifikate(antwort["Zertifizierungsstellen"]);
            return Convert.FromBase64String((string)antwort["Signaturzertifikat"]);
        }

        public override byte[] Signiere(string signatureingabe)
        {
            JObject antwort = Anfrage(new JObject { ["Befehl"] = "Signatur", ["Daten"] = signatureingabe });
            return Jws.Base64UrlDecode((string)antwort["Signatur"]);
        }

        private JObject Anfrage(JObject anfrage)
        {
            using (TcpClient client = new TcpClient())
            {
                if (!client.ConnectAsync(_adresse, _port).Wait(5000))
                    throw new IOException("HSM " + _adresse + ":" + _port + " antwortet nicht.");
                client.ReceiveTimeout = 10000;
                NetworkStream stream = client.GetStream();
                StreamWriter writer = new StreamWriter(stream, new UTF8Encoding(false));
                writer.Write(anfrage.ToString(Newtonsoft.Json.Formatting.None) + "\n");
                writer.Flush();
                string zeile = new StreamReader(stream, Encoding.UTF8).ReadLine();
                if (zeile == null)
                    throw new IOException("HSM: keine Antwort.");
                return HttpSignatureinheit.Pruefe(JObject.Parse(zeile));
            }
        }
    }

    /// <summary>
    /// Gemeinsame Teile der über HTTP erreichbaren Signaturerstellungseinheiten.
    /// </summary>
    internal abstract class HttpSignatureinheit : Signatureinheit
    {
        public WebProxy Proxy { get; set; }

        protected JObject Anfrage(string url, JObject inhalt)
        {
            HttpWebRequest request = (HttpWebRequest)WebRequest.Create(url);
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
                    return Pruefe(JObject.Parse(reader.ReadToEnd()));
            }
            catch (WebException e) when (e.Response != null)
            {
                using (StreamReader reader = new StreamReader(e.Response.GetResponseStream(), Encoding.UTF8))
                    throw new IOException(url + ": " + ((HttpWebResponse)e.Response).StatusCode + " " + reader.ReadToEnd());
            }
        }

        internal static JObject Pruefe(JObject antwort)
        {
            if (antwort["Fehler"] != null)
                throw new IOException((string)antwort["Fehler"]);
            return antwort;
        }
    }

    /// <summary>
    /// Netzwerk-HSM über HTTP: GET Zertifikat, POST Signatur.
    /// </summary>
    internal class NetzwerkHsmHttp : HttpSignatureinheit
    {
        private readonly string _url;

        public NetzwerkHsmHttp(string adresse, int port)
        {
            _url = "http://" + adresse + ":" + port + "/";
        }

        protected override byte[] LadeZertifikate(out List<byte[]> aussteller)
        {
            JObject antwort = Anfrage(_url + "Zertifikat", null);
            aussteller = Zertifikate(antwort["Zertifizierungsstellen"]);
            return Convert.FromBase64String((string)antwort["Signaturzertifikat"]);
        }

        public override byte[] Signiere(string signatureingabe)
        {
            JObject antwort = Anfrage(_url + "Signatur", new JObject { ["Daten"] = signatureingabe });
            return Jws.Base64UrlDecode((string)antwort["Signatur"]);
        }
    }

    /// <summary>
    /// A-Trust Online (a.sign RK Online, REST): Zertifikat und JWS-Signatur je Benutzer.
    /// </summary>
    internal class ATrustOnline : HttpSignatureinheit
    {
        public const string StandardAdresse = "https://www.a-trust.at/asignrkonline/v2";

        private readonly string _url;
        private readonly string _passwort;

        public ATrustOnline(string benutzer, string passwort, string adresse)
        {
            _url = (string.IsNullOrEmpty(adresse) ? StandardAdresse : adresse).TrimEnd('/') + "/" + Uri.EscapeDataString(benutzer) + "/";
            _passwort = passwort;
        }

        public override string ZdaId
        {
            get { return "AT1"; }
        }

        protected override byte[] LadeZertifikate(out List<byte[]> aussteller)
        {
            JObject antwort = Anfrage(_url + "Certificate", null);
            aussteller = Zertifikate(antwort["Zertifizierungsstellen"]);
            return Convert.FromBase64String((string)antwort["Signaturzertifikat"]);
        }

        public override byte[] Signiere(string signatureingabe)
        {
            // Der Dienst bildet die JWS selbst aus den Nutzdaten; sie muss dieselbe Signatureingabe ergeben.
            string payload = Encoding.UTF8.GetString(Jws.Base64UrlDecode(signatureingabe.Substring(signatureingabe.IndexOf('.') + 1)));
            JObject antwort = Anfrage(_url + "Sign/JWS", new JObject { ["password"] = _passwort, ["jws_payload"] = payload });
            string jws = (string)antwort["result"] ?? "";
            int ende = jws.LastIndexOf('.');
            if (ende < 0 || jws.Substring(0, ende) != signatureingabe)
                throw new IOException("A-Trust Online: die signierte JWS passt nicht zum Beleg.");
            return Jws.Base64UrlDecode(jws.Substring(ende + 1));
        }
    }
}
