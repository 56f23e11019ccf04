/*
 * Exposes coverage-plan service links (a service priced within a coverage plan) as an application
 * service: reads, paged and select-list queries, create, update and bulk delete. Writes go through
 * the coverage-plan service manager, and after each successful create, update or delete the change
 * is pushed to GLab through a lazily resolved anti-corruption service. Manager failures are
 * converted into failed ResultDto values instead of exceptions, and so are sync failures, because
 * SyncToGlabAsync catches exceptions. A combined method creates a service, adds it to a main price
 * list, and links it to a coverage plan by reusing CreateAsync.
 */
using gardenor.lims.adminpanel.Args.CoveragePlanService;
using gardenor.lims.adminpanel.CoveragePlan;
using gardenor.lims.adminpanel.Localization;
using gardenor.lims.adminpanel.MainPriceList;
using gardenor.lims.adminpanel.Service;
using gardenor.lims.adminpanel.PagedResultToSelectTwo;
using GARDENOR.LIS.AntiCorruption.DTOs.CoveragePlanMapping;
using GARDENOR.LIS.AntiCorruption.Services;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.Localization;
using Microsoft.Extensions.Logging;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using System.Threading.Tasks;
using Volo.Abp.Application.Dtos;
using Volo.Abp.Application.Services;
using ErrorDto = gardenor.lims.ErrorDto;
using ResultDto = gardenor.lims.ResultDto;

namespace gardenor.lims.adminpanel.CoveragePlanService
{
    /// <summary>
    /// Each public method returns a ResultDto; callers check success on that result, since manager
    /// and sync errors are returned rather than thrown.
    /// </summary>
    public class CoveragePlanServiceAppService : ApplicationService, ICoveragePlanServiceAppService
    {
        private readonly ICoveragePlanManager CoveragePlanManager;
        private readonly IServiceManager ServiceManager;
        private readonly ICoveragePlanServiceManager CoveragePlanServiceManager;
        private readonly IStringLocalizer<adminpanelResource> Localizer;
        private readonly IMainPriceListManager PriceListManager;
        public CoveragePlanServiceAppService(
      ICoveragePlanManager coveragePlanManager,
   ICoveragePlanServiceManager coveragePlanServiceManager,
   IStringLocalizer<adminpanelResource> localizer,
   IMainPriceListManager priceListManager,
   IServiceManager serviceManager)
        {
            CoveragePlanManager = coveragePlanManager;
            CoveragePlanServiceManager = coveragePlanServiceManager;
            Localizer = localizer;
            PriceListManager = priceListManager;
            ServiceManager = serviceManager;
        }

        /// <summary>
        /// Loads one link through the manager and passes its errors through unchanged when the
        /// lookup fails.
        /// </summary>
        public async Task<ResultDto<CoveragePlanServiceDto>> GetAsync(Guid id)
        {
            var entity = await CoveragePlanServiceManager.GetAsync(id);
            if (entity.IsFailed)
                return FluentResults.Result.Fail<CoveragePlanServiceDto>(entity.Errors)
                    .ToResultDto();

            return FluentResults.Result.Ok(entity.Value.ToCoveragePlanServiceDto())
                .ToResultDto();
        }

