/*
 * Exposes service catalogue records for reading, searching, paging, creating, updating and
 * deleting, with every result wrapped in a ResultDto and all storage going through
 * IServiceManager. For any service whose ServiceType is not External, each write also calls an
 * anti-corruption service that is resolved lazily at the point of use. A normal create adds an
 * analysis there and overwrites the service Code with the returned LisAnalysisId. A migrator
 * create instead adds a mapping keyed by the numeric Code, while update pushes the changed fields
 * and delete removes the mapping. The local write always runs first, and a failure on the
 * integration side rolls back the current unit of work, so both sides stay unchanged.
 */
using FluentResults;
using GARDENOR.LIS.AntiCorruption.DTOs.AnalysisMapping;
using GARDENOR.LIS.AntiCorruption.DTOs.ExternalServiceMapping;
using GARDENOR.LIS.AntiCorruption.Services;
using gardenor.lims;
using gardenor.lims.adminpanel.Args.Service;
using gardenor.lims.adminpanel.Enums;
using gardenor.lims.adminpanel.EtoModels.Pathology.Services;
using gardenor.lims.adminpanel.PagedResultToSelectTwo;
using gardenor.lims.shared;
using Microsoft.AspNetCore.Authorization;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.Logging;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using System.Threading.Tasks;
using Volo.Abp;
using Volo.Abp.Application.Dtos;
using Volo.Abp.Application.Services;
using Volo.Abp.Domain.Entities;
using Volo.Abp.EventBus.Distributed;
using ServiceEntity = gardenor.lims.adminpanel.Service.ServiceEntity;

namespace gardenor.lims.adminpanel.Service
{
    #region Service
    public class ServiceServiceAppService : ApplicationService, IServiceServiceAppService
    {

        /// <summary>
        /// The source of every query and write here; each search and lookup begins from its
        /// GetQueryableAsync.
        /// </summary>
        private readonly IServiceManager ServiceManager;
        /// <summary>
        /// Used only to raise pathology update events in UpdateAsync.
        /// </summary>
        private readonly IDistributedEventBus DistributedEventBus;

        public ServiceServiceAppService(IServiceManager serviceManager, IDistributedEventBus distributedEventBus)
        {
            ServiceManager = serviceManager;
            DistributedEventBus = distributedEventBus;
        }

        /// <summary>
        /// Reads Value from the manager's result without checking IsFailed first, so a failed
        /// lookup is not returned as a failed ResultDto.
        /// </summary>
        public async Task<ResultDto<ServiceDto>> GetAsync(Guid id)
        {
            var entity = await ServiceManager.GetAsync(id);

            return Result.Ok(ServiceMapper.ToServiceDto(entity.Value)).ToResultDto();
        }

        public async Task<ResultDto<ServiceDto>> GetByCodeAsync(string code)
        {
            var entity = await ServiceManager.GetByCodeAsync(code);

            return Result.Ok(ServiceMapper.ToServiceDto(entity.Value)).ToResultDto();
        }

        /// <summary>
        /// Passes the manager's yes or no answer through unchanged, wrapped as a successful result.
        /// </summary>
        public async Task<ResultDto<bool>> CheckIfServiceCanBeProfileAsync(Guid serviceId)
        {
            var result = await ServiceManager.CheckIfServiceCanBeProfileAsync(serviceId);
            return Result.Ok(result.Value).ToResultDto();
        }

        public async Task<ResultDto<PagedResultDto<ServiceDto>>> GetListAsync(ServiceGetListDto input)
        {
            var args = ServiceMapper.ToServiceCreateFilteredQueryArgs(input);
            var queryResult = await ServiceManager.CreateFilteredQuery(args);

            var filteredQuery = queryResult.Value;
            // The count is taken before sorting and paging, so TotalCount covers every filtered
            // row and not just the page. For example, with 45 matches, SkipCount 20 and
            // MaxResultCount 10, Items holds rows 21 to 30 and TotalCount is 45.
            var totalCount = await AsyncExecuter.CountAsync(filteredQuery);
            // Sorting is applied before paging so that Skip and Take cut pages from the sorted
            // order.
            filteredQuery = filteredQuery.ApplySorting(input.Sorting);
            filteredQuery = filteredQuery.ApplyPaging(input.SkipCount, input.MaxResultCount);

            var entities = await AsyncExecuter.ToListAsync(filteredQuery);

            return new PagedResultDto<ServiceDto>
            {
                Items = entities.Select(x => ServiceMapper.ToServiceDto(x)).ToList(),
                TotalCount = totalCount
            }.ToResultDto();
        }

