// Stand-in for Patagames Pdfium.Net SDK (Patagames.Pdf.Net.BasicTypes): the PDF object model,
// each type a view on a PDFsharp object. Containers hand out references as PdfTypeIndirect;
// GetDirect/Is/As resolve them. Keys are written without the leading slash.
using System.Collections;
using System.Text;
using PdfSharp.Pdf;
using PdfSharp.Pdf.Advanced;
using PdfSharp.Pdf.Internal;

namespace Patagames.Pdf.Net.BasicTypes
{
    public abstract class PdfTypeBase
    {
        internal PdfTypeBase(PdfItem item) { Item = item; }

        internal PdfItem Item { get; }

        /// <summary>Object number when the object is an indirect one, else 0.</summary>
        public int ObjectNumber => Item is PdfObject o && o.IsIndirect ? o.Internals.ObjectNumber : 0;

        public PdfTypeBase GetDirect() => this is PdfTypeIndirect indirect ? indirect.Direct ?? this : this;

        public bool Is<T>() where T : PdfTypeBase => GetDirect() is T;

        /// <summary>The object as <typeparamref name="T"/>, or null. With <paramref name="direct"/> false a
        /// reference itself can be taken as <see cref="PdfTypeIndirect"/>; otherwise references are resolved.</summary>
        public T? As<T>(bool direct = true) where T : PdfTypeBase
            => !direct && this is T self ? self : GetDirect() as T;

        internal static PdfTypeBase? Wrap(PdfItem? item) => item switch
        {
            null => null,
            PdfReference r => new PdfTypeIndirect(r),
            PdfDictionary d when d.Stream != null => new PdfTypeStream(d),
            PdfDictionary d => new PdfTypeDictionary(d),
            PdfArray a => new PdfTypeArray(a),
            PdfName or PdfNameObject => new PdfTypeName(item),
            PdfBoolean or PdfBooleanObject => new PdfTypeBoolean(item),
            PdfString or PdfStringObject => new PdfTypeString(item),
            PdfInteger or PdfLongInteger or PdfReal or PdfIntegerObject or PdfLongIntegerObject or PdfRealObject
                => new PdfTypeNumber(item),
            _ => new PdfTypeNull(item),
        };

        internal static string Key(string key) => key.StartsWith('/') ? key : "/" + key;
    }

    public sealed class PdfTypeNull : PdfTypeBase
    {
        internal PdfTypeNull(PdfItem item) : base(item) { }
    }

    public sealed class PdfTypeIndirect : PdfTypeBase
    {
        internal PdfTypeIndirect(PdfReference reference) : base(reference) { }

        public int Number => ((PdfReference)Item).ObjectNumber;

        public PdfTypeBase? Direct => Wrap(((PdfReference)Item).Value);
    }

    public class PdfTypeDictionary : PdfTypeBase
    {
        internal PdfTypeDictionary(PdfDictionary dictionary) : base(dictionary) { Native = dictionary; }

        internal PdfDictionary Native { get; }

        public static PdfTypeDictionary Create() => new(new PdfDictionary());

        public int Count => Native.Elements.Count;

        public IEnumerable<string> Keys => Native.Elements.Keys.Select(k => k.TrimStart('/')).ToList();

        public bool ContainsKey(string key) => Native.Elements.ContainsKey(Key(key));

        public PdfTypeBase this[string key]
        {
            get => Wrap(Native.Elements[Key(key)]) ?? throw new KeyNotFoundException(key);
            set => SetAt(key, value);
        }

        public bool TryGetValue(string key, out PdfTypeBase value)
        {
            value = Wrap(Native.Elements[Key(key)])!;
            return value != null;
        }

        public bool Remove(string key) => Native.Elements.Remove(Key(key));

        public void SetAt(string key, PdfTypeBase value) => Native.Elements[Key(key)] = value.Item;

        public void SetNameAt(string key, string name, Encoding? encoding = null)
            => Native.Elements[Key(key)] = new PdfName(Key(name));
    }

    public sealed class PdfTypeStream : PdfTypeBase
    {
        internal PdfTypeStream(PdfDictionary dictionary) : base(dictionary) { Native = dictionary; }

        internal PdfDictionary Native { get; }

        public static PdfTypeStream Create() => new(new PdfDictionary());

        public PdfTypeDictionary Dictionary => new(Native);

