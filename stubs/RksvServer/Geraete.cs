// Stand-in for the signature devices (outside): a signature card answering APDUs in a network
// card reader, a network HSM (JSON lines over TCP, JSON over HTTP) and A-Trust Online (REST).
// Each signs ES256 with a P-256 key and certificate made at start.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using Newtonsoft.Json.Linq;
using Org.BouncyCastle.Asn1.X509;
using Org.BouncyCastle.Crypto;
using Org.BouncyCastle.Crypto.Digests;
using Org.BouncyCastle.Crypto.Generators;
using Org.BouncyCastle.Crypto.Operators;
using Org.BouncyCastle.Crypto.Parameters;
using Org.BouncyCastle.Crypto.Signers;
using Org.BouncyCastle.Math;
using Org.BouncyCastle.Security;
using Org.BouncyCastle.Utilities;
using Org.BouncyCastle.X509;

namespace RksvServer
{
    /// <summary>A signing key with its certificate and issuer.</summary>
    public class Schluessel
    {
        public AsymmetricCipherKeyPair Paar;
        public X509Certificate Zertifikat;
        public X509Certificate Aussteller;

        public string SerienNr => Zertifikat.SerialNumber.ToString(16).ToUpperInvariant();

        public byte[] SigniereDaten(byte[] daten)
        {
            var signer = SignerUtilities.GetSigner("SHA-256withPLAIN-ECDSA");
            signer.Init(true, Paar.Private);
            signer.BlockUpdate(daten, 0, daten.Length);
            return signer.GenerateSignature();
        }

        public byte[] SigniereHash(byte[] hash)
        {
            var signer = new ECDsaSigner(new HMacDsaKCalculator(new Sha256Digest()));
            signer.Init(true, Paar.Private);
            BigInteger[] rs = signer.GenerateSignature(hash);
            return BigIntegers.AsUnsignedByteArray(32, rs[0]).Concat(BigIntegers.AsUnsignedByteArray(32, rs[1])).ToArray();
        }

        public JObject ZertifikatJson() => new JObject
        {
            ["Signaturzertifikat"] = Convert.ToBase64String(Zertifikat.GetEncoded()),
            ["Zertifizierungsstellen"] = new JArray(Convert.ToBase64String(Aussteller.GetEncoded()))
        };
    }

    public class Geraete
    {
        static readonly SecureRandom Zufall = new SecureRandom();
        public readonly Schluessel Karte, Hsm, ATrust;
        readonly string _atrustBenutzer, _atrustPasswort;

        public Geraete(string atrust)
        {
            _atrustBenutzer = atrust.Split(':')[0];
            _atrustPasswort = atrust.Substring(_atrustBenutzer.Length + 1);
            var zda = Erzeuge("CN=Stellvertreter-CA, O=A-Trust Stellvertreter, C=AT", null);
            var eigen = Erzeuge("CN=Stellvertreter-HSM-CA, O=Kasse Stellvertreter, C=AT", null);
            Karte = Erzeuge("CN=Signaturkarte, O=Stellvertreter, C=AT", zda);
            Hsm = Erzeuge("CN=Netzwerk-HSM, O=Stellvertreter, C=AT", eigen);
            ATrust = Erzeuge("CN=" + _atrustBenutzer + ", O=Stellvertreter, C=AT", zda);
        }

        /// <summary>The certificates FinanzOnline looks up by serial number (as from the ZDA's directory).</summary>
        public IEnumerable<Schluessel> Alle => new[] { Karte, Hsm, ATrust };

        static Schluessel Erzeuge(string name, Schluessel aussteller)
        {
            var gen = new ECKeyPairGenerator();
            gen.Init(new ECKeyGenerationParameters(ECNamedCurveTableOid("P-256"), Zufall));
            var paar = gen.GenerateKeyPair();
            var cg = new X509V3CertificateGenerator();
            cg.SetSerialNumber(new BigInteger(63, Zufall).Add(BigInteger.One));
            cg.SetIssuerDN(aussteller == null ? new X509Name(name) : aussteller.Zertifikat.SubjectDN);
            cg.SetSubjectDN(new X509Name(name));
            cg.SetNotBefore(DateTime.UtcNow.AddDays(-1));
            cg.SetNotAfter(DateTime.UtcNow.AddYears(5));
            cg.SetPublicKey(paar.Public);
            var s = new Schluessel { Paar = paar };
            s.Zertifikat = cg.Generate(new Asn1SignatureFactory("SHA256WITHECDSA", (aussteller ?? s).Paar.Private, Zufall));
            s.Aussteller = aussteller == null ? s.Zertifikat : aussteller.Zertifikat;
            return s;
        }

        static Org.BouncyCastle.Asn1.DerObjectIdentifier ECNamedCurveTableOid(string name) =>
            Org.BouncyCastle.Asn1.X9.ECNamedCurveTable.GetOid(name);

