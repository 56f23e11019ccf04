/*
 * Holds a plan's id and name beside its insurance provider's id and name; the only constructor
 * sets all four together.
 */
namespace gardenor.lims.adminpanel.Branch;

/// <summary>
/// A coverage plan that a branch offers, with its insurance provider.
/// </summary>
public class BranchLinkedCoveragePlanDto
{
    public Guid CoveragePlanId { get; set; }

    public string CoveragePlanName { get; set; }

    public Guid InsuranceProviderId { get; set; }

    public string InsuranceProviderName { get; set; }

    /// <summary>
    /// The two Guids and the two strings share types, so arguments given in the wrong order still
    /// compile.
    /// </summary>
    public BranchLinkedCoveragePlanDto(Guid coveragePlanId, string coveragePlanName, Guid insuranceProviderId, string insuranceProviderName)
    {
        CoveragePlanId = coveragePlanId;
        CoveragePlanName = coveragePlanName;
        InsuranceProviderId = insuranceProviderId;
        InsuranceProviderName = insuranceProviderName;
    }
}
