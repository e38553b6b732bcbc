// Stands in for the BLite library: the BSON element codes, writer and reader the generated mappers use.
using System.Buffers.Binary;
using System.Text;

namespace BLite.Bson;

/// <summary>BSON element type codes; DateOnly and DateTimeOffset use codes of this stand-in.</summary>
public enum BsonType : byte
{
    EndOfDocument = 0,
    Double = 1,
    String = 2,
    Document = 3,
    Array = 4,
    Binary = 5,
    Boolean = 8,
    DateTime = 9,
    Null = 10,
    Int32 = 16,
    Int64 = 18,
    Decimal128 = 19,
    DateOnly = 0x20,
    DateTimeOffset = 0x21,
}

/// <summary>A filter over one stored document; the reader stands at the document's start.</summary>
public delegate bool BsonReaderPredicate(BsonSpanReader reader);

/// <summary>Growable byte buffer shared by every copy of a writer.</summary>
internal sealed class BsonBuffer
{
    public byte[] Data = new byte[256];
    public int Length;

    public Span<byte> Take(int count)
    {
        if (Length + count > Data.Length)
            Array.Resize(ref Data, Math.Max(Data.Length * 2, Length + count));
        var span = Data.AsSpan(Length, count);
        Length += count;
        return span;
    }
}

/// <summary>
/// Writes BSON. Copies share one buffer, so a writer passed by value still writes into the same bytes.
/// Sizes are little-endian int32 counting themselves and the trailing 0x00.
/// </summary>
public ref struct BsonSpanWriter
{
    private readonly BsonBuffer _buf;

    public BsonSpanWriter() => _buf = new BsonBuffer();

    public int Position => _buf.Length;

    public byte[] ToArray() => _buf.Data.AsSpan(0, _buf.Length).ToArray();

    public int BeginDocument()
    {
        var pos = _buf.Length;
        BinaryPrimitives.WriteInt32LittleEndian(_buf.Take(4), 0);
        return pos;
    }

    public int BeginDocument(string name)
    {
        Header(BsonType.Document, name);
        return BeginDocument();
    }

    /// <summary>Same as <see cref="BeginDocument()"/>; the field count is not needed by this format.</summary>
    public int BeginDocumentWithOffsets(byte fieldCount) => BeginDocument();

    public void EndDocument(int sizePos)
    {
        _buf.Take(1)[0] = 0;
        BinaryPrimitives.WriteInt32LittleEndian(_buf.Data.AsSpan(sizePos, 4), _buf.Length - sizePos);
    }

    public int BeginArray(string name)
    {
        Header(BsonType.Array, name);
        return BeginDocument();
    }

    public void EndArray(int marker) => EndDocument(marker);

    public int BeginArrayDocument(int index) => BeginDocument(index.ToString());

    public void WriteArrayDouble(int index, double value) => WriteDouble(index.ToString(), value);

    public void WriteArrayGuid(int index, Guid value) => WriteGuid(index.ToString(), value);

    public void WriteDouble(string name, double value)
    {
        Header(BsonType.Double, name);
        BinaryPrimitives.WriteDoubleLittleEndian(_buf.Take(8), value);
    }

    public void WriteString(string name, string value)
    {
        Header(BsonType.String, name);
        var count = Encoding.UTF8.GetByteCount(value);
        BinaryPrimitives.WriteInt32LittleEndian(_buf.Take(4), count + 1);
        Encoding.UTF8.GetBytes(value, _buf.Take(count));
        _buf.Take(1)[0] = 0;
    }

    public void WriteNull(string name) => Header(BsonType.Null, name);

    /// <summary>Binary subtype 4 (UUID), big-endian bytes.</summary>
    public void WriteGuid(string name, Guid value)
    {
        Header(BsonType.Binary, name);
        BinaryPrimitives.WriteInt32LittleEndian(_buf.Take(4), 16);
        _buf.Take(1)[0] = 4;
        value.TryWriteBytes(_buf.Take(16), bigEndian: true, out _);
    }

    public void WriteBoolean(string name, bool value)
    {
        Header(BsonType.Boolean, name);
        _buf.Take(1)[0] = value ? (byte)1 : (byte)0;
    }

    public void WriteInt32(string name, int value)
    {
        Header(BsonType.Int32, name);
        BinaryPrimitives.WriteInt32LittleEndian(_buf.Take(4), value);
    }

    public void WriteInt64(string name, long value)
    {
        Header(BsonType.Int64, name);
        BinaryPrimitives.WriteInt64LittleEndian(_buf.Take(8), value);
    }

    /// <summary>Stores the four ints of <see cref="decimal.GetBits(decimal)"/>, so the value round-trips exactly.</summary>
    public void WriteDecimal128(string name, decimal value)
    {
        Header(BsonType.Decimal128, name);
        // These bytes are not the IEEE 754 decimal128 that BSON defines for type 19; they
        // round-trip only through ReadDecimal128.
        Span<int> bits = stackalloc int[4];
        decimal.GetBits(value, bits);
        var span = _buf.Take(16);
        for (var i = 0; i < 4; i++) BinaryPrimitives.WriteInt32LittleEndian(span[(i * 4)..], bits[i]);
    }

    /// <summary>Stores the ticks as given; readers treat them as UTC.</summary>
    public void WriteDateTime(string name, DateTime value)
    {
        Header(BsonType.DateTime, name);
        // This is .NET ticks since year 1, not the milliseconds since the Unix epoch that BSON
        // defines for type 9.
        BinaryPrimitives.WriteInt64LittleEndian(_buf.Take(8), value.Ticks);
    }

    public void WriteDateOnly(string name, DateOnly value)
    {
        Header(BsonType.DateOnly, name);
        BinaryPrimitives.WriteInt32LittleEndian(_buf.Take(4), value.DayNumber);
    }

    /// <summary>Clock ticks followed by the offset in minutes (int16).</summary>
    public void WriteDateTimeOffset(string name, DateTimeOffset value)
    {
        Header(BsonType.DateTimeOffset, name);
        var span = _buf.Take(10);
        BinaryPrimitives.WriteInt64LittleEndian(span, value.Ticks);
        BinaryPrimitives.WriteInt16LittleEndian(span[8..], (short)value.Offset.TotalMinutes);
    }

    private void Header(BsonType type, string name)
    {
        _buf.Take(1)[0] = (byte)type;
        var count = Encoding.UTF8.GetByteCount(name);
        Encoding.UTF8.GetBytes(name, _buf.Take(count));
        _buf.Take(1)[0] = 0;
    }
}

