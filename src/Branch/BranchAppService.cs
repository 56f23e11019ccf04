/*
 * Handles branch administration: reading, paging, creating and updating branches, plus their
 * working times, additional info, HIS locations, testing units and coverage plan links. Creates
 * and updates are applied locally through BranchManager first and then mirrored to GLAB through
 * anti-corruption services, which are resolved lazily. If a GLAB step fails, the current unit of
 * work is rolled back and a failed ResultDto is returned. Additional-info changes are announced on
 * the local event bus. Authority create and update events go out on the distributed bus only after
 * every GLAB step has succeeded.
 */
using AbpExt.BranchAuthorityManagement;
using gardenor.lims.adminpanel.AdditionalInfo;
using gardenor.lims.adminpanel.Args.Branch;
using gardenor.lims.adminpanel.Args.CoveragePlan;
using gardenor.lims.adminpanel.Branch.TestingUnit;
using gardenor.lims.adminpanel.CoveragePlan;
using gardenor.lims.adminpanel.Localization;
using gardenor.lims.adminpanel.LocalEventArgs.AdditionalInfo;
using gardenor.lims.adminpanel.PagedResultToSelectTwo;
using GARDENOR.LIS.AntiCorruption.DTOs;
using GARDENOR.LIS.AntiCorruption.DTOs.BranchMapping;
using GARDENOR.LIS.AntiCorruption.Services;
using FluentResults;
using Microsoft.Extensions.Localization;
using Microsoft.Extensions.Logging;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Volo.Abp;
using Volo.Abp.Application.Dtos;
using Volo.Abp.Application.Services;
using Volo.Abp.Content;
using Volo.Abp.DependencyInjection;
using Volo.Abp.Domain.Entities;
using Volo.Abp.EventBus.Distributed;
using Volo.Abp.EventBus.Local;
using Volo.Abp.Linq;
using AbpExt.BranchAuthority.Abstractions;
using System.Collections.Concurrent;
using Microsoft.Extensions.DependencyInjection;

namespace gardenor.lims.adminpanel.Branch
{
    /// <summary>
    /// Public methods read or change branches through BranchManager and wrap the outcome as Result,
    /// then ResultDto. The private helpers at the end wrap the anti-corruption branch and mapping
    /// services and report their outcome as FluentResults values. Logger, GuidGenerator,
    /// AsyncExecuter, CurrentUnitOfWork and UnitOfWorkManager used below come from the
    /// ApplicationService base class, not from the constructor.
    /// </summary>
    public class BranchAppService : ApplicationService, IBranchAppService
    {
        /// <summary>
        /// Domain manager for the branch aggregate. Most calls here read its Result.Value directly,
        /// and FluentResults throws when Value is read from a failed result, so a lookup failure
        /// surfaces as an exception rather than as a failed ResultDto.
        /// </summary>
        private readonly IBranchManager BranchManager;
        /// <summary>
        /// Supplies coverage plan queries and records which coverage plans each branch is allowed
        /// to use, through SyncBranchAllowedCoveragePlansAsync.
        /// </summary>
        private readonly ICoveragePlanManager CoveragePlanManager;
        /// <summary>
        /// Builds the localized error messages this class returns or throws, using the codes
        /// ErrorCode:Adminpanel:425 and ErrorCode:Adminpanel:414 with their format arguments.
        /// </summary>
        private IStringLocalizer<adminpanelResource> Localizer;
        /// <summary>
        /// Carries the additional-info added, updated and deleted events so another context can
        /// store the same values.
        /// </summary>
        private readonly ILocalEventBus LocalEventBus;
        /// <summary>
        /// Publishes AuthorityBranchCreatedEto and AuthorityBranchUpdatedEto once a create or
        /// update has fully succeeded.
        /// </summary>
        private readonly IDistributedEventBus DistributedEventBus;
        /// <summary>
        /// Used only by IsDefaultBranchAsync, which passes its answer straight through.
        /// </summary>
        private readonly IBranchAuthorityAppService BranchAuthorityAppService;
        /// <summary>
        /// Resolves IAntiCorruptionBranchService and IBranchMappingService at the point of use.
        /// Branch operations that never touch GLAB therefore never build those services.
        /// </summary>
        private readonly IAbpLazyServiceProvider _lazyServiceProvider;


