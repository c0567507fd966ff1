using System;
using System.Globalization;
using System.Linq;
using System.Text;

namespace Briradex.DynamicRetail.Signature
{
    /// <summary>
    /// Daten eines Belegs nach der Registrierkassensicherheitsverordnung (Algorithmus R1):
    /// Beträge, Umsatzzähler, Verkettung zum vorigen Beleg und die signierte Darstellung.
    /// </summary>
    public class Belegdaten
    {
        /// <summary>
        /// Status des Signaturwerts eines Belegs.
        /// </summary>
        public enum SignatureStatus
        {
            NichtSigniert,
            Valid,
            Invalid,
            Ausgefallen
        }

        /// <summary>Signaturwert eines Belegs bei ausgefallener Signaturerstellungseinheit.</summary>
        internal const string SignaturAusgefallen = "Sicherheitseinrichtung ausgefallen";

        /// <summary>Umsatzzählerfeld eines Trainingsbelegs (BASE64 von "TRA").</summary>
        internal const string Trainingsbuchung = "VFJB";

        /// <summary>
        /// Neuer Beleg, der an den vorigen signierten Beleg anschließt.
        /// </summary>
        /// <param name="vorigerBeleg">vorheriger signierter Beleg (JWS-Kompaktdarstellung)</param>
        /// <param name="aesKey">AES-Verschlüsselungsschlüssel der Kasse (B_Key) in BASE64.</param>
        /// <param name="belegNummer">Fortlaufende Belegnummer.</param>
        /// <param name="datumUhrzeit">Datum / Uhrzeit im Format yyyy-MM-ddTHH:mm:ss</param>
        public Belegdaten(string vorigerBeleg, string aesKey, string belegNummer, string datumUhrzeit,
            double betragNormal, double betragErm1, double betragErm2, double betragNull, double betragBesonders)
        {
            VorigerBeleg = vorigerBeleg;
            AesKey = aesKey;
            BelegNummer = belegNummer;
            DatumUhrzeit = datumUhrzeit;
            SetzeBetraege(true, betragNormal, betragErm1, betragErm2, betragNull, betragBesonders);
            SignatureValid = SignatureStatus.NichtSigniert;
        }

        /// <summary>
        /// Setzt die fünf Bruttobeträge.
        /// </summary>
        /// <param name="umsatzZaehlen">false für einen Trainingsbeleg: die Beträge gehen nicht in den Umsatzzähler ein.</param>
        public void SetzeBetraege(bool umsatzZaehlen, double betragNormal, double betragErm1, double betragErm2, double betragNull, double betragBesonders)
        {
            UmsatzZaehlen = umsatzZaehlen;
            Betraege = new double[] { betragNormal, betragErm1, betragErm2, betragNull, betragBesonders };
        }

        /// <summary>Signierter Beleg in der JWS-Kompaktdarstellung.</summary>
        public string SignedDocumentData { get; internal set; }

        /// <summary>Stand des Umsatzzählers, AES-256-ICM verschlüsselt, in BASE64.</summary>
        public string StandUmsatzZaehlerAES256ICM { get; internal set; }

        public string ZertifikatsdienstAnbieter { get; internal set; }

        public string ZertifikatsSerienNr { get; internal set; }

        public SignatureStatus SignatureValid { get; internal set; }

        internal string VorigerBeleg { get; set; }
        internal string AesKey { get; set; }
        internal string BelegNummer { get; set; }
        internal string DatumUhrzeit { get; set; }
        internal string KassenId { get; set; }
        internal double[] Betraege { get; private set; }
        internal bool UmsatzZaehlen { get; private set; }

        /// <summary>Stand des Umsatzzählers nach diesem Beleg in Cent.</summary>
        internal long Umsatzzaehler { get; set; }

        /// <summary>Summe der Beträge in Cent.</summary>
        internal long SummeCent
        {
            get { return Betraege.Sum(b => (long)Math.Round(b * 100, MidpointRounding.AwayFromZero)); }
        }

        /// <summary>
        /// Verschlüsselt den Umsatzzähler (8 Bytes, Big-Endian) mit dem AES-Schlüssel der Kasse,
        /// oder setzt die Kennung des Trainingsbelegs.
        /// </summary>
        internal void SetzeUmsatzzaehler(long stand)
        {
            Umsatzzaehler = stand;
            if (!UmsatzZaehlen)
            {
                StandUmsatzZaehlerAES256ICM = Trainingsbuchung;
                return;
            }
            byte[] wert = BitConverter.GetBytes(stand);
            if (BitConverter.IsLittleEndian)
                Array.Reverse(wert);
            StandUmsatzZaehlerAES256ICM = Convert.ToBase64String(Jws.AesIcm(Jws.AesSchluessel(AesKey), KassenId, BelegNummer, wert));
        }

        /// <summary>
        /// Entschlüsselt den Umsatzzähler eines Belegs (Zweierkomplement, Big-Endian).
        /// </summary>
        internal static long LeseUmsatzzaehler(string aesKey, string kassenId, string belegNummer, string feld)
        {
            byte[] wert = Jws.AesIcm(Jws.AesSchluessel(aesKey), kassenId, belegNummer, Convert.FromBase64String(feld));
            long stand = (wert[0] & 0x80) != 0 ? -1 : 0;
            foreach (byte b in wert)
                stand = (stand << 8) | b;
            return stand;
        }

        /// <summary>
        /// Maschinenlesbarer Code ohne Signaturwert (Nutzdaten der Signatur).
        /// </summary>
        internal string MaschinenlesbarerCode(string sigVorigerBeleg)
        {
            DateTime.ParseExact(DatumUhrzeit, "yyyy-MM-ddTHH:mm:ss", CultureInfo.InvariantCulture);
            if (string.IsNullOrEmpty(KassenId) || KassenId.Contains("_") || string.IsNullOrEmpty(BelegNummer) || BelegNummer.Contains("_"))
                throw new ArgumentException("Kassen-ID und Belegnummer dürfen nicht leer sein und kein '_' enthalten.");
            return "_R1-" + ZertifikatsdienstAnbieter + "_" + KassenId + "_" + BelegNummer + "_" + DatumUhrzeit + "_"
                + string.Join("_", Betraege.Select(b => b.ToString("0.00", CultureInfo.InvariantCulture).Replace('.', ',')))
                + "_" + StandUmsatzZaehlerAES256ICM + "_" + ZertifikatsSerienNr + "_" + sigVorigerBeleg;
        }

        /// <summary>
        /// QR-Code-Darstellung: maschinenlesbarer Code und Signaturwert in BASE64.
        /// </summary>
        public static string GetQrCodeData(string signedDocumentData)
        {
            string payload;
            byte[] signatur;
            Jws.Zerlege(signedDocumentData, out payload, out signatur);
            Jws.Felder(payload);
            return payload + "_" + Convert.ToBase64String(signatur);
        }

        /// <summary>
        /// OCR-Darstellung: wie die QR-Code-Darstellung, Umsatzzähler, Verkettungswert und
        /// Signaturwert jedoch in BASE32.
        /// </summary>
        public static string GetOcrCodeData(string signedDocumentData)
        {
            string payload;
            byte[] signatur;
            Jws.Zerlege(signedDocumentData, out payload, out signatur);
            string[] felder = Jws.Felder(payload);
            felder[10] = Jws.Base32Encode(Convert.FromBase64String(felder[10]));
            felder[12] = Jws.Base32Encode(Convert.FromBase64String(felder[12]));
            return string.Join("_", felder) + "_" + Jws.Base32Encode(signatur);
        }
    }
}
