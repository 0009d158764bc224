/*
 * Runs OnlineUpdate end to end against a local HTTP listener. A version file written by
 * CreateSerializeFile is served, downloaded and read back, and NeedUpdate is then checked against
 * the version it holds. An address with no listener and a truncated XML body are each expected to
 * give null from DeSerializeFile.
 */
using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading.Tasks;
using Gesture2Launch;
using Xunit;

namespace Gesture2Launch.Tests
{
    public class OnlineUpdateTests
    {
        [Fact]
        public void ServedVersionFileIsReadBackAndComparedWithTheRunningVersion()
        {
            string file = Path.GetTempFileName();
            // The file is written to disk first, so the server sends exactly the bytes that
            // CreateSerializeFile produces.
            OnlineUpdate.CreateSerializeFile(file, new InfoData(new Version(2, 1), "Faster recognition", "http://127.0.0.1/setup.exe"));

            InfoData data;
            using (VersionServer server = new VersionServer(File.ReadAllBytes(file)))
            {
                // The download runs inside the using block, while the listener is still open;
                // disposing the server first would close it before the request.
                data = OnlineUpdate.DeSerializeFile(OnlineUpdate.downloadVersionInfo(server.Url));
            }
            File.Delete(file);

            Assert.Equal("2.1", data.VersionInfo);
            Assert.Equal("Faster recognition", data.Description);
            Assert.Equal("http://127.0.0.1/setup.exe", data.DownloadLink);
            Version serverVersion = new Version(data.VersionInfo);
            // A running version of 2.0.9 is lower than the served 2.1, so an update is expected;
            // an equal or higher running version must not trigger one.
            Assert.True(OnlineUpdate.NeedUpdate(new Version(2, 0, 9), serverVersion));
            Assert.False(OnlineUpdate.NeedUpdate(new Version(2, 1), serverVersion));
            Assert.False(OnlineUpdate.NeedUpdate(new Version(3, 0), serverVersion));
        }

        [Fact]
        public void NothingListeningGivesNull()
        {
            // FreePort gives a port that has no listener now, so the request fails.
            string url = "http://127.0.0.1:" + FreePort() + "/versionInfo_basic.xml";
            Assert.Null(OnlineUpdate.DeSerializeFile(OnlineUpdate.downloadVersionInfo(url)));
        }

        [Fact]
        public void MalformedVersionFileGivesNull()
        {
            // The body stops inside a closing tag, so the download succeeds but the XML cannot be
            // parsed.
            using (VersionServer server = new VersionServer(Encoding.UTF8.GetBytes("<InfoData><VersionInfo>2.1</Vers")))
            {
                Assert.Null(OnlineUpdate.DeSerializeFile(OnlineUpdate.downloadVersionInfo(server.Url)));
            }
        }

        private static int FreePort()
        {
            // Port 0 lets the system pick an unused loopback port, and the probe is stopped at
            // once so that the port can be used again.
            TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            int port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            return port;
        }

        /// <summary>
        /// Answers one request on 127.0.0.1 with the given body.
        /// </summary>
        private sealed class VersionServer : IDisposable
        {
            private readonly HttpListener listener = new HttpListener();
            public readonly string Url;

            public VersionServer(byte[] body)
            {
                // HttpListener prefixes must end with a slash; the file name is added under it.
                string prefix = "http://127.0.0.1:" + FreePort() + "/";
                Url = prefix + "versionInfo_basic.xml";
                listener.Prefixes.Add(prefix);
                listener.Start();
                Task.Run(() =>
                {
                    // GetContext blocks the task until a request arrives, so this server answers
                    // just one request.
                    HttpListenerContext context = listener.GetContext();
                    // Setting the length before writing sends the body with a fixed size instead
                    // of in chunks.
                    context.Response.ContentLength64 = body.Length;
                    context.Response.OutputStream.Write(body, 0, body.Length);
                    context.Response.Close();
                });
            }

            public void Dispose()
            {
                listener.Close();
            }
        }
    }
}