        public async Task<ResultDto<List<SelectTwoDto<Guid>>>> GetServicesSelectTwoListAsync()
        {
            // Has no filter, so every service becomes an Id and Name pair, projected inside the
            // query.
            var items = (await ServiceManager.GetQueryableAsync())
                                                    .Select(t => new SelectTwoDto<Guid>(t.Id) { Text = t.Name });

            var services = await items.ToListAsync();

            return Result.Ok(services).ToResultDto();
        }

        public async Task<ResultDto<PagedResultSelectDto<SelectTwoDto<Guid>>>> GetNotProfileServicesForAutoCompleteAsync(string term)
        { 
            var query = await ServiceManager.GetQueryableAsync();
            // Matching is a case-insensitive substring test after trimming both sides, so the term
            // " blo " matches "Blood Count". Services with IsProfile set are excluded.
            var items = query.Where(t=>
                            t.Name.Trim().ToLower().Contains(term.Trim().ToLower())
                            &&
                            t.IsProfile == false
                        ).Select(t => new SelectTwoDto<Guid>(t.Id) { Text = t.Name });

            var resultsList = await items.ToListAsync();
            // There is no paging, so the total passed in always equals the number of items
            // returned.
            return Result.Ok(new PagedResultSelectDto<SelectTwoDto<Guid>>(resultsList.Count(), resultsList)).ToResultDto();
        }

        public async Task<ResultDto<PagedResultSelectDto<SelectTwoDto<Guid>>>> GetServicesForAutoCompleteAsync(string term)
        {
            var query = await ServiceManager.GetQueryableAsync();
            // Uses the same trimmed, case-insensitive match as the non-profile search, but keeps
            // profile services too.
            var items = query.Where(t =>
                            t.Name.Trim().ToLower().Contains(term.Trim().ToLower())
                        ).Select(t => new SelectTwoDto<Guid>(t.Id) { Text = t.Name });

            var resultsList = await items.ToListAsync();
            return Result.Ok(new PagedResultSelectDto<SelectTwoDto<Guid>>(resultsList.Count(), resultsList)).ToResultDto();
        }

        public async Task<ResultDto<ServiceDto>> CreateAsync(CreateUpdateServiceDto input, bool isMigrator = false)
        {
            // The Id is generated here so that the entity and every later integration DTO carry
            // the same identifier. Null Questions or ChildServices lists stay null instead of
            // becoming empty lists.
            var createArgs = new CreateServiceArgs
            {
                Id = GuidGenerator.Create(),
                Code = input.Code,
                HISCode = input.HISCode,
                Name = input.Name,
                ServiceType = input.ServiceType,
                Taxable = input.Taxable,
                Discountable = input.Discountable,
                PreAuthorization = input.PreAuthorization,
                Refundable = input.Refundable,
                IsPrintable = input.IsPrintable,
                IsProfile = input.IsProfile,
                IsActive = input.IsActive,
                Questions = input.Questions?.Select(x => ServiceMapper.ToCreateServiceQuestionsArgs(x)).ToList(),
                ChildServices = input.ChildServices?.Select(x => ServiceMapper.ToCreateServiceChildServiceArgs(x)).ToList(),
            };

            var serviceEntity = ServiceEntity.Create(createArgs);
            var createResult = await ServiceManager.CreateAsync(serviceEntity);
            // A failed local create returns before any integration call, so no rollback is needed
            // at this point.
            if (createResult.IsFailed)
            {
                return Result.Fail<ServiceDto>(createResult.Errors).ToResultDto();
            }
            // External services have no counterpart on the integration side, so they skip the
            // mapping step entirely.
            if (input.ServiceType != ServiceTypeEnum.External)
            {
                // A migrator create assumes the analysis already exists and only adds a mapping
                // keyed by the numeric Code, while a normal create adds a new analysis through
                // CreateGlabAnalysisAsync.
                if (isMigrator)
                {
                    var mappingResult = await HandleExternalServiceMappingAsync(serviceEntity);
                    if (mappingResult.IsFailed)
                        return await RollbackAndFail<ServiceDto>(mappingResult.Errors);
                }
                else
                {
                    // On success this reassigns serviceEntity.Code to the integration's analysis
                    // id.
                    var mapResult = await CreateGlabAnalysisAsync(serviceEntity, input);
                    if (mapResult.IsFailed)
                        return await RollbackAndFail<ServiceDto>(mapResult.Errors);
                }
            }

            return Result.Ok(ServiceMapper.ToServiceDto(createResult.ValueOrDefault)).ToResultDto();
        }

