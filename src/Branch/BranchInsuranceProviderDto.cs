/*
 * Holds the id and optional name of a branch's default insurance provider, both set by the
 * constructor.
 */
namespace gardenor.lims.adminpanel.Branch;

/// <summary>
/// A branch's default insurance provider.
/// </summary>
public class BranchInsuranceProviderDto
{
    public Guid InsuranceProviderId { get; set; }

    public string? InsuranceProviderName { get; set; }

    public BranchInsuranceProviderDto(Guid insuranceProviderId, string? insuranceProviderName)
    {
        InsuranceProviderId = insuranceProviderId;
        InsuranceProviderName = insuranceProviderName;
    }
}
