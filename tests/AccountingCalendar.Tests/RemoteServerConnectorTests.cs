using System;
using System.Linq;
using System.Net;
using AccountingCalendar.Models;
using AccountingCalendar.Server;
using Xunit;

namespace AccountingCalendar.Tests
{
    /// <summary>
    /// The holiday download through RemoteServerConnector, against the calendar-server stand-in
    /// serving files these tests write.
    /// </summary>
    [Collection(ProxyCollection)]
    public class RemoteServerConnectorTests : StandInServerTest
    {
        [Fact]
        public void GetHolidaysFromServer_ReadsTheListedHolidaysFiles()
        {
            WriteFile("holidays_2025.xml",
                "<holidays>" +
                "<holiday date=\"2025-01-01\"><ua>Новий рік</ua><ru>Новый год</ru></holiday>" +
                "<holiday date=\"2025-08-24\"><ua>День Незалежності</ua><ru>День Независимости</ru></holiday>" +
                "</holidays>");
            // Listed beside it, but not a holidays file: it must not be read as one.
            WriteFile("2025-01-15.html", "<html><body><div id=\"ua\"></div></body></html>");
            StartServer();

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
