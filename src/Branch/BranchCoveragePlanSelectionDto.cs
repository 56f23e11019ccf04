namespace gardenor.lims.adminpanel.Branch;

/// <summary>
/// A coverage plan to pick for a branch, and whether the branch offers it already.
/// </summary>
public class BranchCoveragePlanSelectionDto : EntityDto<Guid>
{
    public string Code { get; set; }

    public string Name { get; set; }

    public Guid InsuranceProviderId { get; set; }

    public string InsuranceProviderName { get; set; }

    public bool Active { get; set; }

    public bool IsLinked { get; set; }

    public BranchCoveragePlanSelectionDto(Guid id, string code, string name, Guid insuranceProviderId, string insuranceProviderName, bool active,
        bool isLinked)
    {
        Id = id;
        Code = code;
        Name = name;
        InsuranceProviderId = insuranceProviderId;
        InsuranceProviderName = insuranceProviderName;
        Active = active;
        IsLinked = isLinked;
    }
}
