namespace Lorrenix.Infrastructure.RemoteAccess
{
    /// <summary>
    /// JSON source-generated context for the pinned remote-access wire types (<see cref="AnnounceWire"/>, <see cref="PairRequestWire"/>, <see cref="PairResponseWire"/>) — no reflection.
    /// </summary>
    [global::System.Text.Json.Serialization.JsonSerializableAttribute(typeof(global::Lorrenix.Infrastructure.RemoteAccess.AnnounceWire))]
    [global::System.Text.Json.Serialization.JsonSerializableAttribute(typeof(global::Lorrenix.Infrastructure.RemoteAccess.PairRequestWire))]
    [global::System.Text.Json.Serialization.JsonSerializableAttribute(typeof(global::Lorrenix.Infrastructure.RemoteAccess.PairResponseWire), GenerationMode=global::System.Text.Json.Serialization.JsonSourceGenerationMode.Default)]
    internal sealed partial class WireContext : global::System.Text.Json.Serialization.JsonSerializerContext, global::System.Text.Json.Serialization.Metadata.IJsonTypeInfoResolver
    {
    }
}