        /// <summary>
        /// Resolves the coverage plan, then the service, then builds and saves the entity, then
        /// syncs to GLab; the first failing step returns its errors and the later steps do not run.
        /// </summary>
        public async Task<ResultDto<CoveragePlanServiceDto>> CreateAsync(CreateUpdateCoveragePlanServiceDto input)
        {

            // The new link's Guid comes from GuidGenerator here, not from the input.
            CreateCoveragePlanServiceArgs args = input.ToCreateCoveragePlanServiceArgs(GuidGenerator.Create());

            // Populate CoveragePlan value object
            var coveragePlan = await CoveragePlanManager.GetAsync(input.CoveragePlanId);
            if (coveragePlan.IsFailed)
                return FluentResults.Result.Fail<CoveragePlanServiceDto>(coveragePlan.Errors)
                    .ToResultDto();
            args.CoveragePlan = coveragePlan.Value.ToCreateCoveragePlanValueObjectArgs();

            // Populate Service value object
            var service = await ServiceManager.GetAsync(input.ServiceId);
            if (service.IsFailed)
                return FluentResults.Result.Fail<CoveragePlanServiceDto>(service.Errors)
                    .ToResultDto();
            args.Service = service.Value.ToCreateUpdateCoveragePlanServiceValueObjectArgs();

            // The plan and service value objects filled in above must be set before Create, since
            // the entity is built from these args.
            CoveragePlanServiceEntity coveragePlanServiceEntity = CoveragePlanServiceEntity.Create(args);

            var createdEntity = await CoveragePlanServiceManager.CreateAsync(coveragePlanServiceEntity);
            if (createdEntity.IsFailed)
                return FluentResults.Result.Fail<CoveragePlanServiceDto>(createdEntity.Errors).ToResultDto();

            // GLab sync runs only after the manager reports a successful create, and it uses the
            // saved entity's values.
            var glabSync = await SyncCoveragePlanServiceUpsertToGlabAsync(createdEntity.Value);
            if (glabSync.IsFailed)
                return FluentResults.Result.Fail<CoveragePlanServiceDto>(glabSync.Errors).ToResultDto();

            // ValueOrDefault holds the created entity here because the failed case has already
            // returned.
            return FluentResults.Result.Ok(createdEntity.ValueOrDefault.ToCoveragePlanServiceDto()).ToResultDto();
        }

        /// <summary>
        /// Loads the existing link first so that the manager updates that instance; an unknown id
        /// returns the lookup errors without touching anything.
        /// </summary>
        public async Task<ResultDto<CoveragePlanServiceDto>> UpdateAsync(Guid id, CreateUpdateCoveragePlanServiceDto input)
        {
            var coveragePlanService = await CoveragePlanServiceManager.GetAsync(id);
            if (coveragePlanService.IsFailed)
                return FluentResults.Result.Fail<CoveragePlanServiceDto>(coveragePlanService.Errors)
                    .ToResultDto();
            UpdateCoveragePlanServiceArgs args = input.ToUpdateCoveragePlanServiceArgs();
            var updatedEntity = await CoveragePlanServiceManager.UpdateAsync(coveragePlanService.Value, args);
            if (updatedEntity.IsFailed)
                return FluentResults.Result.Fail<CoveragePlanServiceDto>(updatedEntity.Errors).ToResultDto();

            // Pushes the updated prices to GLab as an upsert, the same as for a create.
            var glabSync = await SyncCoveragePlanServiceUpsertToGlabAsync(updatedEntity.Value);
            if (glabSync.IsFailed)
                return FluentResults.Result.Fail<CoveragePlanServiceDto>(glabSync.Errors).ToResultDto();

            return FluentResults.Result.Ok(updatedEntity.ValueOrDefault.ToCoveragePlanServiceDto()).ToResultDto();
        }

        /// <summary>
        /// Returns the link in the create/update input shape, so an edit form can be filled and
        /// sent back to UpdateAsync.
        /// </summary>
        public async Task<ResultDto<CreateUpdateCoveragePlanServiceDto>> GetForUpdateAsync(Guid id)
        {
            var entity = await CoveragePlanServiceManager.GetAsync(id);
            if (entity.IsFailed)
                return FluentResults.Result.Fail<CreateUpdateCoveragePlanServiceDto>(entity.Errors).ToResultDto();

            return FluentResults.Result.Ok(entity.Value.ToCreateUpdateCoveragePlanServiceDto()).ToResultDto();
        }

        /// <summary>
        /// Deletes several links of one coverage plan and then tells GLab which plan/service pairs
        /// to remove.
        /// </summary>
        public async Task<ResultDto> DeleteManyAsync(Guid coveragePlanId, Guid[] ids)
        {
            // The same list feeds both the lookup query and the manager's delete call.
            var idList = ids.ToList();

            // Capture entities before deleting so we can notify GLab afterwards.
            var query = (await CoveragePlanServiceManager.GetQueryableAsync())
                .Where(x => idList.Contains(x.Id));
            // The lookup filters by id only, not by coveragePlanId, so the GLab delete keys come
            // from every listed id that was found, while the manager also receives the plan id.
            var toDelete = await AsyncExecuter.ToListAsync(query);

            var result = await CoveragePlanServiceManager.DeleteManyAsync(coveragePlanId, idList);
            if (result.IsFailed)
                return FluentResults.Result.Fail<bool>(result.Errors).ToResultDto();

            // GLab deletes are sent only after the manager reports success; by then the delete has
            // already run.
            var glabSync = await SyncCoveragePlanServiceDeletesToGlabAsync(toDelete);
            if (glabSync.IsFailed)
                return FluentResults.Result.Fail<bool>(glabSync.Errors).ToResultDto();

            return FluentResults.Result.Ok().ToResultDto();
        }

