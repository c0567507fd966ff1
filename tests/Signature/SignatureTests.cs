/*
 * Drives the signature handler and the FinanzOnline communication class through HostExample
 * scripts against the RksvServer fixture, and checks the results by recomputing them here. Every
 * Run is a new host process, so any state a script needs, such as a device connection or a login,
 * is set up inside that same script. Receipts travel between runs as compact strings. Helpers
 * decode the receipt payload, recompute the chain value and decrypt the turnover counter with the
 * shared key, so the tests check what receipts contain, not only that signing returned something.
 */
using System;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using System.Text.RegularExpressions;
using Newtonsoft.Json.Linq;
using Xunit;

namespace Tests.Signature
{
    // Receipt signature (the COM wrapper over the signature library) and FinanzOnline, through HostExample.
    [Collection("Rksv")]
    public class SignatureTests
    {
        /// <summary>
        /// The AES key passed to the signing and registration calls; Counter uses it to decrypt the
        /// turnover counter.
        /// </summary>
        const string Key = "AAECAwQFBgcICQoLDA0ODxAREhMUFRYXGBkaGxwdHh8=";
        const string Bmf = "create bmf Briradex.DynamicRetail.SignatureComWrapper.BMFCommunication\n";
        readonly RksvServerFixture f;

        public SignatureTests(RksvServerFixture f) { this.f = f; }

        // Runs a host script with the signature handler "sh" created; returns the "= " results in order.
        static string[] Run(string script)
        {
            var output = HostRun.Script("create sh Briradex.DynamicRetail.SignatureComWrapper.SignatureHandler\n" + script);
            Assert.DoesNotContain("\n! ", output);
            // Only lines starting with "= " count as results, in the order their commands appear
            // in the script.
            return Regex.Matches(output, "^= (.*?)\r?$", RegexOptions.Multiline).Cast<Match>().Select(m => m.Groups[1].Value).ToArray();
        }

        static string Start(string kasse)
        {
            // The first result is the card's serial and a second field, joined by ';'. Both go
            // into the start receipt, which gets number 1.
            var card = Run("sh.ReadCard")[0].Split(';');
            return Run($"sh.SignStartBeleg {kasse} {Key} {card[0]} {card[1]} 1 2026-12-13T10:00:00")[0];
        }

        /// <summary>
        /// Converts base64url to bytes: the two URL characters are swapped back and the text is
        /// padded to a multiple of 4. Length 10 gets (4 - 2) % 4 = 2 '=', and length 12 gets none.
        /// </summary>
        static byte[] B64Url(string s) => Convert.FromBase64String(s.Replace('-', '+').Replace('_', '/').PadRight(s.Length + (4 - s.Length % 4) % 4, '='));
        static string Payload(string jws) => Encoding.UTF8.GetString(B64Url(jws.Split('.')[1]));
        /// <summary>
        /// The payload starts with '_', so field 0 is empty. The asserts read 1 as the prefix, 2
        /// the cash register, 3 the number, 4 the time, 5..9 the amounts and 12 the chain value.
        /// </summary>
        static string[] Fields(string jws) => Payload(jws).Split('_');
        static byte[] Sha(string s) { using (var h = SHA256.Create()) return h.ComputeHash(Encoding.UTF8.GetBytes(s)); }
        /// <summary>
        /// The first 8 bytes of SHA-256 as Base64, which is 12 characters.
        /// </summary>
        static string Chain(string s) => Convert.ToBase64String(Sha(s), 0, 8);

        // Turnover counter: AES-256 in ICM mode, IV = SHA-256(cash register id + receipt number), 8 bytes big-endian.
        static long Counter(string kasse, string nr, string field)
        {
            // ECB on one block is the bare cipher. Encrypting the counter start, the first 16
            // bytes of the hash, gives the key stream that the counter field is XORed with.
            using (var aes = new AesManaged { Mode = CipherMode.ECB, Padding = PaddingMode.None, Key = Convert.FromBase64String(Key) })
            {
                var stream = aes.CreateEncryptor().TransformFinalBlock(Sha(kasse + nr).Take(16).ToArray(), 0, 16);
                // Each field byte is XORed with the stream and folded in big-endian, giving the
                // counter in cents.
                return Convert.FromBase64String(field).Select((b, i) => (long)(b ^ stream[i])).Aggregate(0L, (a, b) => (a << 8) | b);
            }
        }

