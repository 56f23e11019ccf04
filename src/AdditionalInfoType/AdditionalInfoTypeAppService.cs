/*
 * Provides create, read, list and update operations for additional info type records, handing
 * storage and querying to the injected manager and turning entities into DTOs through the mapper's
 * extension methods. Each method wraps its output in a FluentResults result and converts it with
 * ToResultDto, so callers get success or errors in one envelope. Create and update first build
 * argument objects from the input DTO. Only update publishes a local event, and only after the
 * manager reports success. Listing counts the filtered query before sorting and paging, so the
 * total covers every match.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using gardenor.lims.adminpanel.Args.AdditionalInfoType;
using gardenor.lims.adminpanel.LocalEventArgs.AdditionalInfoType;
using gardenor.lims.adminpanel.PagedResultToSelectTwo;
using gardenor.lims.adminpanel.Permissions;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.Logging;
using Volo.Abp.Application.Dtos;
using Volo.Abp.Application.Services;
using Volo.Abp.EventBus.Local;

namespace gardenor.lims.adminpanel.AdditionalInfoType
{
    public class AdditionalInfoTypeAppService : ApplicationService, IAdditionalInfoTypeAppService
    {
        /// <summary>
        /// Source of entities and queries; every operation here goes through it.
        /// </summary>
        private readonly IAdditionalInfoTypeManager AdditionalInfoTypeManager;
        /// <summary>
        /// Used only by UpdateAsync, to announce a completed change to in-process handlers.
        /// </summary>
        private readonly ILocalEventBus LocalEventBus;

        public AdditionalInfoTypeAppService(
            IAdditionalInfoTypeManager additionalInfoTypeManager,
            ILocalEventBus localEventBus)
        {
            AdditionalInfoTypeManager = additionalInfoTypeManager;
            LocalEventBus = localEventBus;
        }

        public async Task<ResultDto<AdditionalInfoTypeDto>> GetAsync(Guid id)
        {
            var entity = await AdditionalInfoTypeManager.GetAsync(id);
            return FluentResults.Result.Ok(entity.Value.ToAdditionalInfoTypeDto()).ToResultDto();
        }
        public async Task<ResultDto<PagedResultDto<AdditionalInfoTypeDto>>> GetListAsync(
            AdditionalInfoTypeGetListDto input)
        {
            // The list input is mapped to filter arguments, and the manager returns a result whose
            // Value is a query that has not yet been executed.
            var filteredQuery = (await AdditionalInfoTypeManager
                .CreateFilteredQuery(input.ToAdditionalInfoTypeCreateFilteredQueryArgs())).Value;
            
            // Counting happens before sorting and paging so TotalCount reflects all matches: with
            // 37 matches, SkipCount 20 and MaxResultCount 10, Items holds 10 entries but
            // TotalCount is 37.
            var totalCount = await AsyncExecuter.CountAsync(filteredQuery);

            // Sorting is applied before paging so that each page is cut from the ordered sequence.
            filteredQuery = filteredQuery.ApplySorting(input.Sorting)
                .ApplyPaging(input.SkipCount, input.MaxResultCount);
            
            // The query is executed here, through AsyncExecuter.
            var entities = await AsyncExecuter.ToListAsync(filteredQuery);

            var response = new PagedResultDto<AdditionalInfoTypeDto>
            {
                Items = entities.Select(x => x.ToAdditionalInfoTypeDto()).ToList(),
                TotalCount = totalCount
            };
            return FluentResults.Result.Ok(response).ToResultDto();
            }
        
        public async Task<ResultDto<List<SelectTwoDto<Guid>>>> GetAdditionalInfoTypesSelectTwoListAsync(string entityType)
{
    // entityType is passed to the manager, which decides how it scopes the query.
    var additionalInfoTypeQuery = await AdditionalInfoTypeManager.GetQueryableAsync(entityType);

    // Only Id and Name are projected into id/text pairs, and the projection is part of the query
    // that ToListAsync runs.
    var listResult = await additionalInfoTypeQuery
        .Select(c => new SelectTwoDto<Guid>(c.Id) { Text = c.Name })
        .ToListAsync();

    return FluentResults.Result.Ok(listResult).ToResultDto();
}

        
        
        
        public async Task<ResultDto<List<AdditionalInfoTypeDto>>> GetAdditionalInfoTypesListAsync(string entityType)
        {
            var additionalInfoTypeQuery = await AdditionalInfoTypeManager.GetQueryableAsync(entityType);
            // Materialises with a synchronous ToList and maps each matching entity to a full DTO,
            // unlike the id/text projection above.
            var additionalInfoTypeDtoList=additionalInfoTypeQuery.Select(x => x.ToAdditionalInfoTypeDto()).ToList();
            return FluentResults.Result.Ok(additionalInfoTypeDtoList)
                .ToResultDto();
        }
        
        
        public async Task<ResultDto<AdditionalInfoTypeDto>> CreateAsync(CreateAdditionalInfoTypeDto input)
        {
            var createAdditionalInfoTypeArgs = new CreateAdditionalInfoTypeArgs
            {
                Id = GuidGenerator.Create(),
                Name = input.Name,
                ValidationRegex = input.ValidationRegex,
                UserObligatoriness = input.UserObligatoriness,
                PatientObligatoriness = input.PatientObligatoriness,
                DoctorObligatoriness = input.DoctorObligatoriness,
                PhlebotomistObligatoriness = input.PhlebotomistObligatoriness,
                BranchObligatoriness = input.BranchObligatoriness,
                RegistrationObligatoriness = input.RegistrationObligatoriness,
                InsuranceProviderObligatoriness = input.InsuranceProviderObligatoriness
            };
            
            // The entity's own factory builds it from the arguments; the manager can still reject
            // it.
            var additionalInfoTypeEntity = AdditionalInfoTypeEntity.Create(createAdditionalInfoTypeArgs);

            var entity = await AdditionalInfoTypeManager.CreateAsync(additionalInfoTypeEntity);

            // The manager's errors are passed through unchanged as a failed result.
            if (entity.IsFailed) return FluentResults.Result.Fail<AdditionalInfoTypeDto>(entity.Errors).ToResultDto();


            // Reached only on success, so ValueOrDefault holds the created entity.
            return FluentResults.Result.Ok(AdditionalInfoTypeMapper.ToAdditionalInfoTypeDto(entity.ValueOrDefault))
                .ToResultDto();
        }

        public async Task<ResultDto<AdditionalInfoTypeDto>> UpdateAsync(Guid id, UpdateAdditionalInfoTypeDto input)
        {
            // The stored entity is loaded first, because the manager applies the update arguments
            // to an existing instance.
            var additionalInfoTypeEntity = (await AdditionalInfoTypeManager.GetAsync(id)).Value;

            var updateAdditionalInfoTypeArgs = new UpdateAdditionalInfoTypeArgs
            {
                Name = input.Name,
                ValidationRegex = input.ValidationRegex,
                UserObligatoriness = input.UserObligatoriness,
                PatientObligatoriness = input.PatientObligatoriness,
                DoctorObligatoriness = input.DoctorObligatoriness,
                PhlebotomistObligatoriness = input.PhlebotomistObligatoriness,
                BranchObligatoriness = input.BranchObligatoriness,
                RegistrationObligatoriness = input.RegistrationObligatoriness,
                InsuranceProviderObligatoriness = input.InsuranceProviderObligatoriness
            };

            var entity = await AdditionalInfoTypeManager.UpdateAsync(additionalInfoTypeEntity, updateAdditionalInfoTypeArgs);
            
            if (entity.IsFailed)
                return FluentResults.Result.Fail<AdditionalInfoTypeDto>(entity.Errors).ToResultDto();
            
            // The event carries the values from the manager's returned entity rather than the raw
            // input; a null TenantId is sent as Guid.Empty.
            await LocalEventBus.PublishAsync(new AdditionalInfoTypeUpdatedLocalEto
            {
                TenantId = entity.Value.TenantId ?? Guid.Empty,
                Id = entity.Value.Id,
                Name = entity.Value.Name,
                ValidationRegex = entity.Value.ValidationRegex,
                UserObligatoriness = entity.Value.UserObligatoriness,
                PatientObligatoriness = entity.Value.PatientObligatoriness,
                DoctorObligatoriness = entity.Value.DoctorObligatoriness,
                PhlebotomistObligatoriness = entity.Value.PhlebotomistObligatoriness,
                BranchObligatoriness = entity.Value.BranchObligatoriness,
                RegistrationObligatoriness = entity.Value.RegistrationObligatoriness,
                InsuranceProviderObligatoriness = entity.Value.InsuranceProviderObligatoriness
            });
            
            Logger.LogDebug("AdditionalInfoTypeUpdatedLocalEto Event Published");

            return FluentResults.Result.Ok(AdditionalInfoTypeMapper.ToAdditionalInfoTypeDto(entity.ValueOrDefault))
                .ToResultDto();
        }
    }
}