        /// <summary>
        /// Only stores the injected services; no work or validation happens at construction.
        /// </summary>
        public BranchAppService(IBranchManager branchManager,
            ICoveragePlanManager coveragePlanManager,
                     IStringLocalizer<adminpanelResource> localizer,
                     ILocalEventBus localEventBus,
                     IDistributedEventBus distributedEventBus,
                     IBranchAuthorityAppService branchAuthorityAppService,
                     IAbpLazyServiceProvider lazyServiceProvider)
        {
            BranchManager = branchManager;
            CoveragePlanManager = coveragePlanManager;
            Localizer = localizer;
            LocalEventBus = localEventBus;
            DistributedEventBus = distributedEventBus;
            BranchAuthorityAppService = branchAuthorityAppService;
            _lazyServiceProvider = lazyServiceProvider;
        }
        /// <summary>
        /// Loads the branch by id and maps it to a BranchDto; no extra checks are made here.
        /// </summary>
        public async Task<ResultDto<BranchDto>> GetAsync(Guid id)
        {
            var entity = (await BranchManager.GetAsync(id)).Value;
            return Result.Ok(entity.ToBranchDto()).ToResultDto();
        }
        /// <summary>
        /// Builds the filtered query from the input's filter fields. The total is counted before
        /// sorting and paging, so TotalCount covers every match, not just one page.
        /// </summary>
        public async Task<ResultDto<PagedResultDto<BranchDto>>> GetListAsync(BranchGetListDto input)
        {
            var createFilteredQueryArgs = input.ToBranchCreateFilteredQueryArgs();
            var filteredQuery = (await BranchManager.CreateFilteredQueryAsync(createFilteredQueryArgs)).Value;
 
            // Example: 35 matching branches with SkipCount 20 and MaxResultCount 10 give
            // TotalCount 35 and Items holding matches 21 to 30 in the requested sort order.
            var totalCount = await AsyncExecuter.CountAsync(filteredQuery);
            filteredQuery = filteredQuery.ApplySorting(input.Sorting);
            filteredQuery = filteredQuery.ApplyPaging(input.SkipCount, input.MaxResultCount);

            var entities = await AsyncExecuter.ToListAsync(filteredQuery);

            var result = new PagedResultDto<BranchDto>
            {
                Items = entities.Select(x => x.ToBranchDto()).ToList(),
                TotalCount = totalCount
            };
            return Result.Ok(result).ToResultDto();

        }
        /// <summary>
        /// Runs these steps in order: create the branch locally, save, add working times and
        /// additional info, then either only record a branch mapping (migrator) or create the
        /// branch in GLAB. After that it syncs coverage plans and finally publishes the distributed
        /// created event. Each failing step after the local save rolls back the current unit of
        /// work and returns early, so the distributed event is never sent for a failed create.
        /// </summary>
        public async Task<ResultDto<BranchDto>> CreateAsync(CreateBranchDto input, bool isMigrator = false)
        {
            // The id is generated here rather than by the database, so it is known before
            // persistence. Region, insurance provider and coverage plan fields are copied from the
            // input as given.
            var createBranchArgs = new CreateBranchArgs
            {
                Id = this.GuidGenerator.Create(),
                Name = input.Name,
                Address = input.Address,
                Latitude = input.Latitude,
                Longitude = input.Longitude,
                ActiveStatus = input.ActiveStatus,
                LinkToAllPricePlans = input.LinkToAllPricePlans,
                RegionId=input.RegionId,
                RegionName=input.RegionName,
                CityName=input.CityName,
                StateName=input.StateName,
                CountryName=input.CountryName,
                InsuranceProviderId = input.InsuranceProviderId,
                InsuranceProviderName = input.InsuranceProviderName,
                CoveragePlanId = input.CoveragePlanId,
                CoveragePlanName = input.CoveragePlanName
             };
            BranchEntity branchEntity = BranchEntity.Create(createBranchArgs);
            
            // The manager result is kept whole; its IsFailed flag is checked only after the save
            // below.
            var entity = await BranchManager.CreateAsync(branchEntity);
            // Ensure branch is persisted before generating BranchCode in any downstream steps.
            await CurrentUnitOfWork.SaveChangesAsync();
            // Error list from the manager is passed through unchanged.
            if (entity.IsFailed) return Result.Fail(entity.Errors).ToResultDto<BranchDto>();

            // Working times are added only when the list is non-null and non-empty; otherwise the
            // new branch gets none.
            if (input.WorkingTimes != null && input.WorkingTimes.Count > 0)
            {
                var workingTimeArgs = new AddWorkingTimesToBranchArgs
                {
                    BranchId = entity.Value.Id,
                    BranchCode= entity.Value.BranchCode,
                    WorkingTimes = input.WorkingTimes.ToBranchWorkingTimes()
                };
                // The returned result is used only for its failure flag; later steps keep using
                // entity.Value.
                var newEntity = await BranchManager.AddWorkingTimesAsync(entity.Value, workingTimeArgs);
                if (newEntity.IsFailed) return Result.Fail(newEntity.Errors).ToResultDto<BranchDto>();
            }

            // Additional info follows the same rule: null or empty input adds nothing and
            // publishes no event.
            if (input.AdditionalInfo != null && input.AdditionalInfo.Count > 0)
            {
                var additionalInfoArgs = new AddAdditionalInfoToBranchArgs
                {
                    BranchId = entity.Value.Id,
                    BranchCode = entity.Value.BranchCode,
                    AdditionalInfo = input.AdditionalInfo.ToAdditionalInfo()
                };
                var newEntity = await BranchManager.AddAdditionalInfoAsync(entity.Value, additionalInfoArgs);
                // The added event is published only after the manager accepted the values. It
                // carries the raw input pairs, with a null TenantId sent as Guid.Empty and the
                // entity type fixed to "B".
                if (newEntity.IsFailed) return Result.Fail(newEntity.Errors).ToResultDto<BranchDto>();
                //publish event for saving additional info information for "DB" context.
                await this.LocalEventBus.PublishAsync(new AdditionalInfoValueObjectAddedLocalEto
                {
                    TenantId = entity.Value.TenantId ?? Guid.Empty,
                    EntityId = entity.Value.Id,
                    EntityType = "B",// Branch,
                    AdditionalInfo = input.AdditionalInfo.Select(x => (x.AdditionalInfoTypeId, x.AdditionalInfoValue)).ToList()
                });
                Logger.LogDebug("AdditionalInfoValueObjectAddedLocalEto Event Published");
            }

            // Skip GLAB creation if migrator is running - only create BranchMapping
            if (isMigrator)
            {
                // Migrator path. Only a mapping row linking this branch to an existing LIS branch
                // is written, using input.LisBranchId or, when that is null, the number derived
                // from the branch code inside CreateBranchMappingRecordAsync.
                Logger.LogInformation("IsMigrator flag is true - skipping GLAB Branch creation, only creating BranchMapping");

                // Create BranchMapping record only with specified LisBranchId
                var branchMappingResult = await CreateBranchMappingRecordAsync(entity.Value,input.LisBranchId);
                // A failed mapping result rolls back the unit of work. An exception from the
                // mapping helper is rethrown there and leaves this method without this rollback
                // call.
                if (branchMappingResult.IsFailed)
                {
                    Logger.LogError("Error syncing branch create to Glab");
                    await UnitOfWorkManager.Current.RollbackAsync();
                    return Result.Fail(branchMappingResult.Errors).ToResultDto<BranchDto>();
                }
            }
            else
            {
                // Create corresponding Branch record in GLAB system via AntiCorruption layer (this handles mapping automatically)
                Logger.LogDebug("Creating branch in GLAB via AntiCorruption layer");
                // Normal path. GLAB receives the new branch's id and code together with the name,
                // address and working times from the input.
                var glabBranchResult = await CreateBranchInGlabAsync(entity.Value, input);
                if (glabBranchResult.IsFailed)
                {
                    Logger.LogError("GLAB branch creation failed: {Error}", string.Join(", ", glabBranchResult.Errors.Select(e => e.Message)));
                    await UnitOfWorkManager.Current.RollbackAsync();
                    // The returned failure carries only the first GLAB error message behind a
                    // fixed prefix; the full list is in the log line above.
                    return Result.Fail("Branch creation in GLAB failed: " + glabBranchResult.Errors.First().Message).ToResultDto<BranchDto>();
                }
                Logger.LogInformation("Successfully created branch in GLAB with ID {LisBranchId}", glabBranchResult.Value.LisBranchId);
            }

            // Sync branch coverage plans to GLAB using selected price plans or all price plans.
            if (entity.Value.LinkToAllPricePlans || entity.Value.CoveragePlans.Count > 0)
            {
                // Sync runs only when the branch links to all plans or already holds plan links
                // after creation. A branch created with neither skips both the local allowed-plan
                // update and the GLAB call.
                var coveragePlansSyncResult = await SyncBranchCoveragePlansAsync(entity.Value);
                if (coveragePlansSyncResult.IsFailed)
                {
                    Logger.LogError("Error syncing branch coverage plans to Glab");
                    await UnitOfWorkManager.Current.RollbackAsync();
                    return Result.Fail(coveragePlansSyncResult.Errors).ToResultDto<BranchDto>();
                }
            }
            // Reached only when every earlier step succeeded, so downstream authority handlers see
            // only branches that also exist in GLAB or in the mapping table.
            await DistributedEventBus.PublishAsync(new AuthorityBranchCreatedEto
            {
                Id =  entity.Value.Id,
                Name = entity.Value.Name,
                TenantId = entity.Value.TenantId,
            });

            // ValueOrDefault equals Value here, since every failed path has already returned.
            return Result.Ok(entity.ValueOrDefault.ToBranchDto()).ToResultDto();

        }

