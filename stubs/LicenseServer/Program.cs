// Stand-in for the licence server that Briradex.Tools.Licensing.ProductLicenseManager asks
// (setting BRIRADEX_LICENSE_SERVER=http://127.0.0.1:PORT/). It listens on 127.0.0.1 only, reads
// each licence request and ALWAYS refuses it: no licence number, key or date makes it answer valid.
// Usage: mono LicenseServer.exe PORT [SECONDS]   (stops after SECONDS if given, else when killed)
using System;
using System.Collections.Specialized;
using System.IO;
using System.Net;
using System.Text;
using System.Threading;
using System.Web;

namespace LicenseServer
{
    public static class Program
    {
        public static int Main(string[] args)
        {
            int port;
            if (args.Length < 1 || !int.TryParse(args[0], out port))
            {
                Console.Error.WriteLine("Usage: LicenseServer PORT [SECONDS]");
                return 2;
            }
            string prefix = "http://127.0.0.1:" + port + "/";
            HttpListener listener = new HttpListener();
            listener.Prefixes.Add(prefix);
            listener.Start();
            if (args.Length > 1)
            {
                int seconds = int.Parse(args[1]);
                new Timer(_ => Environment.Exit(0), null, seconds * 1000, Timeout.Infinite);
            }
            Console.WriteLine("Licence server stand-in listening on " + prefix);
            Console.Out.Flush();

            while (true)
            {
                HttpListenerContext context = listener.GetContext();
                string body;
                using (StreamReader reader = new StreamReader(context.Request.InputStream, Encoding.UTF8))
                    body = reader.ReadToEnd();
                NameValueCollection request = HttpUtility.ParseQueryString(body);
                Console.WriteLine("Request: " + request["ProductName"] + " " + request["ProductVersion"] + ", licence " + request["LicenseNumber"] + ", " + request["CompanyName"] + ": refused");

                byte[] answer = Encoding.UTF8.GetBytes(
                    "LicenseValid=False\n" +
                    "ReactivateDaysLeft=-1\n" +
                    "Message=Keine gültige Lizenz für " + request["ProductName"] + " (Lizenznummer " + request["LicenseNumber"] + ").\n");
                context.Response.ContentType = "text/plain; charset=utf-8";
                context.Response.ContentLength64 = answer.Length;
                context.Response.OutputStream.Write(answer, 0, answer.Length);
                context.Response.Close();
            }
        }
    }
}
