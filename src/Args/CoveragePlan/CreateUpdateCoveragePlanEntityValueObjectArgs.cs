namespace gardenor.lims.adminpanel.Args.CoveragePlan;

/// <summary>
/// The currency or insurance provider of a coverage plan: its id, code and name.
/// </summary>
public class CreateUpdateCoveragePlanEntityValueObjectArgs
{
    public Guid Id { get; set; }

    public string Code { get; set; }

    public string Name { get; set; }

    public CreateUpdateCoveragePlanEntityValueObjectArgs(Guid id, string code, string name)
    {
        Id = id;
        Code = code;
        Name = name;
    }
}
