namespace gardenor.lims.adminpanel.CoveragePlan;

/// <summary>
/// The currency or insurance provider of a coverage plan.
/// </summary>
public class CoveragePlanValueObjectDto : EntityDto<Guid>
{
    public string Code { get; set; }

    public string Name { get; set; }

    public CoveragePlanValueObjectDto(Guid id, string code, string name)
    {
        Id = id;
        Code = code;
        Name = name;
    }
}
