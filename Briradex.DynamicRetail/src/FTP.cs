namespace Briradex.DynamicRetail {
    using System;
    using System.IO;
    using System.Net;
    using System.Text;
    using System.Runtime.InteropServices;
    
    /// <summary>
    /// ClassInterfaceType.None exposes only the IFTP interface to COM clients, and the fixed Guid
    /// is the identity under which they find this class.
    /// </summary>
    [ClassInterface(ClassInterfaceType.None)]
    [Guid("ABE236DF-2D88-4000-B0F3-E8478BCE49FF")]
    [ComVisible(true)]
    public class FTP : IFTP {
        private string _ServerName;
        /// <summary>
        /// Empty defaults mean a NetworkCredential with empty strings is sent when no credentials
        /// are set.
        /// </summary>
        private string _UserName = "";
        private string _Password = "";
        /// <summary>
        /// Assigned only in catch blocks and never cleared, so after a later success it still holds
        /// the earlier failure's message.
        /// </summary>
        private string _LastErrorText;
        private bool _EnableSSL;
        /// <summary>
        /// Filled by ListDirectory: an array of names on success, null after a failed listing, and
        /// unset before the first listing; GetFilename reads it.
        /// </summary>
        private string[] files;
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
        
        public FTP() {
        }
        
        /// <summary>
        /// Dispose(false) does nothing here, so the finalizer releases nothing.
        /// </summary>
        ~FTP() {
            this.Dispose(false);
        }
        
        public void Dispose() {
            this.Dispose(true);
        }
        
        /// <summary>
        /// With disposing true, finalization is suppressed; subclasses can override this to release
        /// their own resources.
        /// </summary>
        protected virtual void Dispose(bool disposing) {
            if (disposing) {
                System.GC.SuppressFinalize(this);
            }
        }
        
        public bool UploadFile(string localFileName, string remoteFileName) {
            FileInfo fileInf = new FileInfo(localFileName);
            string uri = ("ftp://" 
                        + (ServerName + ("/" + remoteFileName)));
            FtpWebRequest reqFtp;
            reqFtp = ((FtpWebRequest)(WebRequest.Create(new Uri(uri))));
            reqFtp.Credentials = new NetworkCredential(UserName, Password);
            // The control connection is closed after this request instead of being kept for reuse.
            reqFtp.KeepAlive = false;
            // Stored under remoteFileName (STOR); an existing file of that name is overwritten.
            reqFtp.Method = WebRequestMethods.Ftp.UploadFile;
            // Binary mode sends the bytes unchanged, with no line-ending translation.
            reqFtp.UseBinary = true;
            int buffLength = 2048;
            byte[] buff = new byte[buffLength];
            int contentLen;
            try {
                // The length comes from the local file; a missing or locked file fails here.
                reqFtp.ContentLength = fileInf.Length;
                // Must be set before GetRequestStream, which opens the connection.
                reqFtp.EnableSsl = EnableSSL;
                FileStream fs = fileInf.OpenRead();
                // Opening the request stream connects, logs in and starts the transfer.
                System.IO.Stream strm = reqFtp.GetRequestStream();
                contentLen = fs.Read(buff, 0, buffLength);
                // Copies in 2048-byte chunks until Read returns 0. For example, a 5000-byte file
                // goes as 2048, 2048 and 904 bytes.
                while ((contentLen != 0)) {
                    strm.Write(buff, 0, contentLen);
                    contentLen = fs.Read(buff, 0, buffLength);
                }
                // The transfer ends when the request stream closes, and true is returned without
                // calling GetResponse.
                strm.Close();
                fs.Close();
                return true;
            }
            catch (Exception ex) {
                this._LastErrorText = ex.Message;
                return false;
            }
        }
        
        public bool DownloadFile(string remoteFileName, string localFileName) {
            FtpWebRequest reqFTP;
            FtpWebResponse response = null;
            StreamReader reader = null;
            StreamWriter output = null;
            try {
                reqFTP = ((FtpWebRequest)(WebRequest.Create(new Uri(("ftp://" 
                                + (ServerName + ("/" + remoteFileName)))))));
                reqFTP.Method = WebRequestMethods.Ftp.DownloadFile;
                reqFTP.UseBinary = true;
                reqFTP.Credentials = new NetworkCredential(UserName, Password);
                reqFTP.EnableSsl = EnableSSL;
                // GetResponse runs the download command. An error reply throws before File.Create,
                // so no local file is made when the remote file cannot be read.
                response = ((FtpWebResponse)(reqFTP.GetResponse()));
                Stream strm = response.GetResponseStream();
                // ContentLength is read here, but the copy loop runs until the stream ends and
                // does not use it.
                long totalBytes = response.ContentLength;
                int bufferSize = 2048;
                int readCount;
                byte[] buffer = new byte[bufferSize];
                // File.Create truncates an existing local file of this name.
                FileStream fs = System.IO.File.Create(localFileName);
                readCount = strm.Read(buffer, 0, bufferSize);
                // Writes each chunk as it arrives until Read returns 0 at the end of the data
                // stream.
                while ((readCount > 0)) {
                    fs.Write(buffer, 0, readCount);
                    readCount = strm.Read(buffer, 0, bufferSize);
                }
                strm.Close();
                fs.Close();
                response.Close();
                return true;
            }
            catch (Exception ex) {
                this._LastErrorText = ex.Message;
                return false;
            }
            finally {
                if ((reader != null)) {
                    reader.Close();
                }
                if ((response != null)) {
                    response.Close();
                }
                if ((output != null)) {
                    output.Flush();
                    output.Close();
                }
            }
        }
        
        public bool RenameRemoteFile(string oldRemoteFileName, string newRemoteFileName) {
            try {
                FtpWebRequest reqFTP = ((FtpWebRequest)(WebRequest.Create(new Uri(("ftp://" 
                                + (ServerName + ("/" + oldRemoteFileName)))))));
                reqFTP.Method = WebRequestMethods.Ftp.Rename;
                // Sent as given, without the ServerName prefix, so the server resolves it.
                reqFTP.RenameTo = newRemoteFileName;
                reqFTP.UseBinary = true;
                reqFTP.EnableSsl = EnableSSL;
                reqFTP.Credentials = new NetworkCredential(UserName, Password);
                // The rename runs inside GetResponse. Its stream and response are closed only to
                // release the connection.
                FtpWebResponse response = ((FtpWebResponse)(reqFTP.GetResponse()));
                Stream strm = response.GetResponseStream();
                strm.Close();
                response.Close();
                return true;
            }
            catch (Exception ex) {
                this._LastErrorText = ex.Message;
                return false;
            }
        }
        
        /// <summary>
        /// Only WebException is caught here, so any other exception from building the URI or
        /// request reaches the caller.
        /// </summary>
        public bool MakeDirectory(string newPath) {
            FtpWebRequest reqFTP;
            try {
                reqFTP = ((FtpWebRequest)(WebRequest.Create(new Uri(("ftp://" 
                                + (ServerName + ("/" + newPath)))))));
                reqFTP.Method = WebRequestMethods.Ftp.MakeDirectory;
                reqFTP.UseBinary = true;
                reqFTP.EnableSsl = EnableSSL;
                reqFTP.Credentials = new NetworkCredential(UserName, Password);
                FtpWebResponse response = ((FtpWebResponse)(reqFTP.GetResponse()));
                Stream strm = response.GetResponseStream();
                strm.Close();
                response.Close();
            }
            catch (WebException ex) {
                FtpWebResponse response = ((FtpWebResponse)(ex.Response));
                // A refusal with this status counts as success, the same as a completed request.
                // An unreachable server gives no response.
                if ((response != null && response.StatusCode == FtpStatusCode.ActionNotTakenFileUnavailable)) {
                    return true;
                }
                this._LastErrorText = ex.Message;
                return false;
            }
            // Reached after the server accepted the request.
            return true;
        }
        
        public bool DeleteFile(string remoteFileName) {
            try {
                string uri = ("ftp://" 
                            + (ServerName + ("/" + remoteFileName)));
                FtpWebRequest reqFtp = ((FtpWebRequest)(WebRequest.Create(new Uri(uri))));
                reqFtp.Credentials = new NetworkCredential(UserName, Password);
                reqFtp.KeepAlive = false;
                reqFtp.Method = WebRequestMethods.Ftp.DeleteFile;
                reqFtp.EnableSsl = EnableSSL;
                string result = string.Empty;
                FtpWebResponse response = ((FtpWebResponse)(reqFtp.GetResponse()));
                // The size and body text are read but not used in the result. True means only that
                // the server accepted the delete.
                long size = response.ContentLength;
                Stream datastream = response.GetResponseStream();
                StreamReader sr = new StreamReader(datastream);
                result = sr.ReadToEnd();
                sr.Close();
                datastream.Close();
                response.Close();
                return true;
            }
            catch (Exception ex) {
                this._LastErrorText = ex.Message;
                return false;
            }
        }
        
        /// <summary>
        /// Returns the number of names, or -1 on failure, and replaces the cached names either way.
        /// </summary>
        public int ListDirectory(string remotePath) {
            StringBuilder result = new StringBuilder();
            try {
                FtpWebRequest ftp = ((FtpWebRequest)(WebRequest.Create(new Uri(("ftp://" 
                                + (ServerName + ("/" + remotePath)))))));
                ftp.UseBinary = true;
                ftp.Credentials = new NetworkCredential(UserName, Password);
                ftp.EnableSsl = EnableSSL;
                // ListDirectory asks for bare names, one per line, rather than a detailed listing.
                ftp.Method = WebRequestMethods.Ftp.ListDirectory;
                WebResponse response = ftp.GetResponse();
                StreamReader reader = new StreamReader(response.GetResponseStream());
                string line = reader.ReadLine();
                while ((line != null)) {
                    result.Append(line);
                    result.Append("\n");
                    line = reader.ReadLine();
                }
                // Drops the final "\n" so Split does not add an empty last entry. For example,
                // "a\nb\n" becomes "a\nb", which gives 2 names; an empty directory gives none.
                if ((result.Length > 0)) {
                    result.Remove((result.ToString().LastIndexOf('\n') 
                                    + 0), 1);
                }
                reader.Close();
                response.Close();
                // An empty listing stores a zero-length array, so the caller gets 0 rather than
                // -1.
                this.files = ((result.Length > 0) ? result.ToString().Split('\n') : new string[0]);
                return this.files.Length;
            }
            catch (Exception ex) {
                this._LastErrorText = ex.Message;
                // Clears the names from any earlier listing, so GetFilename returns "" for every
                // index until the next successful listing.
                this.files = null;
                return -1;
            }
        }
        
        /// <summary>
        /// Index is 1-based. After a listing of 2 names, 1 gives files[0] and 2 gives files[1],
        /// while 0, 3 or a call before any listing gives "".
        /// </summary>
        public string GetFilename(int index) {
            if (((this.files != null) 
                        && (index <= this.files.Length) 
                        && (index > 0))) {
                return this.files[(index - 1)];
            }
            else {
                return "";
            }
        }
    }
}
