/*
 * Wraps two SOAP clients to open a session, send one register record per call and close the
 * session again, keeping all state in static fields. The records cover signature unit and cash
 * register registration, outage, decommissioning, resumption and receipt checks. Login stores the
 * ids, options and session id that SendRequest copies into every request, so Login (or the
 * three-argument Logout) must come before the Send methods, and CreateWebProxy must run before the
 * first client is built. Each public Send method fills one record, numbers it from a shared
 * counter and passes it to SendRequest, which wraps it in a packet, calls the service and copies
 * the reply into the LastError and LastVerification properties for the caller to read. Exceptions
 * are logged and turned into a false result, and the last three methods derive checksums and
 * base64 keys from SHA-256 hashes.
 */
using Briradex.DynamicRetail.Signature.SessionService;
using Briradex.DynamicRetail.Signature.at.gv.bmf.finanzonline;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Net;
using System.Net.Security;
using System.Security.Cryptography.X509Certificates;
using System.Text;
using System.Security.Cryptography;

namespace Briradex.DynamicRetail.Signature
{
    public static class BMFCommunication
    {
        /// <summary>
        /// A non-empty value means a session is open; Login refuses to run while it holds one, and
        /// Logout clears it only when the service answers 0.
        /// </summary>
        public static string _sessionId = "";
        /// <summary>
        /// Set only by Login; it picks the test or production transmission type in every packet and
        /// the fixed provider in SendRegistrierungSE.
        /// </summary>
        private static bool _TestMode = false;
        private static string _benId = "";
        private static string _tId = "";
        private static string _kundenInfo = "";
        private static string _fastnr;
        /// <summary>
        /// Shared by record and packet numbers and never reset, so numbers keep rising across
        /// logins for the life of the process.
        /// </summary>
        private static int _satznr = 1;
        /// <summary>
        /// Applied only when a client below is first created, so later changes do not reach clients
        /// that already exist.
        /// </summary>
        private static WebProxy proxy = null;
        private static sessionService _sessionService;
        private static rkdbService _rkdbService;

        /// <summary>
        /// gibt an, ob Test (True) oder Produktion (False)
        /// </summary>
        public static bool TestMode
        {
            get { return _TestMode; }
        }

        /// <summary>
        /// gibt true zurück wenn die Verifikation positiv war
        /// </summary>
        public static bool LastVerificationPositive { get; private set; }

        /// <summary>
        /// gibt die letzte Verifikation zurück 
        /// </summary>
        public static string LastVerificationResult { get; private set; }

        /// <summary>
        /// Filled from the reply's first message code; SendRequest counts "0" as success, and the
        /// code is empty after any exception.
        /// </summary>
        public static string LastErrorText { get; private set; }
        public static string LastErrorCode { get; private set; }
        public static string LastErrorTrace { get; private set; }

        /// <summary>
        /// Wraps one record in a packet, sends it with the stored session data and reports success
        /// when the reply code is exactly "0". Reading NextPaketNr here advances the same counter
        /// the caller just used for satznr, so the packet number is 13 above the record number:
        /// from a fresh start a registration gets satznr 14 and paket_nr 27. An exception,
        /// including one while reading the reply, is logged and leaves LastErrorCode empty, so the
        /// result is false.
        /// </summary>
        private static bool SendRequest(object item)
        {
            rkdb rkdb = new rkdb
            {
                paket_nr = NextPaketNr,
                ts_erstellung = DateTime.Now,
                Items = new object[] { item }
            };
            // Login stores null for an empty value, so the field is sent only when one was given.
            if (!string.IsNullOrEmpty(_fastnr))
                rkdb.fastnr = _fastnr;

            rkdbRequest rkdbrequest = new rkdbRequest
            {
                tid = _tId,
                benid = _benId,
                id = _sessionId,
                art_uebermittlung = TestMode ? art_uebermittlung.test : art_uebermittlung.produktion,
                Item = rkdb
            };

            try
            {
                rkdbResponse rsp = RkdbServiceClient.rkdb(rkdbrequest);
                SetResults(rsp);
            }
            catch (Exception e)
            {
                EventLog.WriteEventLogError("", 0, 687, e.GetType().ToString() + "\n" + e.Message + "\n" + e.StackTrace);
                SetResults(e);
            }

            return LastErrorCode == "0";
        }

