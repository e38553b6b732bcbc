/*
 * Six request kinds, Access through Objection, numbered from zero.
 */
namespace Lorrenix.Domain.Privacy;

public enum DataSubjectRequestType
{
    Access,
    Rectification,
    Erasure,
    Restriction,
    Portability,
    Objection
}