        /// <summary>The card: SELECT FILE C000 (certificate) / C001 (issuer), READ BINARY, PSO COMPUTE DIGITAL SIGNATURE.</summary>
        public void KartenleserVerbindung(TcpClient client)
        {
            var stream = client.GetStream();
            byte[] datei = null;
            while (true)
            {
                byte[] laenge = Lese(stream, 2);
                if (laenge == null) return;
                byte[] apdu = Lese(stream, (laenge[0] << 8) | laenge[1]);
                byte[] antwort;
                // Only a SELECT of file C000 or C001, a READ BINARY and a PSO signature over a
                // 32-byte hash are answered. Anything else gets 6D00, including a SELECT of some
                // other file, where ISO 7816-4 gives 6A82 for a file that is not found.
                if (apdu.Length == 7 && apdu[1] == 0xA4 && apdu[2] == 0x02 && apdu[5] == 0xC0 && apdu[6] <= 1)
                {
                    datei = (apdu[6] == 0 ? Karte.Zertifikat : Karte.Aussteller).GetEncoded();
                    antwort = new byte[] { 0x90, 0x00 };
                }
                else if (apdu.Length == 5 && apdu[1] == 0xB0)
                {
                    int offset = (apdu[2] << 8) | apdu[3], le = apdu[4] == 0 ? 256 : apdu[4];
                    antwort = datei == null ? new byte[] { 0x69, 0x86 }
                        : offset > datei.Length ? new byte[] { 0x6B, 0x00 }
                        : datei.Skip(offset).Take(le).Concat(new byte[] { 0x90, 0x00 }).ToArray();
                }
                else if (apdu.Length == 38 && apdu[1] == 0x2A && apdu[2] == 0x9E && apdu[3] == 0x9A && apdu[4] == 0x20)
                    antwort = Karte.SigniereHash(apdu.Skip(5).Take(32).ToArray()).Concat(new byte[] { 0x90, 0x00 }).ToArray();
                else
                    antwort = new byte[] { 0x6D, 0x00 };
                stream.Write(new byte[] { (byte)(antwort.Length >> 8), (byte)antwort.Length }, 0, 2);
                stream.Write(antwort, 0, antwort.Length);
            }
        }

        static byte[] Lese(Stream stream, int anzahl)
        {
            var puffer = new byte[anzahl];
            for (int n = 0; n < anzahl; )
            {
                int r = stream.Read(puffer, n, anzahl - n);
                if (r <= 0) return null;
                n += r;
            }
            return puffer;
        }

        /// <summary>The HSM over TCP: one JSON line per request and per answer.</summary>
        public void HsmVerbindung(TcpClient client)
        {
            var stream = client.GetStream();
            var reader = new StreamReader(stream, Encoding.UTF8);
            var writer = new StreamWriter(stream, new UTF8Encoding(false)) { AutoFlush = true };
            string zeile;
            while ((zeile = reader.ReadLine()) != null)
            {
                JObject antwort;
                try { antwort = HsmBefehl(JObject.Parse(zeile)); }
                catch (Exception e) { antwort = new JObject { ["Fehler"] = e.Message }; }
                writer.Write(antwort.ToString(Newtonsoft.Json.Formatting.None) + "\n");
            }
        }

        JObject HsmBefehl(JObject anfrage)
        {
            switch ((string)anfrage["Befehl"])
            {
                case "Zertifikat": return Hsm.ZertifikatJson();
                case "Signatur": return Signatur(anfrage);
                default: return new JObject { ["Fehler"] = "Unbekannter Befehl" };
            }
        }

        JObject Signatur(JObject anfrage)
        {
            string daten = (string)anfrage["Daten"] ?? throw new ArgumentException("Daten fehlen");
            return new JObject { ["Signatur"] = B64Url(Hsm.SigniereDaten(Encoding.ASCII.GetBytes(daten))) };
        }

        static string B64Url(byte[] d) => Convert.ToBase64String(d).TrimEnd('=').Replace('+', '-').Replace('/', '_');

        /// <summary>HTTP: the HSM (GET /Zertifikat, POST /Signatur) and A-Trust Online (/asignrkonline/v2/USER/...).</summary>
        public void Bearbeite(HttpListenerContext ctx)
        {
            string pfad = ctx.Request.Url.AbsolutePath, body = new StreamReader(ctx.Request.InputStream, Encoding.UTF8).ReadToEnd();
            int status = 200;
            JObject antwort;
            const string atrust = "/asignrkonline/v2/";
            try
            {
                if (pfad == "/Zertifikat" && ctx.Request.HttpMethod == "GET")
                    antwort = Hsm.ZertifikatJson();
                else if (pfad == "/Signatur" && ctx.Request.HttpMethod == "POST")
                    antwort = Signatur(JObject.Parse(body));
                else if (pfad.StartsWith(atrust))
                {
                    string[] teile = pfad.Substring(atrust.Length).Split(new[] { '/' }, 2);
                    if (Uri.UnescapeDataString(teile[0]) != _atrustBenutzer)
                    { status = 404; antwort = new JObject { ["Fehler"] = "Unbekannter Benutzer" }; }
                    else if (teile.Length > 1 && teile[1] == "Certificate" && ctx.Request.HttpMethod == "GET")
                        antwort = ATrust.ZertifikatJson();
                    else if (teile.Length > 1 && teile[1] == "Sign/JWS" && ctx.Request.HttpMethod == "POST")
                    {
                        var a = JObject.Parse(body);
                        if ((string)a["password"] != _atrustPasswort)
                        { status = 401; antwort = new JObject { ["Fehler"] = "Falsches Passwort" }; }
                        else
                        {
                            string eingabe = "eyJhbGciOiJFUzI1NiJ9." + B64Url(Encoding.UTF8.GetBytes((string)a["jws_payload"] ?? ""));
                            antwort = new JObject { ["result"] = eingabe + "." + B64Url(ATrust.SigniereDaten(Encoding.ASCII.GetBytes(eingabe))) };
                        }
                    }
                    else { status = 404; antwort = new JObject { ["Fehler"] = "Unbekannte Anfrage" }; }
                }
                else { status = 404; antwort = new JObject { ["Fehler"] = "Unbekannte Anfrage" }; }
            }
            catch (Exception e) { status = 400; antwort = new JObject { ["Fehler"] = e.Message }; }
            byte[] daten = Encoding.UTF8.GetBytes(antwort.ToString(Newtonsoft.Json.Formatting.None));
            ctx.Response.StatusCode = status;
            ctx.Response.ContentType = "application/json; charset=utf-8";
            ctx.Response.OutputStream.Write(daten, 0, daten.Length);
        }
    }
}