        public static bool SendRegistrierungSE(string zertifikatsseriennummer, string provider)
        {
            // In test mode the passed provider is replaced by a fixed value, so the argument only
            // takes effect in production.
            if (TestMode)
            {
                provider = "AT9";
            }
            try
            {
                at.gv.bmf.finanzonline.zertifikatsseriennummer zertsernr = new at.gv.bmf.finanzonline.zertifikatsseriennummer();
                zertsernr.Value = zertifikatsseriennummer;
                zertsernr.hex = true;
                // hexSpecified must be true as well, or the XML serializer leaves the hex
                // attribute out.
                zertsernr.hexSpecified = true;
                registrierung_se reg = new registrierung_se()
                {
                    Item = zertsernr,
                    vda_id = provider,
                    satznr = NextSatzNr,
                    art_se = art_se.SIGNATURKARTE
                };
                // The customer info is attached only when Login received a non-empty value.
                if (!string.IsNullOrEmpty(_kundenInfo))
                    reg.kundeninfo = _kundenInfo;

                return SendRequest(reg);
            }
            catch (Exception e)
            {
                EventLog.WriteEventLogError("", 0, 901, e);
                SetResults(e);

                return false;
            }
        }

        public static bool SendRegistrierungKasse(string kassenId, string anmerkung, string benutzerschluessel)
        {
            try
            {
                // Underscores in the register id become hyphens, e.g. "K_01" turns into "K-01"; a
                // null id throws here and is reported through the catch below.
                registrierung_kasse reg = new registrierung_kasse()
                {
                    benutzerschluessel = benutzerschluessel,
                    kassenidentifikationsnummer = kassenId.Replace('_', '-'),
                    satznr = NextSatzNr
                };
                if (!string.IsNullOrEmpty(_kundenInfo))
                    reg.kundeninfo = _kundenInfo;
                // The remark is optional and left out when empty.
                if (!string.IsNullOrEmpty(anmerkung))
                    reg.anmerkung = anmerkung;

                return SendRequest(reg);
            }
            catch (Exception e)
            {
                EventLog.WriteEventLogError("", 0, 902, e);
                SetResults(e);

                return false;
            }
        }

        /// <summary>
        /// Builds an outage starting at beginnAusfall and sends it through the shared signature
        /// unit path, which does the numbering and error handling.
        /// </summary>
        public static bool SendAusfallSE(string zertifikatsseriennr, DateTime beginnAusfall, int begruendung)
        {
            ausfall ausfall = new ausfall()
            {
                beginn_ausfall = beginnAusfall,
                begruendung = begruendung
            };
            return SendAusfall_Ausserbetriebnahme_SE(zertifikatsseriennr, ausfall);
        }

        public static bool SendAusserbetriebnahme_SE(string zertifikatsseriennr, int begruendung)
        {
            ausserbetriebnahme ausserbetriebnahme = new ausserbetriebnahme()
            {
                begruendung = begruendung
            };
            return SendAusfall_Ausserbetriebnahme_SE(zertifikatsseriennr, ausserbetriebnahme);
        }

        /// <summary>
        /// Item holds either an ausfall or an ausserbetriebnahme, so one record type carries both
        /// an outage and a decommissioning of the signature unit named by its hex serial number.
        /// </summary>
        private static bool SendAusfall_Ausserbetriebnahme_SE(string zertifikatsseriennr, object ausfall)
        {
            try
            {
                ausfall_se ausfallse = new ausfall_se
                {
                    Item = ausfall,
                    satznr = NextSatzNr,
                    zertifikatsseriennummer = new zertifikatsseriennummer()
                    {
                        Value = zertifikatsseriennr,
                        hexSpecified = true,
                        hex = true
                    }
                };
                if (!string.IsNullOrEmpty(_kundenInfo))
                    ausfallse.kundeninfo = _kundenInfo;
                return SendRequest(ausfallse);
            }
            catch (Exception e)
            {
                EventLog.WriteEventLogError("", 0, 903, e);
                SetResults(e);

                return false;
            }
        }

