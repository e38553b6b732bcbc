// Stands in for the BLite library: the database file. It is an append-only log of write batches
// after a fixed header; each batch is one record, AES-GCM sealed when CryptoOptions are given.
// Opening replays the log; the last close rewrites the file with only the live documents.
using System.Buffers.Binary;
using System.Security.Cryptography;
using BLite.Core.Encryption;
using BLite.Core.Indexing;

namespace BLite.Core.Storage;

public sealed class PageFileConfig
{
    /// <summary>Lets other processes open the file too; their appended records are read in before each operation.</summary>
    public bool AllowMultiProcessAccess { get; init; }
}

internal enum OpKind : byte { Put = 1, Delete = 2, KvSet = 3, KvDelete = 4 }

/// <summary>One change: a document put or deleted in a collection, or a key-value entry set or deleted.</summary>
internal readonly record struct StoreOp(OpKind Kind, string Name, IndexKey Key, byte[]? Data);

/// <summary>
/// The in-memory image of one database file and its log. One instance per file per process,
/// shared by every context opened on that path; all members lock <see cref="Sync"/>.
/// </summary>
internal sealed class StorageEngine
{
    private static readonly Dictionary<string, StorageEngine> OpenFiles = new();
    private static readonly byte[] Magic = "BLITESTB"u8.ToArray();
    private static readonly byte[] CheckText = "BLite stand-in!!"u8.ToArray();
    private const int HeaderSize = 8 + 1 + 1 + 1 + 4 + 16 + 12 + 16 + 16;
    private const int NonceSize = 12, TagSize = 16;

    public readonly object Sync = new();
    private readonly string _path;
    private readonly bool _shared;
    private readonly byte[]? _rawKey;
    private readonly byte[]? _key;
    private readonly byte[] _header = new byte[HeaderSize];
    private readonly FileStream _file;
    private readonly Dictionary<string, Dictionary<IndexKey, byte[]>> _collections = new();
    private readonly Dictionary<string, byte[]> _kv = new();
    private long _logOps;
    private long _knownEnd;
    private int _refs;
    private bool _closed;

    public static StorageEngine Acquire(string path, CryptoOptions? crypto, PageFileConfig? config)
    {
        var full = Path.GetFullPath(path);
        lock (OpenFiles)
        {
            if (OpenFiles.TryGetValue(full, out var open))
            {
                if ((open._rawKey is null) != (crypto is null)
                    || (crypto is not null && !CryptographicOperations.FixedTimeEquals(open._rawKey, crypto.Key)))
                    throw new CryptographicException($"The database '{full}' is open with another key.");
                open._refs++;
                return open;
            }
            var engine = new StorageEngine(full, crypto, config?.AllowMultiProcessAccess == true) { _refs = 1 };
            OpenFiles[full] = engine;
            return engine;
        }
    }

    private StorageEngine(string path, CryptoOptions? crypto, bool shared)
    {
        _path = path;
        _shared = shared;
        _rawKey = crypto?.Key.ToArray();
        Directory.CreateDirectory(Path.GetDirectoryName(path)!);
        _file = new FileStream(path, FileMode.OpenOrCreate, FileAccess.ReadWrite, shared ? FileShare.ReadWrite : FileShare.Read);
        try
        {
            if (_file.Length == 0)
                _key = CreateHeader(crypto);
            else
            {
                _key = ReadHeader(crypto);
                Replay(HeaderSize);
            }
        }
        catch
        {
            _file.Dispose();
            throw;
        }
    }

    private byte[]? CreateHeader(CryptoOptions? crypto)
    {
        var h = _header.AsSpan();
        Magic.CopyTo(h);
        h[8] = 1;
        h[9] = crypto is null ? (byte)0 : (byte)1;
        h[10] = (byte)(crypto?.Kdf ?? 0);
        BinaryPrimitives.WriteInt32LittleEndian(h[11..], crypto?.KdfIterations ?? 0);
        RandomNumberGenerator.Fill(h.Slice(15, 16));
        byte[]? key = null;
        if (crypto is not null)
        {
            key = DeriveKey(crypto.Key, crypto.Kdf, crypto.KdfIterations, h.Slice(15, 16).ToArray());
            RandomNumberGenerator.Fill(h.Slice(31, NonceSize));
            using var gcm = new AesGcm(key, TagSize);
            gcm.Encrypt(h.Slice(31, NonceSize), CheckText, h.Slice(59, 16), h.Slice(43, TagSize));
        }
        _file.Write(_header);
        _file.Flush();
        _knownEnd = HeaderSize;
        return key;
    }

