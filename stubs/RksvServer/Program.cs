// Stand-in for the outside services of the receipt signature (014): the signature card in a
// network card reader, a network HSM (TCP and HTTP), A-Trust Online and FinanzOnline's session
// and rkdb SOAP services. Listens on 127.0.0.1 only; prints its ports, runs until killed or
// until --dauer seconds have passed.
//   mono RksvServer.exe [--http P] [--tcp P] [--karte P] [--finanzonline TID:BENID:PIN]
//                       [--atrust BENUTZER:PASSWORT] [--dauer SEKUNDEN]
using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Sockets;
using System.Threading;

namespace RksvServer
{
    public static class Program
    {
        public static int Main(string[] args)
        {
            var opt = new Dictionary<string, string>();
            for (int i = 0; i + 1 < args.Length; i += 2)
                opt[args[i].TrimStart('-')] = args[i + 1];
            string Opt(string name, string standard) => opt.TryGetValue(name, out var v) ? v : standard;

            var geraete = new Geraete(Opt("atrust", "u123456789:geheim"));
            var fon = new FinanzOnline(Opt("finanzonline", "TID00001:BENUTZER1:PIN00001"), geraete);
            int http = Port(Opt("http", "0")), tcp = Port(Opt("tcp", "0")), karte = Port(Opt("karte", "0"));

            var listener = new HttpListener();
            listener.Prefixes.Add("http://127.0.0.1:" + http + "/");
            listener.Start();
            new Thread(() => Http(listener, geraete, fon)) { IsBackground = true }.Start();
            Tcp(tcp, geraete.HsmVerbindung);
            Tcp(karte, geraete.KartenleserVerbindung);

            Console.WriteLine("RksvServer http=" + http + " tcp=" + tcp + " karte=" + karte);
            Console.Out.Flush();
            int dauer = int.Parse(Opt("dauer", "0"));
            Thread.Sleep(dauer > 0 ? dauer * 1000 : Timeout.Infinite);
            return 0;
        }

        static int Port(string port)
        {
            if (port != "0") return int.Parse(port);
            var l = new TcpListener(IPAddress.Loopback, 0);
            l.Start();
            int p = ((IPEndPoint)l.LocalEndpoint).Port;
            l.Stop();
            return p;
        }

        static void Tcp(int port, Action<TcpClient> verbindung)
        {
            var l = new TcpListener(IPAddress.Loopback, port);
            l.Start();
            new Thread(() =>
            {
                while (true)
                {
                    var client = l.AcceptTcpClient();
                    new Thread(() => { using (client) try { verbindung(client); } catch (Exception) { } }) { IsBackground = true }.Start();
                }
            }) { IsBackground = true }.Start();
        }

        static void Http(HttpListener listener, Geraete geraete, FinanzOnline fon)
        {
            while (true)
            {
                var ctx = listener.GetContext();
                new Thread(() =>
                {
                    try
                    {
                        if (!fon.Bearbeite(ctx))
                            geraete.Bearbeite(ctx);
                    }
                    catch (Exception e)
                    {
                        try { ctx.Response.StatusCode = 500; Console.Error.WriteLine(e); } catch (Exception) { }
                    }
                    finally { try { ctx.Response.Close(); } catch (Exception) { } }
                }) { IsBackground = true }.Start();
            }
        }
    }
}