        /// <summary>
        /// Order of steps: update locally, replace or clear working times and additional info, push
        /// the update to GLAB, resync coverage plans if their linkage changed, then publish the
        /// distributed updated event. Any failing GLAB step rolls back the current unit of work and
        /// returns before the event.
        /// </summary>
        public async Task<ResultDto<BranchDto>> UpdateAsync(Guid id, UpdateBranchDto input)
        {
            var branchEntity = (await BranchManager.GetAsync(id)).Value;
            // Plan linkage is captured before the update so the comparison further down can tell
            // whether the update changed it.
            var wasLinkedToAllPricePlans = branchEntity.LinkToAllPricePlans;
            var coveragePlansCountBeforeUpdate = branchEntity.CoveragePlans.Count;
            // Returned errors from the manager are passed through as they are.
            var entity = await BranchManager.UpdateAsync(branchEntity, input.ToUpdateBranchArgs());
            if (entity.IsFailed) return Result.Fail(entity.Errors).ToResultDto<BranchDto>();

            // Unlike create, a null or empty WorkingTimes list removes the branch's existing
            // working times instead of leaving them.
            if (input.WorkingTimes != null && input.WorkingTimes.Count > 0)
            {
                var workingTimeArgs = new AddWorkingTimesToBranchArgs
                {
                    BranchId = entity.Value.Id,
                    BranchCode = entity.Value.BranchCode,
                    WorkingTimes = input.WorkingTimes.ToBranchWorkingTimes()
                };
                // Only the failure flag of this result is used.
                var newEntity = await BranchManager.AddWorkingTimesAsync(entity.Value, workingTimeArgs);
                if (newEntity.IsFailed) return Result.Fail(newEntity.Errors).ToResultDto<BranchDto>();
            }
            else
            {
                //Remove Working Times if input.WorkingTimes is null
                _ = await BranchManager.RemoveWorkingTimesAsync(entity.Value);
            }

            // A non-null, non-empty list replaces the values and publishes an updated event. Null
            // or empty removes them and publishes a deleted event carrying only tenant and entity
            // id.
            if (input.AdditionalInfo != null && input.AdditionalInfo.Count > 0)
            {
                var additionalInfoArgs = new AddAdditionalInfoToBranchArgs
                {
                    BranchId = entity.Value.Id,
                    BranchCode = entity.Value.BranchCode,
                    AdditionalInfo = input.AdditionalInfo.ToAdditionalInfo()
                };
                var newEntity = await BranchManager.AddAdditionalInfoAsync(entity.Value, additionalInfoArgs);
                // The updated event goes out only after the manager accepted the new values.
                if (newEntity.IsFailed) return Result.Fail(newEntity.Errors).ToResultDto<BranchDto>();
                //publish event for saving additional info information for "DB" context.
                await this.LocalEventBus.PublishAsync(new AdditionalInfoValueObjectUpdatedLocalEto
                {
                    TenantId = entity.Value.TenantId ?? Guid.Empty,
                    EntityId = entity.Value.Id,
                    EntityType = "B",// Branch,
                    AdditionalInfo = input.AdditionalInfo.Select(x => (x.AdditionalInfoTypeId, x.AdditionalInfoValue)).ToList()
                });
                Logger.LogDebug("AdditionalInfoValueObjectUpdatedLocalEto Event Published");
            }
            // in case user send additional info as null, the user want remove current additional info from this branch
            else
            {
                // The removal result is discarded, so the deleted event is published whether or
                // not anything was removed.
                _ = await BranchManager.RemoveAdditionalInfoAsync(entity.Value);
                //publish event for removing additional info information for "DB" context.
                await this.LocalEventBus.PublishAsync(new AdditionalInfoValueObjectDeletedLocalEto
                {
                    TenantId = entity.Value.TenantId ?? Guid.Empty,
                    EntityId = entity.Value.Id
                });
                Logger.LogDebug("AdditionalInfoValueObjectDeletedLocalEto Event Published");
            }

            // Sync branch update to GLAB system (this handles mapping automatically)
            var syncResult = await SyncBranchUpdateToGlabAsync(entity.Value, input);
            // The GLAB update is sent on every call, even when no synced field changed.
            if (syncResult.IsFailed)
            {
                Logger.LogError("Error syncing branch update to Glab");
                await UnitOfWorkManager.Current.RollbackAsync();
                return Result.Fail(syncResult.Errors).ToResultDto<BranchDto>();
            }

            // Only the all-plans flag and the plan count are compared. Example: turning the flag
            // on, or going from 2 linked plans to 3, triggers a resync; an update that leaves both
            // values equal does not.
            if (entity.Value.LinkToAllPricePlans != wasLinkedToAllPricePlans ||
                entity.Value.CoveragePlans.Count != coveragePlansCountBeforeUpdate)
            {
                var coveragePlansSyncResult = await SyncBranchCoveragePlansAsync(entity.Value);
                if (coveragePlansSyncResult.IsFailed)
                {
                    Logger.LogError("Error syncing branch coverage plans to Glab");
                    await UnitOfWorkManager.Current.RollbackAsync();
                    return Result.Fail(coveragePlansSyncResult.Errors).ToResultDto<BranchDto>();
                }
            }

            // The updated event also carries ActiveStatus as IsActive, so consumers can follow
            // activation changes made through this method.
            await DistributedEventBus.PublishAsync(new AuthorityBranchUpdatedEto
            {
                Id = entity.Value.Id,
                Name = entity.Value.Name,
                IsActive = entity.Value.ActiveStatus,
                TenantId = entity.Value.TenantId,
            });

            // Mapped from entity.Value, the instance the manager updated and the later steps
            // changed.
            return Result.Ok(entity.Value.ToBranchDto()).ToResultDto();
        }

        /// <summary>
        /// Matches a branch when its trimmed, lower-cased name contains the trimmed, lower-cased
        /// term. Example: " Main " finds "Main Street Lab". There is no paging or ordering.
        /// </summary>
        public async Task<ResultDto<PagedResultSelectDto<SelectTwoDto<Guid>>>> GetBranchNamesForAutoCompleteAsync(string term)
        {
            var query = (await BranchManager.GetQueryableAsync())
                   .Where(x => x.Name.Trim().ToLower().Contains(term.Trim().ToLower()));
            // ToList runs the query synchronously rather than through AsyncExecuter.
            var results = query.Select(x => new SelectTwoDto<Guid>(x.Id)
            {
                Text = x.Name
            }).ToList();

            // TotalCount is just the number of returned items, since nothing was paged.
            var pagedResult = new PagedResultSelectDto<SelectTwoDto<Guid>>
            {
                Results = results,
                TotalCount = results.Count
            };

            return Result.Ok(pagedResult).ToResultDto();
        }

        /// <summary>
        /// Returns every branch as an id/name pair, unfiltered and in whatever order the query
        /// yields.
        /// </summary>
        public async Task<ResultDto<List<SelectTwoDto<Guid>>>> GetBranchesSelectTwoListAsync()
        {
            var query = (await BranchManager.GetQueryableAsync());
            var results = query.Select(x => new SelectTwoDto<Guid>(x.Id)
            {
                Text = x.Name
            }).ToList();

            return Result.Ok(results).ToResultDto();
        }
        
