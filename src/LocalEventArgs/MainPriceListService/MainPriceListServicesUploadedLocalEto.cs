/*
 * A main price list's services were uploaded; carries only the list id.
 */
namespace gardenor.lims.adminpanel.LocalEventArgs.MainPriceListService;

public class MainPriceListServicesUploadedLocalEto
{
    public Guid TenantId { get; set; }

    public Guid MainPriceListId { get; set; }
}
