// Stand-in for the DICOM toolkit's data model (Dicom.Data: DicomUID, DicomTransferSyntax, DcmDataset, DcmElement,
// DcmItemSequence, DcmPixelData; Dicom.IO.ByteBuffer; Dicom.Imaging.PhotometricInterpretation; Dicom.Codec.DcmCodecParameters).
// Only the members the DICOM module (006) calls. Values are held as DICOM strings; binary values (OB) in a ByteBuffer.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;

namespace Dicom.IO
{
    public class ByteBuffer
    {
        readonly MemoryStream _stream = new MemoryStream();
        public Stream Stream { get { return _stream; } }
        internal byte[] ToArray() { return _stream.ToArray(); }
    }
}

namespace Dicom.Imaging
{
    public class PhotometricInterpretation
    {
        public static readonly PhotometricInterpretation Rgb = new PhotometricInterpretation("RGB");
        public static readonly PhotometricInterpretation YbrFull422 = new PhotometricInterpretation("YBR_FULL_422");
        PhotometricInterpretation(string value) { Value = value; }
        public string Value { get; private set; }
    }
}

namespace Dicom.Codec
{
    /// <summary>Codec settings (type only: callers pass null).</summary>
    public class DcmCodecParameters
    {
    }
}

namespace Dicom.Data
{
    public class DicomUID
    {
        public readonly string UID;
        static readonly Dictionary<string, DicomUID> _known = new Dictionary<string, DicomUID>();

        internal DicomUID(string uid) { UID = uid ?? string.Empty; }
        static DicomUID Known(string uid) { var u = new DicomUID(uid); _known[uid] = u; return u; }

        public static readonly DicomUID VerificationSOPClass = Known("1.2.840.10008.1.1");
        public static readonly DicomUID ExplicitVRLittleEndian = Known("1.2.840.10008.1.2.1");
        public static readonly DicomUID StorageCommitmentPushModelSOPClass = Known("1.2.840.10008.1.20.1");
        public static readonly DicomUID StorageCommitmentPushModelSOPInstance = Known("1.2.840.10008.1.20.1.1");
        public static readonly DicomUID ModalityPerformedProcedureStepSOPClass = Known("1.2.840.10008.3.1.2.3.3");
        public static readonly DicomUID UltrasoundImageStorage = Known("1.2.840.10008.5.1.4.1.1.6.1");
        public static readonly DicomUID SecondaryCaptureImageStorage = Known("1.2.840.10008.5.1.4.1.1.7");
        public static readonly DicomUID VLPhotographicImageStorage = Known("1.2.840.10008.5.1.4.1.1.77.1.4");
        public static readonly DicomUID EncapsulatedPDFStorage = Known("1.2.840.10008.5.1.4.1.1.104.1");
        public static readonly DicomUID ModalityWorklistInformationModelFIND = Known("1.2.840.10008.5.1.4.31");

        /// <summary>New UID under the 2.25 (UUID-derived) root.</summary>
        public static DicomUID Generate()
        {
            byte[] b = Guid.NewGuid().ToByteArray();
            Array.Resize(ref b, 17); // trailing 0 keeps the number positive
            return new DicomUID("2.25." + new System.Numerics.BigInteger(b).ToString(CultureInfo.InvariantCulture));
        }

        public static DicomUID Generate(DicomUID baseUid, long nextSeq)
        {
            return new DicomUID(baseUid.UID + "." + nextSeq.ToString(CultureInfo.InvariantCulture));
        }

        /// <summary>The static instance for a known UID, else a new one (an empty UID for null).</summary>
        public static DicomUID Lookup(string uid)
        {
            DicomUID u;
            uid = (uid ?? string.Empty).Trim('\0', ' ');
            return _known.TryGetValue(uid, out u) ? u : new DicomUID(uid);
        }

        public override bool Equals(object obj) { var u = obj as DicomUID; return u != null && u.UID == UID; }
        public override int GetHashCode() { return UID.GetHashCode(); }
        public static bool operator ==(DicomUID a, DicomUID b) { return ReferenceEquals(a, null) ? ReferenceEquals(b, null) : a.Equals(b); }
        public static bool operator !=(DicomUID a, DicomUID b) { return !(a == b); }
        public override string ToString() { return UID; }
    }

