/*
 * Turns an event carrying (type id, value) pairs for one entity into additional-info entities and
 * stores them in one batch. For each pair it loads the matching additional-info type and copies
 * into a creation DTO the type's name, its validation pattern and the obligatoriness that applies
 * to the event's entity type. It then maps each DTO to an entity and hands the whole list to the
 * manager in a single call. The scope dictionary adds the tenant and entity ids to whatever the
 * base handler supplies.
 */
using gardenor.lims.adminpanel.AdditionalInfoType;
using gardenor.lims.adminpanel.Args.AdditionalInfo;
using gardenor.lims.adminpanel.Enums;
using gardenor.lims.adminpanel.LocalEventArgs.AdditionalInfo;
using Microsoft.Extensions.Logging;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace gardenor.lims.adminpanel.AdditionalInfo.EventHandlers;
public class AdditionalInfoValueObjectAddedLocalEventHandler :
    LocalEventHandlerBase<AdditionalInfoValueObjectAddedLocalEventHandler, AdditionalInfoValueObjectAddedLocalEto>
{

    private readonly IAdditionalInfoManager AdditionalInfoManager;
    /// <summary>
    /// Supplies, per type id, the name, validation pattern and the obligatoriness settings for each
    /// kind of entity.
    /// </summary>
    private readonly IAdditionalInfoTypeManager AdditionalInfoTypeManager;

    public AdditionalInfoValueObjectAddedLocalEventHandler(
        IAdditionalInfoManager additionalInfoManager,
        IAdditionalInfoTypeManager additionalInfoTypeManager)
    {
        AdditionalInfoManager = additionalInfoManager;
        AdditionalInfoTypeManager = additionalInfoTypeManager;
    }

    public override async Task ProcessEventAsync(AdditionalInfoValueObjectAddedLocalEto eventData, string tenantName)
    {
        // Each pair is read as Item1 = type id and Item2 = value. The async lambda yields one task
        // per pair, and the next Select reads its Result at once, so ToList waits for each lookup
        // in turn and keeps the event's order. An empty pair list gives an empty batch.
        var createAdditionalInfoList = eventData.AdditionalInfo
                .Select(async x =>
                {
                    var additionalInfoType = await AdditionalInfoTypeManager.GetAsync(x.Item1);

                    // The one-letter entity type code picks which obligatoriness setting of the
                    // type applies. For example, "P" reads PatientObligatoriness, and any code not
                    // listed falls back to Optional.
                    return new CreateAdditionalInfoDto
                    {
                        AdditionalInfoValue = x.Item2,
                        EntityType = eventData.EntityType,
                        EntityTypeId = eventData.EntityId,
                        AdditionalInfoTypeId = x.Item1,
                        AdditionalInfoTypeName = additionalInfoType.Value.Name,
                        ValidationRegex = additionalInfoType.Value.ValidationRegex,
                        Obligatoriness = eventData.EntityType switch
                        {
                            "U" => additionalInfoType.Value.UserObligatoriness,
                            "P" => additionalInfoType.Value.PatientObligatoriness,
                            "D" => additionalInfoType.Value.DoctorObligatoriness,
                            "H" => additionalInfoType.Value.PhlebotomistObligatoriness,
                            "B" => additionalInfoType.Value.BranchObligatoriness,
                            "R" => additionalInfoType.Value.RegistrationObligatoriness,
                            "I" => additionalInfoType.Value.InsuranceProviderObligatoriness,
                            _ => ObligatorinessEnum.Optional
                        }
                    };
                })
                .Select(t => t.Result).ToList();

        // Every DTO is turned into an entity through AdditionalInfoEntity.Create, field for field,
        // before any of them is saved.
        var additionalInfoEntities = createAdditionalInfoList.Select(dto =>
            AdditionalInfoEntity.Create(new CreateAdditionalInfoArgs
            {
                Id = default,
                AdditionalInfoValue = dto.AdditionalInfoValue,
                EntityType = dto.EntityType,
                EntityTypeId = dto.EntityTypeId,
                AdditionalInfoTypeId = dto.AdditionalInfoTypeId,
                AdditionalInfoTypeName = dto.AdditionalInfoTypeName,
                ValidationRegex = dto.ValidationRegex,
                Obligatoriness = dto.Obligatoriness
            })).ToList();

        // All entities go to the manager together, and the log line below is written only after
        // this call returns.
        var createdEntities = (await AdditionalInfoManager.CreateManyAsync(additionalInfoEntities)).Value;
        Logger.LogInformation(
            "Additional Info created Successfully, Service : {service}, Method : {method}",
            nameof(AdditionalInfoValueObjectAddedLocalEventHandler),
            nameof(HandleEventAsync)
        );
    }

    protected override Dictionary<string, string> GetScopeInformation(AdditionalInfoValueObjectAddedLocalEto eventData)
    {
        // Starts from the base handler's entries. Dictionary.Add throws if the base already holds
        // a TenantId or EntityId key.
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
