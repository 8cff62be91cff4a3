using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using ISteth;
using MMM.HealthCare.Scopes.Device;
using Xunit;

namespace Steth.Tests
{
    // One class: the scope SDK stand-in has a single Bluetooth manager.
    public class CylaroTests
    {
        readonly Stethoscope _scope = new Stethoscope("C3200-00-1234");

        public CylaroTests()
        {
            BluetoothManager.Instance.HasBluetoothAntenna = true;
            BluetoothManager.Instance.Paired.Clear();
            BluetoothManager.Instance.Paired.Add(new Stethoscope("C3200-00-9876"));
            BluetoothManager.Instance.Paired.Add(_scope);
        }

        [Fact]
        public void InputHandsHalfBuffersOfScopeSoundToTheCallback()
        {
            _scope.Input = new MemoryStream(Enumerable.Repeat((byte)7, 1024).ToArray());
            byte[] got = null;
            var newBuffer = new ManualResetEvent(false);
            var steth = new Cylaro3200((a, b) => { }, null, null, null, IOType.Input);
            steth.SetEventObject(newBuffer);
            try
            {
                Assert.True(steth.Start("1234", (buf, len) => got = (byte[])buf.Clone(), IOType.Input, false));
                Assert.True(newBuffer.WaitOne(5000));
                Assert.Equal(AudioInputSwitch.BeforeFilter, _scope.InputSwitch);
                Assert.Equal(2048, got.Length);
                Assert.True(got.Take(1024).All(b => b == 7) && got.Skip(1024).All(b => b == 0));
            }
            finally { steth.Stop(); }
        }

        // The scope's sound; counts the reads, so a test can wait for the next tick's read.
        class CountedStream : MemoryStream
        {
            public int Reads;
            public CountedStream(byte[] bytes) : base(bytes) { }
            public override int Read(byte[] buffer, int offset, int count)
            {
                Interlocked.Increment(ref Reads);
                return base.Read(buffer, offset, count);
            }
        }

        [Fact]
        public void SlowCallbackGetsEachBlockOnceAndOneAtATime()
        {
            var input = new CountedStream(new byte[] { 1, 2, 3 }.SelectMany(v => Enumerable.Repeat(v, 1024)).ToArray());
            _scope.Input = input;
            var got = new List<byte>();
            int inCallback = 0, overlapped = 0;
            var steth = new Cylaro3200((a, b) => { }, null, null, null, IOType.Input);
            try
            {
                Assert.True(steth.Start("1234", (buf, len) =>
                {
                    if (Interlocked.Increment(ref inCallback) > 1) Interlocked.Increment(ref overlapped);
                    int n;
                    lock (got) { got.Add(buf[0]); n = got.Count; }
                    // the host is slow over the first block: it returns once a later tick has read the scope, or after 2 s
                    int reads = input.Reads;
                    for (int i = 0; n == 1 && i < 40 && input.Reads == reads; i++) Thread.Sleep(50);
                    Interlocked.Decrement(ref inCallback);
                }, IOType.Input, false));
                for (int i = 0; i < 50 && got.Count < 3; i++) Thread.Sleep(100);
                Thread.Sleep(300);
            }
            finally { steth.Stop(); }
            Assert.Equal(new byte[] { 1, 2, 3 }, got);
            Assert.Equal(0, overlapped);
        }

        [Fact]
        public void PairedStethsListsThePinsFindStethLooksUp()
        {
            var pins = new List<string>();
            Assert.True(Cylaro3200.PairedSteths(ref pins));
            Assert.Equal(new[] { "9876", "1234" }, pins);
            Assert.Equal(1, Cylaro3200.FindSteth("1234"));
            Assert.Equal(-1, Cylaro3200.FindSteth(""));
            BluetoothManager.Instance.HasBluetoothAntenna = false;
            Assert.False(Cylaro3200.Test("1234"));
        }

        [Fact]
        public void FailedConnectIsRetriedWhenTheUserSaysYes()
        {
            _scope.InConnectMode = false;
            var errors = new List<string>();
            int asked = 0;
            var steth = new Cylaro3200((a, b) => { }, (m1, t1, m2, t2) => errors.Add(t1),
                (show, alert, l1, l2) => { asked++; _scope.InConnectMode = true; return true; }, null, IOType.Output);
            try
            {
                Assert.True(steth.Start("1234", null, IOType.Output, false));
                Assert.Equal(1, asked);
                Assert.Equal(new[] { "cs-error-ConnectToSteth" }, errors);
            }
            finally { steth.Stop(); }
        }

        [Fact]
        public void MixedPairPlaysFarSideAudioOnTheScope()
        {
            var steth = new PCPUSBtoCylaro((a, b) => { }, null, null, null, IOType.Output);
            try
            {
                Assert.True(steth.Start("1234", null, IOType.Output, false));
                steth.Write(new byte[] { 1, 2, 3 });
                Assert.Equal(new byte[] { 1, 2, 3 }, _scope.Output.ToArray());
            }
            finally { steth.Stop(); }
        }
    }
}
