/*
 * Fields for a new main price list: code, name, note and starting active status.
 */
namespace gardenor.lims.adminpanel.MainPriceList;

public class CreateMainPriceListDto
{
    public string Code { get; set; }

    public string Name { get; set; }

    public string Note { get; set; }

    public bool ActiveStatus { get; set; }
}
