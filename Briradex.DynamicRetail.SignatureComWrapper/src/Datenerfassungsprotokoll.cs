using System.IO;
using System.Runtime.InteropServices;
using NATHashLib;
using Briradex.DynamicRetail.Signature;

namespace Briradex.DynamicRetail.SignatureComWrapper
{
    [ComVisible(true)]
    [Guid("ABE236DF-4D88-6000-B101-E8478BCE49FF")]
    [InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
    public interface IDatenerfassungsprotokoll
    {
        /// <summary>
        /// Erstellt ein neues Datenerfassungsprotokoll.
        /// </summary>
        [ComVisible(true)]
        [DispId(1)]
        bool Initialize();
     
        /// <summary>
        /// Fügt eine Beleggruppe (Signaturzertifikat und Cert-Kette) hinzu.
        /// </summary>
        /// <param name="certificate">Signaturzertifikat im PEM-Format.</param>
        [ComVisible(true)]
        [DispId(2)]
        bool AddSigningCertificate(BSTRConverter certificate);
      
        /// <summary>
        /// Fügt ein Zertifizierungsstellenzertifikat hinzu.
        /// </summary>
        /// <param name="certificate">Zertifizierungsstellenzertifikat im PEM-Format.</param>
        [ComVisible(true)]
        [DispId(3)]
        bool AddIssuerCertificate(BSTRConverter certificate);
      
        /// <summary>
        /// Fügt einen signierten Beleg hinzu.
        /// </summary>
        /// <param name="signedDocumentData">signierter Beleg in der kompakten Darstellung</param>
        [ComVisible(true)]
        [DispId(4)]
        bool AddDocument(string signedDocumentData);

        /// <summary>
        /// Speichert das Datenerfassungsprotokoll in einer Datei.
        /// </summary>
        /// <param name="fileName">Zieldateiname für das Datenerfassungsprotokoll.</param>
        [ComVisible(true)]
        [DispId(31)]
        bool SaveDatenerfassungsprotokoll(string fileName);
    }

    /// <summary>
    /// Implementiert die Erstellung von Datenerfassungsprotokollen.
    /// </summary>
    [ComVisible(true)]
    [Guid("ABE236DF-4D88-6000-B103-E8478BCE49FF")]
    [ClassInterface(ClassInterfaceType.None)]
    public class Datenerfassungsprotokoll : IDatenerfassungsprotokoll
    {
        /// <summary>
        /// Set only by Initialize. Calling Add or Save methods before Initialize throws a
        /// NullReferenceException.
        /// </summary>
        private DatenErfassungsProtokoll _dep;
        /// <summary>
        /// The most recently added receipt group. AddIssuerCertificate and AddDocument always write
        /// into it, so the order must be: signing certificate first, then its issuers and receipts.
        /// </summary>
        private Beleggruppe _bg;

        public bool Initialize()
        {
            // Discards any protocol built earlier, along with all its groups.
            _dep = new DatenErfassungsProtokoll();
            _bg = null;
            return true;
        }
      
        public bool AddSigningCertificate(BSTRConverter certificate)
        {
            // Each call starts a new group. Later issuer certificates and receipts belong to this
            // certificate, not to the earlier one.
            _bg = new Beleggruppe();
            _bg.Signaturzertifikat = certificate.BSTR;
            _dep.Beleggruppen.Add(_bg);
            return true;
        }
      
        public bool AddIssuerCertificate(BSTRConverter certificate)
        {
            // Before the protocol's first AddSigningCertificate, _bg is null and this call throws.
            _bg.Zertifizierungstellen.Add(certificate.BSTR);
            return true;
        }
      
        public bool AddDocument(string signedDocumentData)
        {
            // Receipts are stored in compact form. Before the protocol's first
            // AddSigningCertificate, _bg is null and this call throws.
            _bg.BelegeKompakt.Add(signedDocumentData);
            return true;
        }

        public bool SaveDatenerfassungsprotokoll(string fileName)
        {
            // File.WriteAllText overwrites an existing file. I/O errors propagate as exceptions
            // and do not return false.
            File.WriteAllText(fileName, _dep.GetSerializedData());
            return true;
        }
    }
}