        /// <summary>
        /// Users come from the loaded branch aggregate's BranchUsers collection; no separate query
        /// is made.
        /// </summary>
        public async Task<ResultDto<List<BranchUserDto>>> GetBranchUsersAsync(Guid branchId)
        {
            var entity = (await BranchManager.GetAsync(branchId)).Value;

            var userList = entity.BranchUsers.Select(x => x.ToBranchUserDto()).ToList();

            return Result.Ok(userList).ToResultDto();
        }

        /// <summary>
        /// Passes the branch authority service's answer through inside a successful ResultDto.
        /// </summary>
        public async Task<ResultDto<bool>> IsDefaultBranchAsync(Guid branchId)
        {
            var isDefaultBranch = await BranchAuthorityAppService.IsDefaultBranchAsync(branchId);

            return Result.Ok(isDefaultBranch).ToResultDto();
        }

        /// <summary>
        /// Loads and deactivates the branch. The manager's return value is ignored, and neither
        /// GLAB nor the distributed bus is told here.
        /// </summary>
        public async Task DeactivateBranchAsync(Guid id)
        {
            var entity = (await BranchManager.GetAsync(id)).Value;
            await BranchManager.DeactivateBranchAsync(entity);
        }

        /// <summary>
        /// Mirror of deactivation, with the same absence of GLAB sync and events.
        /// </summary>
        public async Task ActivateBranchAsync(Guid id)
        {
            var entity = (await BranchManager.GetAsync(id)).Value;
            await BranchManager.ActivateBranchAsync(entity);
        }
        /// <summary>
        /// Lists coverage plans with a selection flag for this branch. Filtering comes from
        /// CreateCoveragePlansFilteredQueryAsync, and the count is taken before paging.
        /// </summary>
        public async Task<ResultDto<PagedResultDto<BranchCoveragePlanSelectionDto>>> GetBranchCoveragePlanSelectionListAsync(BranchCoveragePlanGetListDto input)
        {
            var branchResult = await BranchManager.GetAsync(input.BranchId);
            var branch = branchResult.Value;

            var filteredQuery = await CreateCoveragePlansFilteredQueryAsync(input);
            var totalCount = await AsyncExecuter.CountAsync(filteredQuery);

            // Sorting by provider name and then plan name before paging keeps page boundaries
            // consistent between requests.
            var entities = await AsyncExecuter.ToListAsync(filteredQuery
                .OrderBy(x => x.InsuranceProvider.InsuranceProviderName)
                .ThenBy(x => x.Name)
                .ApplyPaging(input.SkipCount, input.MaxResultCount));

            // A hash set makes the per-row membership check cheap. When the branch links to all
            // plans, every row is marked selected whatever the set holds.
            var linkedCoveragePlanIds = branch.CoveragePlans.Select(x => x.CoveragePlanId).ToHashSet();
            var result = new PagedResultDto<BranchCoveragePlanSelectionDto>
            {
                Items = entities.Select(x => new BranchCoveragePlanSelectionDto(
                    x.Id,
                    x.Code,
                    x.Name,
                    x.InsuranceProvider.InsuranceProviderId,
                    x.InsuranceProvider.InsuranceProviderName,
                    x.Active,
                    branch.LinkToAllPricePlans || linkedCoveragePlanIds.Contains(x.Id))).ToList(),
                TotalCount = totalCount
            };

            return Result.Ok(result).ToResultDto();
        }

        /// <summary>
        /// Returns the branch's effective coverage plans. For an explicit link list it returns the
        /// stored links; for LinkToAllPricePlans it returns every coverage plan, sorted by provider
        /// name and then plan name.
        /// </summary>
        public async Task<ResultDto<List<BranchLinkedCoveragePlanDto>>> GetBranchCoveragePlansAsync(Guid branchId)
        {
            var branch = (await BranchManager.GetAsync(branchId)).Value;

            if (!branch.LinkToAllPricePlans)
            {
                return Result.Ok(branch.CoveragePlans
                    .Select(x => x.ToBranchLinkedCoveragePlanDto())
                    .ToList()).ToResultDto();
            }

            // Projection to BranchLinkedCoveragePlanDto is done in the query, so only id, name and
            // provider fields are read.
            return Result.Ok(await AsyncExecuter.ToListAsync<BranchLinkedCoveragePlanDto>(
                (await CoveragePlanManager.GetQueryableAsync())
                .OrderBy(x => x.InsuranceProvider.InsuranceProviderName)
                .ThenBy(x => x.Name)
                .Select(x => new BranchLinkedCoveragePlanDto(
                    x.Id,
                    x.Name,
                    x.InsuranceProvider.InsuranceProviderId,
                    x.InsuranceProvider.InsuranceProviderName))))
                .ToResultDto();
        }

        /// <summary>
        /// Builds on GetBranchCoveragePlansAsync, so the all-plans rule applies here too, then
        /// keeps only plans of the given provider.
        /// </summary>
        public async Task<ResultDto<List<SelectTwoDto<Guid>>>> GetBranchCoveragePlansSelectTwoListByProviderIdAsync(
            Guid branchId,
            Guid providerId)
        {
            var coveragePlans = (await GetBranchCoveragePlansAsync(branchId)).Value;

            return Result.Ok(coveragePlans
                .Where(x => x.InsuranceProviderId == providerId)
                .Select(x => new SelectTwoDto<Guid>(x.CoveragePlanId) { Text = x.CoveragePlanName })
                .ToList()).ToResultDto();
        }

        /// <summary>
        /// Derives the provider list from the branch's effective plans. Grouping on both id and
        /// name removes duplicates, and the result is sorted by provider name.
        /// </summary>
        public async Task<ResultDto<List<SelectTwoDto<Guid>>>> GetBranchInsuranceProvidersSelectTwoListAsync(Guid branchId)
        {
            var coveragePlans = (await GetBranchCoveragePlansAsync(branchId)).Value;

            return Result.Ok(coveragePlans
                .GroupBy(x => new { x.InsuranceProviderId, x.InsuranceProviderName })
                .Select(x => new SelectTwoDto<Guid>(x.Key.InsuranceProviderId) { Text = x.Key.InsuranceProviderName })
                .OrderBy(x => x.Text)
                .ToList()).ToResultDto();
        }