        [Fact]
        public void SignsStartNormalZeroAndTrainingReceiptsThroughEachDevice()
        {
            var card = Run("sh.ReadCard\ncreate cert NATHashLib.BSTRConverter\nsh.GetSigningCertificate cert\ncert.BSTR\nsh.IssuerCertificate");
            Assert.Matches("^[0-9A-F]+;AT1$", card[0]);
            Assert.StartsWith("-----BEGIN CERTIFICATE-----", card[1]);
            Assert.StartsWith("-----BEGIN CERTIFICATE-----", card[2]);
            string start = Start("KASSE-GERAETE");
            // The results are the connect, the receipt, its validity and the encrypted counter, in
            // that order.
            var tcp = Run($"sh.ConnectToTcp 127.0.0.1 {f.Tcp}\nsh.SignDocument {start} {Key} 2 2026-12-13T10:01:00 10 5 0 0 0\nsh.SignatureValid\nsh.UmsatzZaehler");
            var http = Run($"sh.ConnectToHttp 127.0.0.1 {f.Http}\nsh.SignDocument {tcp[1]} {Key} 3 2026-12-13T10:02:00 0 2.5 0 0 0\nsh.SignatureValid\nsh.UmsatzZaehler");
            var online = Run($"sh.ConnectToATrustOnline u123456789 geheim http://127.0.0.1:{f.Http}/asignrkonline/v2\nsh.SignNullBeleg {http[1]} {Key} 4 2026-12-13T10:03:00\nsh.SignatureValid\nsh.UmsatzZaehler");
            var training = Run($"sh.SignTrainingsbeleg {online[1]} {Key} 5 2026-12-13T10:04:00 99 0 0 0 0\nsh.SignatureValid\nsh.UmsatzZaehler");

            Assert.All(new[] { tcp[0], tcp[2], http[0], http[2], online[0], online[2], training[1] }, v => Assert.Equal("True", v));
            Assert.Equal(new[] { "", "R1-AT0", "KASSE-GERAETE", "2", "2026-12-13T10:01:00", "10,00", "5,00", "0,00", "0,00", "0,00" }, Fields(tcp[1]).Take(10));
            // 10 + 5 = 15.00 gives 1500 cents. The next receipt adds 2.50 for 1750, and the null
            // receipt adds nothing, so it stays at 1750.
            Assert.Equal(1500, Counter("KASSE-GERAETE", "2", tcp[3]));
            Assert.Equal(1750, Counter("KASSE-GERAETE", "3", http[3]));
            Assert.Equal(1750, Counter("KASSE-GERAETE", "4", online[3]));
            // The training receipt carries a fixed counter text rather than an encrypted one.
            Assert.Equal("VFJB", training[2]);
            Assert.Equal("R1-AT1", Fields(online[1])[1]);
            // The start receipt chains to the cash register id; each later receipt chains to the
            // whole previous receipt.
            Assert.Equal(Chain("KASSE-GERAETE"), Fields(start)[12]);
            Assert.Equal(Chain(start), Fields(tcp[1])[12]);
            Assert.Equal(Chain(online[1]), Fields(training[0])[12]);
        }

        [Fact]
        public void VerifiesSignatureRejectsChangedAmountAndGivesQrAndOcrText()
        {
            string start = Start("KASSE-PRUEFUNG");
            var p = start.Split('.');
            // Replaces the first "_0,00_0,00_" in the payload with a changed amount and re-encodes
            // it as base64url without padding, keeping the original header and signature.
            string changed = p[0] + "." + Convert.ToBase64String(Encoding.UTF8.GetBytes(Payload(start).Replace("_0,00_0,00_", "_9,99_0,00_")))
                .TrimEnd('=').Replace('+', '-').Replace('/', '_') + "." + p[2];
            var r = Run($"sh.VerifySignature {start}\nsh.VerifySignature {changed}\nsh.LastErrorText\nsh.GetQRCodeData {start}\nsh.GetOCRData {start}");
            Assert.Equal(new[] { "True", "False" }, r.Take(2));
            Assert.Contains("ungültig", r[2]);
            // The QR data is the payload plus the signature, converted from base64url to standard
            // Base64.
            Assert.Equal(Payload(start) + "_" + Convert.ToBase64String(B64Url(p[2])), r[3]);
            var ocr = r[4].Split('_');
            Assert.Equal(Fields(start).Take(10), ocr.Take(10));
            // OCR keeps fields 0..9 but writes the chain value in Base32: 8 bytes give 13
            // characters plus "===". The signature's 103 characters plus "=" correspond to 64
            // bytes.
            Assert.Matches("^[A-Z2-7]{13}===$", ocr[12]);
            Assert.Matches("^[A-Z2-7]{103}=$", ocr[13]);
        }

