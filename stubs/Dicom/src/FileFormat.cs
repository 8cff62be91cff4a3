// Stand-in for the DICOM toolkit's file support (Dicom.Data.DicomFileFormat, Dicom.DicomReadOptions/DicomWriteOptions/
// DicomReadStatus, Dicom.Implementation). Writes and reads DICOM Part 10 files: preamble, "DICM", file meta group,
// then the dataset in explicit VR little endian (sequences and encapsulated pixel data with undefined length).
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using Dicom.Data;

namespace Dicom
{
    public enum DicomReadOptions { Default }
    public enum DicomWriteOptions { None, Default }
    public enum DicomReadStatus { Success }

    public static class Implementation
    {
        /// <summary>Written as Source Application Entity Title (0002,0016) into the files saved after it is set.</summary>
        public static string SourceAET { get; set; }
        internal const string ClassUID = "2.25.160837386240386227283418442153702346771";
    }
}

namespace Dicom.Data
{
    public class DicomFileFormat
    {
        DcmDataset _dataset;

        public DicomFileFormat() { _dataset = new DcmDataset(); }
        public DicomFileFormat(DcmDataset dataset) { _dataset = dataset; }

        public DcmDataset Dataset { get { return _dataset; } }

        /// <summary>Flag kept for the caller; the stand-in writes the same file either way.</summary>
        public bool SaveToBackup { get; set; }

        public DicomReadStatus Load(string file, DicomReadOptions options, bool ignoreErrors = false)
        {
            using (var fs = File.OpenRead(file))
                _dataset = DicomCodec.ReadFile(fs);
            return DicomReadStatus.Success;
        }

        public void Save(string file, DicomWriteOptions options, bool createBackup)
        {
            using (var fs = File.Create(file))
                DicomCodec.WriteFile(fs, _dataset);
        }

        public void SavePdf(string file, DicomWriteOptions options) { Save(file, options, false); }
    }

    /// <summary>Explicit VR little endian reader/writer, shared by files and the network stand-in.</summary>
    internal static class DicomCodec
    {
        static readonly HashSet<string> LongVR = new HashSet<string> { "OB", "OW", "OF", "SQ", "UT", "UN" };
        const uint Undefined = 0xFFFFFFFF;

        internal static void WriteFile(Stream s, DcmDataset ds)
        {
            var meta = new DcmDataset();
            foreach (var i in ds.Items) if (i.Tag.Group == 2) meta.AddItem(i.CloneItem());
            var version = new DcmOtherByte(DicomTags.FileMetaInformationVersion);
            version.ByteBuffer.Stream.Write(new byte[] { 0, 1 }, 0, 2);
            meta.AddItem(version);
            if (meta.GetElement(DicomTags.MediaStorageSOPClassUID) == null)
                meta.AddElementWithValue(DicomTags.MediaStorageSOPClassUID, ds.GetValueString(DicomTags.SOPClassUID));
            if (meta.GetElement(DicomTags.MediaStorageSOPInstanceUID) == null)
                meta.AddElementWithValue(DicomTags.MediaStorageSOPInstanceUID, ds.GetValueString(DicomTags.SOPInstanceUID));
            var ts = ds.InternalTransferSyntax == DicomTransferSyntax.JPEGProcess1 ? DicomTransferSyntax.JPEGProcess1 : DicomTransferSyntax.ExplicitVRLittleEndian;
            meta.AddElementWithValue(DicomTags.TransferSyntaxUID, ts.UID);
            meta.AddElementWithValue(DicomTags.ImplementationClassUID, Implementation.ClassUID);
            if (!string.IsNullOrEmpty(Implementation.SourceAET))
                meta.AddElementWithValue(DicomTags.SourceApplicationEntityTitle, Implementation.SourceAET);

            var w = new BinaryWriter(s);
            w.Write(new byte[128]);
            w.Write(Encoding.ASCII.GetBytes("DICM"));
            byte[] metaBytes = Encode(meta, Encoding.ASCII);
            w.Write((ushort)2); w.Write((ushort)0); w.Write(Encoding.ASCII.GetBytes("UL")); w.Write((ushort)4); w.Write((uint)metaBytes.Length);
            w.Write(metaBytes);
            w.Write(Encode(ds, false));
            w.Flush();
        }