        /// <summary>
        /// Replaces the branch's explicit coverage plan links with the requested ids, then syncs
        /// them locally and to GLAB. Branches linked to all plans are refused with error 425 and
        /// the branch name.
        /// </summary>
        public async Task<ResultDto<BranchDto>> UpdateBranchCoveragePlansAsync(UpdateBranchCoveragePlansDto input)
        {
            var branch = (await BranchManager.GetAsync(input.BranchId)).Value;

            if (branch.LinkToAllPricePlans)
                return Result.Fail(Localizer["ErrorCode:Adminpanel:425", branch.Name]).ToResultDto<BranchDto>();

            // Duplicates are removed first, so [A, A, B] becomes [A, B] and is checked and looked
            // up once per id.
            var coveragePlanIds = input.CoveragePlanIds.Distinct().ToList();
            // An empty list skips the database query and hands an empty plan list to the manager.
            var coveragePlans = coveragePlanIds.Count == 0
                ? new List<CoveragePlanEntity>()
                : await AsyncExecuter.ToListAsync(
                    (await CoveragePlanManager.GetQueryableAsync())
                    .Where(x => coveragePlanIds.Contains(x.Id)));

            // Any requested id with no stored plan fails the whole call with error 414, which
            // names only the first missing id.
            var missingCoveragePlanIds = coveragePlanIds
                .Except(coveragePlans.Select(x => x.Id))
                .ToList();

            if (missingCoveragePlanIds.Count > 0)
                return Result.Fail(Localizer["ErrorCode:Adminpanel:414", "Coverage Plan", $"Id '{missingCoveragePlanIds.First()}'"]).ToResultDto<BranchDto>();

            // Each link carries the plan's id and name plus its provider id and name, taken from
            // the loaded plan rather than from the input.
            var args = new AddCoveragePlansToBranchArgs
            {
                BranchId = branch.Id,
                CoveragePlans = coveragePlans.Select(x => (
                    x.Id,
                    x.Name,
                    x.InsuranceProvider.InsuranceProviderId,
                    x.InsuranceProvider.InsuranceProviderName)).ToList()
            };

            var entity = await BranchManager.AddCoveragePlansAsync(branch, args);
            if (entity.IsFailed) return Result.Fail(entity.Errors).ToResultDto<BranchDto>();

            Logger.LogInformation("Linked {Count} coverage plans to branch {BranchId}", args.CoveragePlans.Count, branch.Id);

            // Sync always runs after a successful link change; its failure rolls back the unit of
            // work.
            var syncResult = await SyncBranchCoveragePlansAsync(entity.Value);
            if (syncResult.IsFailed)
            {
                Logger.LogError("Error syncing branch coverage plans to Glab");
                await UnitOfWorkManager.Current.RollbackAsync();
                return Result.Fail(syncResult.Errors).ToResultDto<BranchDto>();
            }

            return Result.Ok(entity.Value.ToBranchDto()).ToResultDto();
        }

        /// <summary>
        /// Each filter applies only when supplied: a provider id that is neither null nor
        /// Guid.Empty, a non-empty id list, and a non-blank name. The name filter is a trimmed,
        /// case-insensitive substring match. With no filters, every coverage plan is returned.
        /// </summary>
        private async Task<IQueryable<CoveragePlanEntity>> CreateCoveragePlansFilteredQueryAsync(BranchCoveragePlanGetListDto input)
        {

            var query = (await CoveragePlanManager.GetQueryableAsync())
                .WhereIf(input.InsuranceProviderId != null && input.InsuranceProviderId != Guid.Empty,
                    x => x.InsuranceProvider.InsuranceProviderId == input.InsuranceProviderId)
                .WhereIf(input.CoveragePlanIds != null && input.CoveragePlanIds.Count > 0,
                    x => input.CoveragePlanIds.Contains(x.Id))
                .WhereIf(!string.IsNullOrWhiteSpace(input.CoveragePlanName),
                    x => x.Name.Trim().ToLower().Contains(input.CoveragePlanName.Trim().ToLower()));

            return query;
        }

        /// <summary>
        /// Same paged-list pattern as GetListAsync: the manager filters by branch and location
        /// name, the count is taken, then sorting and paging are applied.
        /// </summary>
        public async Task<ResultDto<PagedResultDto<BranchHISLocationDto>>> GetBranchHISLocationsListAsync(GetBranchHISLocationsListDto input)
        {

            var filteredQuery = (await BranchManager.CreateHISLocationsFilteredQueryAsync(input.BranchId, input.HISLocationName)).Value;
            var totalCount = await AsyncExecuter.CountAsync(filteredQuery);
            filteredQuery = filteredQuery.ApplySorting(input.Sorting);
            filteredQuery = filteredQuery.ApplyPaging(input.SkipCount, input.MaxResultCount);

            var entities = await AsyncExecuter.ToListAsync(filteredQuery);

            var result = new PagedResultDto<BranchHISLocationDto>
            {
                Items = entities.Select(x => x.ToBranchHISLocationDto()).ToList(),
                TotalCount = totalCount
            };
            return Result.Ok(result).ToResultDto();

        }
        /// <summary>
        /// Looks up the location inside the loaded branch. When no location has that id, null is
        /// passed to ToBranchHISLocationDto instead of raising an error.
        /// </summary>
        public async Task<ResultDto<BranchHISLocationDto>> GetBranchHISLocationAsync(Guid branchId, long HISLocationId)
        {
            var  entity = (await BranchManager.GetAsync(branchId)).Value;
            
            var hisLocationEntity = entity.HISLocations.FirstOrDefault(x => x.Id == HISLocationId);

            return Result.Ok(hisLocationEntity.ToBranchHISLocationDto()).ToResultDto();
        }

        /// <summary>
        /// Adds a HIS location with the given name and priority and returns the whole branch, not
        /// just the new location.
        /// </summary>
        public async Task<ResultDto<BranchDto>> CreateBranchHISLocationAsync(CreateUpdateBranchHISLocationsDto input)
        {
            var branchEntity = (await BranchManager.GetAsync(input.BranchId)).Value;

            var result = (await BranchManager.AddHisLocationAsync(branchEntity, input.HISLocationName, input.Priority)).Value;
            
            return Result.Ok(result.ToBranchDto()).ToResultDto();
        }

        /// <summary>
        /// Updates the location with this id inside the branch named by input.BranchId and returns
        /// the updated branch.
        /// </summary>
        public async Task<ResultDto<BranchDto>> UpdateBranchHISLocationAsync(long id, CreateUpdateBranchHISLocationsDto input)
        {

            var branchEntity = (await BranchManager.GetAsync(input.BranchId)).Value;

            var result = (await BranchManager.UpdateBranchHISLocationAsync(branchEntity, id, input.HISLocationName, input.Priority)).Value;

            return Result.Ok(result.ToBranchDto()).ToResultDto();
        }

        /// <summary>
        /// Removes the location and returns the branch as it is after the removal.
        /// </summary>
        public async Task<ResultDto<BranchDto>> RemoveBranchHISLocationAsync(Guid branchId, long HISLocationId)
        {

            var branchEntity = (await BranchManager.GetAsync(branchId)).Value;

            var result = (await BranchManager.RemoveHISLocationAsync(branchEntity, HISLocationId)).Value;

            return Result.Ok(result.ToBranchDto()).ToResultDto();
        }
        

