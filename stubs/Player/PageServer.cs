// Stand-in for the web as the game sees it: a page server on this machine's loopback that answers every request
// with one plain web page. The Player points the standard HTTP proxy setting (http_proxy) at it, so that the game's
// connection check (GoogleMultiplayerManager.CheckInternetConnection) never leaves the machine.
using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;

namespace Player {
    static class PageServer {
        const string Page = "<!doctype html><html itemscope=\"\" itemtype=\"http://schema.org/WebPage\" lang=\"en\"><head><title>Page</title></head><body></body></html>";
        static TcpListener listener;

        /// <summary>Starts the server once a process and sets http_proxy to it.</summary>
        public static void Start() {
            if (listener != null) return;
            listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            int port = ((IPEndPoint)listener.LocalEndpoint).Port;
            Environment.SetEnvironmentVariable("http_proxy", "http://127.0.0.1:" + port);
            Environment.SetEnvironmentVariable("HTTP_PROXY", "http://127.0.0.1:" + port);
            Thread thread = new Thread(Serve) { IsBackground = true, Name = "PageServer" };
            thread.Start();
        }

        static void Serve() {
            while (true) {
                TcpClient client = listener.AcceptTcpClient();
                ThreadPool.QueueUserWorkItem(_ => Answer(client));
            }
        }

        static void Answer(TcpClient client) {
            using (client) {
                try {
                    NetworkStream stream = client.GetStream();
                    StreamReader reader = new StreamReader(stream, Encoding.ASCII);
                    string line;
                    while (!string.IsNullOrEmpty(line = reader.ReadLine())) { }
                    byte[] body = Encoding.UTF8.GetBytes(Page);
                    byte[] head = Encoding.ASCII.GetBytes("HTTP/1.1 200 OK\r\nContent-Type: text/html; charset=utf-8\r\nContent-Length: " + body.Length + "\r\nConnection: close\r\n\r\n");
                    stream.Write(head, 0, head.Length);
                    stream.Write(body, 0, body.Length);
                }
                catch (IOException) {
                }
            }
        }
    }
}
