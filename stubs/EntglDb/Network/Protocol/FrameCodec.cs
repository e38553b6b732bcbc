// Stands in for the EntglDb network library: the wire framing.
// A frame is [int32 length][int32 message type][payload], both integers big-endian; length counts
// the type and the payload. The payload is a serialized protobuf message (may be empty).
using System.Buffers.Binary;

namespace EntglDb.Network.Protocol;

public readonly record struct Frame(int MessageType, byte[] Payload);

public static class FrameCodec
{
    /// <summary>Frames larger than this are refused (requests may carry a PDF).</summary>
    public const int MaxFrameLength = 64 * 1024 * 1024;

    public static async Task WriteAsync(Stream stream, int messageType, byte[] payload, CancellationToken ct = default)
    {
        var header = new byte[8];
        BinaryPrimitives.WriteInt32BigEndian(header, payload.Length + 4);
        BinaryPrimitives.WriteInt32BigEndian(header.AsSpan(4), messageType);
        await stream.WriteAsync(header, ct);
        await stream.WriteAsync(payload, ct);
        await stream.FlushAsync(ct);
    }

    /// <summary>
    /// Reads one frame; null when the peer closed the stream before a new frame began.
    /// </summary>
    /// <exception cref="InvalidDataException">A bad length or a stream ending inside a frame.</exception>
    public static async Task<Frame?> ReadAsync(Stream stream, CancellationToken ct = default)
    {
        var header = new byte[8];
        int read = await stream.ReadAtLeastAsync(header, header.Length, throwOnEndOfStream: false, ct);
        if (read == 0) return null;
        if (read < header.Length) throw new InvalidDataException("Stream ended inside a frame header.");

        int length = BinaryPrimitives.ReadInt32BigEndian(header);
        if (length < 4 || length > MaxFrameLength)
            throw new InvalidDataException($"Invalid frame length {length}.");

        int messageType = BinaryPrimitives.ReadInt32BigEndian(header.AsSpan(4));
        var payload = new byte[length - 4];
        if (payload.Length > 0)
        {
            read = await stream.ReadAtLeastAsync(payload, payload.Length, throwOnEndOfStream: false, ct);
            if (read < payload.Length) throw new InvalidDataException("Stream ended inside a frame payload.");
        }
        return new Frame(messageType, payload);
    }
}
