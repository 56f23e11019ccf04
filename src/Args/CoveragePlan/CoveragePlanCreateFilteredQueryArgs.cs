/*
 * Filter values for a coverage plan query, each nullable so it can be left unset.
 */
namespace gardenor.lims.adminpanel.Args.CoveragePlan;

public class CoveragePlanCreateFilteredQueryArgs
{
    public Guid? ProviderId { get; set; }

    public string? Name { get; set; }

    public List<Guid>? Ids { get; set; }

    public Guid? CurrencyId { get; set; }
}