        /// <summary>
        /// Sends a single upsert keyed by coverage plan id and service id, carrying the patient
        /// price and the insurance coverage price.
        /// </summary>
        private async Task<FluentResults.Result> SyncCoveragePlanServiceUpsertToGlabAsync(CoveragePlanServiceEntity entity)
        {
            var input = new SyncCoveragePlanServicesDto
            {
                Upserts = new List<ExternalCoveragePlanServiceDto>
                {
                    new ExternalCoveragePlanServiceDto
                    {
                        // The local plan and service ids are sent as GLab's external ids, so GLab
                        // matches records by these Guids.
                        ExternalCoveragePlanId = entity.CoveragePlan.Id,
                        ExternalServiceId = entity.Service.Id,
                        PatientPrice = entity.PatientPrice,
                        CoveragePrice = entity.InsuranceCoveragePrice
                    }
                }
            };

            return await SyncToGlabAsync(input);
        }

        private async Task<FluentResults.Result> SyncCoveragePlanServiceDeletesToGlabAsync(List<CoveragePlanServiceEntity> entities)
        {
            // With nothing to delete, for example when no id matched, GLab is not called and
            // success is returned.
            if (entities == null || entities.Count == 0)
                return FluentResults.Result.Ok();

            var input = new SyncCoveragePlanServicesDto
            {
                Deletes = entities
                    .Select(e => new ExternalCoveragePlanServiceKeyDto
                    {
                        ExternalCoveragePlanId = e.CoveragePlan.Id,
                        ExternalServiceId = e.Service.Id
                    })
                    .ToList()
            };

            return await SyncToGlabAsync(input);
        }

        /// <summary>
        /// Shared by both sync paths, so upserts and deletes get the same error handling and
        /// logging.
        /// </summary>
        private async Task<FluentResults.Result> SyncToGlabAsync(SyncCoveragePlanServicesDto input)
        {
            try
            {
                // The anti-corruption service is resolved only when a sync actually runs, not when
                // this class is constructed.
                var antiCorruptionService = LazyServiceProvider.LazyGetRequiredService<IAntiCorruptionCoveragePlanService>();
                var result = await antiCorruptionService.SyncCoveragePlanServicesAsync(input);

                // Only the first error's message is kept; if there is none, the fixed fallback
                // text is used.
                if (result.IsFailed)
                    return FluentResults.Result.Fail(result.Errors?.FirstOrDefault()?.Message
                        ?? "Unknown GLAB coverage-plan services error");

                // The counts are logged with null-conditional access, so a successful result with
                // no value still logs, with empty counts.
                Logger.LogInformation(
                    "GLAB coverage-plan service synced: added {Added}, updated {Updated}, deleted {Deleted}, skipped {Skipped}",
                    result.Value?.AddedCount,
                    result.Value?.UpdatedCount,
                    result.Value?.DeletedCount,
                    result.Value?.SkippedCount);

                return FluentResults.Result.Ok();
            }
            catch (Exception ex)
            {
                // Any exception, including a failure to resolve the service, is logged and turned
                // into a failed result, so callers only need to check IsFailed.
                Logger.LogError(ex, "Error syncing coverage-plan service to GLab");
                return FluentResults.Result.Fail(ex.Message);
            }
        }

