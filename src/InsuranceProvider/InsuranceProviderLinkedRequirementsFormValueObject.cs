namespace gardenor.lims.adminpanel.InsuranceProvider;

/// <summary>
/// The requirements form linked to an insurance provider, with a copy of its name.
/// </summary>
public record InsuranceProviderLinkedRequirementsFormValueObject(Guid LinkedRequirementsFormId, string? LinkedRequirementsFormName);