/// <summary>Read state shared by every copy of a reader.</summary>
internal sealed class BsonReadState(byte[] data, int position)
{
    public readonly byte[] Data = data;
    public int Position = position;
}

/// <summary>Reads what <see cref="BsonSpanWriter"/> writes. Copies share one read position.</summary>
public ref struct BsonSpanReader
{
    private readonly BsonReadState _s;

    public BsonSpanReader(byte[] data, int offset = 0) => _s = new BsonReadState(data, offset);

    public int Position => _s.Position;

    /// <summary>An independent reader over the same bytes, from the current position.</summary>
    internal BsonSpanReader Fork() => new(_s.Data, _s.Position);

    private ReadOnlySpan<byte> Take(int count)
    {
        if (count < 0 || _s.Position + count > _s.Data.Length)
            throw new InvalidDataException("BSON data ends inside a value.");
        var span = _s.Data.AsSpan(_s.Position, count);
        _s.Position += count;
        return span;
    }

    public int ReadDocumentSize() => BinaryPrimitives.ReadInt32LittleEndian(Take(4));

    /// <summary>Reads the type byte; at a terminator it returns EndOfDocument (the 0x00 is consumed).</summary>
    public BsonType ReadBsonType() => (BsonType)Take(1)[0];

    public string ReadElementHeader()
    {
        var rest = _s.Data.AsSpan(_s.Position);
        var end = rest.IndexOf((byte)0);
        if (end < 0) throw new InvalidDataException("BSON element name is not terminated.");
        var name = Encoding.UTF8.GetString(rest[..end]);
        _s.Position += end + 1;
        return name;
    }

    public void SkipArrayKey() => ReadElementHeader();

    public void SkipValue(BsonType type)
    {
        switch (type)
        {
            case BsonType.Null: case BsonType.EndOfDocument: break;
            case BsonType.Boolean: Take(1); break;
            case BsonType.Int32: case BsonType.DateOnly: Take(4); break;
            case BsonType.Double: case BsonType.Int64: case BsonType.DateTime: Take(8); break;
            case BsonType.DateTimeOffset: Take(10); break;
            case BsonType.Decimal128: Take(16); break;
            case BsonType.String: Take(ReadDocumentSize()); break;
            case BsonType.Binary: Take(ReadDocumentSize() + 1); break;
            case BsonType.Document: case BsonType.Array: Take(ReadDocumentSize() - 4); break;
            default: throw new InvalidDataException($"Unknown BSON type {(byte)type}.");
        }
    }

    public string ReadString()
    {
        var length = ReadDocumentSize();
        var bytes = Take(length);
        return Encoding.UTF8.GetString(bytes[..^1]);
    }

    public Guid ReadGuid()
    {
        var length = ReadDocumentSize();
        Take(1);
        return new Guid(Take(length), bigEndian: true);
    }

    public bool ReadBoolean() => Take(1)[0] != 0;

    public int ReadInt32() => BinaryPrimitives.ReadInt32LittleEndian(Take(4));

    public long ReadInt64() => BinaryPrimitives.ReadInt64LittleEndian(Take(8));

    public double ReadDouble() => BinaryPrimitives.ReadDoubleLittleEndian(Take(8));

    public decimal ReadDecimal128()
    {
        var span = Take(16);
        Span<int> bits = stackalloc int[4];
        for (var i = 0; i < 4; i++) bits[i] = BinaryPrimitives.ReadInt32LittleEndian(span[(i * 4)..]);
        return new decimal(bits);
    }

    public DateTime ReadDateTime() => new(ReadInt64(), DateTimeKind.Utc);

    public DateOnly ReadDateOnly() => DateOnly.FromDayNumber(ReadInt32());

    public DateTimeOffset ReadDateTimeOffset()
    {
        var ticks = ReadInt64();
        var minutes = BinaryPrimitives.ReadInt16LittleEndian(Take(2));
        return new DateTimeOffset(ticks, TimeSpan.FromMinutes(minutes));
    }

    public int ReadInt32Coerced(BsonType type) => type switch
    {
        BsonType.Int32 => ReadInt32(),
        BsonType.Int64 => checked((int)ReadInt64()),
        BsonType.Double => (int)ReadDouble(),
        BsonType.Decimal128 => (int)ReadDecimal128(),
        _ => throw new InvalidDataException($"BSON type {type} is not numeric."),
    };

    public long ReadInt64Coerced(BsonType type) => type switch
    {
        BsonType.Int32 => ReadInt32(),
        BsonType.Int64 => ReadInt64(),
        BsonType.Double => (long)ReadDouble(),
        BsonType.Decimal128 => (long)ReadDecimal128(),
        _ => throw new InvalidDataException($"BSON type {type} is not numeric."),
    };

    public double ReadDoubleCoerced(BsonType type) => type switch
    {
        BsonType.Int32 => ReadInt32(),
        BsonType.Int64 => ReadInt64(),
        BsonType.Double => ReadDouble(),
        BsonType.Decimal128 => (double)ReadDecimal128(),
        _ => throw new InvalidDataException($"BSON type {type} is not numeric."),
    };

    /// <summary>Reads a scalar as an object (null for Null, documents and arrays are skipped and give null).</summary>
    internal object? ReadValue(BsonType type)
    {
        switch (type)
        {
            case BsonType.String: return ReadString();
            case BsonType.Boolean: return ReadBoolean();
            case BsonType.Int32: return ReadInt32();
            case BsonType.Int64: return ReadInt64();
            case BsonType.Double: return ReadDouble();
            case BsonType.Decimal128: return ReadDecimal128();
            case BsonType.DateTime: return ReadDateTime();
            case BsonType.DateOnly: return ReadDateOnly();
            case BsonType.DateTimeOffset: return ReadDateTimeOffset();
            case BsonType.Binary: return ReadGuid();
            default: SkipValue(type); return null;
        }
    }

    /// <summary>Finds a top-level field of the document starting at the current position.</summary>
    internal bool TryReadField(string field, out object? value)
    {
        var start = Position;
        var end = start + ReadDocumentSize();
        while (Position < end)
        {
            var type = ReadBsonType();
            if (type == BsonType.EndOfDocument) break;
            var name = ReadElementHeader();
            if (name == field)
            {
                value = ReadValue(type);
                return true;
            }
            SkipValue(type);
        }
        value = null;
        return false;
    }
}

/// <summary>Orders scalar values the way index keys and predicates compare them.</summary>
internal static class BsonValueComparer
{
    public static int? Compare(object? a, object? b)
    {
        if (a is null || b is null) return a is null && b is null ? 0 : null;
        if (IsNumber(a) && IsNumber(b))
            return a is double || b is double || a is float || b is float
                ? Convert.ToDouble(a).CompareTo(Convert.ToDouble(b))
                : Convert.ToDecimal(a).CompareTo(Convert.ToDecimal(b));
        if (a is string sa && b is string sb) return string.CompareOrdinal(sa, sb);
        if (a.GetType() == b.GetType() && a is IComparable ca) return ca.CompareTo(b);
        return null;
    }

    private static bool IsNumber(object o) => o is int or long or double or float or decimal or short or byte;
}
