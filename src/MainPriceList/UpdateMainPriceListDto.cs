/*
 * The new name and note; MainPriceListEntity.Update changes nothing else.
 */
namespace gardenor.lims.adminpanel.MainPriceList;

public class UpdateMainPriceListDto
{
    public string Name { get; set; }

    public string Note { get; set; }
}
