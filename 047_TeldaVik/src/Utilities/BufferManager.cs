using System.Net.Sockets;

namespace TeldaVik.Utilities
{
    /// <summary>
    /// One large buffer cut into equal slices, one slice per pooled connection, so that
    /// receives do not fragment the heap.
    /// </summary>
    public class BufferManager
    {
        private int _totalBytes;
        private int _bufferSize;
        private int _currentIndex;

        public byte[] Buffer { get; private set; }

        public BufferManager(int totalBytes, int bufferSize)
        {
            _totalBytes = totalBytes;
            _bufferSize = bufferSize;
            _currentIndex = 0;
        }

        public void InitBuffer()
        {
            Buffer = new byte[_totalBytes];
        }

        /// <summary>
        /// Hands out the next free slice; false when every slice is taken.
        /// </summary>
        public bool SetBuffer(out int offset, out int count)
        {
            offset = 0;
            count = 0;
            if ((_totalBytes - _bufferSize) < _currentIndex)
            {
                return false;
            }
            offset = _currentIndex;
            count = _bufferSize;
            _currentIndex += _bufferSize;
            return true;
        }

        public bool SetBuffer(SocketAsyncEventArgs args)
        {
            int offset, count;
            if (!SetBuffer(out offset, out count))
            {
                return false;
            }
            args.SetBuffer(Buffer, offset, count);
            return true;
        }
    }
}
