// Stands in for the EntglDb network library: the handshake that opens every connection and the
// error reply. Message types 1-3 are reserved by the network layer; application messages use
// their own (higher) numbers.
//   1 HandshakeRequest  { string node_id = 1; string auth_token = 2; }   peer -> server, first frame
//   2 HandshakeResponse { bool accepted = 1; string node_id = 2; }       server -> peer
//   3 Error             { string message = 1; }                         server -> peer
// The server checks the request with the registered IAuthenticator; on refusal it answers
// accepted = false and closes the connection.
using Google.Protobuf;

namespace EntglDb.Network.Protocol;

public static class Handshake
{
    public const int RequestType = 1;
    public const int ResponseType = 2;
    public const int ErrorType = 3;

    public static byte[] EncodeRequest(string nodeId, string authToken)
        => Encode(o =>
        {
            WriteString(o, 1, nodeId);
            WriteString(o, 2, authToken);
        });

    public static (string NodeId, string AuthToken) DecodeRequest(byte[] payload)
    {
        string nodeId = string.Empty, token = string.Empty;
        Decode(payload, (field, input) =>
        {
            if (field == 1) nodeId = input.ReadString();
            else if (field == 2) token = input.ReadString();
            else return false;
            return true;
        });
        return (nodeId, token);
    }

    public static byte[] EncodeResponse(bool accepted, string nodeId)
        => Encode(o =>
        {
            if (accepted)
            {
                o.WriteTag(1, WireFormat.WireType.Varint);
                o.WriteBool(true);
            }
            WriteString(o, 2, nodeId);
        });

    public static (bool Accepted, string NodeId) DecodeResponse(byte[] payload)
    {
        bool accepted = false;
        string nodeId = string.Empty;
        Decode(payload, (field, input) =>
        {
            if (field == 1) accepted = input.ReadBool();
            else if (field == 2) nodeId = input.ReadString();
            else return false;
            return true;
        });
        return (accepted, nodeId);
    }

    public static byte[] EncodeError(string message) => Encode(o => WriteString(o, 1, message));

    public static string DecodeError(byte[] payload)
    {
        string message = string.Empty;
        Decode(payload, (field, input) =>
        {
            if (field != 1) return false;
            message = input.ReadString();
            return true;
        });
        return message;
    }

    private static void WriteString(CodedOutputStream output, int field, string value)
    {
        if (value.Length == 0) return;
        output.WriteTag(field, WireFormat.WireType.LengthDelimited);
        output.WriteString(value);
    }

    private static byte[] Encode(Action<CodedOutputStream> write)
    {
        using var buffer = new MemoryStream();
        using (var output = new CodedOutputStream(buffer, leaveOpen: true))
        {
            write(output);
        }
        return buffer.ToArray();
    }

    private static void Decode(byte[] payload, Func<int, CodedInputStream, bool> readField)
    {
        var input = new CodedInputStream(payload);
        uint tag;
        while ((tag = input.ReadTag()) != 0)
        {
            if (!readField(WireFormat.GetTagFieldNumber(tag), input))
                input.SkipLastField();
        }
    }
}