        public async Task<ResultDto<ServiceDto>> UpdateAsync(Guid id, CreateUpdateServiceDto input)
        {
            // Reads Value without checking the lookup result, as GetAsync does.
            var serviceEntity = (await ServiceManager.GetAsync(id)).Value;
            var updateResult = await ServiceManager.UpdateAsync(serviceEntity, ServiceMapper.ToUpdateServiceArgs(input));

            if (updateResult.IsFailed) return Result.Fail<ServiceDto>(updateResult.Errors).ToResultDto();

            // The integration update runs only for services that are not External, and it runs
            // after the local update has succeeded.
            if (input.ServiceType != ServiceTypeEnum.External)
            {
                var aclService = LazyServiceProvider.LazyGetRequiredService<IAntiCorruptionServiceService>();

                // Code, Id and Name come from the loaded entity, while every other field comes
                // from the input.
                var dto = new UpdateExternalServiceDto()
                {
                    ServiceCode = serviceEntity.Code,
                    ServiceId = serviceEntity.Id,
                    ServiceName = serviceEntity.Name,
                    IsPrintable = input.IsPrintable,
                    IsProfile = input.IsProfile,
                    ChildServiceIds = input.ChildServices?.Select(c => c.ServiceId).ToList(),
                    ChildAnalysisNames = input.ChildServices != null ? string.Join(",", input.ChildServices.Select(c => c.ServiceName)) : null,
                    AnalysisType = (int)input.ServiceType,
                    IsActive = input.IsActive,
                    ServiceHisCode = input.HISCode
                };

                // Updates already flagged as coming from pathology are not published again.
                // Because of this check, the FromPathology value sent in the event is always
                // false.
                if (input.ServiceType == ServiceTypeEnum.Pathology && !input.FromPathology)
                {
                    // The event is sent through the outbox when the unit of work completes. A
                    // rollback on the next failure therefore also withholds the event.
                    await DistributedEventBus.PublishAsync(new PathologyAnalysisUpdatedEto
                    {
                        Code = input.Code,
                        HISCode = input.HISCode,
                        Name = input.Name,
                        IsActive = input.IsActive,
                        FromPathology = input.FromPathology,
                    }, onUnitOfWorkComplete: true, useOutbox: true);

                    Logger.LogInformation("UpdatePathologyServiceEvent published by Service : {service}, Method : {method}", "ServiceServiceAppService", "UpdateAsync");
                }

                // ChildAnalysisNames above joins the names with commas, so children "A" and "B"
                // give "A,B". An empty child list gives an empty string here, whereas create sends
                // null for an empty list.
                var result = await aclService.UpdateAsync(dto);

                if (result.IsFailed)
                {
                    // Rolls back the local update so it does not persist when the integration
                    // update fails.
                    await UnitOfWorkManager.Current.RollbackAsync();

                    return Result.Fail<ServiceDto>(result.Errors).ToResultDto();
                }
            }

            return Result.Ok(ServiceMapper.ToServiceDto(updateResult.ValueOrDefault)).ToResultDto();
        }

