using System;
using System.Linq;
using System.Net;
using Xunit;

namespace AccountingCalendar.Tests
{
    /// <summary>
    /// The informer's chain as InformerWindow.ShowContent runs it, against the stand-in serving the
    /// rates, the external IP address, the city and the weather.
    /// </summary>
    [Collection(ProxyCollection)]
    public class InformerTests : StandInServerTest
    {
        /// <summary>
        /// Sends a request for an https address to the same address over http, as the stand-in
        /// answers only http.
        /// </summary>
        private class HttpsAsHttp : IWebRequestCreate
        {
            public WebRequest Create(Uri uri)
            {
                return WebRequest.CreateDefault(new UriBuilder(uri) { Scheme = "http", Port = -1 }.Uri);
            }
        }

        /// <summary>
        /// The informer's chain in an application domain of its own, where Informer has not been
        /// used yet, through the stand-in on the given port.
        /// </summary>
        public class FreshInformer : MarshalByRefObject
        {
            public string[] CityAndWeatherDays(int port)
            {
                WebRequest.DefaultWebProxy = new WebProxy("127.0.0.1", port);
                WebRequest.RegisterPrefix("https:", new HttpsAsHttp());
                string city = Informer.GetGeoLocation(Informer.GetExternalIp());
                return new[] { city }.Concat(Informer.GetWeather(city).Select(w => w.time.ToString("yyyy-MM-dd"))).ToArray();
            }
        }

        private static string Rate(string code, string rate)
        {
            return "<currency><r030>" + code + "</r030><rate>" + rate + "</rate></currency>";
        }

        private static string Day(string day, string temperatureDay, string temperatureNight, string icon, string windSpeed, string humidity)
        {
            return "<time day=\"" + day + "\"><symbol var=\"" + icon + "\" /><windSpeed mps=\"" + windSpeed + "\" />" +
                "<temperature day=\"" + temperatureDay + "\" night=\"" + temperatureNight + "\" /><humidity value=\"" + humidity + "\" /></time>";
        }

        [Fact]
        public void TheInformerReadsTheRatesTheCityAndTheWeather()
        {
            // Informer's static constructor downloads the rates on its first use, so everything is
            // in place before that.
            WriteFile("exchange", "<exchange>" + Rate("978", "48.8791") + Rate("840", "41.2345") + Rate("985", "10.1111") + Rate("643", "0.4567") + "</exchange>");
            WriteFile("index.html", "203.0.113.7");
            WriteFile("203.0.113.7", "<Response><IP>203.0.113.7</IP><City>Kyiv</City></Response>");
            WriteFile("daily", "<weatherdata><forecast>" +
                Day("2025-01-15", "-1.5", "-6.25", "10d", "3.5", "81") +
                Day("2025-01-16", "2", "-3", "04n", "7.25", "64") +
                "</forecast></weatherdata>");
            StartServer();
            WebRequest.RegisterPrefix("https:", new HttpsAsHttp());

            string city = Informer.GetGeoLocation(Informer.GetExternalIp());
            var weather = Informer.GetWeather(city);

            Assert.Equal("Kyiv", city);
            Assert.Equal(new[] { new DateTime(2025, 1, 15), new DateTime(2025, 1, 16) }, weather.Select(w => w.time));
            Assert.Equal(new[] { -1.5, 2 }, weather.Select(w => w.temperature_day));
            Assert.Equal(new[] { -6.25, -3 }, weather.Select(w => w.temperature_night));
            Assert.Equal(new[] { "http://openweathermap.org/img/w/10d.png", "http://openweathermap.org/img/w/04n.png" }, weather.Select(w => w.icon));
            Assert.Equal(new[] { 3.5, 7.25 }, weather.Select(w => w.windSpeed));
            Assert.Equal(new[] { 81, 64 }, weather.Select(w => w.humidity));
            Assert.Equal(41.23, Informer.Dollar);
            Assert.Equal(48.88, Informer.Euro);
            Assert.Equal(0.46, Informer.Ruble);
        }

        [Fact]
        public void TheInformerStillReadsTheCityAndTheWeatherWhenTheRatesCannotBeRead()
        {
            // No exchange file: the stand-in answers the rates with 404.
            WriteFile("index.html", "203.0.113.7");
            WriteFile("203.0.113.7", "<Response><City>Kyiv</City></Response>");
            WriteFile("daily", "<weatherdata><forecast>" + Day("2025-01-15", "-1.5", "-6.25", "10d", "3.5", "81") + "</forecast></weatherdata>");
            StartServer();
            AppDomain domain = AppDomain.CreateDomain("informer", null, AppDomain.CurrentDomain.SetupInformation);
            try
            {
                var informer = (FreshInformer)domain.CreateInstanceAndUnwrap(typeof(FreshInformer).Assembly.FullName, typeof(FreshInformer).FullName);

                Assert.Equal(new[] { "Kyiv", "2025-01-15" }, informer.CityAndWeatherDays(((WebProxy)WebRequest.DefaultWebProxy).Address.Port));
            }
            finally
            {
                AppDomain.Unload(domain);
            }
        }
    }
}
