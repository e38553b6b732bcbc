// Stands in for the EntglDb network library: the collections this node wants synchronised.
namespace EntglDb.Network;

public interface ILocalInterestsProvider
{
    IEnumerable<string> InterestedCollection { get; }
}

internal sealed class EmptyLocalInterestsProvider : ILocalInterestsProvider
{
    public IEnumerable<string> InterestedCollection => Array.Empty<string>();
}
