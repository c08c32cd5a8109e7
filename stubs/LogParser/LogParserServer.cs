// Stand-in for the log parser web service, which can't be had here. It listens on 127.0.0.1 only and
// answers whatever host a request names, so a web proxy setting can point the report's requests at it.
// It serves https only: a proxy's CONNECT tunnel, in which it shows logs-parser.example.pfx, its own
// self-signed test certificate for logs-parser.example; a plain http request gets 400.
// GET /getaa.php?KEY=logs/<id> answers <id>.pdf from its folder, 404 when there is none,
// 401 when the request has no APPKEY header.
using System;
using System.IO;
using System.Net;
using System.Net.Security;
using System.Net.Sockets;
using System.Security.Cryptography.X509Certificates;
using System.Text;
using System.Threading;

namespace LogParser
{
    public sealed class LogParserServer : IDisposable
    {
        private const string KeyPrefix = "?KEY=logs/";

        private readonly TcpListener _listener;
        private readonly string _folder;

        public LogParserServer(int port, string folder)
        {
            _folder = folder;
            _listener = new TcpListener(IPAddress.Loopback, port);
            _listener.Start();
            new Thread(AcceptClients) { IsBackground = true }.Start();
        }

        public int Port => ((IPEndPoint)_listener.LocalEndpoint).Port;

        public X509Certificate2 Certificate { get; } =
            new X509Certificate2(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "logs-parser.example.pfx"));

        // LogParser.exe <port> <folder>
        public static void Main(string[] args)
        {
            using (var server = new LogParserServer(int.Parse(args[0]), args[1]))
            {
                Console.WriteLine("Log parser stand-in on 127.0.0.1:" + server.Port + ", serving " + args[1]);
                Thread.Sleep(Timeout.Infinite);
            }
        }

        public void Dispose()
        {
            _listener.Stop();
        }

        private void AcceptClients()
        {
            try
            {
                while (true)
                {
                    var client = _listener.AcceptTcpClient();
                    ThreadPool.QueueUserWorkItem(state => Answer(client));
                }
            }
            catch (Exception)
            {
                // the listener was stopped
            }
        }

        private void Answer(TcpClient client)
        {
            using (client)
            {
                try
                {
                    Stream stream = client.GetStream();
                    var requestLine = ReadRequest(stream, out var hasAppKey);
                    if (requestLine[0] != "CONNECT")
                    {
                        Respond(stream, "400 Bad Request", "text/plain", Encoding.ASCII.GetBytes("https only"));
                        return;
                    }

                    var head = Encoding.ASCII.GetBytes("HTTP/1.1 200 Connection established\r\n\r\n");
                    stream.Write(head, 0, head.Length);
                    var tls = new SslStream(stream);
                    tls.AuthenticateAsServer(Certificate);
                    stream = tls;
                    requestLine = ReadRequest(stream, out hasAppKey);

                    var uri = new Uri(new Uri("http://localhost/"), requestLine[1]);
                    var filePath = uri.Query.StartsWith(KeyPrefix, StringComparison.Ordinal)
                        ? Path.Combine(_folder, Path.GetFileName(Uri.UnescapeDataString(uri.Query.Substring(KeyPrefix.Length))) + ".pdf")
                        : null;

                    if (!hasAppKey)
                    {
                        Respond(stream, "401 Unauthorized", "text/plain", Encoding.ASCII.GetBytes("APPKEY header missing"));
                    }
                    else if (requestLine[0] != "GET" || uri.AbsolutePath != "/getaa.php" || !File.Exists(filePath))
                    {
                        Respond(stream, "404 Not Found", "text/plain", Encoding.ASCII.GetBytes("No such log"));
                    }
                    else
                    {
                        Respond(stream, "200 OK", "application/pdf", File.ReadAllBytes(filePath));
                    }
                }
                catch (Exception)
                {
                    // a broken request or a client gone away ends this connection only
                }
            }
        }

        private static string[] ReadRequest(Stream stream, out bool hasAppKey)
        {
            var reader = new StreamReader(stream, Encoding.ASCII);
            var requestLine = reader.ReadLine().Split(' ');
            hasAppKey = false;
            string header;
            while (!string.IsNullOrEmpty(header = reader.ReadLine()))
            {
                hasAppKey |= header.StartsWith("APPKEY:", StringComparison.OrdinalIgnoreCase);
            }

            return requestLine;
        }

        private static void Respond(Stream stream, string status, string contentType, byte[] body)
        {
            var head = Encoding.ASCII.GetBytes("HTTP/1.1 " + status + "\r\nContent-Type: " + contentType +
                "\r\nContent-Length: " + body.Length + "\r\nConnection: close\r\n\r\n");
            stream.Write(head, 0, head.Length);
            stream.Write(body, 0, body.Length);
        }
    }
}
