/*
 * Request for the stored e-invoicing API settings, answered with the settings DTO or an error.
 */
using ErrorOr;
using Synaptrix;

namespace Lorrenix.Application.Settings.Queries;

public sealed record GetFatturaElettronicaApiSettingsQuery : IRequest<ErrorOr<FatturaElettronicaApiSettingsDto>>;