    public class DicomTransferSyntax
    {
        public static readonly DicomTransferSyntax ImplicitVRLittleEndian = new DicomTransferSyntax("1.2.840.10008.1.2");
        public static readonly DicomTransferSyntax ExplicitVRLittleEndian = new DicomTransferSyntax(DicomUID.ExplicitVRLittleEndian.UID);
        public static readonly DicomTransferSyntax ExplicitVRBigEndian = new DicomTransferSyntax("1.2.840.10008.1.2.2");
        public static readonly DicomTransferSyntax JPEGProcess1 = new DicomTransferSyntax("1.2.840.10008.1.2.4.50");

        internal readonly DicomUID UID;
        DicomTransferSyntax(string uid) { UID = new DicomUID(uid); }

        internal static DicomTransferSyntax Lookup(string uid)
        {
            foreach (var ts in new[] { ImplicitVRLittleEndian, ExplicitVRLittleEndian, ExplicitVRBigEndian, JPEGProcess1 })
                if (ts.UID.UID == uid) return ts;
            return new DicomTransferSyntax(uid);
        }
        public override string ToString() { return UID.UID; }
    }

    public abstract class DcmItem
    {
        internal DcmItem(DicomTag tag) { Tag = tag; }
        internal DicomTag Tag { get; private set; }
        internal abstract DcmItem CloneItem();
    }

    public class DcmElement : DcmItem
    {
        internal string Value = string.Empty;
        Dicom.IO.ByteBuffer _buffer;

        internal DcmElement(DicomTag tag) : base(tag) { }

        internal bool IsBinary { get { return Tag.VR == "OB" || Tag.VR == "OW" || Tag.VR == "UN"; } }

        public Dicom.IO.ByteBuffer ByteBuffer
        {
            get { return _buffer ?? (_buffer = new Dicom.IO.ByteBuffer()); }
            set { _buffer = value; }
        }

        public string GetValueString() { return IsBinary ? string.Empty : Value; }
        public void SetValueString(string value) { Value = value ?? string.Empty; }

        internal override DcmItem CloneItem()
        {
            var e = new DcmElement(Tag) { Value = Value };
            if (_buffer != null) { var b = _buffer.ToArray(); e.ByteBuffer.Stream.Write(b, 0, b.Length); }
            return e;
        }
        public override string ToString() { return Tag + " [" + (IsBinary ? ByteBuffer.Stream.Length + " bytes" : Value) + "]"; }
    }

    public class DcmOtherByte : DcmElement
    {
        public DcmOtherByte(DicomTag tag) : base(tag) { }
    }

    public class DcmItemSequenceItem
    {
        DcmDataset _dataset = new DcmDataset();
        public DcmItemSequenceItem() { }
        public DcmDataset Dataset { get { return _dataset; } set { _dataset = value; } }
    }

    public class DcmItemSequence : DcmItem
    {
        readonly List<DcmItemSequenceItem> _items = new List<DcmItemSequenceItem>();
        public DcmItemSequence(DicomTag tag) : base(tag) { }
        public IList<DcmItemSequenceItem> SequenceItems { get { return _items; } }
        public void AddSequenceItem(DcmItemSequenceItem item) { _items.Add(item); }

        internal override DcmItem CloneItem()
        {
            var s = new DcmItemSequence(Tag);
            foreach (var i in _items) s.AddSequenceItem(new DcmItemSequenceItem { Dataset = i.Dataset.Clone() });
            return s;
        }
    }

    /// <summary>Encapsulated pixel data: one fragment per frame.</summary>
    internal class DcmFragmentElement : DcmElement
    {
        internal readonly List<byte[]> Frames = new List<byte[]>();
        internal DcmFragmentElement(DicomTag tag) : base(tag) { }
        internal override DcmItem CloneItem() { var f = new DcmFragmentElement(Tag); f.Frames.AddRange(Frames); return f; }
        public override string ToString() { return Tag + " [" + Frames.Count + " frame(s)]"; }
    }

    public class DcmDataset
    {
        readonly SortedDictionary<uint, DcmItem> _items = new SortedDictionary<uint, DcmItem>();
        internal DicomTransferSyntax InternalTransferSyntax = DicomTransferSyntax.ExplicitVRLittleEndian;

        public DcmDataset() { }