        /// <summary>
        /// Builds the filtered query from the input, counts it, and then sorts and pages it.
        /// </summary>
        public async Task<ResultDto<PagedResultDto<CoveragePlanServiceDto>>> GetListAsync(CoveragePlanServiceGetListDto input)
        {
            var query = (await CoveragePlanServiceManager.CreateFilteredQuery(input.ToCoveragePlanServiceCreateFilteredQueryArgs())).Value;

            // Counting before sorting and paging makes TotalCount cover all filtered rows; for
            // example, 45 matches with SkipCount 20 and MaxResultCount 10 give 10 items and a
            // TotalCount of 45.
            var totalCount = await AsyncExecuter.CountAsync(query);
            query = query.ApplySorting(input.Sorting);
            query = query.ApplyPaging(input.SkipCount, input.MaxResultCount);

            var entities = await AsyncExecuter.ToListAsync(query);
            // Entities are mapped to DTOs in memory, after the page has been loaded.
            var items = entities.Select(x => x.ToCoveragePlanServiceDto()).ToList();

            var pagedResult = new PagedResultDto<CoveragePlanServiceDto>
            {
                Items = items,
                TotalCount = totalCount
            };

            return FluentResults.Result.Ok(pagedResult).ToResultDto();
        }

        /// <summary>
        /// Returns every matching service in the plan as select options, with no paging.
        /// </summary>
        public async Task<ResultDto<PagedResultSelectDto<SelectTwoDto<Guid>>>> GetNamesForAutoCompleteByCoveragePlanIdAsync(Guid coveragePlanId, string term)
        {
            var query = await CoveragePlanServiceManager.GetQueryableAsync();

            // A null or empty term skips the name filter; otherwise both sides are trimmed and
            // lower-cased, so " Blood " matches "Complete blood count", and a term of only spaces
            // trims to empty and matches every name.
            query = query.Where(x => x.CoveragePlan.Id == coveragePlanId && (string.IsNullOrEmpty(term) || (x.Service.Name.Trim().ToLower().Contains(term.Trim().ToLower()))));

            var items = query
            .Select(x => new SelectTwoDto<Guid>
            {
                Id = x.Service.Id,
                Text = x.Service.Name
            }).ToList();

            // TotalCount equals the number of returned items, because every match is returned.
            var pagedResult = new PagedResultSelectDto<SelectTwoDto<Guid>>
            {
                Results = items,
                TotalCount = items.Count,
            };

            return FluentResults.Result.Ok(pagedResult).ToResultDto();
        }

        /// <summary>
        /// Lists every service linked to the plan, with each option's text built as name, a dash,
        /// then HIS code, such as "Glucose - G100".
        /// </summary>
        public async Task<ResultDto<List<SelectTwoDto<Guid>>>> GetCoveragePlanServicesSelectTwoListByCoveragePlanIdAsync(Guid coveragePlanId)
        {
            var query = await CoveragePlanServiceManager.GetQueryableAsync();
            query = query.Where(x => x.CoveragePlan.Id == coveragePlanId);
            var results = await query.Select(x => new SelectTwoDto<Guid>
            {
                Id = x.Service.Id,
                Text = (string.Format("{0} - {1}", x.Service.Name, x.Service.HISCode))
            }).ToListAsync();

            return FluentResults.Result.Ok(results).ToResultDto();
        }

        /// <summary>
        /// Looks up the link by service id and coverage plan id, not by the link's own id.
        /// </summary>
        public async Task<ResultDto<CoveragePlanServiceDto>> GetByServiceAndCoveragePlanIdAsync(Guid serviceId, Guid coveraegPlanId)
        {
            var serviceManager = LazyServiceProvider.LazyGetRequiredService<IServiceManager>();
            // The service is loaded separately and passed to the DTO mapping overload together
            // with the link.
            var service = (await serviceManager.GetAsync(serviceId)).Value;

            var query = await CoveragePlanServiceManager.GetQueryableAsync();
            // If several links share the same pair, only the first one found is returned.
            var coveragePlanService = query.FirstOrDefault(x => x.Service.Id == serviceId && x.CoveragePlan.Id == coveraegPlanId);
            if (coveragePlanService is null)
                return FluentResults.Result.Fail<CoveragePlanServiceDto>(Localizer["ErrorCode:Adminpanel:414", "Coverage Plan Service",
                    $"ServiceId: {serviceId}, CoveragePlanId: {coveraegPlanId}"]).ToResultDto();

            return FluentResults.Result.Ok(coveragePlanService.ToCoveragePlanServiceDto(service)).ToResultDto();
        }

