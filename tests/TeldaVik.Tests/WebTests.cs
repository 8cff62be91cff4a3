using System.Collections.Concurrent;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using TeldaVik.TCP.Clients;
using TeldaVik.TCP.Servers;
using TeldaVik.Utilities;
using Xunit;

namespace TeldaVik.Tests
{
    public class WebTests
    {
        static byte[] Frame(byte first, params byte[] payload)
        {
            byte[] key = { 1, 2, 3, 4 };
            return new byte[] { first, (byte)(0x80 | payload.Length) }.Concat(key)
                .Concat(payload.Select((b, i) => (byte)(b ^ key[i % 4]))).ToArray();
        }

        static byte[] Read(Stream s, int count)
        {
            var buf = new byte[count];
            for (int n = 0; n < count; )
                n += s.Read(buf, n, count - n);
            return buf;
        }

        [Fact]
        public void WebSocketServerShakesHandsReadsFramesAndAnswersPing()
        {
            int port = TestSupport.FreePort();
            var texts = new BlockingCollection<string>();
            var binaries = new BlockingCollection<byte[]>();
            var server = new TCPServer_WebSocket("127.0.0.1", port, 10, 4096,
                (m, lc) => { texts.Add(Encoding.UTF8.GetString(m)); lc.SendMessage(m); }, (m, lc) => binaries.Add(m), null);
            server.Start();
            try
            {
                using (var tcp = new TcpClient("127.0.0.1", port))
                {
                    var s = tcp.GetStream();
                    s.ReadTimeout = 5000;
                    byte[] hello = Encoding.ASCII.GetBytes("GET /chat HTTP/1.1\r\nHost: localhost\r\nUpgrade: websocket\r\nConnection: Upgrade\r\n" +
                        "Sec-WebSocket-Key: dGhlIHNhbXBsZSBub25jZQ==\r\nSec-WebSocket-Version: 13\r\n\r\n");
                    s.Write(hello, 0, hello.Length);
                    var response = new StringBuilder();
                    while (!response.ToString().EndsWith("\r\n\r\n"))
                        response.Append((char)Read(s, 1)[0]);
                    Assert.StartsWith("HTTP/1.1 101", response.ToString());
                    Assert.Contains("Sec-WebSocket-Accept: s3pPLMBiTxaQ9kYGzzhZRbK+xOo=", response.ToString());

                    byte[] text = Frame(0x81, Encoding.UTF8.GetBytes("hello"));
                    s.Write(text, 0, text.Length);
                    Assert.True(texts.TryTake(out string got, 5000));
                    Assert.Equal("hello", got);
                    Assert.Equal(new byte[] { 0x81, 5 }.Concat(Encoding.UTF8.GetBytes("hello")), Read(s, 7));

                    // a binary message in two fragments, then a ping, in one write
                    byte[] more = Frame(0x02, 1, 2).Concat(Frame(0x80, 3)).Concat(Frame(0x89, 7, 8)).ToArray();
                    s.Write(more, 0, more.Length);
                    Assert.True(binaries.TryTake(out byte[] bin, 5000));
                    Assert.Equal(new byte[] { 1, 2, 3 }, bin);
                    Assert.Equal(new byte[] { 0x8A, 2, 7, 8 }, Read(s, 4));
                }
            }
            finally
            {
                server.Stop();
            }
        }

        [Fact]
        public void HttpClientGetsPostsAndFailsOnAnErrorStatus()
        {
            string url = "http://127.0.0.1:" + TestSupport.FreePort() + "/";
            var listener = new HttpListener();
            listener.Prefixes.Add(url);
            listener.Start();
            new Thread(() =>
            {
                try
                {
                    while (true)
                    {
                        var ctx = listener.GetContext();
                        string body = new StreamReader(ctx.Request.InputStream).ReadToEnd();
                        byte[] answer = Encoding.UTF8.GetBytes(ctx.Request.HttpMethod + ":" + body);
                        ctx.Response.StatusCode = ctx.Request.Url.AbsolutePath == "/missing" ? 404 : 200;
                        ctx.Response.ContentLength64 = answer.Length;
                        ctx.Response.OutputStream.Write(answer, 0, answer.Length);
                        ctx.Response.Close();
                    }
                }
                catch { }
            }) { IsBackground = true }.Start();
            try
            {
                var http = new HTTPClient_Vanilla(null);
                byte[] data;
                Assert.True(http.Get(url + "a", "text/plain", out data));
                Assert.Equal("GET:", Encoding.UTF8.GetString(data));
                Assert.True(http.Post(url + "a", "text/plain", Encoding.UTF8.GetBytes("x=1"), out data));
                Assert.Equal("POST:x=1", Encoding.UTF8.GetString(data));
                Assert.False(http.Get(url + "missing", "text/plain", out data));
                Assert.Null(data);
            }
            finally
            {
                listener.Stop();
            }
        }

        [Fact]
        public void HttpClientGetsABodySentWithoutContentLength()
        {
            string url = "http://127.0.0.1:" + TestSupport.FreePort() + "/";
            var listener = new HttpListener();
            listener.Prefixes.Add(url);
            listener.Start();
            new Thread(() =>
            {
                var ctx = listener.GetContext();
                ctx.Response.SendChunked = true;
                byte[] answer = Encoding.UTF8.GetBytes("chunked");
                ctx.Response.OutputStream.Write(answer, 0, answer.Length);
                ctx.Response.Close();
            }) { IsBackground = true }.Start();
            try
            {
                byte[] data;
                Assert.True(new HTTPClient_Vanilla(null).Get(url, "text/plain", out data));
                Assert.Equal("chunked", Encoding.UTF8.GetString(data));
            }
            finally
            {
                listener.Stop();
            }
        }

        [Fact]
        public void FrameWithTwoByteLengthIsReadWhenItsHeaderArrivesInPieces()
        {
            byte[] payload = Enumerable.Range(0, 200).Select(i => (byte)i).ToArray();
            byte[] frame = new byte[] { 0x82, 126, 0, 200 }.Concat(payload).ToArray();
            var builder = new WSMessageBuilder();
            builder.AppendBuffer(frame, 0, 3);
            builder.AppendBuffer(frame, 3, frame.Length - 3);
            Assert.True(builder.IsFullMessage());
            Assert.Equal(payload, builder.Message);
        }

        [Fact]
        public void FrameAnnouncingALongPayloadHoldsOnlyWhatHasArrived()
        {
            byte[] frame = { 0x82, 127, 0, 0, 0, 0, 0x7F, 0xFF, 0xFF, 0xFF, 1, 2, 3 };
            var builder = new WSMessageBuilder();
            builder.AppendBuffer(frame, 0, frame.Length);
            Assert.False(builder.IsFullMessage());
            Assert.Equal(new byte[] { 1, 2, 3 }, builder.Message);
        }

        [Fact]
        public void FrameAnnouncingMoreThanAMessageCanHoldIsRejected()
        {
            byte[] header = { 0x82, 127, 0, 0, 0, 1, 0, 0, 0, 0 };
            var builder = new WSMessageBuilder();
            Assert.Throws<System.FormatException>(() => builder.AppendBuffer(header, 0, header.Length));
        }
    }
}
