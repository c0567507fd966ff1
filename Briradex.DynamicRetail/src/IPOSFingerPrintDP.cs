using System;
using System.Runtime.InteropServices;

namespace Briradex.DynamicRetail {

    /// <summary>
    /// Fingerprint reader contract: enrolment, a template store and authorization.
    /// </summary>
    [Guid("ABE236DF-2D88-4000-B121-E8478BCE49FF"),
     ComVisible(true),
     InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
    public interface IPOSFingerPrintDP {
        [ComVisible(true), DispId(1)]
        void Enroll(string userID, string userName);
        [ComVisible(true), DispId(3)]
        void ClearTemplates();
        /// <summary>
        /// The template, a byte array, comes as a VARIANT.
        /// </summary>
        [ComVisible(true), DispId(4)]
        void AddTemplate(string userID, string finger, [In] object template);
        /// <summary>
        /// Returns a user id as a string.
        /// </summary>
        [ComVisible(true), DispId(5)]
        string Authorize();
        /// <summary>
        /// The caller's byte array is passed by reference, so the template copied into it reaches
        /// the caller.
        /// </summary>
        [ComVisible(true), DispId(6)]
        int GetFingerprint(string userID, string finger, ref object template);
        /// <summary>
        /// Starts continuous matching; results arrive through the Authenticated event until
        /// StopAuthorization is called.
        /// </summary>
        [ComVisible(true), DispId(7)]
        void StartAuthorization();
        [ComVisible(true), DispId(8)]
        void StopAuthorization();
        [ComVisible(true), DispId(101)]
        string ReaderStatusText {get;}
        /// <summary>
        /// Numeric form of the status reported in ReaderStatusText.
        /// </summary>
        [ComVisible(true), DispId(102)]
        int ReaderStatusValue {get;}
    }
}
