/*
 * Removes every stored additional-info entry that belongs to the entity named in the event. The
 * manager's filtered query for that entity id is turned into a list and passed to a batch delete.
 * Scope logging adds the tenant and entity ids to the base entries.
 */
using gardenor.lims.adminpanel.LocalEventArgs.AdditionalInfo;
using Microsoft.Extensions.Logging;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace gardenor.lims.adminpanel.AdditionalInfo.EventHandlers;
public class AdditionalInfoValueObjectDeletedLocalEventHandler :
    LocalEventHandlerBase<AdditionalInfoValueObjectDeletedLocalEventHandler, AdditionalInfoValueObjectDeletedLocalEto>
{

    private readonly IAdditionalInfoManager AdditionalInfoManager;

    public AdditionalInfoValueObjectDeletedLocalEventHandler(
        IAdditionalInfoManager additionalInfoManager)
    {
        AdditionalInfoManager = additionalInfoManager;
    }

    public override async Task ProcessEventAsync(AdditionalInfoValueObjectDeletedLocalEto eventData, string tenantName)
    {
        // ToList fixes the set of entries before deleting, so the batch delete gets a finished
        // list rather than a live query.
        var entities = (await AdditionalInfoManager.CreateFilteredQueryAsync(eventData.EntityId)).Value.ToList();

        await AdditionalInfoManager.DeleteManyAsync(entities);
    }

    protected override Dictionary<string, string> GetScopeInformation(AdditionalInfoValueObjectDeletedLocalEto eventData)
    {
        // Dictionary.Add throws if the base entries already contain either key.
        var scopeInformation = base.GetScopeInformation(eventData);

        scopeInformation.Add(
            nameof(eventData.TenantId),
            eventData.TenantId.ToString());

        scopeInformation.Add(
            nameof(eventData.EntityId),
            eventData.EntityId.ToString());

        return scopeInformation;
    }
}