        internal IEnumerable<DcmItem> Items { get { return _items.Values; } }

        /// <summary>Adds an empty element (a sequence for an SQ tag) unless the tag is already there.</summary>
        public bool AddElement(DicomTag tag)
        {
            if (!_items.ContainsKey(tag.Card))
                _items[tag.Card] = tag.VR == "SQ" ? (DcmItem)new DcmItemSequence(tag) : new DcmElement(tag);
            return true;
        }

        public void AddItem(DcmItem item) { _items[item.Tag.Card] = item; }

        DcmElement Element(DicomTag tag)
        {
            var e = GetElement(tag);
            if (e == null) { e = tag.VR == "OB" ? new DcmOtherByte(tag) : new DcmElement(tag); _items[tag.Card] = e; }
            return e;
        }

        public bool AddElementWithValueString(DicomTag tag, string value) { Element(tag).SetValueString(value); return true; }
        public bool AddElementWithValue(DicomTag tag, string value) { return AddElementWithValueString(tag, value); }
        public bool AddElementWithValue(DicomTag tag, int value) { return AddElementWithValueString(tag, value.ToString(CultureInfo.InvariantCulture)); }
        public bool AddElementWithValue(DicomTag tag, DicomUID value) { return AddElementWithValueString(tag, value == null ? null : value.UID); }

        /// <summary>DA tags take the date, TM tags the time, DT tags both.</summary>
        public bool AddElementWithValue(DicomTag tag, DateTime value)
        {
            string fmt = tag.VR == "TM" ? "HHmmss" : tag.VR == "DT" ? "yyyyMMddHHmmss" : "yyyyMMdd";
            return AddElementWithValueString(tag, value.ToString(fmt, CultureInfo.InvariantCulture));
        }

        public bool AddElementWithObjectValue(DicomTag tag, object value)
        {
            if (value is DateTime) return AddElementWithValue(tag, (DateTime)value);
            if (value is DicomUID) return AddElementWithValue(tag, (DicomUID)value);
            return AddElementWithValueString(tag, value == null ? null : Convert.ToString(value, CultureInfo.InvariantCulture));
        }

        /// <summary>Appends an item with Referenced SOP Class UID / Referenced SOP Instance UID to the sequence.</summary>
        public void AddReferenceSequenceItem(DicomTag tag, DicomUID classUid, DicomUID instanceUid)
        {
            var sq = GetSQ(tag);
            if (sq == null) { sq = new DcmItemSequence(tag); AddItem(sq); }
            var item = new DcmItemSequenceItem();
            item.Dataset.AddElementWithValue(DicomTags.ReferencedSOPClassUID, classUid);
            item.Dataset.AddElementWithValue(DicomTags.ReferencedSOPInstanceUID, instanceUid);
            sq.AddSequenceItem(item);
        }

        public void ChangeTransferSyntax(DicomTransferSyntax syntax, Dicom.Codec.DcmCodecParameters parameters)
        {
            InternalTransferSyntax = syntax;
        }

        public DcmDataset Clone()
        {
            var d = new DcmDataset { InternalTransferSyntax = InternalTransferSyntax };
            foreach (var i in _items.Values) d.AddItem(i.CloneItem());
            return d;
        }

        public string Dump()
        {
            var sb = new StringBuilder();
            Dump(sb, "");
            return sb.ToString();
        }

        void Dump(StringBuilder sb, string indent)
        {
            foreach (var i in _items.Values)
            {
                var sq = i as DcmItemSequence;
                if (sq == null) { sb.Append(indent).AppendLine(i.ToString()); continue; }
                sb.Append(indent).AppendLine(sq.Tag + " SQ");
                foreach (var it in sq.SequenceItems) { sb.Append(indent).AppendLine("  > Item"); it.Dataset.Dump(sb, indent + "    "); }
            }
        }

        public DcmElement GetElement(DicomTag tag)
        {
            DcmItem i;
            return _items.TryGetValue(tag.Card, out i) ? i as DcmElement : null;
        }

        public DcmItemSequence GetSQ(DicomTag tag)
        {
            DcmItem i;
            return _items.TryGetValue(tag.Card, out i) ? i as DcmItemSequence : null;
        }

        /// <summary>Null when the element is absent.</summary>
        public DicomUID GetUID(DicomTag tag)
        {
            var e = GetElement(tag);
            return e == null ? null : DicomUID.Lookup(e.GetValueString());
        }