        [Fact]
        public void ExportsTheDataCaptureProtocol()
        {
            string start = Start("KASSE-DEP"), file = Path.GetTempFileName();
            Run("create dep Briradex.DynamicRetail.SignatureComWrapper.Datenerfassungsprotokoll\ndep.Initialize\n"
                + "create cert NATHashLib.BSTRConverter\nsh.GetSigningCertificate cert\ndep.AddSigningCertificate cert\n"
                + "create ca NATHashLib.BSTRConverter\nsh.GetIssuerCertificate ca\ndep.AddIssuerCertificate ca\n"
                + $"dep.AddDocument {start}\ndep.SaveDatenerfassungsprotokoll {file}");
            var group = JObject.Parse(File.ReadAllText(file))["Belege-Gruppe"].Single();
            File.Delete(file);
            Assert.Equal(start, (string)group["Belege-kompakt"].Single());
            // 0x30 opens a DER SEQUENCE, so both certificates are stored as Base64-encoded DER.
            Assert.Equal(0x30, Convert.FromBase64String((string)group["Signaturzertifikat"])[0]);
            Assert.Equal(0x30, Convert.FromBase64String((string)group["Zertifizierungsstellen"].Single())[0]);
        }

        [Fact]
        public void RegistersReportsAndChecksAReceiptAtFinanzOnline()
        {
            string serial = Run("sh.ReadCard")[0].Split(';')[0], start = Start("KASSE-MELDUNG");
            // The results are, in order: the login, the second login, its error text, nine reports
            // ending with Logout, then the failing login and its code.
            var r = Run(Bmf + "bmf.Login TID00001 BENUTZER1 PIN00001 true \"\" \"\"\nbmf.Login TID00001 BENUTZER1 PIN00001 true \"\" \"\"\nbmf.LastErrorText\n"
                + $"bmf.SendRegistrierungSE {serial} AT1\nbmf.SendRegistrierungKasse KASSE-MELDUNG \"Kasse am Eingang\" {Key}\n"
                + $"bmf.SendAusfallSE {serial} 2026-12-13T11:00:00 1\nbmf.SendWiederinbetriebnahmeSE {serial} 2026-12-13T12:00:00\n"
                + $"bmf.SendBeleg {start}\nbmf.SendAusfallRegKasse KASSE-MELDUNG 2026-12-13T13:00:00 2\n"
                + "bmf.SendWiederinbetriebnahmeKasse KASSE-MELDUNG 2026-12-13T14:00:00\nbmf.SendAusserbetriebnahmeRegKasse KASSE-MELDUNG 3\nbmf.Logout\n"
                + "bmf.Login TID00001 BENUTZER1 falsch true \"\" \"\"\nbmf.LastErrorCode");
            Assert.Matches("^[0-9a-f]{32}$", r[0]);
            // A second Login returns the same session id, and the error text says the session is
            // already logged in.
            Assert.Equal(new[] { r[0], "Bereits angemeldet!!!" }, r.Skip(1).Take(2));
            Assert.All(r.Skip(3).Take(9), v => Assert.Equal("True", v));
            // A wrong PIN gives an empty session id and code -4.
            Assert.Equal(new[] { "", "-4" }, r.Skip(12));
        }