        /// <summary>
        /// Reports the end of a signature unit outage, numbered and sent like the other records.
        /// </summary>
        public static bool SendWiederinbetriebnahmeSE(string zertifikatsseriennr, DateTime endeAusfall)
        {
            try
            {
                wiederinbetriebnahme_se wieder = new wiederinbetriebnahme_se
                {
                    ende_ausfall = endeAusfall,
                    satznr = NextSatzNr,
                    zertifikatsseriennummer = new zertifikatsseriennummer()
                    {
                        Value = zertifikatsseriennr,
                        hexSpecified = true,
                        hex = true
                    }
                };
                if (!string.IsNullOrEmpty(_kundenInfo))
                    wieder.kundeninfo = _kundenInfo;

                return SendRequest(wieder);
            }
            catch (Exception e)
            {
                EventLog.WriteEventLogError("", 0, 904, e);
                SetResults(e);

                return false;
            }
        }

        public static bool SendAusserbetriebnahmeRegKasse(string kassenId, int begruendung)
        {
            ausserbetriebnahme ausserbetriebnahme = new ausserbetriebnahme()
            {
                begruendung = begruendung
            };
            return SendAusfall_Ausserbetriebnahme_RegKasse(kassenId, ausserbetriebnahme);
        }

        public static bool SendAusfallRegKasse(string kassenId, DateTime beginnAusfall, int begruendung)
        {
            ausfall ausfall = new ausfall()
            {
                begruendung = begruendung,
                beginn_ausfall = beginnAusfall
            };
            return SendAusfall_Ausserbetriebnahme_RegKasse(kassenId, ausfall);
        }

        /// <summary>
        /// Same as the signature unit variant, but the register is named by its id with underscores
        /// replaced by hyphens.
        /// </summary>
        private static bool SendAusfall_Ausserbetriebnahme_RegKasse(string kassenId, object ausfall)
        {
            try
            {
                ausfall_kasse ausfallkasse = new ausfall_kasse()
                {
                    Item = ausfall,
                    kassenidentifikationsnummer = kassenId.Replace('_', '-'),
                    satznr = NextSatzNr
                };
                if (!string.IsNullOrEmpty(_kundenInfo))
                    ausfallkasse.kundeninfo = _kundenInfo;
                return SendRequest(ausfallkasse);
            }
            catch (Exception e)
            {
                EventLog.WriteEventLogError("", 0, 905, e);
                SetResults(e);

                return false;
            }
        }

        public static bool SendWiederinbetriebnahmeKasse(string kassenId, DateTime endeAusfall)
        {
            try
            {
                wiederinbetriebnahme_kasse wieder = new wiederinbetriebnahme_kasse()
                {
                    ende_ausfall = endeAusfall,
                    kassenidentifikationsnummer = kassenId.Replace('_', '-'),
                    satznr = NextSatzNr
                };
                if (!string.IsNullOrEmpty(_kundenInfo))
                    wieder.kundeninfo = _kundenInfo;

                return SendRequest(wieder);
            }
            catch (Exception e)
            {
                EventLog.WriteEventLogError("", 0, 906, e);
                SetResults(e);

                return false;
            }
        }

        /// <summary>
        /// Succeeds only if the reply code is "0" and the verification from this reply passed. The
        /// &amp;&amp; short-circuits: when SendRequest fails, LastVerificationPositive may still
        /// hold the previous reply's value, but it is not read.
        /// </summary>
        public static bool SendBeleg(string qrCodeData)
        {
            try
            {
                belegpruefung belegpruefung = new belegpruefung()
                {
                    satznr = NextSatzNr,
                    beleg = qrCodeData
                };
                if (!string.IsNullOrEmpty(_kundenInfo))
                    belegpruefung.kundeninfo = _kundenInfo;

                return SendRequest(belegpruefung) && LastVerificationPositive;
            }
            catch (Exception e)
            {
                EventLog.WriteEventLogError("", 0, 907, e);
                SetResults(e);

                return false;
            }
        }

