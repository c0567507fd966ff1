// Stand-in for FinanzOnline's session web service (login/logout) and the rkdb web service of the
// cash-register database (registration, outage, restart and shutdown reports of signature devices
// and cash registers, receipt check), SOAP 1.1 document/literal.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Security;
using System.Text;
using System.Xml;
using Org.BouncyCastle.Security;

namespace RksvServer
{
    public class FinanzOnline
    {
        const string SessionNs = "https://finanzonline.bmf.gv.at/fon/ws/session";
        const string RkdbNs = "https://finanzonline.bmf.gv.at/rkdb";
        const string InBetrieb = "IN_BETRIEB", Ausgefallen = "AUSGEFALLEN", AusserBetrieb = "AUSSER_BETRIEB";

        readonly string _tid, _benid, _pin;
        readonly Geraete _geraete;
        /// <summary>
        /// Sessions and the registrations in _se and _kassen live only in this object's memory, so
        /// a restart forgets them, unlike the cash-register database this stub imitates.
        /// </summary>
        readonly Dictionary<string, string> _sessions = new Dictionary<string, string>();
        readonly Dictionary<string, string> _se = new Dictionary<string, string>();
        readonly Dictionary<string, string> _kassen = new Dictionary<string, string>();
        readonly object _sperre = new object();

        /// <summary>
        /// Accepts exactly one set of credentials, given as tid:benid:pin, where FinanzOnline
        /// checks real participant accounts.
        /// </summary>
        public FinanzOnline(string zugang, Geraete geraete)
        {
            string[] teile = zugang.Split(':');
            _tid = teile[0]; _benid = teile[1]; _pin = teile[2];
            _geraete = geraete;
        }

        public bool Bearbeite(HttpListenerContext ctx)
        {
            if (ctx.Request.HttpMethod != "POST" || !ctx.Request.Url.AbsolutePath.StartsWith("/fonws/ws/"))
                return false;
            var doc = new XmlDocument();
            doc.Load(ctx.Request.InputStream);
            var anfrage = doc.GetElementsByTagName("Body", "http://schemas.xmlsoap.org/soap/envelope/")[0].ChildNodes.OfType<XmlElement>().First();
            string antwort;
            lock (_sperre)
            {
                switch (anfrage.LocalName)
                {
                    case "loginRequest": antwort = Login(anfrage); break;
                    case "logoutRequest": antwort = Logout(anfrage); break;
                    case "rkdbRequest": antwort = Rkdb(anfrage); break;
                    default: ctx.Response.StatusCode = 404; return true;
                }
            }
            byte[] daten = Encoding.UTF8.GetBytes("<?xml version=\"1.0\" encoding=\"utf-8\"?><soap:Envelope xmlns:soap=\"http://schemas.xmlsoap.org/soap/envelope/\"><soap:Body>"
                + antwort + "</soap:Body></soap:Envelope>");
            ctx.Response.ContentType = "text/xml; charset=utf-8";
            ctx.Response.OutputStream.Write(daten, 0, daten.Length);
            return true;
        }

        static string Wert(XmlElement e, string name) => e.ChildNodes.OfType<XmlElement>().FirstOrDefault(c => c.LocalName == name)?.InnerText;
        static XmlElement Kind(XmlElement e, string name) => e?.ChildNodes.OfType<XmlElement>().FirstOrDefault(c => c.LocalName == name);
        static string X(string s) => SecurityElement.Escape(s ?? "");

        string Login(XmlElement a)
        {
            string id = "", msg;
            int rc;
            if (Wert(a, "tid") == _tid && Wert(a, "benid") == _benid && Wert(a, "pin") == _pin)
            {
                id = Guid.NewGuid().ToString("N");
                _sessions[id] = _tid + ":" + _benid;
                rc = 0; msg = "Anmeldung erfolgreich";
            }
            else { rc = -4; msg = "Die Anmeldedaten sind nicht korrekt."; }
            return "<loginResponse xmlns=\"" + SessionNs + "\"><id>" + id + "</id><rc>" + rc + "</rc><msg>" + X(msg) + "</msg></loginResponse>";
        }

        string Logout(XmlElement a)
        {
            bool ok = Sitzung(a);
            if (ok) _sessions.Remove(Wert(a, "id"));
            return "<logoutResponse xmlns=\"" + SessionNs + "\"><rc>" + (ok ? 0 : -1) + "</rc><msg>"
                + (ok ? "Abmeldung erfolgreich" : "Die Session ID ist ungültig oder abgelaufen.") + "</msg></logoutResponse>";
        }

        bool Sitzung(XmlElement a) => _sessions.TryGetValue(Wert(a, "id") ?? "", out var wer) && wer == Wert(a, "tid") + ":" + Wert(a, "benid");

        string Rkdb(XmlElement a)
        {
            var rkdb = Kind(a, "rkdb");
            var item = rkdb?.ChildNodes.OfType<XmlElement>().LastOrDefault();
            string rc = "0", msg, pruefung = "";
            if (!Sitzung(a)) { rc = "-1"; msg = "Die Session ID ist ungültig oder abgelaufen."; }
            else if (item == null) { rc = "-2"; msg = "Keine Meldung im Paket."; }
            else msg = Meldung(item, ref rc, ref pruefung);
            return "<rkdbResponse xmlns=\"" + RkdbNs + "\"><paket_nr>" + X(Wert(rkdb, "paket_nr") ?? "1") + "</paket_nr><ts_erstellung>"
                + DateTime.Now.ToString("s") + "</ts_erstellung><result><satznr>" + X(item == null ? "1" : Wert(item, "satznr")) + "</satznr><rkdbMessage><rc>"
                + rc + "</rc><msg>" + X(msg) + "</msg></rkdbMessage>" + pruefung + "</result></rkdbResponse>";
        }

