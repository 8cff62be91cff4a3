/*
 * Turns a stream of raw little-endian 16-bit audio bytes into a scrolling polyline drawn by WPF.
 * Incoming arrays are copied into a locked queue of byte arrays (ByteCache) by NextBuffer. A timer
 * tick drives HeartbeatDisplay: every fifth tick it pulls one `_SamplesPerSecond`-sized block,
 * decimates it to `_WindowWidth` samples and writes them into one of four slots of DisplayPoints.
 * Every tick it reveals 40 more of those points into DisplayBuffer and rebuilds the Points array
 * under SyncObject. It then hands the points to the optional delegate and asks the dispatcher to
 * redraw, which makes WPF read DefiningGeometry under the same lock.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Media;
using System.Windows.Shapes;
using System.Windows.Threading;

using System.Threading;

namespace MercuryAudio
{
    // Delegate to send signal to Central Station Contact display.
    //

    public class NoiseShape : Shape
    {
        /// <summary>
        /// Invoked once per timer tick with 1600 values, the X and Y of each of the 800 display
        /// points interleaved in index order.
        /// </summary>
        public delegate void SendCSDisplayFrameNotifDelegate(List<decimal> NetPoints);

        // Local Data
        //

        private const int PointsInDisplay = 800;
        /// <summary>
        /// Reopened and refilled on every read of DefiningGeometry, so it only ever holds the
        /// latest frame.
        /// </summary>
        StreamGeometry sg;

        public Point[] DisplayFrame;

        /// <summary>
        /// Screen coordinates rebuilt each tick from DisplayBuffer and read by DefiningGeometry;
        /// both sides hold SyncObject while touching it.
        /// </summary>
        public Point[] Points;

        /// <summary>
        /// Start index of the next 40-point window copied from DisplayPoints to DisplayBuffer; 800
        /// is a multiple of 40, so it wraps exactly to 0.
        /// </summary>
        private int CursorPoint;
        private int X = 0;
        private int _WindowWidth;
        private int _SamplesPerSecond;

        private int BytesWrittenToQueue;
        private int BytesReadFromQueue;

        private SendCSDisplayFrameNotifDelegate _SendDelegate;

        private int Counter = 0;
        /// <summary>
        /// Selects which of the four slots in DisplayPoints receives the next decimated block;
        /// cycles 0..3.
        /// </summary>
        private int TempBufCounter = 0;

        private ByteCache Bytes = new ByteCache();

        private Object thisLock = new Object();

        /// <summary>
        /// Staging area filled in slots by MakeDisplayBuffer output; DisplayBuffer trails it, 40
        /// points per tick.
        /// </summary>
        private short[] DisplayPoints = new short[PointsInDisplay];
        private short[] DisplayBuffer = new short[PointsInDisplay];

        private Multimedia.Timer DisplayTimer = new Multimedia.Timer();

        private Queue<byte[]> SampleBufferQueue = new Queue<byte[]>();
        private object SyncObject = new object();



        public NoiseShape(int WindowWidth, int SamplesPerSecond, SendCSDisplayFrameNotifDelegate SendDelegate)
        {           
            _SamplesPerSecond = SamplesPerSecond;
            _WindowWidth = WindowWidth;
            _SendDelegate = SendDelegate;

            sg = new StreamGeometry();
            DisplayFrame = new Point[PointsInDisplay];

            StrokeThickness = 1;
            
            Points = new Point[PointsInDisplay];

            // Each tick runs HeartbeatDisplay, and a new block is pulled only on every fifth tick.
            DisplayTimer.Period = 100;
            DisplayTimer.Tick += new EventHandler(TickHandler);
            DisplayTimer.Start();

            for(int i = 0; i < PointsInDisplay; ++i)
            {
                DisplayPoints[i] = 0;
            }
        }

        /// <summary>
        /// Stops the timer when the shape is finalized so no further ticks reach this instance.
        /// </summary>
        ~NoiseShape()
        {
            DisplayTimer.Stop();
        }

        #region binary byte operations
        //

        // Lock this, it is shared and called from different threads

        private class ByteCache : Queue<byte[]>
        {
            /// <summary>
            /// Read position inside the array at the head of the queue; bytes before it are already
            /// consumed, which is why TotalBytes subtracts it.
            /// </summary>
            int _OffsetInCurrentBuffer = 0;
            /// <summary>
            /// Always the queue's head array, or null when the queue is empty; AddBytes and
            /// NextBuffer keep that true.
            /// </summary>
            byte[] _CurrentBuffer = null;
            bool InGetByteBuffer = false;

            public ByteCache()
                : base()
            {

            }

            //
            // Add bytes to queue
            //
            public void AddBytes(byte[] Buffer)
            {
                // Monitor on the cache itself; MakeDisplayBuffer locks the same object, so its
                // size check and fetch cannot interleave with an add.
                lock (this)
                {
                    Enqueue(Buffer);

                    if (_CurrentBuffer == null)
                    {
                        // Only the first array added to an empty queue becomes current; later ones
                        // wait behind it.
                        _CurrentBuffer = Peek();
                    }
                }
            }

            public int TotalBytes()
            {

                int totalBytes;
                lock (this)
                {
                    totalBytes = 0;
                    foreach (byte[] byteArray in this)
                    {
                        totalBytes += byteArray.Length;
                    }

                    // Example: arrays of 100 and 100 bytes with offset 30 give 170 unread bytes.
                    totalBytes -= _OffsetInCurrentBuffer;
                }
                return (totalBytes);
            }

            //
            // Retrieve specified number of bytes from queue.
            // When exhausted, start dequeueing (discarding) buffers
            // 

            public byte[] GetByteBuffer(int Size)
            {
                lock (this)
                {
                    int ii = System.Threading.Thread.CurrentThread.ManagedThreadId;

                    if (_CurrentBuffer == null)
                        return (null);

                    // Monitor locks are reentrant, so calling TotalBytes here while holding the
                    // lock does not block.
                    if (Size > TotalBytes())
                        return (null);

                    // If the flag is already set, the method falls through and returns null
                    // instead of copying.
                    if (InGetByteBuffer == false)
                    {
                        InGetByteBuffer = true;

                        int BytesNeeded = Size;
                        byte[] ByteReturn = new byte[Size];

                        while (BytesNeeded > 0)
                        {
                            try
                            {
                                // Copies the smaller of what is still needed and what remains in
                                // the current array. Example: Size 120, arrays of 100 and 100,
                                // offset 30: 70 bytes come from the first, NextBuffer moves on,
                                // then 50 from the second, leaving offset 50.
                                int NumBytesToCopy = (BytesNeeded < (_CurrentBuffer.Length - _OffsetInCurrentBuffer)) ? BytesNeeded : (_CurrentBuffer.Length - _OffsetInCurrentBuffer);

                                Buffer.BlockCopy(_CurrentBuffer, _OffsetInCurrentBuffer, ByteReturn, Size - BytesNeeded, NumBytesToCopy);

                                BytesNeeded -= NumBytesToCopy;
                                _OffsetInCurrentBuffer += NumBytesToCopy;

                                if (_OffsetInCurrentBuffer == _CurrentBuffer.Length)
                                {
                                    // A fully read array is dequeued here, so the queue only ever
                                    // holds unread or partly read data.
                                    NextBuffer();
                                }
                            }
                            catch (Exception)
                            {
                            }
                        }

                        InGetByteBuffer = false;
                        return (ByteReturn);
                    }
                }
                return (null);
            }

            // Move to next buffer in queue
            //

            private void NextBuffer()
            {
                Dequeue();

                if (Count > 0)
                {
                    _CurrentBuffer = Peek();
                }
                else
                {
                    _CurrentBuffer = null;
                }
                // Each new head array starts being read from its first byte.
                _OffsetInCurrentBuffer = 0;
            }
        }

        #endregion

        #region public interface
        //

        //
        // Called by StreamingUDP method
        // to put bytes into queue.

        public void NextBuffer(byte[] Buf)
        {
            try
            {
                // Copies the incoming array so the caller may reuse its buffer after this returns.
                byte[] NewBuf = new byte[Buf.Length];
                Buffer.BlockCopy(Buf, 0, NewBuf, 0, Buf.Length);
                Bytes.AddBytes(NewBuf);

                BytesWrittenToQueue += Buf.Count(); ;
            }
            catch (Exception)
            {
            }
        }

        //
        // Called by overridden Propertie Geomtry Defining Geomtery to trigger drawing of frame contained in sg
        public void UpdateShape()
        {

            // Posts the invalidate to the element's dispatcher at Background priority, so the
            // redraw runs on the UI thread whichever thread calls this.
            this.Dispatcher.BeginInvoke((Delegate)((System.Action)(() =>
            {
                this.InvalidateVisual();
            })), System.Windows.Threading.DispatcherPriority.Background, null);
        }

        #endregion

        #region display management

        //
        // Heartbeat timer tick handler. Calls HeartbeatDisplay to display a frame
        //

        private void TickHandler(object sender, EventArgs e)
        {
            HeartbeatDisplay();
        }

        //
        // Process one frame from ByteQueue and display it
        //

        public void HeartbeatDisplay()
        {
            // Update DisplayPoints, (temp) buffer of the last timer tick. Clean it up.

            if (Counter % 5 == 0)
            {
                // Returns null when fewer than `_SamplesPerSecond` bytes are queued; the whole
                // tick is then skipped, including the cursor advance and redraw.
                short[] buffer = MakeDisplayBuffer();

                if (buffer == null)
                    return;

                // Offsets are in bytes, hence the factor 2 per short. Example: with `_WindowWidth`
                // 200, the four slots start at bytes 0, 400, 800 and 1200, together covering all
                // 800 points.
                Buffer.BlockCopy(buffer, 0, DisplayPoints, TempBufCounter * (buffer.Length * 2), buffer.Length * 2);
                Interlocked.Increment(ref TempBufCounter);
                if (TempBufCounter == 4)
                    TempBufCounter = 0;
            }

            Interlocked.Increment(ref Counter);

            // Copy 40 elements of DisplayPoints to DisplayBuffer

            try
            {
                // Reveals the new data gradually: 40 points per tick, so the full 800-point width
                // takes 20 ticks.
                for (int ii = 0; ii < 40; ++ii)
                {
                    DisplayBuffer[CursorPoint + ii] = DisplayPoints[CursorPoint + ii];
                }

                CursorPoint += 40;

                if (CursorPoint == PointsInDisplay)
                {
                    CursorPoint = 0;
                }
            }
            catch (Exception ex1)
            {
                string msg = ex1.Message;
            }

            // Finally, update the display (pixels)

            lock (SyncObject)
            {
                try
                {
                    // X is reset so each frame's horizontal positions start at the left edge
                    // again.
                    X = 0;

                    for (int ii = 0; ii < PointsInDisplay; ++ii)
                    {
                        try
                        {
                            Int16 int_16_buffer;

                            int_16_buffer = DisplayBuffer[ii];
                            // Divisions here are integer. Example: sample 10000 with
                            // `_WindowWidth` 200 gives 50, and dividing by height 5 gives Y 10. X
                            // is the index divided by 3.2, so point 799 lands at about 249.7.
                            int_16_buffer = (short)(int_16_buffer / _WindowWidth);

                            double width = 3.2;
                            int height = 5;
                            Points[ii] = new Point((X / width), (int_16_buffer / height));

                            ++X;
                        }
                        catch (Exception ex1)
                        {
                            string msg = ex1.Message;
                        }
                    }
                }
                catch (Exception)
                {
                }
            }

            // Built outside the lock from Points as it stands after this tick's rebuild.
            var tempPoints = new System.Collections.Generic.List<decimal>();
            for (int ii = 0; ii < PointsInDisplay; ++ii)
            {
                tempPoints.Add((decimal)Points[ii].X);
                tempPoints.Add((decimal)Points[ii].Y);
            }

            if (_SendDelegate != null)
                _SendDelegate(tempPoints);

            // Triger frame display in WPF UI thread
            UpdateShape();
        }


        // Pull Size bytes from in queue returns Size shorts, or fewer if not enough bytes in queue 

        private short[] MakeDisplayBuffer()
        {
            byte[] bytes = null;

            try
            {
                // Holds the cache's own monitor across the size check and fetch, so the block is
                // taken whole once enough bytes are counted.
                lock (Bytes)
                {
                    int TotalBytes = Bytes.TotalBytes();

                    //
                    // Note: Pop a full second of audio bytes off the queue.
                    //

                    if (TotalBytes < _SamplesPerSecond)
                    {
                        return (null);
                    }           // If not enough bytes, return  with byte = null

                    // Takes exactly `_SamplesPerSecond` bytes, the amount the comment calls a
                    // second of audio.
                    bytes = Bytes.GetByteBuffer(_SamplesPerSecond);     // Get a second's worth from the queue
                }
            }
            catch (Exception)
            {
                bytes = null;

            }

            if(null == bytes)
            {
                return (null);
            }

            BytesReadFromQueue += bytes.Count();

            short[] shorts = new short[_WindowWidth];
            int ShortCounter = 0;

            //
            // Decimate queue bases on WindowWidth
            //

            int Length = bytes.Length - (bytes.Length % _WindowWidth);

            try
            {
                // The step is integer division of `_SamplesPerSecond` by `_WindowWidth`; each step
                // reads one sample at that byte position.
                for (int We = 0; We < Length; We += _SamplesPerSecond / _WindowWidth)   //Decimate here for window width
                {
                    try
                    {
                        // Low byte first, then the high byte shifted left 8: a little-endian
                        // signed 16-bit sample.
                        Int16 Int16Value = (Int16)(bytes[We] | (bytes[We + 1] << 8));
                        // An index past either array's end throws inside this try, so that sample
                        // is skipped and the loop goes on.
                        shorts[ShortCounter++] = Int16Value;
                    }
                    catch (Exception ex1)
                    {
                        string msg = ex1.Message;
                    }
                }
            }

            catch (Exception)
            {
                //Generates index is out of range because it goes beyond the array resize as need to
            }

            return (shorts);
        }

        #endregion

        //
        // Defining Geometry allows overriding Polygon default drawing
        // to allow painting current points instead of XAML points 
        //

        protected override Geometry DefiningGeometry
        {
            get {
                // Shares SyncObject with HeartbeatDisplay, so WPF never builds the figure from a
                // half-rebuilt Points array.
                lock (SyncObject)
                {
                    try
                    {
                        StreamGeometryContext sGCtx = sg.Open();
                        try
                        {
                            // The figure is neither filled nor closed, so it draws as an open
                            // line; PolyLineTo strokes through every point, starting at Points[0]
                            // again.
                            sGCtx.BeginFigure(Points[0], false, false);
                            sGCtx.PolyLineTo(Points, true, false);
                        }
                        finally
                        {
                            if (sGCtx != null)
                            {
                                ((IDisposable)sGCtx).Dispose();
                            }
                        }
                    }
                    catch (Exception)
                    {
                        //If something horrible happens then doesnt close the StreamGeometry
                    }

                    // Returns a frozen copy of sg, so the render side holds a snapshot while sg is
                    // reopened on the next read.
                    return sg.GetAsFrozen() as Geometry;
                }
            }
        }
    }
}