        internal static DcmDataset ReadFile(Stream s)
        {
            var r = new BinaryReader(s);
            r.ReadBytes(128);
            if (Encoding.ASCII.GetString(r.ReadBytes(4)) != "DICM") throw new IOException("Not a DICOM file");
            var all = new DcmDataset();
            Read(r, all, long.MaxValue, Encoding.GetEncoding(28591), false);
            var ds = new DcmDataset();
            foreach (var i in all.Items) if (i.Tag.Group != 2) ds.AddItem(i);
            var tsUid = all.GetValueString(DicomTags.TransferSyntaxUID);
            if (tsUid != string.Empty) ds.InternalTransferSyntax = DicomTransferSyntax.Lookup(tsUid);
            return ds;
        }

        internal static byte[] Encode(DcmDataset ds) { return Encode(ds, false); }

        static byte[] Encode(DcmDataset ds, bool meta)
        {
            var ms = new MemoryStream();
            var w = new BinaryWriter(ms);
            Write(w, ds, TextEncoding(ds), meta);
            w.Flush();
            return ms.ToArray();
        }

        static byte[] Encode(DcmDataset ds, Encoding enc)
        {
            var ms = new MemoryStream();
            var w = new BinaryWriter(ms);
            Write(w, ds, enc, true);
            w.Flush();
            return ms.ToArray();
        }

        internal static DcmDataset Decode(byte[] data)
        {
            var ds = new DcmDataset();
            Read(new BinaryReader(new MemoryStream(data)), ds, data.Length, Encoding.GetEncoding(28591), false);
            return ds;
        }

        static Encoding TextEncoding(DcmDataset ds)
        {
            return ds.GetValueString(DicomTags.SpecificCharacterSet).Contains("192") ? Encoding.UTF8 : Encoding.GetEncoding(28591);
        }

        static void Header(BinaryWriter w, DicomTag tag, string vr, uint length)
        {
            w.Write(tag.Group); w.Write(tag.Element); w.Write(Encoding.ASCII.GetBytes(vr));
            if (LongVR.Contains(vr)) { w.Write((ushort)0); w.Write(length); }
            else w.Write((ushort)length);
        }

        static void Write(BinaryWriter w, DcmDataset ds, Encoding enc, bool meta)
        {
            foreach (var item in ds.Items)
            {
                if ((item.Tag.Group == 2) != meta) continue;
                var sq = item as DcmItemSequence;
                var frag = item as DcmFragmentElement;
                if (sq != null)
                {
                    Header(w, sq.Tag, "SQ", Undefined);
                    foreach (var it in sq.SequenceItems)
                    {
                        w.Write((ushort)0xFFFE); w.Write((ushort)0xE000); w.Write(Undefined);
                        Write(w, it.Dataset, enc, false);
                        w.Write((ushort)0xFFFE); w.Write((ushort)0xE00D); w.Write(0u);
                    }
                    w.Write((ushort)0xFFFE); w.Write((ushort)0xE0DD); w.Write(0u);
                }
                else if (frag != null)
                {
                    Header(w, frag.Tag, "OB", Undefined);
                    w.Write((ushort)0xFFFE); w.Write((ushort)0xE000); w.Write(0u); // empty offset table
                    foreach (var f in frag.Frames)
                    {
                        w.Write((ushort)0xFFFE); w.Write((ushort)0xE000); w.Write((uint)(f.Length + f.Length % 2));
                        w.Write(f); if (f.Length % 2 == 1) w.Write((byte)0);
                    }
                    w.Write((ushort)0xFFFE); w.Write((ushort)0xE0DD); w.Write(0u);
                }
                else
                {
                    var e = (DcmElement)item;
                    byte[] v = ValueBytes(e, enc);
                    Header(w, e.Tag, e.Tag.VR, (uint)v.Length);
                    w.Write(v);
                }
            }
        }

