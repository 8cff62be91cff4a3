using System;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using MercuryAudio;
using Xunit;
using ZalsaNex;
using Audio = MercuryAudio.MercuryAudio;

namespace ClearSteth.Tests
{
    public class MercuryAudioStreamTests
    {
        // Sending scope audio: the USB scope stand-in's buffers become encrypted, numbered messages that
        // go out on the audio socket in chunks behind the 12-byte header the receiving app reassembles.
        [Fact]
        public void CapturedBuffersReachTheFarSideAsEncryptedNumberedChunks()
        {
            var far = new UdpClient(new IPEndPoint(IPAddress.Loopback, 0)) { Client = { ReceiveTimeout = 5000 } };
            var link = new UdpUtils(s => { }, "127.0.0.1", s => { }, "", 0, "", 0, false);
            Assert.True(link.InitUDPSocket("127.0.0.1", 0));
            link._DestinationEndPoint = (IPEndPoint)far.Client.LocalEndPoint;
            Audio._socketUtils = link;
            var audio = new Audio();
            try
            {
                audio.SetUpEncryption();
                audio.SetSendAudioDelegate(msg => audio.AudioSendQueue.Enqueue(msg));
                Assert.True(audio.StartAudioIn("PCP-1", ""));
                for (int i = 0; i < 50 && audio.OutgoingAudioQueue.Count == 0; i++) Thread.Sleep(100);
                audio.SendAudio();

                IPEndPoint from = null;
                byte[] chunk = far.Receive(ref from);
                Assert.Equal(new byte[] { 0x7F, 0xAC }, new[] { chunk[0], chunk[1] });
                int chunks = BitConverter.ToUInt16(chunk, 4), length = BitConverter.ToUInt16(chunk, 6);
                byte[] whole = new byte[length];
                for (int i = 0; ; )
                {
                    Buffer.BlockCopy(chunk, 12, whole, BitConverter.ToUInt16(chunk, 2) * Audio.MaxBufferSize, chunk.Length - 12);
                    if (++i == chunks) break;
                    chunk = far.Receive(ref from);
                }
                var msg = new BinaryMsg();
                Assert.True(msg.InitIncomingMsg(whole));
                Assert.Equal(CapSureRemoteCmd.MercuryAudioMsg, msg.CommandId);
                Assert.Equal(0, msg._sequenceNumber);
                byte[] data = new byte[msg._dataLength];
                Buffer.BlockCopy(whole, BinaryMsg.HEADER_SIZE, data, 0, data.Length);
                byte[] samples = audio.DecryptBytes(data);
                Assert.Equal(2048, samples.Length);
                Assert.Contains(samples, b => b != 0);
            }
            finally
            {
                audio.StopAudioIn();
                audio.TerminateAudioInQueueThread();
                link.CloseSocket();
                Audio._socketUtils = null;
                far.Close();
            }
        }
    }
}
