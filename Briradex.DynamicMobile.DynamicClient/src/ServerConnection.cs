/*
 * Each public call builds a path relative to BaseUri and passes it to Request. Request sends a
 * GET, or a POST when it is given a body, and returns the response text. The callers then read
 * that text as XML, either directly or through a cached serializer. Every server or network
 * failure comes out of Request as a MobileApplicationException or a NavException. The settings are
 * read again on each request, so changes made to them apply to the next call.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Xml.Linq;
using System.Xml.Serialization;
using Briradex.DynamicMobile.ControlData;
using Briradex.DynamicMobile.ControlInfo;

namespace Briradex.DynamicMobile.DynamicClient
{
    /// <summary>
    /// Connection to the mobile web service of the Dynamics NAV server, at
    /// {protocol}://{server}:{port}/{service}/WS/ followed by
    ///   Companies                        GET   the companies (Companies/Company)
    ///   {company}/Applications           GET   the company's applications (Applications/Application)
    ///   {company}/Application?device=ID  GET   the definition of the device's application
    ///   {company}/FormData?device=ID     POST  form data, answered by the form data to show next
    ///   Config?device=ID&amp;name=NAME   GET   the device's settings (QuickConfig)
    /// Definitions and form data are XML as the application model reads and writes it. An error
    /// of the server's application is answered with HTTP 500 and a NavException element.
    /// </summary>
    public class ServerConnection
    {
        /// <summary>
        /// The serializers are built once and shared by all instances.
        /// </summary>
        private static readonly XmlSerializer ApplicationSerializer = new XmlSerializer(typeof(MobileApplicationInfo));
        private static readonly XmlSerializer FormDataSerializer = new XmlSerializer(typeof(MobileFormDataInfo));
        private static readonly XmlSerializer NavExceptionSerializer = new XmlSerializer(typeof(NavExceptionInfo));

        private readonly Settings settings;

        public ServerConnection(Settings settings)
        {
            if (settings == null)
                throw new ArgumentNullException("settings");
            this.settings = settings;
        }

        public Uri BaseUri
        {
            get
            {
                return new Uri(String.Format(CultureInfo.InvariantCulture, "{0}://{1}:{2}/{3}/WS/",
                    settings.Protocol.ToString().ToLowerInvariant(), settings.ServerIPAddress, settings.ServerPort, Uri.EscapeDataString(settings.ServiceName ?? "")));
            }
        }

        public List<string> GetCompanies()
        {
            // Only the root's direct Company children are read, each taken as its text value.
            return XElement.Parse(Request("Companies", null)).Elements("Company").Select(e => e.Value).ToList();
        }

        public List<string> GetApplications(string company)
        {
            // Escaping keeps a company name with spaces or slashes inside one path segment, e.g.
            // "CRONUS AG" becomes "CRONUS%20AG".
            return XElement.Parse(Request(Escape(company) + "/Applications", null)).Elements("Application").Select(e => e.Value).ToList();
        }

        /// <summary>
        /// Gets the definition of the application the server runs for the device in the company.
        /// </summary>
        public MobileApplicationInfo GetApplication(string company, string deviceId)
        {
            string xml = Request(Escape(company) + "/Application?device=" + Escape(deviceId), null);
            return (MobileApplicationInfo)ApplicationSerializer.Deserialize(new StringReader(xml));
        }

        /// <summary>
        /// Sends a form's data and returns the server's answer.
        /// </summary>
        public MobileFormDataInfo SendFormData(string company, string deviceId, MobileFormDataInfo form)
        {
            MemoryStream body = new MemoryStream();
            // UTF8Encoding(false) writes no byte-order mark, so the body starts with the XML
            // itself, matching the UTF-8 content type that Request sets.
            FormDataSerializer.Serialize(new StreamWriter(body, new UTF8Encoding(false)), form);
            string xml = Request(Escape(company) + "/FormData?device=" + Escape(deviceId), body.ToArray());
            return (MobileFormDataInfo)FormDataSerializer.Deserialize(new StringReader(xml));
        }

        public XElement GetConfig(string deviceId, string name)
        {
            // A name of "" is sent as an empty "name=" parameter.
            return XElement.Parse(Request("Config?device=" + Escape(deviceId) + "&name=" + Escape(name), null));
        }

        private static string Escape(string text)
        {
            return Uri.EscapeDataString(text ?? "");
        }

        private string Request(string path, byte[] body)
        {
            HttpWebRequest request = (HttpWebRequest)WebRequest.Create(new Uri(BaseUri, path));
            request.Credentials = new NetworkCredential(settings.CredentialsUserName, settings.CredentialsPassword, settings.CredentialsDomain);
            // Both timeouts are set in milliseconds, with a floor of one second: 30 gives 30000,
            // while 0 or a negative value gives 1000.
            request.Timeout = request.ReadWriteTimeout = Math.Max(1, settings.ReceiveTimeoutSeconds) * 1000;
            try
            {
                // Without a body, the request stays a GET.
                if (body != null)
                {
                    request.Method = "POST";
                    request.ContentType = "text/xml; charset=utf-8";
                    request.ContentLength = body.Length;
                    using (Stream stream = request.GetRequestStream())
                        stream.Write(body, 0, body.Length);
                }
                // The answer is always decoded as UTF-8, whatever charset the server declares.
                using (WebResponse response = request.GetResponse())
                using (StreamReader reader = new StreamReader(response.GetResponseStream(), Encoding.UTF8))
                    return reader.ReadToEnd();
            }
            catch (WebException ex)
            {
                HttpWebResponse response = ex.Response as HttpWebResponse;
                // No HTTP response means the server was never reached or did not answer; a timeout
                // gets its own message.
                if (response == null)
                {
                    if (ex.Status == WebExceptionStatus.Timeout)
                        throw new MobileApplicationException("Timeout while reading from the server. The server did not answer in time.\r\n\r\nPlease retry.", ex);
                    throw new MobileApplicationException("Could not connect to server.\r\nPlease check the network connectivity and your local settings.", ex);
                }
                using (response)
                using (StreamReader reader = new StreamReader(response.GetResponseStream(), Encoding.UTF8))
                {
                    string text = reader.ReadToEnd();
                    // Only a 500 whose text contains a NavException element becomes a
                    // NavException; any other status is reported with its code and description,
                    // e.g. "401 Unauthorized".
                    if (response.StatusCode == HttpStatusCode.InternalServerError && text.Contains("<NavException"))
                        throw new NavException((NavExceptionInfo)NavExceptionSerializer.Deserialize(new StringReader(text)));
                    throw new MobileApplicationException(String.Format(CultureInfo.CurrentCulture, "The server refused the request: {0} {1}",
                        (int)response.StatusCode, response.StatusDescription), ex);
                }
            }
        }
    }
}