        static byte[] ValueBytes(DcmElement e, Encoding enc)
        {
            byte[] v;
            switch (e.Tag.VR)
            {
                case "OB": case "OW": case "UN": v = e.ByteBuffer.ToArray(); break;
                case "US":
                    {
                        var ms = new MemoryStream();
                        foreach (var p in e.Value.Split(new[] { '\\' }, StringSplitOptions.RemoveEmptyEntries))
                            ms.Write(BitConverter.GetBytes(ushort.Parse(p.Trim())), 0, 2);
                        return ms.ToArray();
                    }
                case "UL":
                    return e.Value.Length == 0 ? new byte[0] : BitConverter.GetBytes(uint.Parse(e.Value.Trim()));
                default: v = enc.GetBytes(e.Value); break;
            }
            if (v.Length % 2 == 1)
            {
                Array.Resize(ref v, v.Length + 1);
                v[v.Length - 1] = (byte)(e.IsBinary || e.Tag.VR == "UI" ? 0 : ' ');
            }
            return v;
        }

        /// <summary>Reads elements until end (bytes) or an item delimiter.</summary>
        static void Read(BinaryReader r, DcmDataset ds, long length, Encoding enc, bool inItem)
        {
            long end = length == long.MaxValue ? long.MaxValue : r.BaseStream.Position + length;
            while (r.BaseStream.Position < end && r.BaseStream.Position < r.BaseStream.Length)
            {
                ushort group = r.ReadUInt16(), element = r.ReadUInt16();
                if (group == 0xFFFE) { r.ReadUInt32(); if (element == 0xE00D) return; continue; }
                string vr = Encoding.ASCII.GetString(r.ReadBytes(2));
                uint len;
                if (LongVR.Contains(vr)) { r.ReadUInt16(); len = r.ReadUInt32(); } else len = r.ReadUInt16();
                var tag = DicomTag.Get(group, element, vr);
                if (vr == "SQ")
                {
                    var sq = new DcmItemSequence(tag);
                    long sqEnd = len == Undefined ? long.MaxValue : r.BaseStream.Position + len;
                    while (r.BaseStream.Position < sqEnd)
                    {
                        ushort g = r.ReadUInt16(), el = r.ReadUInt16(); uint ilen = r.ReadUInt32();
                        if (el == 0xE0DD) break;
                        var item = new DcmItemSequenceItem();
                        Read(r, item.Dataset, ilen == Undefined ? long.MaxValue : ilen, enc, true);
                        sq.AddSequenceItem(item);
                    }
                    ds.AddItem(sq);
                }
                else if (len == Undefined)
                {
                    var frag = new DcmFragmentElement(tag);
                    bool first = true;
                    while (true)
                    {
                        ushort g = r.ReadUInt16(), el = r.ReadUInt16(); uint flen = r.ReadUInt32();
                        if (el == 0xE0DD) break;
                        byte[] f = r.ReadBytes((int)flen);
                        if (!first) frag.Frames.Add(f);
                        first = false;
                    }
                    ds.AddItem(frag);
                }
                else
                {
                    byte[] v = r.ReadBytes((int)len);
                    var e = (vr == "OB" || vr == "OW" || vr == "UN") ? new DcmOtherByte(tag) : new DcmElement(tag);
                    if (e.IsBinary) e.ByteBuffer.Stream.Write(v, 0, v.Length);
                    else if (vr == "US")
                    {
                        var parts = new List<string>();
                        for (int i = 0; i + 1 < v.Length; i += 2) parts.Add(BitConverter.ToUInt16(v, i).ToString());
                        e.Value = string.Join("\\", parts);
                    }
                    else if (vr == "UL") e.Value = v.Length >= 4 ? BitConverter.ToUInt32(v, 0).ToString() : string.Empty;
                    else e.Value = enc.GetString(v).TrimEnd('\0', ' ');
                    ds.AddItem(e);
                    if (tag == DicomTags.SpecificCharacterSet && e.Value.Contains("192")) enc = Encoding.UTF8;
                    else if (tag == DicomTags.SpecificCharacterSet) enc = Encoding.GetEncoding(28591);
                }
            }
        }
    }
}
