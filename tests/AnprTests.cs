/*
 * Tests for the ANPR HTTP server and the image store, each run against real loopback sockets or a
 * throwaway directory. Camera tests go through Send, which starts a server for one camera format
 * on a free port and posts one request. It then returns both the HTTP reply and the record that
 * the server published. Image store tests write into a unique temp folder and delete it in finally
 * blocks. The cleanup test uses reflection to set a private field so that cleanup is due at once.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using ANPRServer;
using ANPRServer.DOAs;
using ImageStore;
using ImageStore.DAO;
using Xunit;

namespace Parking.Tests
{
    public class AnprTests
    {
        /// <summary>
        /// Fixed picture payload used as image content; tests compare it byte for byte after it
        /// passes through the server or the store.
        /// </summary>
        static readonly byte[] Jpeg = { 0xFF, 0xD8, 0xFF, 0xE0, 0x0D, 0x0A, 0x2D, 0x2D, 0x00, 0x80, 0xFF, 0xD9 };

        /// <summary>
        /// Binding port 0 makes the OS choose an unused port; the listener is stopped so the server
        /// under test can bind that same port.
        /// </summary>
        static int FreePort()
        {
            var l = new TcpListener(IPAddress.Loopback, 0);
            l.Start();
            int port = ((IPEndPoint)l.LocalEndpoint).Port;
            l.Stop();
            return port;
        }

        // Starts a server of one camera make on a loopback port, sends one request, and returns the reply and
        // the ANPRData handed to OnNewANPRData (null when none; the worker publishes before it closes the reply).
        static ANPRData Send(ServerTypeEnum type, string path, HttpContent content, out HttpResponseMessage reply,
            string user = null, string password = null, AuthenticationHeaderValue auth = null)
        {
            // Each call gets its own port and server instance, so no state carries over between
            // requests.
            int port = FreePort();
            var server = new ANPRHttpServer(type, port, true);
            ANPRData got = null;
            var published = new ManualResetEventSlim();
            // The handler runs on the server's worker, so the event lets the test thread wait for
            // it.
            server.OnNewANPRData += d => { got = d; published.Set(); };
            if (user != null) server.SetAuthentication(user, password);
            server.Start();
            try
            {
                using (var client = new HttpClient { Timeout = TimeSpan.FromSeconds(10) })
                {
                    var request = new HttpRequestMessage(HttpMethod.Post, "http://127.0.0.1:" + port + path) { Content = content };
                    request.Headers.Authorization = auth;
                    reply = client.SendAsync(request).Result;
                    // Buffering the whole body here lets the reply still be read after the client
                    // is disposed and the server is stopped.
                    reply.Content.LoadIntoBufferAsync().Wait();
                }
                // If nothing is published within one second, got stays null; negative tests rely
                // on this to detect that no record was published.
                published.Wait(TimeSpan.FromSeconds(1));
                return got;
            }
            finally
            {
                // Stopping in finally frees the port even when the request or an assertion throws.
                server.Stop();
            }
        }

        [Fact]
        public void DahuaJsonReadIsPublishedAndAnsweredAsJson()
        {
            string json = "{\"Picture\":{\"SnapInfo\":{\"DeviceID\":\"gate-in\",\"AccurateTime\":\"2026-03-01 08:15:30.250\",\"Direction\":\"Approach\"},"
                + "\"Plate\":{\"PlateNumber\":\"AB123C\",\"Confidence\":87,\"BoundingBox\":[100,50,300,110]},"
                + "\"CutoutPic\":{\"Content\":\"" + Convert.ToBase64String(Jpeg).Replace("/", "\\\\/") + "\"}}}";
            // The JSON format is posted to its notification path, while the multipart format below
            // is posted to "/".
            var data = Send(ServerTypeEnum.DAHUA, "/NotificationInfo/TollgateInfo",
                new StringContent(json, Encoding.UTF8, "application/json"), out var reply);

            Assert.NotNull(data);
            Assert.Equal("AB123C", data.LicensePlate);
            Assert.Equal("gate-in", data.DeviceName);
            Assert.Equal(87, data.LicensePlateConfidence);
            Assert.Equal(new DateTime(2026, 3, 1, 8, 15, 30, 250), data.Time);
            Assert.Equal(Jpeg, data.CutoutImage.ImageData);
            // Width comes from the bounding box [100,50,300,110]: right 300 minus left 100 gives
            // 200.
            Assert.Equal(200, (int)data.CutoutImage.ImageSize.Value.Width);
            Assert.Equal("application/json", reply.Content.Headers.ContentType.MediaType);
            // The reply is a JSON acknowledgement that echoes the DeviceID from the request.
            Assert.Equal("{\"Result\":true,\"DeviceID\":\"gate-in\"}", reply.Content.ReadAsStringAsync().Result);
        }

        /// <summary>
        /// Builds a multipart body with a fixed boundary, an XML part and a JPEG part;
        /// eventDescription and country are parameters so tests can vary the event kind and the
        /// country code.
        /// </summary>
        static MultipartFormDataContent Hikvision2Body(string eventDescription, string country = "SVK")
        {
            string xml = "<?xml version=\"1.0\" encoding=\"UTF-8\"?><EventNotificationAlert xmlns=\"http://www.hikvision.com/ver20/XMLSchema\">"
                + "<channelName>gate-out</channelName><dateTime>2026-03-01T08:15:30+00:00</dateTime><eventDescription>" + eventDescription + "</eventDescription>"
                + "<ANPR><country>" + country + "</country><licensePlate>XY987Z</licensePlate><confidenceLevel>91</confidenceLevel></ANPR></EventNotificationAlert>";
            var body = new MultipartFormDataContent("hik-boundary");
            body.Add(new StringContent(xml, Encoding.UTF8, "application/xml"), "anpr.xml", "anpr.xml");
            var picture = new ByteArrayContent(Jpeg);
            picture.Headers.ContentType = new MediaTypeHeaderValue("image/jpeg");
            body.Add(picture, "licensePlatePicture.jpg", "licensePlatePicture.jpg");
            return body;
        }

        [Fact]
        public void Hikvision2MultipartReadIsPublished()
        {
            // The XML country SVK is expected back as SK, a three-letter to two-letter ISO 3166
            // mapping.
            var data = Send(ServerTypeEnum.HIKVISION2, "/", Hikvision2Body("ANPR"), out var reply);

            Assert.Equal(HttpStatusCode.OK, reply.StatusCode);
            Assert.NotNull(data);
            Assert.Equal("XY987Z", data.LicensePlate);
            Assert.Equal("gate-out", data.DeviceName);
            Assert.Equal(91, data.LicensePlateConfidence);
            Assert.Equal("SK", data.Country);
            Assert.Equal(Jpeg, data.CutoutImage.ImageData);
            // A second request checks another mapping: SVN becomes SI.
            Assert.Equal("SI", Send(ServerTypeEnum.HIKVISION2, "/", Hikvision2Body("ANPR", "SVN"), out reply).Country);

            // An event that is no ANPR event publishes nothing
            Assert.Null(Send(ServerTypeEnum.HIKVISION2, "/", Hikvision2Body("vehicleDetection"), out reply));
        }

        [Fact]
        public void BasicAuthenticationGuardsTheCameraPort()
        {
            // Credentials are set but no Authorization header is sent, so the reply is 401 and no
            // record is published.
            var denied = Send(ServerTypeEnum.HIKVISION2, "/", Hikvision2Body("ANPR"), out var reply, "camera", "pa:ss");
            Assert.Null(denied);
            Assert.Equal(HttpStatusCode.Unauthorized, reply.StatusCode);

            // The password itself holds a colon; Basic credentials split at the first colon, so
            // "camera:pa:ss" yields user "camera" and password "pa:ss".
            var auth = new AuthenticationHeaderValue("Basic", Convert.ToBase64String(Encoding.UTF8.GetBytes("camera:pa:ss")));
            var data = Send(ServerTypeEnum.HIKVISION2, "/", Hikvision2Body("ANPR"), out reply, "camera", "pa:ss", auth);
            Assert.Equal("XY987Z", data?.LicensePlate);
        }

        /// <summary>
        /// A GUID in the folder name keeps parallel or repeated runs from sharing files.
        /// </summary>
        static string TempRoot() => Path.Combine(Path.GetTempPath(), "anpr-" + Guid.NewGuid().ToString("N"));

        [Fact]
        public void ImageStoreStoresAndFindsImages()
        {
            string root = TempRoot();
            try
            {
                // 720 is the third argument here; the cleanup test passes 24 for its retention
                // case.
                var store = new ImageStoreHandler(root, 200, 720);
                DateTime time = new DateTime(2026, 3, 1, 8, 15, 30, 250, DateTimeKind.Utc);
                // Images differ by type, identifier and time, so each search filter below has
                // something to exclude.
                Assert.NotNull(store.StoreImage(ImgTypeEnum.OVERVIEW, "gate in", "AB123C", time, Jpeg));
                store.StoreImage(ImgTypeEnum.OVERVIEW, "gate in", "XY987Z", time.AddMinutes(1), new byte[] { 1 });
                store.StoreImage(ImgTypeEnum.CUTOUT, "gate in", "AB123C", time, new byte[] { 2 });

                var found = new List<ImageData>();
                // "AB*" excludes XY987Z, and the "overview" type excludes the cutout of AB123C, so
                // exactly one image is found.
                Assert.False(store.GetImages(found, "overview", new List<string> { "gate in" }, "AB*", time.AddHours(-1), time.AddHours(1), false));
                var image = Assert.Single(found);
                Assert.Equal("AB123C", image.Identifier);
                // The time was stored as UTC; comparing after ToUniversalTime does not depend on
                // the kind of the returned value.
                Assert.Equal(time, image.Time.ToUniversalTime());
                Assert.Equal(Jpeg, image.Image);

                // The search window is half-open: an image at exactly the end time is left out
                found.Clear();
                // A null identifier pattern matches every plate, so only the end time can remove
                // XY987Z.
                store.GetImages(found, "overview", "gate in", null, time.AddHours(-1), time.AddMinutes(1), false);
                Assert.Equal(new[] { "AB123C" }, found.Select(i => i.Identifier));
            }
            finally
            {
                Directory.Delete(root, true);
            }
        }

        [Fact]
        public void ImageStoreCleanupRemovesImagesPastRetention()
        {
            string root = TempRoot();
            try
            {
                var store = new ImageStoreHandler(root, 200, 24);
                // One image is stamped three days back and one now, so with 24 passed to the
                // constructor only the old one is expected to go.
                string oldImage = store.StoreImage(ImgTypeEnum.CUTOUT, "gate", "OLD1", DateTime.UtcNow.AddDays(-3), Jpeg);
                string newImage = store.StoreImage(ImgTypeEnum.CUTOUT, "gate", "NEW1", DateTime.UtcNow, Jpeg);
                var removed = new ManualResetEventSlim();
                store.OnImageDirectoryRemoved += d => removed.Set();
                // The first pass is due 60 s after creation; bring it forward instead of waiting.
                typeof(ImageStoreHandler).GetField("m_nextCleanup", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).SetValue(store, 0L);
                store.Start();
                try
                {
                    // The event fires when cleanup removes a directory; ten seconds bounds the
                    // wait so a cleanup that never runs fails instead of hanging.
                    Assert.True(removed.Wait(TimeSpan.FromSeconds(10)));
                }
                finally
                {
                    // Stopping before the file checks ends the background work, so it cannot
                    // change files while they are inspected.
                    store.Stop();
                }
                Assert.False(File.Exists(oldImage));
                Assert.True(File.Exists(newImage));
            }
            finally
            {
                // Recursive delete removes the date and device folders the store created under
                // root.
                Directory.Delete(root, true);
            }
        }
    }
}