        public async Task<ResultDto> DeleteAsync(Guid id)
        {
            var entity = await ServiceManager.GetAsync(id);
            // The type is read before deleting, because the entity is no longer available
            // afterwards to decide whether a mapping exists.
            var serviceType = entity.Value.ServiceType;
            await ServiceManager.DeleteAsync(id);
            if (serviceType != ServiceTypeEnum.External)
            {
                var aclService = LazyServiceProvider.LazyGetRequiredService<IExternalServiceMappingAppService>();

                // If the mapping delete fails, the rollback discards the local delete as well, so
                // the failure reported leaves both as they were.
                var resultInAcl = await aclService.DeleteByExternalServiceIdAsync(id);

                if (resultInAcl.IsFailed)
                {
                    return await RollbackAndFail<ServiceDto>(resultInAcl.Errors);
                }
            }
            return Result.Ok().ToResultDto();
        }

        /// <summary>
        /// Matches names the same way as GetServicesForAutoCompleteAsync, but runs the query
        /// synchronously with ToList.
        /// </summary>
        public async Task<ResultDto<PagedResultSelectDto<SelectTwoDto<Guid>>>> GetServiceNamesForAutoCompleteAsync(string term)
        {
            var query = await ServiceManager.GetQueryableAsync();
            var items = query.Where(x => x.Name.Trim().ToLower().Contains(term.Trim().ToLower()))
                             .Select(x => new SelectTwoDto<Guid>(x.Id) { Text = x.Name });

            var resultsList = items.ToList();

            var result = new PagedResultSelectDto<SelectTwoDto<Guid>>
            {
                TotalCount = resultsList.Count,
                Results = resultsList
            };
            return Result.Ok(result).ToResultDto();
        }

        public async Task<ResultDto<List<ServiceDto>>> GetServicesByIdsAsync(Guid[] ids)
        {
            // Ids with no matching service are simply left out. Results follow database order
            // rather than the order of ids, and a repeated id does not repeat a row.
            var query = await ServiceManager.GetQueryableAsync();

            return Result.Ok(await query.Where(x => ids.Contains(x.Id)).Select(x => ServiceMapper.ToServiceDto(x)).ToListAsync()).ToResultDto();
        }



        public async Task<ResultDto<List<Guid>>> GetParentServiceIdsAsync(Guid[] childServiceIds)
        {
            // A null or empty array returns an empty list without running any query.
            if (childServiceIds == null || childServiceIds.Length == 0)
            {
                return Result.Ok(new List<Guid>()).ToResultDto();
            }

            var query = await ServiceManager.GetQueryableAsync();

            // Returns each service that has at least one child in the given set. A parent with
            // several matching children still appears once, because the filter runs per parent
            // row.
            var parentServiceIds = await query
                .Where(x => x.ChildService != null && x.ChildService.Any(
                    y => childServiceIds.Contains(y.ServiceId)))
                .Select(x => x.Id)
                .ToListAsync();

            return Result.Ok(parentServiceIds).ToResultDto();
        }

        /// <summary>
        /// Adds the service as a new analysis on the integration side and adopts the returned id as
        /// the service Code. CreateAsync rolls back if this step fails.
        /// </summary>
        private async Task<ResultDto> CreateGlabAnalysisAsync(ServiceEntity serviceEntity, CreateUpdateServiceDto input)
        {
            var aclService = LazyServiceProvider.LazyGetRequiredService<IAntiCorruptionServiceService>();

            var dto = new AddExternalServiceDto()
            {
                ServiceCode = serviceEntity.Code,
                ServiceId = serviceEntity.Id,
                ServiceName = serviceEntity.Name,
                IsPrintable = input.IsPrintable,
                IsProfile = input.IsProfile,
                ChildServiceIds = input.ChildServices?.Select(c => c.ServiceId).ToList(),
                ChildAnalysisNames = input.ChildServices?.Count > 0 ? string.Join(",", input.ChildServices.Select(c => c.ServiceName)) : null,
                AnalysisType = (int)input.ServiceType,
                IsActive = input.IsActive,
                ServiceHisCode = input.HISCode
            };

            var aclResult = await aclService.AddServiceAsync(dto);

            // Only the error messages are carried over into the new failure, not the error objects
            // themselves.
            if (aclResult.IsFailed) return Result.Fail(aclResult.Errors.Select(e => e.Message)).ToResultDto();

            // From here on, Code holds the LisAnalysisId returned by the integration instead of
            // the code given in the input.
            serviceEntity.AssignGlabAnalysisCode(aclResult.Value.LisAnalysisId);
            Logger.LogInformation(
                "Service {ServiceId} created in GLAB as analysis {LisAnalysisId}; Code set to the GLAB id",
                serviceEntity.Id, aclResult.Value.LisAnalysisId);

            return Result.Ok().ToResultDto();
        }