        /// <summary>
        /// Returns the session id, which stays empty on failure, while LastErrorCode and
        /// LastErrorText carry the service code and message. If a session is already open, the
        /// thrown exception is caught here, so the call returns the existing id with an empty error
        /// code instead of opening a new session.
        /// </summary>
        public static string Login(string tid, string benid, string pin, bool testMode, string kundenInfo, string fastnr)
        {
            int rc;
            string msg;

            try
            {
                if (!string.IsNullOrEmpty(_sessionId))
                {
                    throw new SystemException("Bereits angemeldet!!!");
                }
                // These settings are stored before the service call and stay in place even if the
                // login fails.
                _TestMode = testMode;
                _tId = tid;
                _fastnr = string.IsNullOrEmpty(fastnr) ? null : fastnr;
                _benId = benid;
                _kundenInfo = string.IsNullOrEmpty(kundenInfo) ? null : kundenInfo;

                // Both are process-wide ServicePointManager settings, not settings of this client;
                // the callback accepts a server certificate only when no SSL policy errors were
                // reported.
                ServicePointManager.SecurityProtocol = SecurityProtocolType.Tls12;
                ServicePointManager.ServerCertificateValidationCallback = (sender, certificate, chain, sslPolicyErrors) => sslPolicyErrors == SslPolicyErrors.None;

                _sessionId = SessionClient.login(tid, benid, pin, "HERSTELLER_ID_PLACEHOLDER", out rc, out msg);
                LastErrorCode = Convert.ToString(rc, CultureInfo.InvariantCulture);
                LastErrorText = msg;
            }
            catch (Exception e)
            {
                EventLog.WriteEventLogError("", 0, 768, e.GetType().ToString() + "\n" + e.Message + "\n" + e.StackTrace);
                LastErrorCode = "";
                LastErrorText = e.Message;
            }

            return _sessionId;
        }

        /// <summary>
        /// Must run before the first Login or send, because each client copies the proxy only when
        /// it is created. Port 0 means the server string alone is taken as the proxy address;
        /// credentials are set only when a user is given, with the domain added when it is
        /// non-empty.
        /// </summary>
        public static void CreateWebProxy(string server, int port, string user, string password, string domain)
        {
            if (port == 0)
                proxy = new WebProxy(server);
            else
                proxy = new WebProxy(server, port);
            proxy.BypassProxyOnLocal = true;

            if (!string.IsNullOrEmpty(user))
            {
                if (string.IsNullOrEmpty(domain))
                    proxy.Credentials = new NetworkCredential(user, password);
                else
                    proxy.Credentials = new NetworkCredential(user, password, domain);
            }
        }

        /// <summary>
        /// Overwrites the stored ids and session id with the given ones, so a session opened
        /// elsewhere can be closed; the values remain stored afterwards.
        /// </summary>
        public static bool Logout(string tid, string benid, string sessionId)
        {
            _tId = tid;
            _benId = benid;
            _sessionId = sessionId;

            return Logout();
        }

        /// <summary>
        /// Returns true only when the service answers 0, and then clears the session id so Login
        /// can run again. On an exception rc keeps -1 and the call returns false. LastErrorCode is
        /// left empty in every case, so the message text is the only detail the caller gets.
        /// </summary>
        public static bool Logout()
        {
            int rc = -1;

            try
            {
                string msg;
                rc = SessionClient.logout(_tId, _benId, _sessionId, out msg);
                LastErrorCode = "";
                LastErrorText = msg;

                if (rc == 0)
                {
                    _sessionId = "";
                }
            }
            catch (Exception e)
            {
                EventLog.WriteEventLogError("", 0, 769, e.GetType().ToString() + "\n" + e.Message + "\n" + e.StackTrace);
                LastErrorCode = "";
                LastErrorText = e.Message;
            }

            return rc == 0;
        }

        /// <summary>
        /// Created once and cached for all later calls; the proxy is attached only at creation.
        /// </summary>
        private static sessionService SessionClient
        {
            get
            {
                if (_sessionService == null)
                {
                    _sessionService = new sessionService();
                    if (proxy != null)
                        _sessionService.Proxy = proxy;
                }
                return _sessionService;
            }
        }

        private static rkdbService RkdbServiceClient
        {
            get
            {
                if (_rkdbService == null)
                {
                    // Applies the same process-wide TLS and certificate settings as Login, so they
                    // hold even if this client is built before any Login call.
                    ServicePointManager.SecurityProtocol = SecurityProtocolType.Tls12;
                    ServicePointManager.ServerCertificateValidationCallback = (sender, certificate, chain, sslPolicyErrors) => sslPolicyErrors == SslPolicyErrors.None;

                    _rkdbService = new rkdbService();
                    if (proxy != null)
                        _rkdbService.Proxy = proxy;
                }
                return _rkdbService;
            }
        }