        /// <summary>
        /// Creates a new Service, links it to <paramref name="mainPriceListId"/> via
        /// MainPriceListService, and then links it to <paramref name="coveragePlanId"/> via
        /// CoveragePlanService.
        ///
        /// When <paramref name="isMigrator"/> is true, an existing external service mapping is
        /// looked up by code first; if one is found, nothing is created and a null result is returned.
        /// </summary>
        public async Task<ResultDto<CoveragePlanServiceDto>> CreateServiceWithMainPriceListAndCoveragePlanAsync(
            Service.CreateUpdateServiceDto service,
            Guid mainPriceListId,
            Guid coveragePlanId,
            bool isMigrator = false)
        {
            // Both app services are resolved here, not injected, and they are used only by this
            // method.
            var serviceAppService = LazyServiceProvider.LazyGetRequiredService<IServiceServiceAppService>();
            var mainPriceListServiceAppService = LazyServiceProvider.LazyGetRequiredService<MainPriceListService.IMainPriceListServiceAppService>();

            if (isMigrator)
            {
                // For migrator calls, the service code is checked first; a failed check stops the
                // whole operation.
                var ensureMappingResult = await serviceAppService.TryEnsureExternalServiceMappingByCodeAsync(service.Code);
                if (ensureMappingResult.IsFailed)
                    return FluentResults.Result.Fail<CoveragePlanServiceDto>(ensureMappingResult.Errors).ToResultDto();

                // Exit early if an existing service was identified
                if (ensureMappingResult.Value)
                    return FluentResults.Result.Ok<CoveragePlanServiceDto>(null).ToResultDto();
            }

            // The isMigrator flag is passed on, so service creation can follow its migrator path
            // as well.
            var serviceCreateResult = await serviceAppService.CreateAsync(service, isMigrator);

            if (serviceCreateResult.IsFailed)
            {
                return FluentResults.Result.Fail<CoveragePlanServiceDto>(serviceCreateResult.Errors)
                    .ToResultDto();
            }

            var serviceEntity = serviceCreateResult.ValueOrDefault;

            // The new service joins the main price list with a service price of 1.
            var mainPriceListService = new MainPriceListService.CreateUpdateMainPriceListServiceDto
            {
                ServiceId = serviceEntity.Id,
                MainPriceListId = mainPriceListId,
                ServicePrice = 1m
            };

            var mainPriceListServiceResult = await mainPriceListServiceAppService.CreateAsync(mainPriceListService);

            if (mainPriceListServiceResult.IsFailed)
            {
                return FluentResults.Result.Fail<CoveragePlanServiceDto>(mainPriceListServiceResult.Errors)
                    .ToResultDto();
            }

            // Most flags are copied from the created service; the plan link is created with the
            // patient paying 100 percent and insurance 0 percent, while the service, patient and
            // insurance prices are each set to 1.
            var coveragePlanService = new CreateUpdateCoveragePlanServiceDto()
            {
                ServiceId = serviceEntity.Id,
                ServicePrice = 1m,
                Discountable = serviceEntity.Discountable,
                Refundable = serviceEntity.Refundable,
                Taxable = serviceEntity.Taxable,
                IsPrintable = serviceEntity.IsPrintable,
                IsProfile = serviceEntity.IsProfile,
                IsActive = serviceEntity.IsActive,
                CoveragePlanId = coveragePlanId,
                PreAuthorization = serviceEntity.PreAuthorization,
                PatientPercentage = 100, // %
                PatientPrice = 1m,
                InsuranceCoveragePercentage = 0, // %
                InsuranceCoveragePrice = 1m,
                RefundablePercentage = 100, // %
            };

            // Reuses this class's CreateAsync, so the plan and service lookups and the GLab upsert
            // also run for the new link.
            var coveragePlanServiceResult = await CreateAsync(coveragePlanService);

            // A failure here leaves the service and price-list entry from the earlier steps in
            // place, since nothing above removes them.
            if (coveragePlanServiceResult.IsFailed)
            {
                return FluentResults.Result.Fail<CoveragePlanServiceDto>(coveragePlanServiceResult.Errors)
                    .ToResultDto();
            }

            return FluentResults.Result.Ok(coveragePlanServiceResult.Value).ToResultDto();

        }
    }
}