        string Meldung(XmlElement item, ref string rc, ref string pruefung)
        {
            bool se = item.LocalName.EndsWith("_se");
            var register = se ? _se : _kassen;
            string schluessel = se ? Kind(item, "zertifikatsseriennummer")?.InnerText.Trim().ToUpperInvariant().TrimStart('0') : Wert(item, "kassenidentifikationsnummer");
            string was = se ? "Die Sicherheitseinrichtung " + schluessel : "Die Registrierkasse " + schluessel;
            register.TryGetValue(schluessel ?? "", out string status);
            switch (item.LocalName)
            {
                case "registrierung_se":
                case "registrierung_kasse":
                    if (string.IsNullOrEmpty(schluessel)) { rc = "2"; return "Kennung fehlt."; }
                    if (status != null) { rc = "3"; return was + " ist bereits registriert."; }
                    if (!se && !Aes(Wert(item, "benutzerschluessel"))) { rc = "4"; return "Der Benutzerschlüssel ist kein AES-256-Schlüssel."; }
                    register[schluessel] = InBetrieb;
                    return was + " wurde registriert.";
                case "ausfall_se":
                case "ausfall_kasse":
                    if (status == null) { rc = "5"; return was + " ist nicht registriert."; }
                    bool ausserBetrieb = Kind(item, "ausserbetriebnahme") != null;
                    if (status == AusserBetrieb || (!ausserBetrieb && status != InBetrieb)) { rc = "6"; return was + " ist " + status + "."; }
                    register[schluessel] = ausserBetrieb ? AusserBetrieb : Ausgefallen;
                    return was + (ausserBetrieb ? " wurde außer Betrieb genommen." : " ist als ausgefallen gemeldet.");
                case "wiederinbetriebnahme_se":
                case "wiederinbetriebnahme_kasse":
                    if (status == null) { rc = "5"; return was + " ist nicht registriert."; }
                    if (status != Ausgefallen) { rc = "6"; return was + " ist " + status + "."; }
                    register[schluessel] = InBetrieb;
                    return was + " ist wieder in Betrieb.";
                case "belegpruefung":
                    string ergebnis = Belegpruefung(Wert(item, "beleg") ?? "", out bool gueltig);
                    pruefung = "<verificationResultList><verificationResult><verificationId>belegpruefung</verificationId><verificationName>Prüfung des Belegs</verificationName><verificationState>"
                        + (gueltig ? "PASS" : "FAIL") + "</verificationState><verificationResultDetailedMessage>" + X(ergebnis)
                        + "</verificationResultDetailedMessage><verificationTimestamp>" + DateTime.Now.ToString("s") + "</verificationTimestamp></verificationResult></verificationResultList>";
                    return "Beleg geprüft.";
                default:
                    rc = "2"; return "Meldung " + item.LocalName + " wird nicht unterstützt.";
            }
        }

        static bool Aes(string b64)
        {
            try { return Convert.FromBase64String(b64 ?? "").Length == 32; } catch (FormatException) { return false; }
        }

        /// <summary>Checks a receipt in QR form: register and device registered, signature against the device's certificate.</summary>
        string Belegpruefung(string beleg, out bool gueltig)
        {
            gueltig = false;
            string[] f = beleg.Split('_');
            if (f.Length != 14 || f[0] != "" || !f[1].StartsWith("R1-")) return "Der Beleg ist nicht lesbar.";
            if (!_kassen.TryGetValue(f[2], out var kasse) || kasse == AusserBetrieb) return "Die Registrierkasse " + f[2] + " ist nicht registriert oder außer Betrieb.";
            string serie = f[11].ToUpperInvariant().TrimStart('0');
            if (!_se.TryGetValue(serie, out var se) || se == AusserBetrieb) return "Die Sicherheitseinrichtung " + f[11] + " ist nicht registriert oder außer Betrieb.";
            var geraet = _geraete.Alle.FirstOrDefault(g => g.SerienNr.TrimStart('0') == serie);
            if (geraet == null) return "Das Zertifikat " + f[11] + " ist nicht bekannt.";
            byte[] signatur;
            try { signatur = Convert.FromBase64String(f[13]); } catch (FormatException) { return "Der Signaturwert ist nicht lesbar."; }
            if (Encoding.UTF8.GetString(signatur) == "Sicherheitseinrichtung ausgefallen") return "Der Beleg wurde bei ausgefallener Sicherheitseinrichtung erstellt.";
            string payload = string.Join("_", f.Take(13));
            string eingabe = "eyJhbGciOiJFUzI1NiJ9." + Convert.ToBase64String(Encoding.UTF8.GetBytes(payload)).TrimEnd('=').Replace('+', '-').Replace('/', '_');
            var signer = SignerUtilities.GetSigner("SHA-256withPLAIN-ECDSA");
            signer.Init(false, geraet.Zertifikat.GetPublicKey());
            byte[] daten = Encoding.ASCII.GetBytes(eingabe);
            signer.BlockUpdate(daten, 0, daten.Length);
            gueltig = signer.VerifySignature(signatur);
            return gueltig ? "Die Signatur des Belegs ist gültig." : "Die Signatur des Belegs ist ungültig.";
        }
    }
}
