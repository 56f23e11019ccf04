using gardenor.lims.adminpanel.Enums;

namespace gardenor.lims.adminpanel.Args.CoveragePlanService;

public class CreateUpdateCoveragePlanServiceValueObjectArgs
{
    public Guid ServiceId { get; set; }

    public string ServiceCode { get; set; }

    public string ServiceHisCode { get; set; }

    public string ServiceName { get; set; }

    public ServiceTypeEnum ServiceType { get; set; }

    public bool IsPrintable { get; set; }

    public bool IsProfile { get; set; }

    // Not every caller gives it: a new row is then active, an updated one keeps its value.
    public bool? IsActive { get; set; }
}