        /// <summary>
        /// Same paged-list pattern as HIS locations, filtered by branch id and testing unit name.
        /// </summary>
        public async Task<ResultDto<PagedResultDto<BranchTestingUnitDto>>> GetBranchTestingUnitListAsync(BranchTestingUnitGetListDto input)
        {
            var filteredQuery = (await BranchManager.CreateTestingUnitsFilteredQueryAsync(input.BranchId, input.Name)).Value;
            var totalCount = await AsyncExecuter.CountAsync(filteredQuery);
            filteredQuery = filteredQuery.ApplySorting(input.Sorting);
            filteredQuery = filteredQuery.ApplyPaging(input.SkipCount, input.MaxResultCount);

            var entities = await AsyncExecuter.ToListAsync(filteredQuery);

            var result = new PagedResultDto<BranchTestingUnitDto>
            {
                Items = entities.Select(x => x.ToBranchTestingUnitDto()).ToList(),
                TotalCount = totalCount
            };
            return Result.Ok(result).ToResultDto();
        }

        /// <summary>
        /// Unlike the HIS location lookup, a missing testing unit throws a BusinessException
        /// carrying error 414 rather than returning null.
        /// </summary>
        public async Task<ResultDto<BranchTestingUnitDto>> GetBranchTestingUnitAsync(Guid branchId, long testingUnitId)
        {
            var entity = (await BranchManager.GetAsync(branchId)).Value;

            var testingUnitEntity = entity.TestingUnits.FirstOrDefault(x => x.Id == testingUnitId);
            if (testingUnitEntity == null)
            {
                throw new BusinessException(Localizer["ErrorCode:Adminpanel:414", "Branch Tesing Unit", $"Id '{testingUnitId}'"]);
            }

            return Result.Ok(testingUnitEntity.ToBranchTestingUnitDto()).ToResultDto();
        }
        /// <summary>
        /// Users become a UserId-to-UserName dictionary. A null Users list passes null, and
        /// ToDictionary throws ArgumentException if two users share a UserId.
        /// </summary>
        public async Task<ResultDto<BranchDto>> CreateBranchTestingUnitAsync(CreateUpdateBranchTestingUnitDto input)
        {
            var result = (await BranchManager.AddTestingUnitAsync(input.BranchId, input.Name, input.Users?.ToDictionary(x => x.UserId, x => x.UserName))).Value;

            return Result.Ok(result.ToBranchDto()).ToResultDto();
        }

        /// <summary>
        /// Same user-dictionary rule as create; the unit is found by branch id and unit id inside
        /// the manager.
        /// </summary>
        public async Task<ResultDto<BranchDto>> UpdateBranchTestingUnitAsync(long id, CreateUpdateBranchTestingUnitDto input)
        {
            var result = (await BranchManager.UpdateTestingUnitAsync(input.BranchId, id, input.Name, input.Users?.ToDictionary(x => x.UserId, x => x.UserName))).Value;
            return Result.Ok(result.ToBranchDto()).ToResultDto();
        }

        /// <summary>
        /// Removal goes through the manager by ids only; this method does not load the branch
        /// first.
        /// </summary>
        public async Task<ResultDto<BranchDto>> RemoveBranchTestingUnitAsync(Guid branchId, long testingUnitId)
        {
            var result = (await BranchManager.RemoveTestingUnitAsync(branchId, testingUnitId)).Value;

            return Result.Ok(result.ToBranchDto()).ToResultDto();
        }

        /// <summary>
        /// Finds branches that have no GLAB mapping and creates them in GLAB one by one. A failure
        /// or exception for one branch is counted and the loop goes on. Only an exception outside
        /// the per-branch loop turns into a failed result, and then the partial summary is lost.
        /// </summary>
        public async Task<ResultDto<BranchSyncSummaryDto>> SyncMissingBranchesToGlabAsync(CancellationToken cancellationToken = default)
        {
            try
            {
                Logger.LogInformation("Starting optimized branch synchronization from AdminPanel to GLAB");

                var summary = new BranchSyncSummaryDto();

                // Fetch only IDs from AdminPanel (lightweight query)
                Logger.LogDebug("Getting AdminPanel branches (Id and Code only)");
                // The same base query is used twice: once to read ids and once to load full
                // entities for the unmapped ones.
                var branchQuery = await BranchManager.GetQueryableAsync();
                // Only ids are loaded first so the mapping check stays cheap before full
                // entities are fetched.
                var adminBranchList = await AsyncExecuter.ToListAsync(
                    branchQuery.Select(b => new { b.Id })
                );
                // AdminPanelBranchCount is the count of every branch, whether or not it turns out
                // to need syncing.
                summary.AdminPanelBranchCount = adminBranchList.Count;

                Logger.LogInformation("AdminPanel branch count: {Count}", summary.AdminPanelBranchCount);

                // Get mapped branch IDs from ACL (lightweight - only mapped IDs)
                Logger.LogDebug("Getting mapped branch IDs from ACL");
                // Mapped branch ids come from the mapping table's ExternalBranchId values.
                var branchMappingService = _lazyServiceProvider.LazyGetRequiredService<IBranchMappingService>();
                var mappedResult = await branchMappingService.GetListAsync(cancellationToken);
                var mappedBranchIds = new HashSet<Guid>();
                
                // If the mapping lookup fails or returns null, the set stays empty and
                // GlabBranchCount stays 0. Every branch then counts as unmapped and is sent to
                // GLAB for creation.
                if (mappedResult.IsSuccess && mappedResult.Value != null)
                {
                    mappedBranchIds = new HashSet<Guid>(mappedResult.Value.Select(m => m.ExternalBranchId));
                    summary.GlabBranchCount = mappedResult.Value.Count;
                    Logger.LogInformation("Found {Count} mapped branches in ACL", summary.GlabBranchCount);
                }

                // Check if sync is needed (every branch here has a mapping)
                if (adminBranchList.All(b => mappedBranchIds.Contains(b.Id)))
                {
                    // All also returns true for an empty branch list, so a system with no branches
                    // returns here with zero counts.
                    Logger.LogInformation("Sync not needed. AdminPanel has {AdminCount} branches, GLAB has {GlabCount} branches",
                        summary.AdminPanelBranchCount, summary.GlabBranchCount);
                    return Result.Ok(summary).ToResultDto();
                }

                // Identify branches needing sync (in-memory comparison)
                var branchesToSync = new List<Guid>();
                // A simple set lookup per branch: with 10 branches and mappings for 7 of them, 3
                // ids go into branchesToSync.
                foreach (var adminBranch in adminBranchList)
                {
                    if (!mappedBranchIds.Contains(adminBranch.Id))
                    {
                        branchesToSync.Add(adminBranch.Id);
                    }
                }
                
                var branchesNeedingSync = branchesToSync.Count;
                Logger.LogInformation("Branches needing sync: {Count} out of {Total}", 
                    branchesNeedingSync, summary.AdminPanelBranchCount);

                if (branchesNeedingSync == 0)
                {
                    Logger.LogInformation("No branches need synchronization. All AdminPanel branches already have mappings.");
                    return Result.Ok(summary).ToResultDto();
                }

                // Fetch full data only for branches that need sync
                var branchesToSyncList = await AsyncExecuter.ToListAsync(
                    branchQuery
                        .Where(b => branchesToSync.Contains(b.Id))
                );
                
                // Branch id list is translated by the query provider into an IN-style filter, so
                // only the unmapped branches are loaded in full.
                Logger.LogInformation("Starting synchronization for {Count} branches", branchesToSyncList.Count);

                // Sync only the missing branches
                foreach (var branch in branchesToSyncList)
                {
                    // A per-branch try keeps one bad branch from stopping the rest; each branch
                    // adds exactly one to SyncedCount or FailedCount.
                    try
                    {
                        // Map to CreateBranchDto for AntiCorruption service
                        var createDto = new CreateBranchDto
                        {
                            Name = branch.Name,
                            Address = branch.Address,
                            ActiveStatus = branch.ActiveStatus,

                            // Map working times if they exist
                            WorkingTimes = branch.WorkingTimes?.Select(w => new BranchWorkingTimes(
                                w.Day,
                                w.Start.ToString(),
                                w.End.ToString()
                            )).ToList()
                        };

                        // Call existing CreateBranchInGlabAsync with AdminPanel branch
                        var glabResult = await CreateBranchInGlabAsync(branch, createDto);

                        // A failed result and a thrown exception are both counted as failures;
                        // only the first error message is logged.
                        if (glabResult.IsFailed)
                        {
                            Logger.LogError(
                                "Failed to sync branch {BranchId} (Code: {Code}) to GLAB: {Error}",
                                branch.Id, 
                                branch.BranchCode,
                                glabResult.Errors.FirstOrDefault()?.Message
                            );
                            summary.FailedCount++;
                        }
                        else
                        {
                            // SyncedCount + FailedCount always equals the number of loaded
                            // branches needing sync once the loop ends.
                            summary.SyncedCount++;
                            Logger.LogDebug(
                                "Successfully synced branch {BranchId} (Code: {Code}) to GLAB with LisBranchId {LisBranchId}",
                                branch.Id, 
                                branch.BranchCode, 
                                glabResult.Value.LisBranchId
                            );
                        }
                    }
                    catch (Exception ex)
                    {
                        Logger.LogError(ex, 
                            "Exception syncing branch {BranchId} (Code: {Code}) to GLAB",
                            branch.Id, 
                            branch.BranchCode
                        );
                        summary.FailedCount++;
                    }
                }

                // A summary log line is written even when some branches failed; the method still
                // returns success in that case.
                Logger.LogInformation(
                    "Branch synchronization completed. Total AdminPanel: {AdminCount}, Total Mapped: {GlabCount}, Branches needing sync: {NeedingSync}, Synced: {SyncedCount}, Failed: {FailedCount}",
                    summary.AdminPanelBranchCount,
                    summary.GlabBranchCount,
                    branchesNeedingSync,
                    summary.SyncedCount,
                    summary.FailedCount
                );

                return Result.Ok(summary).ToResultDto();
            }
            catch (Exception ex)
            {
                // Errors outside the per-branch loop, such as query or service resolution
                // failures, are logged with the exception and returned as a failed result carrying
                // only ex.Message.
                Logger.LogError(ex, "Error during branch synchronization");
                return Result.Fail(ex.Message).ToResultDto<BranchSyncSummaryDto>();
            }
        }

