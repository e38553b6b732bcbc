/*
 * Stores OperatorId in BLite as the string form of its Value, rebuilding it with OperatorId.Parse
 * when read.
 */
using BLite.Core.Metadata;
using Lorrenix.Domain.Operators;

namespace Lorrenix.Infrastructure.Persistence.Context;

internal sealed class OperatorIdConverter : ValueConverter<OperatorId, string>
{
    public override string ConvertToProvider(OperatorId model) => model.Value.ToString();
    public override OperatorId ConvertFromProvider(string provider) => OperatorId.Parse(provider);
}