        /// <summary>
        /// Adds 13 before returning, so from the initial 1 the values run 14, 27, 40; the int
        /// counter passes its maximum after about 165 million calls.
        /// </summary>
        private static string NextSatzNr
        {
            get
            {
                _satznr = _satznr + 13;
                return _satznr.ToString(CultureInfo.InvariantCulture);
            }
        }

        /// <summary>
        /// Shares the record counter, so every packet also consumes one number.
        /// </summary>
        private static string NextPaketNr => NextSatzNr;

        /// <summary>
        /// Reads only the first message of the first result; further results or messages are
        /// ignored.
        /// </summary>
        private static string GetReturnMessage(rkdbResponse res)
        {
            return res.result[0].rkdbMessage[0].msg;
        }

        /// <summary>
        /// Starts from an empty, negative state, then takes the first entry of the first result and
        /// follows the first nested entry down to the deepest level. The deepest entry replaces
        /// message and state only if its message is non-empty; otherwise the top-level values
        /// stand. Each non-null list is read at index 0 without a length check, so it is expected
        /// to hold at least one entry.
        /// </summary>
        private static void SetVerificationResult(rkdbResponse res)
        {
            LastVerificationResult = "";
            LastVerificationPositive = false;
            if (res.result[0].verificationResultList != null)
            {
                verificationResult vr = res.result[0].verificationResultList[0];
                LastVerificationResult = vr.verificationResultDetailedMessage;
                LastVerificationPositive = vr.verificationState == verificationState.PASS;
                while (vr.verificationResultList != null)
                    vr = vr.verificationResultList[0];

                if (!string.IsNullOrEmpty(vr.verificationResultDetailedMessage))
                {
                    LastVerificationResult = vr.verificationResultDetailedMessage;
                    LastVerificationPositive = vr.verificationState == verificationState.PASS;
                }
            }
        }

        private static string GetReturnCode(rkdbResponse res)
        {
            return res.result[0].rkdbMessage[0].rc;
        }

        /// <summary>
        /// Leaves the verification properties untouched; the empty code makes SendRequest return
        /// false.
        /// </summary>
        private static void SetResults(Exception e)
        {
            LastErrorCode = "";
            LastErrorText = e.GetType().ToString() + ": " + e.Message;
            LastErrorTrace = e.StackTrace;
        }

        /// <summary>
        /// The code set here is what SendRequest compares with "0".
        /// </summary>
        private static void SetResults(rkdbResponse res)
        {
            LastErrorCode = GetReturnCode(res);
            LastErrorText = GetReturnMessage(res);
            SetVerificationResult(res);
            LastErrorTrace = "";
        }


        /// <summary>
        /// Recomputes the checksum for the key and compares it ordinally and case-sensitively with
        /// the given one; a null userCheckSum yields false.
        /// </summary>
        public static bool CheckValSum(int N, string base64AESKey, string userCheckSum)
        {
            string hashedCheckSum = CalcCheckSumFromAesKey(base64AESKey, N);
            return hashedCheckSum.Equals(userCheckSum);
        }
        /// <summary>
        /// Hashes the UTF-8 bytes of the base64 text itself, not the decoded key, keeps the first N
        /// of the 32 hash bytes, encodes them as base64 and strips the padding. For N = 3 the
        /// result has 4 characters; for N = 5 base64 gives 8 characters ending in one '=', so 7
        /// remain. N below 0 or above 32 makes GetRange throw, and N = 0 gives an empty string.
        /// </summary>
        public static string CalcCheckSumFromAesKey(string base64AESKey, int N)
        {
            SHA256 hash = SHA256.Create();
            byte[] aryHashedKey = hash.ComputeHash(Encoding.UTF8.GetBytes(base64AESKey));
            byte[] aryHashedCheckSum = new List<byte>(aryHashedKey).GetRange(0, N).ToArray();
            string base64HashedCheckSum = Convert.ToBase64String(aryHashedCheckSum);
            return base64HashedCheckSum.Replace("=", "");
        }

        /// <summary>
        /// Returns the 32-byte SHA-256 hash of the UTF-8 pass phrase as base64, 44 characters
        /// including one trailing '='.
        /// </summary>
        public static string GetAesKeyFromPassPhrase(string passPhrase)
        {
            SHA256 hash = SHA256.Create();
            var aryHashedKey = hash.ComputeHash(Encoding.UTF8.GetBytes(passPhrase));
            return Convert.ToBase64String(aryHashedKey);
        }
    }
}
