/*
 * Replaces the additional info of one entity with the pairs carried by the update event. It first
 * deletes every stored entry for the entity id, then builds fresh entries the same way as on
 * creation. Each (type id, value) pair loads its type, takes the type's name, its validation
 * pattern and the obligatoriness for the event's entity type, and becomes an entity. The new
 * entities are saved in one batch. Scope logging adds the tenant and entity ids to the base
 * entries.
 */
using FluentResults;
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
public class AdditionalInfoValueObjectUpdatedLocalEventHandler :
    LocalEventHandlerBase<AdditionalInfoValueObjectUpdatedLocalEventHandler, AdditionalInfoValueObjectUpdatedLocalEto>
{

    private readonly IAdditionalInfoManager AdditionalInfoManager;
    private readonly IAdditionalInfoTypeManager AdditionalInfoTypeManager;

    public AdditionalInfoValueObjectUpdatedLocalEventHandler(
        IAdditionalInfoManager additionalInfoManager,
        IAdditionalInfoTypeManager additionalInfoTypeManager)
    {
        AdditionalInfoManager = additionalInfoManager;
        AdditionalInfoTypeManager = additionalInfoTypeManager;
    }

    public override async Task ProcessEventAsync(AdditionalInfoValueObjectUpdatedLocalEto eventData, string tenantName)
    {

        // The delete comes first so that the batch created below is not matched by this entity-id
        // query. An update with an empty pair list therefore leaves the entity with no additional
        // info.
        var entities = (await AdditionalInfoManager.CreateFilteredQueryAsync(eventData.EntityId)).Value.ToList();

        await AdditionalInfoManager.DeleteManyAsync(entities);

        // Item1 is the type id and Item2 the value. Reading Result right after each async lambda
        // makes the type lookups finish one by one, in event order, before ToList returns.
        var createAdditionalInfoList = eventData.AdditionalInfo.Select(async x =>
        {
            var additionalInfoType = await AdditionalInfoTypeManager.GetAsync(x.Item1);

            // The entity type code chooses the obligatoriness. For example, "D" reads
            // DoctorObligatoriness and "H" reads PhlebotomistObligatoriness, while unlisted codes
            // get Optional.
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
        }).Select(t => t.Result).ToList();

       // DTOs are mapped to entities through AdditionalInfoEntity.Create before any is saved, so
       // all of them reach the manager in one list.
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

        // The success log below is written only after this batch create returns.
        var createdEntities = (await AdditionalInfoManager.CreateManyAsync(additionalInfoEntities)).Value;

        Logger.LogInformation(
            "Additional Info created Successfully, Service : {service}, Method : {method}",
            nameof(AdditionalInfoValueObjectUpdatedLocalEventHandler),
            nameof(HandleEventAsync)
        );
    }

    protected override Dictionary<string, string> GetScopeInformation(AdditionalInfoValueObjectUpdatedLocalEto eventData)
    {
        // Dictionary.Add throws if the base entries already contain a TenantId or EntityId key.
        var scopeInformation = base.GetScopeInformation(eventData);

        scopeInformation.Add(nameof(eventData.TenantId), eventData.TenantId.ToString());

        scopeInformation.Add(nameof(eventData.EntityId), eventData.EntityId.ToString());

        return scopeInformation;
    }
}
