/*
 * A coverage plan as returned to callers, with every property set through one constructor and
 * mirroring CoveragePlanEntity's fields. The insurance provider and currency come as
 * CoveragePlanValueObjectDto, and the three price list slots as nullable CoveragePlanPriceListDto.
 * The linked requirements form is cut down to a nullable id.
 */
namespace gardenor.lims.adminpanel.CoveragePlan;

public class CoveragePlanDto : EntityDto<Guid>
{
    public string Code { get; set; }

    public string Name { get; set; }

    public bool Active { get; set; }

    public bool IsDefault { get; set; }

    public bool LockSynchronization { get; set; }

    public bool NotificationSkipped { get; set; }

    /// <summary>
    /// The request limit per patient is a count held as an int, while the coverage limits below are
    /// decimal amounts.
    /// </summary>
    public int MaximumRequestLimitPerPatient { get; set; }

    public decimal MaximumCoverageLimitPerRequest { get; set; }

    public decimal MaximumCoverageLimitPatientPerMonth { get; set; }

    public decimal MaximumCoverageLimitPatientPerYear { get; set; }

    public int MaximumServicesNumber { get; set; }

    /// <summary>
    /// Carries only the form's id; the entity's form value object also holds a name, which is not
    /// passed on here.
    /// </summary>
    public Guid? LinkedRequirementsFormId { get; set; }

    public CoveragePlanValueObjectDto InsuranceProvider { get; set; }

    public CoveragePlanValueObjectDto Currency { get; set; }

    /// <summary>
    /// Pricing checks these slots in order, parent first, then complementary, then last
    /// complementary, and any of them may be empty.
    /// </summary>
    public CoveragePlanPriceListDto? ParentCoveragePlan { get; set; }

    public CoveragePlanPriceListDto? ComplementaryCoveragePlan { get; set; }

    public CoveragePlanPriceListDto? LastComplementaryCoveragePlan { get; set; }

    /// <summary>
    /// Each entry repeats the plan's id and code next to the branch's fields.
    /// </summary>
    public List<CoveragePlanBranchDto> AllowedBranches { get; set; }

    public CoveragePlanDto(Guid id, string code, string name, bool active, bool isDefault, bool lockSynchronization,
        bool notificationSkipped, int maximumRequestLimitPerPatient, decimal maximumCoverageLimitPerRequest,
        decimal maximumCoverageLimitPatientPerMonth, decimal maximumCoverageLimitPatientPerYear, int maximumServicesNumber,
        Guid? linkedRequirementsFormId, CoveragePlanValueObjectDto insuranceProvider, CoveragePlanValueObjectDto currency,
        CoveragePlanPriceListDto? parentCoveragePlan, CoveragePlanPriceListDto? complementaryCoveragePlan,
        CoveragePlanPriceListDto? lastComplementaryCoveragePlan, List<CoveragePlanBranchDto> allowedBranches)
    {
        Id = id;
        Code = code;
        Name = name;
        Active = active;
        IsDefault = isDefault;
        LockSynchronization = lockSynchronization;
        NotificationSkipped = notificationSkipped;
        MaximumRequestLimitPerPatient = maximumRequestLimitPerPatient;
        MaximumCoverageLimitPerRequest = maximumCoverageLimitPerRequest;
        MaximumCoverageLimitPatientPerMonth = maximumCoverageLimitPatientPerMonth;
        MaximumCoverageLimitPatientPerYear = maximumCoverageLimitPatientPerYear;
        MaximumServicesNumber = maximumServicesNumber;
        LinkedRequirementsFormId = linkedRequirementsFormId;
        InsuranceProvider = insuranceProvider;
        Currency = currency;
        ParentCoveragePlan = parentCoveragePlan;
        ComplementaryCoveragePlan = complementaryCoveragePlan;
        LastComplementaryCoveragePlan = lastComplementaryCoveragePlan;
        AllowedBranches = allowedBranches;
    }
}
