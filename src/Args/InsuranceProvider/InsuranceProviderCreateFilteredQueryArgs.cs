/*
 * Insurance provider query filters by id list, code or name, each of them nullable.
 */
namespace gardenor.lims.adminpanel.Args.InsuranceProvider;

public class InsuranceProviderCreateFilteredQueryArgs
{
    public List<Guid>? Ids { get; set; }

    public string? Code { get; set; }

    public string? Name { get; set; }
}
