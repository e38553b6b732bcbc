/*
 * Answers message type 78 with a type-79 patient file summary. It first checks the caller's
 * operator session, then parses a ULID customer ID and loads the customer. It then picks one
 * clinical profile and counts that profile's episodes. Finally it fills the response from the
 * customer's contacts and billing data and from the profile. If authentication, ID parsing or the
 * customer lookup fails, it returns an empty response that still carries type 79, so callers see
 * empty fields rather than an error code.
 */
using Google.Protobuf;
using EntglDb.Network;
using Microsoft.Extensions.Logging;
using Lorrenix.Domain.Customers;
using Lorrenix.Domain.Customers.ValueObjects;
using Lorrenix.Domain.PatientFiles;
using Lorrenix.Infrastructure.RemoteAccess.Proto;

namespace Lorrenix.Infrastructure.RemoteAccess;

internal sealed class PatientFileSummaryMessageHandler : INetworkMessageHandler
{
    private readonly ICustomerRepository _customers;
    private readonly IPatientClinicalProfileRepository _profiles;
    private readonly IClinicalEpisodeRepository _episodes;
    private readonly LiteSessionStore _sessions;
    private readonly ILogger<PatientFileSummaryMessageHandler> _logger;

    public PatientFileSummaryMessageHandler(
        ICustomerRepository customers,
        IPatientClinicalProfileRepository profiles,
        IClinicalEpisodeRepository episodes,
        LiteSessionStore sessions,
        ILogger<PatientFileSummaryMessageHandler> logger)
    {
        _customers = customers;
        _profiles  = profiles;
        _episodes  = episodes;
        _sessions  = sessions;
        _logger    = logger;
    }

    public int MessageType => 78;

    public async Task<(IMessage Response, int MessageType)> HandleAsync(
        IMessageHandlerContext context)
    {
        // A missing session gives null, and null is not true, so a peer with no session is
        // rejected the same way as one that is not authenticated.
        if (_sessions.Get(context.RemoteEndPoint)?.IsOperatorAuthenticated != true)
        {
            _logger.LogWarning("PatientFileSummaryReq from {Remote}: operator not authenticated",
                context.RemoteEndPoint);
            return (new PatientFileSummaryResponse(), 79);
        }

        var request = PatientFileSummaryRequest.Parser.ParseFrom(context.Payload);
        // The customer ID must be ULID text; a GUID or any other format is rejected here.
        if (!Ulid.TryParse(request.CustomerId, out var ulid))
        {
            _logger.LogWarning("PatientFileSummaryReq from {Remote}: invalid customer ID",
                context.RemoteEndPoint);
            return (new PatientFileSummaryResponse(), 79);
        }

        var customerId = new CustomerId(ulid);

        var customerResult = await _customers.GetByIdAsync(customerId, context.CancellationToken);
        // Unlike the two checks above, a failed lookup returns without logging anything.
        if (customerResult.IsError)
            return (new PatientFileSummaryResponse(), 79);

        var customer = customerResult.Value;

        // Fetch active clinical profile (ignoring archived ones)
        var profilesResult = await _profiles.ListForCustomerAsync(customerId, context.CancellationToken);
        // The first profile in repository order whose status is Active or Closed is used. If
        // listing fails or nothing matches, profile is null, and later the birth date and summary
        // become empty and the episode count becomes 0.
        var profile = profilesResult.IsError
            ? null
            : profilesResult.Value.FirstOrDefault(p =>
                p.Status is PatientFileLifecycleStatus.Active or PatientFileLifecycleStatus.Closed);

        // Count clinical episodes
        int episodesCount = 0;
        if (profile != null)
        {
            // If listing the episodes fails, the count stays 0, so a failure looks the same as a
            // profile with no episodes.
            var episodesResult = await _episodes.ListByProfileAsync(profile.Id, cancellationToken: context.CancellationToken);
            if (!episodesResult.IsError)
            {
                episodesCount = episodesResult.Value.Count;
            }
        }

        // Extract primary contacts
        var phone = customer.Contacts
            .FirstOrDefault(c => c.Type is ContactType.Phone or ContactType.Mobile)?.Value ?? string.Empty;
        // Each contact takes the first match in list order; for the phone, a Mobile contact listed
        // before a Phone contact wins.
        var email = customer.Contacts
            .FirstOrDefault(c => c.Type == ContactType.Email)?.Value ?? string.Empty;

        // Extract anamnesis summary from motivo consulto if available (truncated to 200 chars)
        var anamnesisSummary = string.Empty;
        var motivoDesc = profile?.Components.MotivoConsulto?.Description;
        if (motivoDesc != null && !string.IsNullOrWhiteSpace(motivoDesc))
        {
            // A 250-character description keeps characters 0–199; one of 200 characters or fewer
            // is kept whole. Whitespace-only text leaves the summary empty.
            anamnesisSummary = motivoDesc.Length > 200 ? motivoDesc.Substring(0, 200) : motivoDesc;
        }

        // Each optional value falls back to string.Empty because generated protobuf string setters
        // reject null.
        var res = new PatientFileSummaryResponse
        {
            CustomerId = request.CustomerId,
            FullName = customer.DisplayName ?? string.Empty,
            BirthDate = profile?.LastSnapshot?.BirthDate ?? string.Empty,
            FiscalCode = customer.BillingInfo?.FiscalCode?.Value ?? string.Empty,
            Phone = phone,
            Email = email,
            AnamnesisSummary = anamnesisSummary,
            EpisodesCount = episodesCount,
        };

        return (res, 79);
    }
}
