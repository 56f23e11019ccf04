/*
 * The price list reference nested in service entry input: id, code, name and active status.
 */
namespace gardenor.lims.adminpanel.Args.MainPriceListService;

public class CreateMainPriceListValueObjectArgs
{
    public Guid Id { get; set; }

    public string Code { get; set; }

    public string Name { get; set; }

    public bool ActiveStatus { get; set; }
}
