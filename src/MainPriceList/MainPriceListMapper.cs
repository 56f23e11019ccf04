/*
 * Extension methods that turn a main price list entity, together with its log entries, and a
 * single log value object into the DTOs returned by the application service.
 */
using System;
using System.Linq;
using gardenor.lims.adminpanel.Shared;

namespace gardenor.lims.adminpanel.MainPriceList;
public static class MainPriceListMapper
{
    /// <summary>
    /// ToList materializes the log DTOs, so the DTO holds its own list rather than a deferred
    /// projection over the entity's collection.
    /// </summary>
    public static MainPriceListDto ToMainPriceListDto(this MainPriceListEntity source)
    {
        return new MainPriceListDto(
            id: source.Id,
            code: source.Code,
            name: source.Name,
            note: source.Note,
            activeStatus: source.ActiveStatus,
            // Projecting the MainPriceListLogValueObject items to a List<MainPriceListLogDto>
            mainPriceListLogs: source.MainPriceListLogs.Select(x => x.ToMainPriceListLogDto()).ToList());
    }

    /// <summary>
    /// Copies each field one to one. The only renamed value is CreatorName, which fills the creator
    /// parameter.
    /// </summary>
    public static MainPriceListLogDto ToMainPriceListLogDto(this MainPriceListLogValueObject source)
    {
        return new MainPriceListLogDto
        (
            mainPriceListId: source.MainPriceListId,
            mainPriceListCode: source.MainPriceListCode,
            mainPriceListName: source.MainPriceListName,
            action: source.Action,
            serviceId: source.ServiceId,
            serviceHISCode: source.ServiceHISCode,
            serviceCode: source.ServiceCode,
            serviceName: source.ServiceName,
            serviceOldPrice: source.ServiceOldPrice,
            serviceUpdatedPrice: source.ServiceUpdatedPrice,
            discountPersentage: source.DiscountPersentage,
            raisePercentage: source.RaisePercentage,
            creatorId: source.CreatorId,
            creator: source.CreatorName,
            actionDescription: source.ActionDescription,
            creationTime: source.CreationTime
        );

    }
}
