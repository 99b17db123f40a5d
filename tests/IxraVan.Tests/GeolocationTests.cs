/*
 * Tests Geolocation's request body and WifiAccessPointList's similarity check. The body test
 * captures the JSON through a trace writer set in the global JsonConvert.DefaultSettings. It
 * routes the request through a proxy that can't answer, so the request completes with an invalid
 * result. Both global changes are undone in finally.
 */
using System;
using System.Diagnostics;
using System.Linq;
using System.Threading;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Newtonsoft.Json.Serialization;
using Xunit;

namespace IxraVan.Tests
{
    public class GeolocationTests
    {
        /// <summary>
        /// Every access point gets the same strength, -50, so lists differ only in their MAC
        /// addresses.
        /// </summary>
        static WifiAccessPointList List(params string[] macs)
        {
            var list = new WifiAccessPointList();
            foreach (var mac in macs)
                list.addAccessPoint(mac, -50);
            return list;
        }

        [Fact]
        public void RequestBodyCarriesTheAccessPoints()
        {
            // Geolocation builds its own HttpClient, so the body is read from the serializer's
            // trace of what it wrote. Mono's HttpClient takes its proxy from https_proxy: pointing
            // it at a closed local port keeps the request on this machine.
            var trace = new MemoryTraceWriter { LevelFilter = TraceLevel.Verbose };
            var oldProxy = Environment.GetEnvironmentVariable("https_proxy");
            JsonConvert.DefaultSettings = () => new JsonSerializerSettings { TraceWriter = trace };
            Environment.SetEnvironmentVariable("https_proxy", "http://127.0.0.1:9");
            // result is written in the callback; waiting on the ManualResetEventSlim orders that
            // write before the checks below.
            GeolocationRequestEventArgs result = null;
            try
            {
                var done = new ManualResetEventSlim();
                var geolocation = new Geolocation();
                geolocation.OnGeolocationRequestCompleted = (sender, e) => { result = e; done.Set(); };
                geolocation.getLocation(List("00:11:22:33:44:55", "66:77:88:99:aa:bb"));
                // The completion callback must fire within 60 seconds even though the request
                // fails.
                Assert.True(done.Wait(TimeSpan.FromSeconds(60)));
            }
            finally
            {
                JsonConvert.DefaultSettings = null;
                Environment.SetEnvironmentVariable("https_proxy", oldProxy);
            }

            // isValid false shows the request went no further than the dead proxy.
            Assert.False(result.isValid);
            // The trace message starts with text ahead of the JSON, so parsing begins at the first
            // brace.
            var written = trace.GetTraceMessages().First(m => m.Contains("Serialized JSON"));
            var body = JObject.Parse(written.Substring(written.IndexOf('{')));
            var points = (JArray)body["wifiAccessPoints"];
            Assert.Equal(new[] { "00:11:22:33:44:55", "66:77:88:99:aa:bb" }, points.Select(p => (string)p["macAddress"]));
            // The JSON integers are read back as long, so the expected -50 is written as a long.
            Assert.All(points, p => Assert.Equal(-50L, (long)p["signalStrength"]));
        }

        [Fact]
        public void RoughlyTheSameWhenMostAccessPointsAreShared()
        {
            var list = List("a", "b", "c", "d");

            // Sharing three of four addresses counts as roughly the same, one of four does not,
            // and a null list never does.
            Assert.True(list.isRoughlyTheSameAs(List("a", "b", "c", "x")));
            Assert.False(list.isRoughlyTheSameAs(List("a", "x", "y", "z")));
            Assert.False(list.isRoughlyTheSameAs(null));
        }
    }
}
