/*
 * Sends a LicenseRequest to the licence server as a form POST and turns the reply into a
 * ProductLicense through ProductLicense.Parse. The server address is read from the environment on
 * each call. The failures caught here give a new ProductLicense, which is invalid with
 * ReactivateDaysLeft -1, so callers get an answer instead of an exception.
 */
using System;
using System.IO;
using System.Net;
using System.Text;

namespace Briradex.Tools.Licensing
{
    /// <summary>
    /// Asks the licence server for the licence of a request. The server's address (an http URL)
    /// is the setting BRIRADEX_LICENSE_SERVER (environment variable). Without it, with an address
    /// that is no http URL, or when the server cannot be reached or answers with an error, the
    /// licence is invalid.
    /// </summary>
    public class ProductLicenseManager : IDisposable
    {
        public const string ServerSetting = "BRIRADEX_LICENSE_SERVER";

        private const int TimeoutMilliseconds = 5000;

        private bool _Disposed;

        public ProductLicense GetLicense(LicenseRequest request)
        {
            // Dispose only sets this flag, so any call after it throws, though nothing is held to
            // release.
            if (_Disposed) throw new ObjectDisposedException(GetType().Name);
            if (request == null) throw new ArgumentNullException("request");

            // Read on every call, so a changed setting counts from the next request.
            string server = Environment.GetEnvironmentVariable(ServerSetting);
            if (String.IsNullOrEmpty(server)) return new ProductLicense();

            try
            {
                // Each field is percent-escaped and a null one is sent empty; a StoreCode of "A&B"
                // goes as "A%26B", so it cannot split the body into another field.
                byte[] body = Encoding.UTF8.GetBytes(
                    "CompanyName=" + Uri.EscapeDataString(request.CompanyName ?? "") +
                    "&LicenseNumber=" + Uri.EscapeDataString(request.LicenseNumber ?? "") +
                    "&StoreCode=" + Uri.EscapeDataString(request.StoreCode ?? "") +
                    "&DatabaseCode=" + Uri.EscapeDataString(request.DatabaseCode ?? "") +
                    "&ProductName=" + Uri.EscapeDataString(request.ProductName ?? "") +
                    "&TypeName=" + Uri.EscapeDataString(request.TypeName ?? "") +
                    "&ProductVersion=" + Uri.EscapeDataString(request.ProductVersion != null ? request.ProductVersion.ToString() : ""));

                HttpWebRequest web = WebRequest.Create(server) as HttpWebRequest;
                // An address with a scheme such as file: makes another kind of WebRequest, which
                // gives null here.
                if (web == null) return new ProductLicense();
                web.Method = "POST";
                web.ContentType = "application/x-www-form-urlencoded";
                // Timeout bounds GetRequestStream and GetResponse; ReadWriteTimeout bounds writing
                // the body and reading the answer.
                web.Timeout = TimeoutMilliseconds;
                web.ReadWriteTimeout = TimeoutMilliseconds;
                // With no proxy, the request goes straight to the server.
                web.Proxy = null;
                using (Stream stream = web.GetRequestStream())
                    stream.Write(body, 0, body.Length);

                // An error status from the server throws a WebException here, which is caught
                // below.
                using (HttpWebResponse response = (HttpWebResponse)web.GetResponse())
                using (StreamReader reader = new StreamReader(response.GetResponseStream(), Encoding.UTF8))
                    return ProductLicense.Parse(reader.ReadToEnd());
            }
            catch (WebException)
            {
                return new ProductLicense();
            }
            catch (UriFormatException)
            {
                // An address that is no valid URI ends here.
                return new ProductLicense();
            }
            catch (NotSupportedException)
            {
                // An address whose scheme WebRequest cannot handle ends here.
                return new ProductLicense();
            }
        }

        public void Dispose()
        {
            _Disposed = true;
        }
    }
}