        /// <summary>The stream data with its filters undone.</summary>
        public byte[] DecodedData => Native.Stream?.UnfilteredValue ?? Array.Empty<byte>();

        public void Init(byte[] data, PdfTypeDictionary? dictionary = null)
        {
            if (dictionary != null)
                foreach (var key in dictionary.Native.Elements.Keys.ToList())
                    Native.Elements[key] = dictionary.Native.Elements[key];
            Native.Elements.Remove("/Filter");
            Native.CreateStream(data);
        }
    }

    public sealed class PdfTypeArray : PdfTypeBase, IEnumerable<PdfTypeBase>
    {
        internal PdfTypeArray(PdfArray array) : base(array) { Native = array; }

        internal PdfArray Native { get; }

        public static PdfTypeArray Create() => new(new PdfArray());

        public int Count => Native.Elements.Count;

        public PdfTypeBase this[int index] => Wrap(Native.Elements[index])!;

        public float GetRealAt(int index) => this[index]?.As<PdfTypeNumber>()?.RealValue ?? 0f;

        public void Clear() => Native.Elements.Clear();

        public void AddInteger(int value) => Native.Elements.Add(new PdfInteger(value));

        public void AddName(string name, Encoding? encoding = null) => Native.Elements.Add(new PdfName(Key(name)));

        public void AddIndirect(PdfIndirectList list, int objectNumber) => Native.Elements.Add(list.Reference(objectNumber));

        public void Add(PdfTypeBase item) => Native.Elements.Add(item.Item);

        public IEnumerator<PdfTypeBase> GetEnumerator()
        {
            for (var i = 0; i < Count; i++) yield return this[i];
        }

        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }

    public sealed class PdfTypeName : PdfTypeBase
    {
        internal PdfTypeName(PdfItem item) : base(item) { }

        public string Value => (Item is PdfName n ? n.Value : ((PdfNameObject)Item).Value).TrimStart('/');
    }

    public sealed class PdfTypeBoolean : PdfTypeBase
    {
        internal PdfTypeBoolean(PdfItem item) : base(item) { }

        public bool Value => Item is PdfBoolean b ? b.Value : ((PdfBooleanObject)Item).Value;
    }

    public sealed class PdfTypeNumber : PdfTypeBase
    {
        internal PdfTypeNumber(PdfItem item) : base(item) { }

        public double DoubleValue => Item switch
        {
            PdfInteger i => i.Value,
            PdfLongInteger l => l.Value,
            PdfReal r => r.Value,
            PdfIntegerObject io => io.Value,
            PdfLongIntegerObject lo => lo.Value,
            PdfRealObject ro => ro.Value,
            _ => 0,
        };

        public int IntValue => (int)DoubleValue;

        public float RealValue => (float)DoubleValue;
    }

    public sealed class PdfTypeString : PdfTypeBase
    {
        internal PdfTypeString(PdfItem item) : base(item) { }

        public string UnicodeString => Item is PdfString s ? s.Value : ((PdfStringObject)Item).Value;

        public string AnsiString => UnicodeString;
    }

    /// <summary>The document's indirect objects by number.</summary>
    public sealed class PdfIndirectList
    {
        private readonly PdfSharp.Pdf.PdfDocument document;

        private PdfIndirectList(PdfSharp.Pdf.PdfDocument document) { this.document = document; }

        public static PdfIndirectList FromPdfDocument(PdfDocument document) => new(document.Native);

        public int LastObjectNum => document.Internals.GetAllObjects().Select(o => o.Internals.ObjectNumber).DefaultIfEmpty(0).Max();

        public PdfTypeBase this[int objectNumber]
            => PdfTypeBase.Wrap(document.Internals.GetObject(new PdfObjectID(objectNumber)))
               ?? throw new KeyNotFoundException("No object " + objectNumber);

        /// <summary>Makes the object an indirect one of the document and returns its number.</summary>
        public int Add(PdfTypeBase item)
        {
            if (item.Item is not PdfObject obj)
                throw new ArgumentException("Only dictionaries, arrays and streams can be added.");
            if (!obj.IsIndirect)
                document.Internals.AddObject(obj);
            return obj.Internals.ObjectNumber;
        }

        internal PdfReference Reference(int objectNumber)
            => document.Internals.GetObject(new PdfObjectID(objectNumber))?.Reference
               ?? throw new KeyNotFoundException("No object " + objectNumber);
    }
}
