using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using AccountingCalendar.Models;
using AccountingCalendar.Server;
using Xunit;

namespace AccountingCalendar.Tests
{
    /// <summary>
    /// The holiday download through RemoteServerConnector, against the calendar-server stand-in
    /// serving files these tests write. The client keeps the server address it names; the default
    /// proxy sends its requests to the stand-in on this machine.
    /// </summary>
    public class RemoteServerConnectorTests : IDisposable
    {
        private readonly string folder = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
        private readonly IWebProxy previousProxy = WebRequest.DefaultWebProxy;
        private HttpListener server;

        public RemoteServerConnectorTests()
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

        private static int FreePort()
        {
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            int port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            return port;
        }

        private void UseProxyOnPort(int port)
        {
            WebRequest.DefaultWebProxy = new WebProxy("127.0.0.1", port);
        }

        [Fact]
        public void GetHolidaysFromServer_ReadsTheListedHolidaysFiles()
        {
            File.WriteAllText(Path.Combine(folder, "holidays_2025.xml"),
                "<holidays>" +
                "<holiday date=\"2025-01-01\"><ua>Новий рік</ua><ru>Новый год</ru></holiday>" +
                "<holiday date=\"2025-08-24\"><ua>День Незалежності</ua><ru>День Независимости</ru></holiday>" +
                "</holidays>");
            // Listed beside it, but not a holidays file: it must not be read as one.
            File.WriteAllText(Path.Combine(folder, "2025-01-15.html"), "<html><body><div id=\"ua\"></div></body></html>");
            int port = FreePort();
            server = CalendarServer.Server.Start(folder, port);
            UseProxyOnPort(port);

            var holidays = new RemoteServerConnector().GetHolidaysFromServer();

            Assert.Equal(new[] { new DateTime(2025, 1, 1), new DateTime(2025, 8, 24) }, holidays.Select(h => h.date));
            Assert.Equal(new[] { "Новий рік", "День Незалежності" }, holidays.Select(h => h.header_ua));
            Assert.Equal(new[] { "Новый год", "День Независимости" }, holidays.Select(h => h.header_ru));
        }

        /// <summary>
        /// The update at start fetches the holidays before it deletes anything, and relies on this
        /// call failing when the server can't be reached.
        /// </summary>
        [Fact]
        public void GetHolidaysFromServer_ThrowsWhenTheServerCannotBeReached()
        {
            UseProxyOnPort(FreePort());

            Assert.Throws<WebException>(() => new RemoteServerConnector().GetHolidaysFromServer());
        }
    }
}