        /// <summary>Empty string when the element is absent.</summary>
        public string GetValueString(DicomTag tag)
        {
            var e = GetElement(tag);
            return e == null ? string.Empty : e.GetValueString();
        }

        /// <summary>Sets the value of every element with this tag, in sequences too.</summary>
        public void ReplaceAll(DicomTag tag, object value)
        {
            var e = GetElement(tag);
            if (e != null) e.SetValueString(value is DicomUID ? ((DicomUID)value).UID : Convert.ToString(value, CultureInfo.InvariantCulture));
            foreach (var sq in _items.Values.OfType<DcmItemSequence>())
                foreach (var it in sq.SequenceItems) it.Dataset.ReplaceAll(tag, value);
        }

    }

    public class DcmPixelData
    {
        readonly List<byte[]> _frames = new List<byte[]>();
        readonly DicomTransferSyntax _syntax;

        public DcmPixelData(DicomTransferSyntax syntax) { _syntax = syntax; }

        /// <summary>Reads the image attributes and frames of a dataset.</summary>
        public DcmPixelData(DcmDataset dataset)
        {
            _syntax = dataset.InternalTransferSyntax;
            SamplesPerPixel = US(dataset, DicomTags.SamplesPerPixel);
            PhotometricInterpretation = dataset.GetValueString(DicomTags.PhotometricInterpretation);
            PlanarConfiguration = US(dataset, DicomTags.PlanarConfiguration);
            ImageHeight = US(dataset, DicomTags.Rows);
            ImageWidth = US(dataset, DicomTags.Columns);
            BitsAllocated = US(dataset, DicomTags.BitsAllocated);
            BitsStored = US(dataset, DicomTags.BitsStored);
            HighBit = US(dataset, DicomTags.HighBit);
            PixelRepresentation = US(dataset, DicomTags.PixelRepresentation);
            var px = dataset.GetElement(DicomTags.PixelData);
            if (px is DcmFragmentElement) _frames.AddRange(((DcmFragmentElement)px).Frames);
            else if (px != null) _frames.Add(px.ByteBuffer.ToArray());
        }

        static ushort US(DcmDataset ds, DicomTag tag)
        {
            ushort v;
            return ushort.TryParse(ds.GetValueString(tag), out v) ? v : (ushort)0;
        }

        public ushort BitsAllocated { get; set; }
        public ushort BitsStored { get; set; }
        public ushort HighBit { get; set; }
        public ushort ImageHeight { get; set; }
        public ushort ImageWidth { get; set; }
        public ushort PixelRepresentation { get; set; }
        public ushort PlanarConfiguration { get; set; }
        public ushort SamplesPerPixel { get; set; }
        public string PhotometricInterpretation { get; set; }

        public void AddFrame(byte[] data) { _frames.Add(data); }
        public byte[] GetFrameDataU8(int frame) { return _frames[frame]; }

        /// <summary>Writes the image pixel attributes and the frames (encapsulated) into the dataset.</summary>
        public void UpdateDataset(DcmDataset dataset)
        {
            dataset.AddElementWithValue(DicomTags.SamplesPerPixel, SamplesPerPixel);
            dataset.AddElementWithValue(DicomTags.PhotometricInterpretation, PhotometricInterpretation);
            dataset.AddElementWithValue(DicomTags.PlanarConfiguration, PlanarConfiguration);
            dataset.AddElementWithValue(DicomTags.NumberOfFrames, _frames.Count);
            dataset.AddElementWithValue(DicomTags.Rows, ImageHeight);
            dataset.AddElementWithValue(DicomTags.Columns, ImageWidth);
            dataset.AddElementWithValue(DicomTags.BitsAllocated, BitsAllocated);
            dataset.AddElementWithValue(DicomTags.BitsStored, BitsStored);
            dataset.AddElementWithValue(DicomTags.HighBit, HighBit);
            dataset.AddElementWithValue(DicomTags.PixelRepresentation, PixelRepresentation);
            var px = new DcmFragmentElement(DicomTags.PixelData);
            px.Frames.AddRange(_frames);
            dataset.AddItem(px);
            dataset.InternalTransferSyntax = _syntax;
        }
    }
}