        /// <summary>
        /// Creates a corresponding Branch record in GLAB system via AntiCorruption layer.
        /// The AntiCorruption service handles sanitization, validation, and mapping automatically.
        /// </summary>
        /// <param name="adminBranch">The AdminPanel branch that was just created</param>
        /// <param name="input">Original input DTO from the client</param>
        /// <returns>Result indicating success or failure of GLAB synchronization</returns>
        private async Task<FluentResults.Result<CreateBranchResultDto>> CreateBranchInGlabAsync(BranchEntity adminBranch, CreateBranchDto input)
        {
            try
            {
                // Get AntiCorruption service from DI container (Lazy since it's Scoped)
                var antiCorruptionService = _lazyServiceProvider.LazyGetRequiredService<IAntiCorruptionBranchService>();

                // Id, code, insurance provider and coverage plan come from the saved entity, while
                // name, address and working-days text come from the input. In the bulk sync path,
                // that input is itself built from the entity.
                var externalBranchDto = new ExternalBranchDto
                {
                    ExternalBranchId = adminBranch.Id,
                    ExternalBranchCode = adminBranch.BranchCode,
                    // Use original input values - AntiCorruption will sanitize them automatically
                    Name = input.Name,
                    Address = input.Address,
                    WorkingDaysText = input.WorkingTimes?.ToWorkingDaysText(),
                    ExternalInsuranceProviderId = adminBranch.InsuranceProvider?.InsuranceProviderId,
                    ExternalCoveragePlanId = adminBranch.CoveragePlan?.CoveragePlanId
                };

                // Call AntiCorruption service - it handles sanitization and mapping automatically
                var result = await antiCorruptionService.CreateAsync(externalBranchDto);

                // A success with a null value is treated as a failure, so callers can always read
                // LisBranchId on success.
                if (result.IsSuccess && result.Value != null)
                {
                    return Result.Ok(result.Value);
                }
                else
                {
                    // Falls back to a fixed message when the service gives no error text.
                    var errorMessage = result.Errors?.FirstOrDefault()?.Message ?? "Unknown GLAB creation error";
                    return Result.Fail<CreateBranchResultDto>(errorMessage);
                }
            }
            catch (Exception ex)
            {
                // Exceptions are logged and returned as a failed result, so callers handle them
                // the same way as a GLAB failure.
                Logger.LogError(ex, "Error calling AntiCorruption service for branch creation");
                return Result.Fail<CreateBranchResultDto>(ex.Message);
            }
        }

        /// <summary>
        /// Creates a BranchMapping record that links an External Branch ID to a specific LIS Branch ID.
        /// </summary>
        /// <param name="adminBranch">The external branch (AdminPanel)</param>
        /// <param name="lisBranchId">The ID of the LIS branch (GLAB)</param>
        /// <returns>Result indicating success or failure</returns>
        private async Task<FluentResults.Result> CreateBranchMappingRecordAsync(
            BranchEntity adminBranch,
            int? lisBranchId = null)
        {
            // Unlike the other GLAB helpers, this one logs and rethrows exceptions instead of
            // returning a failed result.
            try
            {
                // Get BranchMapping service from DI container (Lazy since it's Scoped)
                var antiCorruptionService = _lazyServiceProvider.LazyGetRequiredService<IBranchMappingService>();

                // If lisBranchId is null, default to the BranchCode numeric suffix (e.g., "BT1" -> 1)
                int finalLisBranchId = lisBranchId ?? int.Parse(adminBranch.BranchCode.Substring(2));

                // A null lisBranchId is replaced using the branch code after its first two
                // characters. A code shorter than two characters, or one whose remainder is not a
                // whole number, throws here and is rethrown by the catch block.
                var mappingDto = new CreateBranchMappingDto
                {
                    ExternalBranchId = adminBranch.Id,
                    ExternalBranchCode = adminBranch.BranchCode,
                    LisBranchId = finalLisBranchId
                };

                Logger.LogInformation("Creating BranchMapping record for ExternalBranchId {ExternalBranchId}, LisBranchId {LisBranchId}",
                    adminBranch.Id, finalLisBranchId);

                // Writes only the mapping row; no branch is created in GLAB on this path.
                var result = await antiCorruptionService.CreateAsync(mappingDto);

                // The service's error list is returned unchanged, and its first message is logged
                // as a warning.
                if (result.IsFailed)
                {
                    Logger.LogWarning("Failed to create BranchMapping record for ExternalBranchId {ExternalBranchId}: {Error}",
                        adminBranch.Id, result.Errors?.FirstOrDefault()?.Message ?? "Unknown error");
                    return Result.Fail(result.Errors);
                }

                Logger.LogInformation("Successfully created BranchMapping record for ExternalBranchId {ExternalBranchId}, LisBranchId {LisBranchId}",
                    adminBranch.Id, finalLisBranchId);
                return Result.Ok();
            }
            catch (Exception ex)
            {
                Logger.LogError(ex, "Error creating BranchMapping record for ExternalBranchId {ExternalBranchId}", adminBranch.Id);
                throw;
            }
        }

