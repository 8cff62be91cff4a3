/*
 * Writes a file received in chunks to disk. InitFile opens a new file, renaming it if the path is
 * taken, and writes the first chunk; AppendBuffer writes later chunks; HasFullFile compares the
 * byte count with the announced size. Any failure is caught and ends in ClearData, so callers see
 * it as HasData turning false. The file stays open until ClearData runs, either directly or at the
 * next InitFile.
 */
using ZalsaNex.Message;
using System;
using System.IO;

namespace ZalsaNex
{
    public class PendingFile : BaseMessage<PendingFile>
    {
        public int ID { get; set; }

        /// <summary>
        /// Opened by InitFile and closed only by ClearData, which does not set it to null.
        /// </summary>
        BinaryWriter writer;

        private string _file;
        private long _fileSize;
        private long _bytesWritten;
        private bool _hasData;

        public PendingFile()
        {
            ClearData();
        }

        /// <summary>
        /// Closes any open writer together with its file stream and resets size, counter and flag,
        /// with ID set to -1. The written file stays on disk.
        /// </summary>
        public void ClearData()
        {
            if (writer != null)
            {
                writer.Close();
            }
            _file = "";
            _fileSize = 0;
            _bytesWritten = 0;
            _hasData = false;

            ID = -1;
        }

        public bool HasData()
        {
            return _hasData;
        }

        public long GetFileSize()
        {
            return _fileSize;
        }

        public string GetFilePath()
        {
            return _file;
        }

        public override byte[] GetTransportByteStream()
        {
            throw new InvalidOperationException("Invalid call to GetTransportByteStream()");
        }

        /// <summary>
        /// True only when the written count equals the announced size exactly.
        /// </summary>
        public bool HasFullFile()
        {
            if (_hasData && _bytesWritten == _fileSize)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// A negative fileLen throws into the catch and clears the state, as does any failure in
        /// naming, creating or writing. The ID is set only after the previous file has been
        /// cleared.
        /// </summary>
        public void InitFile(string filepath, byte[] chunk, long fileLen, int id)
        {
            try
            {
                if (fileLen >= 0)
                {
                    ClearData();

                    ID = id;

                    _fileSize = fileLen;

                    // Example: if dir\a.txt exists, the file becomes dir\a - Copy.txt. If that
                    // also exists, it becomes the first free name among a - Copy (1).txt, a - Copy
                    // (2).txt and so on. Parts are joined with a backslash.
                    if (File.Exists(filepath))
                    {
                        // append '- Copy' or '- Copy (1)' plus extension to the end of the file
                        var file = Path.GetFileNameWithoutExtension(filepath);
                        var dir = Path.GetDirectoryName(filepath);
                        var ext = Path.GetExtension(filepath);
                        var strtoadd = " - Copy";
                        if (!File.Exists(dir + @"\" + file + strtoadd + ext))
                        {
                            filepath = dir + @"\" + file + strtoadd + ext;
                        }
                        else
                        {
                            var i = 1;
                            while (File.Exists(dir + @"\" + file + strtoadd + " (" + i + ")" + ext))
                            {
                                ++i;
                            }
                            filepath = dir + @"\" + file + strtoadd + " (" + i + ")" + ext;
                        }
                    }

                    _file = filepath;
                    var fs = File.Create(filepath);
                    writer = new BinaryWriter(fs);
                    writer.Write(chunk);
                    _hasData = true;
                    // The counter starts at the first chunk's length, so a chunk as long as
                    // fileLen completes the file at once.
                    _bytesWritten = chunk.Length;
                }
                else
                {
                    throw new IndexOutOfRangeException("Invalid File Size");
                }
            }
            catch
            {
                ClearData();
            }
        }

        /// <summary>
        /// Does nothing before a successful InitFile or for a null or empty buffer; a write failure
        /// closes the file through ClearData.
        /// </summary>
        public void AppendBuffer(byte[] buf)
        {
            if (!_hasData)
            {
                return;
            }
            try
            {
                if (buf != null && buf.Length > 0)
                {
                    writer.Write(buf);
                    _bytesWritten += buf.Length;
                }
            }
            catch
            {
                ClearData();
            }
        }
    }
}
