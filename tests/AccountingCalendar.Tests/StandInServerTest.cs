using System;
using System.IO;
using System.Net;
using System.Net.Sockets;

namespace AccountingCalendar.Tests
{
    /// <summary>
    /// A folder for the calendar-server stand-in to serve, and the stand-in itself on a free port of
    /// this machine. The program keeps the addresses it names; the default proxy sends its requests
    /// to the stand-in. That proxy is process-wide, so the classes that set it share one collection
    /// and never run side by side.
    /// </summary>
    public abstract class StandInServerTest : IDisposable
    {
        public const string ProxyCollection = "WebRequest.DefaultWebProxy";

        protected readonly string folder = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
        private readonly IWebProxy previousProxy = WebRequest.DefaultWebProxy;
        private HttpListener server;

        protected StandInServerTest()
        {
            Directory.CreateDirectory(folder);
        }

        public void Dispose()
        {
            WebRequest.DefaultWebProxy = previousProxy;
            if (server != null)
                server.Close();
            Directory.Delete(folder, true);
        }

        protected void WriteFile(string name, string text)
        {
            File.WriteAllText(Path.Combine(folder, name), text);
        }

        protected static int FreePort()
        {
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            int port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            return port;
        }

        protected static void UseProxyOnPort(int port)
        {
            WebRequest.DefaultWebProxy = new WebProxy("127.0.0.1", port);
        }

        /// <summary>
        /// Starts the stand-in on the folder and points the default proxy at it.
        /// </summary>
        protected void StartServer()
        {
            int port = FreePort();
            server = CalendarServer.Server.Start(folder, port);
            UseProxyOnPort(port);
        }
    }
}