    private byte[]? ReadHeader(CryptoOptions? crypto)
    {
        _file.Position = 0;
        if (_file.Read(_header) < HeaderSize || !_header.AsSpan(0, 8).SequenceEqual(Magic))
            throw new InvalidDataException($"'{_path}' is not a database written by this BLite stand-in.");
        var encrypted = _header[9] == 1;
        if (!encrypted)
            return crypto is null ? null : throw new CryptographicException($"The database '{_path}' is not encrypted.");
        if (crypto is null)
            throw new CryptographicException($"The database '{_path}' is encrypted and no key was given.");
        var h = _header.AsSpan();
        var key = DeriveKey(crypto.Key, (KdfAlgorithm)h[10], BinaryPrimitives.ReadInt32LittleEndian(h[11..]), h.Slice(15, 16).ToArray());
        var check = new byte[16];
        try
        {
            using var gcm = new AesGcm(key, TagSize);
            gcm.Decrypt(h.Slice(31, NonceSize), h.Slice(59, 16), h.Slice(43, TagSize), check);
        }
        catch (CryptographicException e)
        {
            throw new CryptographicException($"Wrong key for the database '{_path}'.", e);
        }
        return key;
    }

    private static byte[] DeriveKey(byte[] secret, KdfAlgorithm kdf, int iterations, byte[] salt) => kdf switch
    {
        KdfAlgorithm.Pbkdf2Sha256 => Rfc2898DeriveBytes.Pbkdf2(secret, salt, Math.Max(iterations, 1), HashAlgorithmName.SHA256, 32),
        KdfAlgorithm.HkdfSha256 => HKDF.DeriveKey(HashAlgorithmName.SHA256, secret, 32, salt),
        _ => throw new NotSupportedException($"Unknown key derivation {kdf}."),
    };

    /// <summary>Reads records from <paramref name="from"/> to the end; a torn last record is cut off.</summary>
    private void Replay(long from)
    {
        _file.Position = from;
        var lengthBytes = new byte[4];
        while (true)
        {
            var start = _file.Position;
            var length = _file.Read(lengthBytes) == 4 ? BinaryPrimitives.ReadInt32LittleEndian(lengthBytes) : -1;
            if (length <= 0 || start + 4 + length > _file.Length)
            {
                if (start < _file.Length && !_shared) _file.SetLength(start);
                _file.Position = start;
                break;
            }
            var record = new byte[length];
            _file.ReadExactly(record);
            foreach (var op in Decode(Open(record))) ApplyInMemory(op);
        }
        _knownEnd = _file.Position;
    }

    private byte[] Seal(byte[] plain)
    {
        if (_key is null) return plain;
        var sealedRecord = new byte[NonceSize + TagSize + plain.Length];
        var span = sealedRecord.AsSpan();
        RandomNumberGenerator.Fill(span[..NonceSize]);
        using var gcm = new AesGcm(_key, TagSize);
        gcm.Encrypt(span[..NonceSize], plain, span[(NonceSize + TagSize)..], span.Slice(NonceSize, TagSize), _header.AsSpan(15, 16));
        return sealedRecord;
    }

    private byte[] Open(byte[] record)
    {
        if (_key is null) return record;
        var span = record.AsSpan();
        var plain = new byte[record.Length - NonceSize - TagSize];
        using var gcm = new AesGcm(_key, TagSize);
        gcm.Decrypt(span[..NonceSize], span[(NonceSize + TagSize)..], span.Slice(NonceSize, TagSize), plain, _header.AsSpan(15, 16));
        return plain;
    }

    private static byte[] Encode(IReadOnlyCollection<StoreOp> ops)
    {
        using var ms = new MemoryStream();
        using var w = new BinaryWriter(ms);
        w.Write(ops.Count);
        foreach (var op in ops)
        {
            w.Write((byte)op.Kind);
            w.Write(op.Name);
            if (op.Kind is OpKind.Put or OpKind.Delete) KeyCodec.Write(w, op.Key);
            if (op.Kind is OpKind.Put or OpKind.KvSet)
            {
                w.Write(op.Data!.Length);
                w.Write(op.Data);
            }
        }
        w.Flush();
        return ms.ToArray();
    }

    private static List<StoreOp> Decode(byte[] plain)
    {
        using var r = new BinaryReader(new MemoryStream(plain));
        var ops = new List<StoreOp>(r.ReadInt32());
        for (var i = ops.Capacity; i > 0; i--)
        {
            var kind = (OpKind)r.ReadByte();
            var name = r.ReadString();
            var key = kind is OpKind.Put or OpKind.Delete ? KeyCodec.Read(r) : default;
            var data = kind is OpKind.Put or OpKind.KvSet ? r.ReadBytes(r.ReadInt32()) : null;
            ops.Add(new StoreOp(kind, name, key, data));
        }
        return ops;
    }

    private void ApplyInMemory(StoreOp op)
    {
        _logOps++;
        switch (op.Kind)
        {
            case OpKind.Put: Collection(op.Name)[op.Key] = op.Data!; break;
            case OpKind.Delete: Collection(op.Name).Remove(op.Key); break;
            case OpKind.KvSet: _kv[op.Name] = op.Data!; break;
            case OpKind.KvDelete: _kv.Remove(op.Name); break;
        }
    }

