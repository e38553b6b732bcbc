/*
 * Turns domain enum values and a few string codes into Italian display labels. Each vocabulary is
 * a read-only string-to-string map keyed by the enum member name or raw code, and EnumMaps links
 * most enum types to their map. Get works on a map the caller picks and returns unmapped values
 * unchanged. GetEnumLabel takes a boxed value, finds the map from its runtime enum type and falls
 * back to the member name.
 */
namespace Lorrenix.Infrastructure.Presentation.Converters;

using System;
using System.Collections.Generic;
using Lorrenix.Domain.Appointments;
using Lorrenix.Domain.Customers;
using Lorrenix.Domain.Customers.ValueObjects;
using Lorrenix.Domain.Invoices;
using Lorrenix.Domain.PatientFiles;
using Lorrenix.Domain.PatientFiles.Components;
using Lorrenix.Domain.Privacy;
using Lorrenix.Domain.PurchaseInvoices;
using Lorrenix.Domain.TesseraSanitaria;

/// <summary>
/// Shared Italian-language label vocabulary for domain enums and related codes,
/// so the maps are defined once.
/// </summary>
internal static class ItalianLabels {
	/// <summary>
	/// Returned only by GetEnumLabel for a null input; Get returns an empty string for null
	/// instead.
	/// </summary>
	private const String NotSpecified = "Non specificato";

	/// <summary>
	/// Invoice lifecycle status labels, mirroring the well-established Italian-accounting
	/// vocabulary a commercialista expects.
	/// </summary>
	public static readonly IReadOnlyDictionary<String, String> InvoiceStatus = new Dictionary<String, String> {
		["Draft"] = "Bozza",
		["ReadyToSend"] = "Pronta per invio",
		["Sent"] = "Inviata",
		["Delivered"] = "Consegnata",
		["Accepted"] = "Accettata",
		["Rejected"] = "Rifiutata",
		["Cancelled"] = "Annullata",
	};

	/// <summary>
	/// SDI receipt state codes (the <c>Stato</c> element of an <c>IdentificativoSdI</c>
	/// receipt) and their Italian label.
	/// </summary>
	public static readonly IReadOnlyDictionary<String, String> SdiStato = new Dictionary<String, String> {
		["INVI"] = "In attesa SDI",
		["PREN"] = "Prenotata",
		["CONS"] = "Consegnata SDI",
		["NONC"] = "Non consegnata",
		["ACCE"] = "Accettata SDI",
		["RIFI"] = "Rifiutata SDI",
		["DECO"] = "Decorsa SDI",
		["ERRO"] = "Errore SDI",
	};

	/// <summary>
	/// Keys must match the enum member names exactly, because GetEnumLabel looks them up with
	/// Enum.GetName. A member with no key here is shown under its English name.
	/// </summary>
	public static readonly IReadOnlyDictionary<String, String> InvoiceType = new Dictionary<String, String> {
		["Invoice"] = "Fattura",
		["CreditNote"] = "Nota di credito",
		["Fee"] = "Parcella",
		["SelfBilledReverseCharge"] = "Reverse charge interno",
		["SelfBilledForeignService"] = "Autofattura servizi estero",
		["SelfBilledRegularization"] = "Autofattura regolarizzazione",
	};

	/// <summary>
	/// Keys are compared with the default ordinal, case-sensitive comparer, so "person" finds no
	/// label and is returned as it stands.
	/// </summary>
	public static readonly IReadOnlyDictionary<String, String> CustomerType = new Dictionary<String, String> {
		["Company"] = "Azienda",
		["Person"] = "Persona fisica",
	};

	/// <summary>
	/// Not registered in EnumMaps, so only Get with this map passed in reaches it.
	/// </summary>
	public static readonly IReadOnlyDictionary<String, String> Gender = new Dictionary<String, String> {
		["M"] = "Maschio",
		["F"] = "Femmina",
	};

	public static readonly IReadOnlyDictionary<String, String> ContactType = new Dictionary<String, String> {
		["Email"] = "E-mail",
		["Phone"] = "Telefono",
		["Mobile"] = "Cellulare",
		["Fax"] = "Fax",
		["Pec"] = "PEC",
		["Website"] = "Sito web",
	};

