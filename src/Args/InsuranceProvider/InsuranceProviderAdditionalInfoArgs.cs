using gardenor.lims.adminpanel.Args.AdditionalInfo;

namespace gardenor.lims.adminpanel.Args.InsuranceProvider;

/// <summary>
/// The full new set of an insurance provider's additional info fields.
/// </summary>
public class InsuranceProviderAdditionalInfoArgs
{
    public Guid InsuranceProviderId { get; set; }

    public string InsuranceProviderCode { get; set; }

    public List<AdditionalInfoValueObjectArgs> AdditionalInfo { get; set; }
}
