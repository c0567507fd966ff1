namespace Briradex.DynamicRetail {
    using System;
    using System.IO;
    using System.Net;
    using System.Runtime.InteropServices;
    
    /// <summary>
    /// ClassInterfaceType.None means COM clients reach this class only through the members of IHTTP.
    /// </summary>
    [ClassInterface(ClassInterfaceType.None)]
    [Guid("ABE236DF-2D88-4000-B103-E8478BCE49FF")]
    [ComVisible(true)]
    public class HTTP : IHTTP {
        private string _ServerName;
        private string _UserName = "";
        private string _Password = "";
        /// <summary>
        /// Only failures set this, and no success clears it, so it may hold the text from an
        /// earlier failed call. Check the return value first.
        /// </summary>
        private string _LastErrorText;
        private bool _EnableSSL;
        public string LastErrorText {
            get {
                return _LastErrorText;
            }
        }
        public string ServerName {
            get {
                return _ServerName;
            }
            set {
                _ServerName = value;
            }
        }
        public string UserName {
            get {
                return _UserName;
            }
            set {
                _UserName = value;
            }
        }
        public string Password {
            get {
                return _Password;
            }
            set {
                _Password = value;
            }
        }
        public bool EnableSSL {
            get {
                return _EnableSSL;
            }
            set {
                _EnableSSL = value;
            }
        }
        
        /// <summary>
        /// The address is http:// (https:// with EnableSSL) followed by ServerName, which may
        /// carry a port and a path, and the file name.
        /// </summary>
        private Uri FileUri(string remoteFileName) {
            return new Uri(((EnableSSL ? "https://" : "http://") 
                        + (ServerName + ("/" + remoteFileName))));
        }
        
        /// <summary>
        /// Sends the file with PUT. Returns true once the server has accepted every byte. Any
        /// exception is caught, stored in LastErrorText, and turned into false.
        /// </summary>
        public bool UploadFile(string localFileName, string remoteFileName) {
            FileStream fs = null;
            HttpWebResponse response = null;
            try {
                HttpWebRequest reqHttp = ((HttpWebRequest)(WebRequest.Create(FileUri(remoteFileName))));
                reqHttp.Credentials = new NetworkCredential(UserName, Password);
                reqHttp.KeepAlive = false;
                reqHttp.Method = WebRequestMethods.Http.Put;
                reqHttp.ContentType = "application/octet-stream";
                fs = System.IO.File.OpenRead(localFileName);
                reqHttp.ContentLength = fs.Length;
                System.IO.Stream strm = reqHttp.GetRequestStream();
                fs.CopyTo(strm);
                strm.Close();
                // The server's answer tells whether it stored the file; an error status throws.
                response = ((HttpWebResponse)(reqHttp.GetResponse()));
                return true;
            }
            catch (Exception ex) {
                this._LastErrorText = ex.Message;
                return false;
            }
            finally {
                if ((fs != null)) {
                    fs.Close();
                }
                if ((response != null)) {
                    response.Close();
                }
            }
        }
        
        /// <summary>
        /// Fetches the file with GET. The local file is written only when the server answers
        /// with the file, so a missing remote file leaves no empty local one.
        /// </summary>
        public bool DownloadFile(string remoteFileName, string localFileName) {
            HttpWebResponse response = null;
            try {
                HttpWebRequest reqHttp = ((HttpWebRequest)(WebRequest.Create(FileUri(remoteFileName))));
                reqHttp.Method = WebRequestMethods.Http.Get;
                reqHttp.Credentials = new NetworkCredential(UserName, Password);
                response = ((HttpWebResponse)(reqHttp.GetResponse()));
                Stream strm = response.GetResponseStream();
                FileStream fs = System.IO.File.Create(localFileName);
                strm.CopyTo(fs);
                strm.Close();
                fs.Close();
                return true;
            }
            catch (Exception ex) {
                this._LastErrorText = ex.Message;
                return false;
            }
            finally {
                if ((response != null)) {
                    response.Close();
                }
            }
        }
    }
}
