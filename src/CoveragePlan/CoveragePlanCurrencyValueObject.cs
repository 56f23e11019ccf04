namespace gardenor.lims.adminpanel.CoveragePlan;

/// <summary>
/// The currency of a coverage plan, with a copy of its code and name.
/// </summary>
public record CoveragePlanCurrencyValueObject(Guid CurrencyId, string CurrencyCode, string CurrencyName);