	public static readonly IReadOnlyDictionary<String, String> AddressType = new Dictionary<String, String> {
		["Residence"] = "Residenza",
		["Domicile"] = "Domicilio",
		["RegisteredOffice"] = "Sede legale",
		["OperationalSite"] = "Sede operativa",
		["Shipping"] = "Spedizione",
		["Billing"] = "Fatturazione",
	};

	/// <summary>
	/// Each label equals its key, so a lookup here gives the same text as the fallback would.
	/// </summary>
	public static readonly IReadOnlyDictionary<String, String> ProfessionalProfile = new Dictionary<String, String> {
		["Osteopata"] = "Osteopata",
		["Fisioterapista"] = "Fisioterapista",
		["Medico"] = "Medico",
		["Psicologo"] = "Psicologo",
		["Nutrizionista"] = "Nutrizionista",
	};

	public static readonly IReadOnlyDictionary<String, String> OnsetKind = new Dictionary<String, String> {
		["Traumatic"] = "Traumatica",
		["Gradual"] = "Graduale",
		["Other"] = "Altro",
	};

	public static readonly IReadOnlyDictionary<String, String> PainQuality = new Dictionary<String, String> {
		["Stabbing"] = "Puntorio",
		["Dull"] = "Sordo",
		["Burning"] = "Bruciante",
		["Throbbing"] = "Pulsante",
		["Other"] = "Altro",
	};

	public static readonly IReadOnlyDictionary<String, String> Handedness = new Dictionary<String, String> {
		["RightHanded"] = "Destrimane",
		["LeftHanded"] = "Mancino",
		["Ambidextrous"] = "Ambidestro",
	};

	public static readonly IReadOnlyDictionary<String, String> RiskLevel = new Dictionary<String, String> {
		["None"] = "Assente",
		["Passive"] = "Passivo",
		["Active"] = "Attivo",
		["Imminent"] = "Imminente",
	};

	public static readonly IReadOnlyDictionary<String, String> AllergyCategory = new Dictionary<String, String> {
		["Drug"] = "Farmaco",
		["Food"] = "Alimento",
		["Environmental"] = "Ambientale",
		["Other"] = "Altro",
	};

	/// <summary>
	/// Shares labels such as "Pronta per invio" with InvoiceStatus but stays a separate map, so
	/// either can change without affecting the other.
	/// </summary>
	public static readonly IReadOnlyDictionary<String, String> StsSubmissionStatus = new Dictionary<String, String> {
		["PendingDecision"] = "In attesa",
		["ReadyToSend"] = "Pronta per invio",
		["Sent"] = "Inviata",
		["Excluded"] = "Esclusa",
		["Failed"] = "Fallita",
	};

	public static readonly IReadOnlyDictionary<String, String> ConsentTreatmentCategory = new Dictionary<String, String> {
		["GeneralPersonalData"] = "Dati anagrafici e contatti",
		["MarketingCommunications"] = "Comunicazioni marketing",
		["ThirdPartyDataSharing"] = "Condivisione con soggetti terzi",
		["ClinicalFile"] = "Cartella clinica",
		["Other"] = "Altro",
	};

	/// <summary>
	/// The same key can carry different labels in different maps, so callers must pick the map that
	/// matches the value's type.
	/// </summary>
	public static readonly IReadOnlyDictionary<String, String> PurchaseInvoiceStatus = new Dictionary<String, String> {
		["Draft"] = "Bozza",
		["Registered"] = "Registrata",
		["Paid"] = "Pagata",
		["Discarded"] = "Scartata",
	};

	/// <summary>
	/// <see cref="ClinicalEpisodeStatus"/> labels.
	/// </summary>
	public static readonly IReadOnlyDictionary<String, String> ClinicalEpisodeStatus = new Dictionary<String, String> {
		["Open"] = "Aperto",
		["Closed"] = "Chiuso",
	};