        [Fact]
        public void FinanzOnlineErrorAnswersMakeReportsFail()
        {
            var r = Run(Bmf + "bmf.Login TID00001 BENUTZER1 PIN00001 true \"\" \"\"\n"
                + $"bmf.SendRegistrierungKasse KASSE-FEHLER \"\" {Key}\nbmf.SendWiederinbetriebnahmeKasse KASSE-FEHLER 2026-12-13T14:00:00\nbmf.LastErrorCode\n"
                + "bmf.Logout\nbmf.SendAusfallRegKasse KASSE-FEHLER 2026-12-13T15:00:00 1\nbmf.LastErrorCode");
            // Skip(1) drops the login. The registration succeeds, the refused restart gives code
            // 6, Logout succeeds, and the report sent after it fails with -1.
            Assert.Equal(new[] { "True", "False", "6", "True", "False", "-1" }, r.Skip(1));
        }

        [Fact]
        public void UnreachableRkdbServiceReplacesTheLastErrorText()
        {
            var url = Environment.GetEnvironmentVariable("FINANZONLINE_RKDB_URL");
            // Nothing listens on port 1, while the session URL still points at the fixture, so the
            // login works.
            Environment.SetEnvironmentVariable("FINANZONLINE_RKDB_URL", "http://127.0.0.1:1/fonws/ws/rkdb");
            // Restored in finally because the variable belongs to the whole process and later
            // tests in the collection need it.
            try
            {
                var r = Run(Bmf + "bmf.Login TID00001 BENUTZER1 PIN00001 true \"\" \"\"\nbmf.LastErrorText\n"
                    + $"bmf.SendRegistrierungKasse KASSE-WEG \"\" {Key}\nbmf.LastErrorCode\nbmf.LastErrorText");
                // The failed registration leaves LastErrorCode empty, and its error text replaces
                // the login's text.
                Assert.Equal(new[] { "Anmeldung erfolgreich", "False", "" }, r.Skip(1).Take(3));
                Assert.Contains("WebException", r[4]);
            }
            finally { Environment.SetEnvironmentVariable("FINANZONLINE_RKDB_URL", url); }
        }

        [Fact]
        public void SigningFailsOnBadKeyOrReceiptAndMarksAFailedDevice()
        {
            string start = Start("KASSE-AUSFALL");
            // The script tries a bad key, then a previous receipt that cannot be parsed, then a
            // connection with the wrong password followed by a signing attempt.
            var r = Run($"sh.SignDocument {start} AAAA 2 2026-12-13T10:01:00 1 0 0 0 0\nsh.LastErrorText\nsh.SignDocument kein.Beleg.da {Key} 2 2026-12-13T10:01:00 1 0 0 0 0\n"
                + $"sh.ConnectToATrustOnline u123456789 falsch http://127.0.0.1:{f.Http}/asignrkonline/v2\nsh.SignDocument {start} {Key} 2 2026-12-13T10:01:00 1 0 0 0 0\nsh.SignatureValid");
            // A key that is not a valid AES key gives an empty result and an error text naming
            // AES.
            Assert.Equal("", r[0]);
            Assert.Contains("AES", r[1]);
            // The unparsable previous receipt also gives "", while connecting with the wrong
            // password still returns True.
            Assert.Equal(new[] { "", "True" }, r.Skip(2).Take(2));
            // The signing attempt then yields a receipt whose signature part is the text
            // "Sicherheitseinrichtung ausgefallen". It is still chained to the start receipt, and
            // SignatureValid reports False.
            Assert.Equal("Sicherheitseinrichtung ausgefallen", Encoding.UTF8.GetString(B64Url(r[4].Split('.')[2])));
            Assert.Equal(Chain(start), Fields(r[4])[12]);
            Assert.Equal("False", r[5]);
        }

        [Fact]
        public void AesKeyFromPassPhraseWithChecksum()
        {
            // The key is the Base64 of SHA-256 over the pass phrase. The checksum is the first 3
            // bytes of SHA-256 over that Base64 text, which is 4 characters in Base64.
            string key = Convert.ToBase64String(Sha("Kasse geheim")), sum = Convert.ToBase64String(Sha(key), 0, 3);
            var r = Run(Bmf + $"bmf.GetAesKeyFromPassPhrase \"Kasse geheim\"\nbmf.CalcCheckSumFromAesKey {key} 3\nbmf.CheckValSum 3 {key} {sum}\nbmf.CheckValSum 3 {key} AAAA");
            Assert.Equal(new[] { key, sum, "True", "False" }, r);
        }
    }
}