        /// <summary>
        /// Returns false when no service has this code. Returns true when the service is External
        /// or when its mapping now exists, and returns a failure only when creating the mapping
        /// fails. No rollback happens on this path.
        /// </summary>
        public async Task<ResultDto<bool>> TryEnsureExternalServiceMappingByCodeAsync(string code)
        {
            var existing = (await ServiceManager.GetByCodeAsync(code)).ValueOrDefault;
            if (existing is null)
                return Result.Ok(false).ToResultDto();

            // External services have no glab mapping
            if (existing.ServiceType == ServiceTypeEnum.External)
                return Result.Ok(true).ToResultDto();

            var mappingResult = await HandleExternalServiceMappingAsync(existing);
            if (mappingResult.IsFailed)
                return Result.Fail<bool>(mappingResult.Errors).ToResultDto();

            return Result.Ok(true).ToResultDto();
        }


        private async Task<ResultDto> HandleExternalServiceMappingAsync(ServiceEntity serviceEntity)
        {
            // The mapping key is the service Code read as an integer. For example, "1042" maps to
            // analysis 1042, while "A12" fails here before the integration service is resolved.
            if (!int.TryParse(serviceEntity.Code, out var lisAnalysisId))
                return Result.Fail($"Service code '{serviceEntity.Code}' is not a valid integer for LIS mapping.").ToResultDto();

            var aclServiceMapping = LazyServiceProvider.LazyGetRequiredService<IExternalServiceMappingAppService>();

            // Idempotency guard: if a mapping for this analysis already exists on the
            // integration side, skip creation so no duplicate mapping is inserted
            // for the same LisAnalysisId.
            var existingMapping = await aclServiceMapping.GetByLisAnalysisIdAsync(lisAnalysisId);
            // Creation is skipped only when the lookup succeeds and returns a mapping. A failed
            // lookup falls through to creating a new mapping.
            if (existingMapping.IsSuccess && existingMapping.ValueOrDefault is not null)
            {
                Logger.LogInformation(
                    "ExternalServiceMapping already exists for LisAnalysisId {LisAnalysisId} (ExternalServiceId {ExternalServiceId}); skipping create",
                    lisAnalysisId, serviceEntity.Id);
                return Result.Ok().ToResultDto();
            }

            // Links the local service Id and Code to the parsed analysis id, carrying the HIS code
            // along.
            var dto = new ExternalServiceMappingDto
            {
                ExternalServiceId = serviceEntity.Id,
                ExternalServiceCode = serviceEntity.Code,
                LisAnalysisId = lisAnalysisId,
                LisAnalysisHisCode = serviceEntity.HISCode
            };

            var aclResult = await aclServiceMapping.AddServiceAsync(dto);

            // As in CreateGlabAnalysisAsync, only the error messages are kept when the add fails.
            return aclResult.IsSuccess
                ? Result.Ok().ToResultDto()
                : Result.Fail(aclResult.Errors.Select(e => e.Message)).ToResultDto();
        }

        /// <summary>
        /// Discards every change in the current unit of work, including the local write that came
        /// before the failing call, so it needs an active unit of work. The type parameter only
        /// shapes the returned failure.
        /// </summary>
        private async Task<ResultDto<T>> RollbackAndFail<T>(IEnumerable<IError> errors)
        {
            await UnitOfWorkManager.Current.RollbackAsync();
            return Result.Fail<T>(errors).ToResultDto();
        }

    }
    #endregion
}