    private Dictionary<IndexKey, byte[]> Collection(string name)
    {
        if (!_collections.TryGetValue(name, out var docs))
            _collections[name] = docs = new Dictionary<IndexKey, byte[]>();
        return docs;
    }

    private void Ready()
    {
        ObjectDisposedException.ThrowIf(_closed, this);
        if (_shared && _file.Length > _knownEnd) Replay(_knownEnd);
    }

    /// <summary>Appends the batch as one record (flushed to the OS) and applies it.</summary>
    public void Commit(IReadOnlyCollection<StoreOp> ops)
    {
        if (ops.Count == 0) return;
        lock (Sync)
        {
            Ready();
            var payload = Seal(Encode(ops));
            var frame = new byte[4 + payload.Length];
            BinaryPrimitives.WriteInt32LittleEndian(frame, payload.Length);
            payload.CopyTo(frame, 4);
            _file.Position = _shared ? _file.Length : _knownEnd;
            _file.Write(frame);
            _file.Flush();
            _knownEnd = _file.Position;
            foreach (var op in ops) ApplyInMemory(op);
        }
    }

    public byte[]? Get(string collection, IndexKey key)
    {
        lock (Sync)
        {
            Ready();
            return Collection(collection).GetValueOrDefault(key);
        }
    }

    public Dictionary<IndexKey, byte[]> Snapshot(string collection)
    {
        lock (Sync)
        {
            Ready();
            return new Dictionary<IndexKey, byte[]>(Collection(collection));
        }
    }

    public byte[]? KvGet(string key)
    {
        lock (Sync)
        {
            Ready();
            return _kv.GetValueOrDefault(key)?.ToArray();
        }
    }

    /// <summary>Drops one user; the last one compacts the log and closes the file.</summary>
    public void Release()
    {
        lock (OpenFiles)
        {
            if (--_refs > 0) return;
            OpenFiles.Remove(_path);
            lock (Sync)
            {
                _closed = true;
                var live = _kv.Count + _collections.Values.Sum(c => (long)c.Count);
                _file.Dispose();
                if (!_shared && _logOps > live) Compact();
            }
        }
    }

    /// <summary>Rewrites the file with one Put per live document, then swaps it in.</summary>
    private void Compact()
    {
        var temp = _path + ".compact";
        try
        {
            using (var fs = new FileStream(temp, FileMode.Create, FileAccess.Write, FileShare.None))
            {
                fs.Write(_header);
                var ops = _collections.SelectMany(c => c.Value.Select(d => new StoreOp(OpKind.Put, c.Key, d.Key, d.Value)))
                    .Concat(_kv.Select(e => new StoreOp(OpKind.KvSet, e.Key, default, e.Value)));
                Span<byte> length = stackalloc byte[4];
                foreach (var chunk in ops.Chunk(256))
                {
                    var payload = Seal(Encode(chunk));
                    BinaryPrimitives.WriteInt32LittleEndian(length, payload.Length);
                    fs.Write(length);
                    fs.Write(payload);
                }
                fs.Flush(true);
            }
            File.Move(temp, _path, overwrite: true);
        }
        catch (Exception e) when (e is IOException or UnauthorizedAccessException)
        {
            // The log itself is complete; only the rewrite is skipped.
            File.Delete(temp);
        }
    }
}

/// <summary>Writes and reads index keys in log records.</summary>
internal static class KeyCodec
{
    public static void Write(BinaryWriter w, IndexKey key)
    {
        switch (key.Value)
        {
            case null: w.Write((byte)0); break;
            case string s: w.Write((byte)1); w.Write(s); break;
            case Guid g: w.Write((byte)2); w.Write(g.ToByteArray()); break;
            case long l: w.Write((byte)3); w.Write(l); break;
            case int i: w.Write((byte)4); w.Write(i); break;
            case bool b: w.Write((byte)5); w.Write(b); break;
            case DateTime d: w.Write((byte)6); w.Write(d.Ticks); break;
            default: throw new NotSupportedException($"Index keys of type {key.Value.GetType()} cannot be stored.");
        }
    }

    public static IndexKey Read(BinaryReader r) => r.ReadByte() switch
    {
        0 => IndexKey.Create<object?>(null),
        1 => IndexKey.Create(r.ReadString()),
        2 => IndexKey.Create(new Guid(r.ReadBytes(16))),
        3 => IndexKey.Create(r.ReadInt64()),
        4 => IndexKey.Create(r.ReadInt32()),
        5 => IndexKey.Create(r.ReadBoolean()),
        6 => IndexKey.Create(new DateTime(r.ReadInt64(), DateTimeKind.Utc)),
        var t => throw new InvalidDataException($"Unknown index key tag {t}."),
    };
}
