using System;
using System.Globalization;
using System.Linq;
using System.Text;

namespace Briradex.DynamicRetail.Signature
{
    /// <summary>
    /// Data of a Beleg under the Registrierkassensicherheitsverordnung (algorithm R1): amounts,
    /// Umsatzzähler, chaining to the previous Beleg and the signed form.
    /// </summary>
    public class Belegdaten
    {
        /// <summary>
        /// Status of the Signaturwert of a Beleg.
        /// </summary>
        public enum SignatureStatus
        {
            NichtSigniert,
            Valid,
            Invalid,
            Ausgefallen
        }

        /// <summary>Signaturwert of a Beleg made while the Signaturerstellungseinheit has failed.</summary>
        internal const string SignaturAusgefallen = "Sicherheitseinrichtung ausgefallen";

        /// <summary>Umsatzzähler field of a Trainingsbeleg (BASE64 of "TRA").</summary>
        internal const string Trainingsbuchung = "VFJB";

        /// <summary>
        /// New Beleg that follows the previous signed Beleg.
        /// </summary>
        /// <param name="vorigerBeleg">previous signed Beleg (JWS compact serialization)</param>
        /// <param name="aesKey">AES key of the Kasse (B_Key) in BASE64.</param>
        /// <param name="belegNummer">Consecutive Belegnummer.</param>
        /// <param name="datumUhrzeit">Date / time in the format yyyy-MM-ddTHH:mm:ss</param>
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
        /// Sets the five gross amounts.
        /// </summary>
        /// <param name="umsatzZaehlen">false for a Trainingsbeleg: the amounts are not added to the Umsatzzähler.</param>
        public void SetzeBetraege(bool umsatzZaehlen, double betragNormal, double betragErm1, double betragErm2, double betragNull, double betragBesonders)
        {
            UmsatzZaehlen = umsatzZaehlen;
            Betraege = new double[] { betragNormal, betragErm1, betragErm2, betragNull, betragBesonders };
        }

        /// <summary>Signed Beleg in the JWS compact serialization.</summary>
        public string SignedDocumentData { get; internal set; }

        /// <summary>Umsatzzähler value, AES-256-ICM encrypted, in BASE64.</summary>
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

        /// <summary>Umsatzzähler value after this Beleg in cents.</summary>
        internal long Umsatzzaehler { get; set; }

        /// <summary>Sum of the amounts in cents.</summary>
        internal long SummeCent
        {
            get { return Betraege.Sum(b => (long)Math.Round(b * 100, MidpointRounding.AwayFromZero)); }
        }

        /// <summary>
        /// Encrypts the Umsatzzähler (8 bytes, big-endian) with the AES key of the Kasse, or sets
        /// the mark of a Trainingsbeleg.
        /// </summary>
        internal void SetUmsatzzaehler(long stand)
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
            StandUmsatzZaehlerAES256ICM = Convert.ToBase64String(Jws.AesIcm(Jws.DecodeAesSchluessel(AesKey), KassenId, BelegNummer, wert));
        }

        /// <summary>
        /// Decrypts the Umsatzzähler of a Beleg (two's complement, big-endian).
        /// </summary>
        internal static long ReadUmsatzzaehler(string aesKey, string kassenId, string belegNummer, string feld)
        {
            byte[] wert = Jws.AesIcm(Jws.DecodeAesSchluessel(aesKey), kassenId, belegNummer, Convert.FromBase64String(feld));
            long stand = (wert[0] & 0x80) != 0 ? -1 : 0;
            foreach (byte b in wert)
                stand = (stand << 8) | b;
            return stand;
        }

        /// <summary>
        /// Maschinenlesbarer Code without the Signaturwert (the payload of the signature).
        /// </summary>
        internal string GetMaschinenlesbarerCode(string sigVorigerBeleg)
        {
            DateTime.ParseExact(DatumUhrzeit, "yyyy-MM-ddTHH:mm:ss", CultureInfo.InvariantCulture);
            if (string.IsNullOrEmpty(KassenId) || KassenId.Contains("_") || string.IsNullOrEmpty(BelegNummer) || BelegNummer.Contains("_"))
                throw new ArgumentException("Kassen-ID und Belegnummer dürfen nicht leer sein und kein '_' enthalten.");
            return "_R1-" + ZertifikatsdienstAnbieter + "_" + KassenId + "_" + BelegNummer + "_" + DatumUhrzeit + "_"
                + string.Join("_", Betraege.Select(b => b.ToString("0.00", CultureInfo.InvariantCulture).Replace('.', ',')))
                + "_" + StandUmsatzZaehlerAES256ICM + "_" + ZertifikatsSerienNr + "_" + sigVorigerBeleg;
        }

        /// <summary>
        /// QR code form: maschinenlesbarer Code and Signaturwert in BASE64.
        /// </summary>
        public static string GetQrCodeData(string signedDocumentData)
        {
            string payload;
            byte[] signatur;
            Jws.Split(signedDocumentData, out payload, out signatur);
            Jws.GetFelder(payload);
            return payload + "_" + Convert.ToBase64String(signatur);
        }

        /// <summary>
        /// OCR form: as the QR code form, but with Umsatzzähler, Verkettungswert and Signaturwert
        /// in BASE32.
        /// </summary>
        public static string GetOcrCodeData(string signedDocumentData)
        {
            string payload;
            byte[] signatur;
            Jws.Split(signedDocumentData, out payload, out signatur);
            string[] felder = Jws.GetFelder(payload);
            felder[10] = Jws.Base32Encode(Convert.FromBase64String(felder[10]));
            felder[12] = Jws.Base32Encode(Convert.FromBase64String(felder[12]));
            return string.Join("_", felder) + "_" + Jws.Base32Encode(signatur);
        }
    }
}