	/// <summary>
	/// <see cref="PatientFileLifecycleStatus"/> labels — a separate enum with its own Italian
	/// label set, distinct from <see cref="ClinicalEpisodeStatus"/> despite sharing the word "Closed".
	/// </summary>
	public static readonly IReadOnlyDictionary<String, String> PatientFileLifecycleStatus = new Dictionary<String, String> {
		["Draft"] = "Bozza",
		["Active"] = "Attiva",
		["Closed"] = "Chiusa",
		["Archived"] = "Archiviata",
	};

	/// <summary>
	/// Registered in EnumMaps below; a new map needs an entry there as well before GetEnumLabel
	/// uses it.
	/// </summary>
	public static readonly IReadOnlyDictionary<String, String> AppointmentOutcome = new Dictionary<String, String> {
		["Attended"] = "Presente",
		["LateArrival"] = "In ritardo",
		["NoShow"] = "Non presentato",
		["Rescheduled"] = "Spostato",
	};

	/// <summary>Per-enum-type Italian label maps.</summary>
	public static readonly IReadOnlyDictionary<Type, IReadOnlyDictionary<String, String>> EnumMaps =
		new Dictionary<Type, IReadOnlyDictionary<String, String>> {
			[typeof(InvoiceStatus)] = InvoiceStatus,
			[typeof(InvoiceType)] = InvoiceType,
			[typeof(CustomerType)] = CustomerType,
			[typeof(AddressType)] = AddressType,
			[typeof(ContactType)] = ContactType,
			[typeof(PurchaseInvoiceStatus)] = PurchaseInvoiceStatus,
			[typeof(ClinicalEpisodeStatus)] = ClinicalEpisodeStatus,
			[typeof(PatientFileLifecycleStatus)] = PatientFileLifecycleStatus,
			[typeof(ProfessionalProfile)] = ProfessionalProfile,
			[typeof(OnsetKind)] = OnsetKind,
			[typeof(PainQuality)] = PainQuality,
			[typeof(Handedness)] = Handedness,
			[typeof(RiskLevel)] = RiskLevel,
			[typeof(AllergyCategory)] = AllergyCategory,
			[typeof(StsSubmissionStatus)] = StsSubmissionStatus,
			[typeof(ConsentTreatmentCategory)] = ConsentTreatmentCategory,
			[typeof(AppointmentOutcome)] = AppointmentOutcome,
		};

	/// <summary>
	/// Resolves a <paramref name="value"/> to its Italian label from <paramref name="map"/>,
	/// falling back to the value itself when there is no mapping.
	/// </summary>
	public static String Get(IReadOnlyDictionary<String, String> map, String? value) {
		// The null check comes first because TryGetValue on a Dictionary throws for a null key.
		// Example: Get(InvoiceStatus, "Sent") gives "Inviata", and Get(InvoiceStatus, "Unknown")
		// falls through and gives "Unknown".
		if (value is not null && map.TryGetValue(value, out var label)) return label;
		// A null value becomes an empty string, not NotSpecified.
		return value ?? String.Empty;
	}

	/// <summary>
	/// Best-effort Italian label for an arbitrary <see cref="Enum"/> <paramref name="value"/>:
	/// looks up its enum type in <see cref="EnumMaps"/> and falls back to the enum's own
	/// member name.
	/// </summary>
	public static String GetEnumLabel(Object? value) {
		// Static field initializers run in textual order, so EnumMaps must stay below every map it
		// references or it would capture nulls.
		if (value is null) return NotSpecified;
		// A non-enum object is shown through its own ToString. A null from that override becomes
		// an empty string.
		if (value is not Enum enumValue) return value.ToString() ?? String.Empty;

		// The runtime type is used, so a boxed enum passed as Object still finds its own map.
		var name = Enum.GetName(enumValue.GetType(), enumValue);
		// GetName returns null when the value is not a defined member, such as an integer cast to
		// the enum type or combined flags. ToString then gives the number or the flag list, e.g.
		// "99".
		if (name is null) return enumValue.ToString();
		// Both lookups must succeed. An enum type missing from EnumMaps, or a member missing from
		// its map, returns the English member name, e.g. "Sent" if InvoiceStatus were unmapped.
		return EnumMaps.TryGetValue(enumValue.GetType(), out var map) && map.TryGetValue(name, out var label)
			? label
			: name;
	}
}