        /// <summary>
        /// Works out the branch's effective plan ids, records them as allowed for the branch
        /// through CoveragePlanManager, then pushes the same list to GLAB. Example: a branch linked
        /// to all plans with 40 plans in the system sends all 40 ids; otherwise it sends its
        /// distinct linked plan ids.
        /// </summary>
        private async Task<FluentResults.Result> SyncBranchCoveragePlansAsync(BranchEntity branch)
        {
            var coveragePlanIds = branch.LinkToAllPricePlans
                ? (await AsyncExecuter.ToListAsync(
                    (await CoveragePlanManager.GetQueryableAsync()).Select(x => x.Id)))
                : branch.CoveragePlans.Select(x => x.CoveragePlanId).Distinct().ToList();

            // Branch code, name and active flag are sent alongside the ids so the coverage plan
            // side holds current branch details.
            var allowedBranchesResult = await CoveragePlanManager.SyncBranchAllowedCoveragePlansAsync(new SyncBranchAllowedCoveragePlansArgs
            {
                BranchId = branch.Id,
                BranchCode = branch.BranchCode,
                BranchName = branch.Name,
                BranchActive = branch.ActiveStatus,
                CoveragePlanIds = coveragePlanIds
            });

            // When the local step fails, the GLAB call is never made.
            if (allowedBranchesResult.IsFailed)
                return Result.Fail(allowedBranchesResult.Errors);

            return await SyncBranchCoveragePlansToGlabAsync(branch, coveragePlanIds);
        }

        /// <summary>
        /// Sends the full id list for GLAB to reconcile; the returned counts report how many links
        /// were added, removed or skipped.
        /// </summary>
        private async Task<FluentResults.Result> SyncBranchCoveragePlansToGlabAsync(BranchEntity branch, List<Guid> coveragePlanIds)
        {
            try
            {
                var antiCorruptionService = _lazyServiceProvider.LazyGetRequiredService<IAntiCorruptionBranchService>();

                var result = await antiCorruptionService.SyncBranchCoveragePlansAsync(new SyncBranchCoveragePlansDto
                {
                    ExternalBranchId = branch.Id,
                    ExternalCoveragePlanIds = coveragePlanIds
                });

                // Only the first error message is kept, with a fixed fallback when none is given.
                if (result.IsFailed)
                {
                    var errorMessage = result.Errors?.FirstOrDefault()?.Message ?? "Unknown GLAB branch coverage plans error";
                    return Result.Fail(errorMessage);
                }

                // Counts are read with null propagation, so a successful result without a value
                // still logs and returns success.
                Logger.LogInformation(
                    "GLAB branch coverage plans synced for branch {BranchId}: linked {Linked}, unlinked {Unlinked}, skipped {Skipped}",
                    branch.Id,
                    result.Value?.LinkedCount,
                    result.Value?.UnlinkedCount,
                    result.Value?.SkippedCount);

                // Success here means GLAB accepted the list; the counts are logged only and not
                // returned.
                return Result.Ok();
            }
            catch (Exception ex)
            {
                Logger.LogError(ex, "Error calling AntiCorruption service for branch coverage plans sync");
                return Result.Fail(ex.Message);
            }
        }

        /// <summary>
        /// Syncs a branch update to GLAB using the updated AdminPanel entity.
        /// Reflects any changes made to the branch in AdminPanel.
        /// Returns FluentResults.Result for direct error propagation.
        /// </summary>
        private async Task<FluentResults.Result> SyncBranchUpdateToGlabAsync(BranchEntity updatedEntity, UpdateBranchDto input)
        {
            // Sends id and code from the updated entity, name and address from the input with the
            // entity as fallback, and insurance provider and coverage plan from the entity.
            try
            {
                // Get AntiCorruption service from DI container (Lazy since it's Scoped)
                var antiCorruptionService = _lazyServiceProvider.LazyGetRequiredService<IAntiCorruptionBranchService>();

                // The braces after this initializer form a plain nested block, not part of the
                // object initializer; its assignments run right after construction.
                var externalBranchDto = new ExternalBranchDto
                {
                    ExternalBranchId = updatedEntity.Id,
                    ExternalBranchCode = updatedEntity.BranchCode
                };
                {
                    // Update fields - AntiCorruption will sanitize them automatically; use null-check
                    externalBranchDto.Name = input.Name ?? updatedEntity.Name;
                    // Example: input.Name null and entity name "North Lab" sends "North Lab".
                    // WorkingDaysText has no such fallback, so a null WorkingTimes list sends
                    // null.
                    externalBranchDto.Address = input.Address ?? updatedEntity.Address;
                    externalBranchDto.WorkingDaysText = input.WorkingTimes?.ToWorkingDaysText();
                    // Insurance fields are taken from the entity, so they reflect the state after
                    // BranchManager.UpdateAsync rather than raw input.
                    externalBranchDto.ExternalInsuranceProviderId = updatedEntity.InsuranceProvider?.InsuranceProviderId;
                    externalBranchDto.ExternalCoveragePlanId = updatedEntity.CoveragePlan?.CoveragePlanId;
                };

                // Call AntiCorruption service - it handles sanitization and mapping automatically
                var result = await antiCorruptionService.UpdateAsync(externalBranchDto);

                // The full error list is returned so UpdateAsync can pass it back to the caller
                // after rolling back.
                if (result.IsFailed)
                {
                    Logger.LogError("Failed to sync branch update to GLAB for ExternalBranchId {ExternalBranchId}: {Error}",
                        updatedEntity.Id, result.Errors?.FirstOrDefault()?.Message ?? "Unknown error");
                    return Result.Fail(result.Errors);
                }

                Logger.LogInformation("Successfully synced branch update to GLAB for ExternalBranchId {ExternalBranchId}", updatedEntity.Id);
                return Result.Ok();
            }
            catch (Exception ex)
            {
                // Exceptions become a failed result carrying only the message, which UpdateAsync
                // treats like any other sync failure.
                Logger.LogError(ex, "Error syncing branch update to GLAB for ExternalBranchId {ExternalBranchId}", updatedEntity.Id);
                return Result.Fail(ex.Message);
            }
        }

    }
}
