/*
 * Serves the admin panel's coverage plan operations: it reads and pages plans, creates and updates
 * them with their allowed branches and priced service lists, deletes and toggles them, and moves a
 * plan's services to and from Excel. Create and update run in a new transactional unit of work.
 * Each builds args from the input plus looked-up currency, provider and price lists, saves the
 * plan, writes its services and mirrors its branches. It then pushes the plan and its services to
 * GLAB through the anti-corruption service and rolls back local work if GLAB fails. Service prices
 * come from up to three layered main price lists (parent, complementary, last complementary), each
 * adding only services the earlier ones lack; each price is reduced by its list's discount and
 * split by its coverage percentage. The Excel upload validates the whole sheet first and only
 * rewrites prices of a plan with LockSynchronization set.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Linq.Expressions;
using System.Threading.Tasks;
using FluentResults;
using GARDENOR.LIS.AntiCorruption.DTOs.CoveragePlanMapping;
using GARDENOR.LIS.AntiCorruption.Services;
using gardenor.lims;
using gardenor.lims.adminpanel.Args.CoveragePlan;
using gardenor.lims.adminpanel.Args.CoveragePlanService;
using gardenor.lims.adminpanel.Args.LinkedRequirementsForm;
using gardenor.lims.adminpanel.Args.MainPriceListService;
using gardenor.lims.adminpanel.Branch;
using gardenor.lims.adminpanel.CoveragePlanService;
using gardenor.lims.adminpanel.Currency;
using gardenor.lims.adminpanel.Enums;
using gardenor.lims.adminpanel.InsuranceProvider;
using gardenor.lims.adminpanel.Localization;
using gardenor.lims.adminpanel.MainPriceList;
using gardenor.lims.adminpanel.MainPriceListService;
using gardenor.lims.adminpanel.PagedResultToSelectTwo;
using gardenor.lims.adminpanel.Service;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.Localization;
using Microsoft.Extensions.Logging;
using Volo.Abp;
using Volo.Abp.Application.Dtos;
using Volo.Abp.Application.Services;
using Volo.Abp.Content;
using Volo.Abp.Domain.Repositories;
using Volo.Abp.Linq;
using Volo.Abp.Uow;

namespace gardenor.lims.adminpanel.CoveragePlan
{
    /// <summary>
    /// Most methods convert a failed manager result with Result.Fail(...).ToResultDto() and return
    /// early, so callers read errors from the returned DTO; the export and upload paths throw
    /// exceptions instead.
    /// </summary>
    public class CoveragePlanAppService : ApplicationService, ICoveragePlanAppService
    {
        /// <summary>
        /// Domain managers supply queries and persistence. The GLAB anti-corruption service, the
        /// generic plan repository and the GLAB reconcile helper are not injected here but resolved
        /// on use through LazyServiceProvider.
        /// </summary>
        private readonly ICoveragePlanManager CoveragePlanManager;
        private readonly ICoveragePlanServiceManager CoveragePlanServiceManager;
        private readonly IStringLocalizer<adminpanelResource> Localizer;

        private readonly IBranchManager BranchManager;

        private readonly ICurrencyManager CurrencyManager;
        private readonly IInsuranceProviderManager ProviderManager;
        private readonly IMainPriceListManager PriceListManager;
        private readonly IMainPriceListServiceManager MainPriceListServiceManager;
        private readonly IServiceManager ServiceManager;


        /// <summary>
        /// Stores the injected managers and the localizer; every method below reaches them only
        /// through these fields.
        /// </summary>
        public CoveragePlanAppService(ICoveragePlanManager coveragePlanManager,
            IStringLocalizer<adminpanelResource> localizer,
            IBranchManager branchManager,
            ICurrencyManager currencyManager,
            IInsuranceProviderManager providerManager,
            IMainPriceListManager priceListManager,
            IServiceManager serviceManager,
            ICoveragePlanServiceManager coveragePlanServiceManager,
            IMainPriceListServiceManager mainPriceListServiceManager)
        {
            CoveragePlanManager = coveragePlanManager;
            Localizer = localizer;
            BranchManager = branchManager;
            CurrencyManager = currencyManager;
            ProviderManager = providerManager;
            PriceListManager = priceListManager;
            ServiceManager = serviceManager;
            CoveragePlanServiceManager = coveragePlanServiceManager;
            MainPriceListServiceManager = mainPriceListServiceManager;
        }

        /// <summary>
        /// Looks up a plan by id and maps it to the read DTO; a failed lookup passes the manager's
        /// errors through unchanged.
        /// </summary>
        public async Task<ResultDto<CoveragePlanDto>> GetAsync(Guid id)
        {
            var entity = await CoveragePlanManager.GetAsync(id);
            if (entity.IsFailed) return Result.Fail<CoveragePlanDto>(entity.Errors).ToResultDto();
            return Result.Ok(CoveragePlanMapper.ToCoveragePlanDto(entity.Value)).ToResultDto();
        }

        /// <summary>
        /// Same flow as GetAsync, but the manager does the matching by name and decides which plan
        /// is returned.
        /// </summary>
        public async Task<ResultDto<CoveragePlanDto>> GetCoveragePlanByNameAsync(string name)
        {
            var entity = await CoveragePlanManager.GetByNameAsync(name);
            if (entity.IsFailed) return Result.Fail<CoveragePlanDto>(entity.Errors).ToResultDto();
            return Result.Ok(CoveragePlanMapper.ToCoveragePlanDto(entity.Value)).ToResultDto();
        }

        /// <summary>
        /// Returns the plan in UpdateCoveragePlanDto form, the same DTO type that UpdateAsync takes
        /// as input.
        /// </summary>
        public async Task<ResultDto<UpdateCoveragePlanDto>> GetForUpdateAsync(Guid id)
        {
            var entity = await CoveragePlanManager.GetAsync(id);
            if (entity.IsFailed) return Result.Fail<UpdateCoveragePlanDto>(entity.Errors).ToResultDto();
            return Result.Ok(CoveragePlanMapper.ToUpdateCoveragePlanDto(entity.Value)).ToResultDto();
        }

        /// <summary>
        /// Builds the filtered query from the list input and counts it before sorting and paging,
        /// so TotalCount is the full filtered count rather than the page size. It then runs the
        /// paged query and maps each entity. With 45 matches, SkipCount 40 and MaxResultCount 10,
        /// the page holds 5 items and TotalCount is 45.
        /// </summary>
        public async Task<ResultDto<PagedResultDto<CoveragePlanDto>>> GetListAsync(CoveragePlanGetListDto input)
        {
            var filteredQuery = (await CoveragePlanManager
                                    .CreateFilteredQuery(CoveragePlanMapper.ToCoveragePlanCreateFilteredQueryArgs(input))).Value;

            var totalCount = await AsyncExecuter.CountAsync(filteredQuery);

            filteredQuery = filteredQuery
                .ApplySorting(input.Sorting)
                .ApplyPaging(input.SkipCount, input.MaxResultCount);

            var entities = await AsyncExecuter.ToListAsync(filteredQuery);
            var dtos = new PagedResultDto<CoveragePlanDto>
            {
                Items = entities.Select(x => CoveragePlanMapper.ToCoveragePlanDto(x)).ToList(),
                TotalCount = totalCount
            };
            return Result.Ok(dtos).ToResultDto();
        }

        /// <summary>
        /// Same count-then-page flow as GetListAsync, but over the manager's linked-requirements
        /// query.
        /// </summary>
        public async Task<ResultDto<PagedResultDto<CoveragePlanDto>>> GetCoveragePlansListForLinkedRequirementsAsync(CoveragePlanGetListDto input)
        {
            var filteredQuery = (await CoveragePlanManager
                                    .CreateFilteredQueryForLinkedRequirementsAsync(CoveragePlanMapper.ToCoveragePlanCreateFilteredQueryArgs(input))).Value;

            var totalCount = await AsyncExecuter.CountAsync(filteredQuery);

            filteredQuery = filteredQuery
                .ApplySorting(input.Sorting)
                .ApplyPaging(input.SkipCount, input.MaxResultCount);

            var entities = await AsyncExecuter.ToListAsync(filteredQuery);
            var dtos = new PagedResultDto<CoveragePlanDto>
            {
                Items = entities.Select(x => CoveragePlanMapper.ToCoveragePlanDto(x)).ToList(),
                TotalCount = totalCount
            };
            return Result.Ok(dtos).ToResultDto();
        }

        /// <summary>
        /// Pages a plan's log entries: the manager returns a query scoped to CoveragePlanId, which
        /// is counted, then sorted and paged by the input, then mapped to log DTOs.
        /// </summary>
        public async Task<ResultDto<PagedResultDto<CoveragePlanLogDto>>> GetCoveragePlanLogListAsync(CoveragePlanLogGetListDto input)
        {
            var filteredQuery = (await CoveragePlanManager.GetCoveragePlanLogListByCoveragePlanIdAsync(input.CoveragePlanId)).Value;

            var totalCount = await AsyncExecuter.CountAsync(filteredQuery);

            filteredQuery = filteredQuery
                .ApplySorting(input.Sorting)
                .ApplyPaging(input.SkipCount, input.MaxResultCount);

            var entities = await AsyncExecuter.ToListAsync(filteredQuery);
            var dtos = new PagedResultDto<CoveragePlanLogDto>
            {
                Items = entities.Select(x => CoveragePlanMapper.ToCoveragePlanLogDto(x)).ToList(),
                TotalCount = totalCount
            };
            return Result.Ok(dtos).ToResultDto();
        }

        /// <summary>
        /// Lists every plan of one provider as id and name pairs for a select box, with no paging
        /// or term filter.
        /// </summary>
        public async Task<ResultDto<List<SelectTwoDto<Guid>>>> GetCoveragePlansSelectTwoListByProviderIdAsync(Guid providerId)
        {
            var result = (await CoveragePlanManager.GetQueryableByProviderIdAsync(providerId)).Value
                                .Select(x => new SelectTwoDto<Guid>(x.Id) { Text = x.Name });

            return Result.Ok(await result.ToListAsync()).ToResultDto();
        }

        /// <summary>
        /// Creates a plan inside a new transactional unit of work. The order is: price-list order
        /// check and arg building, then branch and price-list data, then the old default is
        /// cleared. Next the plan is saved and its services and branch mirror are written. GLAB is
        /// called last, while the unit of work is still open, and a GLAB failure rolls back the
        /// local changes.
        /// </summary>
        public async Task<ResultDto<CoveragePlanDto>> CreateAsync(CreateCoveragePlanDto input)
        {
            using (var uow = UnitOfWorkManager.Begin(requiresNew: true, isTransactional: true))
            {
                // Rejects a last complementary list that lacks a parent or a complementary list,
                // before any lookup runs.
                if (NotValidPriceListOrder(input.ParentCoveragePlan, input.ComplementaryCoveragePlan, input.LastComplementaryCoveragePlan))
                    return Result.Fail<CoveragePlanDto>(Localizer["ErrorCode:Adminpanel:420"]).ToResultDto();

                // The args carry a fresh plan id that is reused below for branch value objects and
                // service rows, so those are built after this call.
                var argsResult = await GetCreateCoveragePlanArgsAsync(input);
                if (argsResult.IsFailed) return Result.Fail<CoveragePlanDto>(argsResult.Errors).ToResultDto();

                var args = argsResult.Value;

                // Requested branches plus every branch linked to all price plans. The same list
                // feeds both the plan's AllowedBranches and the mirror step, so both sides get the
                // same ids.
                var allowedBranchIds = await GetAllowedBranchIdsAsync(input.BranchIds);
                var branches = await GetBranchesAsync(allowedBranchIds);

                var coveragePlanBranches = branches.Select(b => CoveragePlanBranchValueObject.Create(
                    CoveragePlanMapper.ToCreateCoveragePlanBranchValueObjectArgs(b, args.Id, input.Code))).ToList();

                // Builds the layered price-list value objects and the priced service rows, and all
                // three price-list args are overwritten from it. Without a parent list the data is
                // an empty CoveragePlanPriceListData, so no service rows are created.
                var priceListDataResult = await GetPriceListDataAsync(args.Id, input);
                if (priceListDataResult.IsFailed) return Result.Fail<CoveragePlanDto>(priceListDataResult.Errors).ToResultDto();

                args.ParentCoveragePlan = priceListDataResult.Value.ParentCoveragePlan;
                args.ComplementaryCoveragePlan = priceListDataResult.Value.ComplementaryCoveragePlan;
                args.LastComplementaryCoveragePlan = priceListDataResult.Value.LastComplementaryCoveragePlan;

                // Keeps one default plan per provider: when the new plan is default, the
                // provider's current default is switched off on the loaded entity inside the same
                // unit of work.
                if (input.IsDefault)
                {
                    var entities = await CoveragePlanManager.GetQueryableAsync();
                    var coveragePlan = entities.FirstOrDefault(x => x.IsDefault && x.InsuranceProvider.InsuranceProviderId == input.ProviderId);
                    if (coveragePlan != null)
                    {
                        coveragePlan.SetIsDefault(false);
                    }
                }



                // The entity is built from args and gets its branch list before the manager saves
                // it; the entity returned by AddCoveragePlanBranchesList is the one used from then
                // on.
                var entity = CoveragePlanEntity.Create(args);
                entity = CoveragePlanManager.AddCoveragePlanBranchesList(entity, coveragePlanBranches).Value;

                var createdEntity = await CoveragePlanManager.CreateAsync(entity);

                if (createdEntity.IsFailed) return Result.Fail<CoveragePlanDto>(createdEntity.Errors).ToResultDto();

                // Service rows are written against entity.Id, the id created with the args. A
                // failure here returns without completing the unit of work.
                var coveragePlanServiceCreationResult = await CoveragePlanServiceManager.CreateManyAsync(
                    priceListDataResult.Value.ServiceList, entity.Id);

                if (coveragePlanServiceCreationResult.IsFailed) return Result.Fail<CoveragePlanDto>(coveragePlanServiceCreationResult.Errors).ToResultDto();

                // Passes the plan id, name, provider and the allowed branch ids to the branch
                // manager's sync, so the branch side matches AllowedBranches.
                var branchesMirrorResult = await MirrorAllowedBranchesToBranchesAsync(entity, allowedBranchIds);
                if (branchesMirrorResult.IsFailed) return Result.Fail<CoveragePlanDto>(branchesMirrorResult.Errors).ToResultDto();

                // Create GLAB price plan
                Logger.LogDebug("Creating price plan in GLAB via AntiCorruption layer");
                // GLAB is called after the local plan, services and branches are staged and before
                // commit. A failure logs every message joined by commas and rolls the unit of work
                // back explicitly.
                var glabCreateResult = await CreateCoveragePlanInGlabAsync(entity);
                if (glabCreateResult.IsFailed)
                {
                    Logger.LogError("GLAB price plan creation failed: {Error}",
                        string.Join(", ", glabCreateResult.Errors.Select(e => e.Message)));
                    await uow.RollbackAsync();
                    return Result.Fail<CoveragePlanDto>(glabCreateResult.Errors).ToResultDto();
                }
                Logger.LogInformation("Successfully created price plan in GLAB with Id {LisPricePlanId}", glabCreateResult.Value);

                // With reconcile false the new rows are sent as upserts only; with no service rows
                // the call returns at once and GLAB is not contacted.
                var glabServicesResult = await SyncCoveragePlanServicesToGlabAsync(entity, priceListDataResult.Value.ServiceList, reconcile: false);
                if (glabServicesResult.IsFailed)
                {
                    Logger.LogError("GLAB coverage-plan services sync failed: {Error}",
                        string.Join(", ", glabServicesResult.Errors.Select(e => e.Message)));
                    await uow.RollbackAsync();
                    return Result.Fail<CoveragePlanDto>(glabServicesResult.Errors).ToResultDto();
                }

                // Commits only after both GLAB calls succeed; the DTO is mapped from the entity
                // returned by the manager's create.
                await uow.CompleteAsync();
                return Result.Ok(CoveragePlanMapper.ToCoveragePlanDto(createdEntity.ValueOrDefault)).ToResultDto();
            }
        }

        /// <summary>
        /// Updates a plan in a new transactional unit of work, following the create order. It
        /// chooses between rebuilding the services from the main price lists and repricing the
        /// stored ones, and it only mirrors branches when the allowed set changed.
        /// </summary>
        public async Task<ResultDto<CoveragePlanDto>> UpdateAsync(Guid id, UpdateCoveragePlanDto input)
        {
            using (var uow = UnitOfWorkManager.Begin(requiresNew: true, isTransactional: true))
            {
                if (NotValidPriceListOrder(input.ParentCoveragePlan, input.ComplementaryCoveragePlan, input.LastComplementaryCoveragePlan))
                    return Result.Fail<CoveragePlanDto>(Localizer["ErrorCode:Adminpanel:420"]).ToResultDto();

                // The stored plan is loaded first because the args, the branch comparison and the
                // service decision all compare the input against it.
                var coveragePlanEntityResult = await CoveragePlanManager.GetAsync(id);
                if (coveragePlanEntityResult.IsFailed) return Result.Fail<CoveragePlanDto>(coveragePlanEntityResult.Errors).ToResultDto();

                var coveragePlanEntity = coveragePlanEntityResult.Value;
                var argsResult = await GetUpdateCoveragePlanArgsAsync(input, coveragePlanEntity);
                if (argsResult.IsFailed) return Result.Fail<CoveragePlanDto>(argsResult.Errors).ToResultDto();

                var args = argsResult.Value;

                var allowedBranchIds = await GetAllowedBranchIdsAsync(input.BranchIds);
                // Change is detected by comparing sorted id sequences, so order does not matter.
                // Stored [A, B] and allowed [B, A] count as unchanged, while stored [A] and
                // allowed [A, B] count as changed.
                var existingBranchIds = coveragePlanEntity.AllowedBranches.Select(x => x.BranchId);
                var branchesChanged = !existingBranchIds.OrderBy(x => x).SequenceEqual(allowedBranchIds.OrderBy(x => x));

                if (branchesChanged)
                {
                    // New branch value objects use the existing plan id and the input code; when
                    // nothing changed, the stored branch list is left as it is.
                    var branches = await GetBranchesAsync(allowedBranchIds);

                    var coveragePlanBranches = branches.Select(b => CoveragePlanBranchValueObject.Create(
                    CoveragePlanMapper.ToCreateCoveragePlanBranchValueObjectArgs(b, id, input.Code))).ToList();

                    coveragePlanEntity = CoveragePlanManager.AddCoveragePlanBranchesList(coveragePlanEntity, coveragePlanBranches).Value;
                }
                // The action stays None unless services are rebuilt from the price lists, in which
                // case DeleteAdd is passed to the service manager.
                var action = CoveragePlanServiceAction.None;
                var servicesToBeUpdated = new List<CoveragePlanServiceEntity>();
                // Services are rebuilt from the current main price lists when the plan is not
                // locked, or when any level now points at a different list or was added or
                // removed. A locked plan with the same lists keeps its stored services and at most
                // has them repriced.
                if (!input.LockSynchronization || ArePriceListsChanged(coveragePlanEntity, input))
                {
                    var priceListDataResult = await GetPriceListDataAsync(id, input);
                    if (priceListDataResult.IsFailed) return Result.Fail<CoveragePlanDto>(priceListDataResult.Errors).ToResultDto();

                    args.ParentCoveragePlan = priceListDataResult.Value.ParentCoveragePlan;
                    args.ComplementaryCoveragePlan = priceListDataResult.Value.ComplementaryCoveragePlan;
                    args.LastComplementaryCoveragePlan = priceListDataResult.Value.LastComplementaryCoveragePlan;
                    action = CoveragePlanServiceAction.DeleteAdd;
                    servicesToBeUpdated.AddRange(priceListDataResult.Value.ServiceList);
                }
                else
                {
                    // This branch runs only when every input level has the same list id as the
                    // stored one, with nulls matching nulls. An input level is therefore never
                    // null where the stored level is set, so the dereferences below hold. Stored
                    // list data is reused with the input's percentages.
                    args.ParentCoveragePlan = coveragePlanEntity.ParentCoveragePlan is null ? null : CoveragePlanMapper.ToCreateCoveragePlanPriceListValueObjectArgs(coveragePlanEntity.ParentCoveragePlan,
                        input.ParentCoveragePlan.DiscountPercentage, input.ParentCoveragePlan.CoveragePercentage);

                    args.ComplementaryCoveragePlan = coveragePlanEntity.ComplementaryCoveragePlan is null ? null : CoveragePlanMapper.ToCreateCoveragePlanPriceListValueObjectArgs(coveragePlanEntity.ComplementaryCoveragePlan,
                        input.ComplementaryCoveragePlan.DiscountPercentage, input.ComplementaryCoveragePlan.CoveragePercentage);

                    args.LastComplementaryCoveragePlan = coveragePlanEntity.LastComplementaryCoveragePlan is null ? null : CoveragePlanMapper.ToCreateCoveragePlanPriceListValueObjectArgs(coveragePlanEntity.LastComplementaryCoveragePlan,
                        input.LastComplementaryCoveragePlan.DiscountPercentage, input.LastComplementaryCoveragePlan.CoveragePercentage);

                    // Gets the stored services, repriced if any level's coverage or discount
                    // percentage changed, otherwise as they are.
                    servicesToBeUpdated.AddRange(await GetUpdatedCurrentPriceListsServicesAsync(coveragePlanEntity, input));
                }
                // Clears the provider's current default using the stored plan's provider, the same
                // one GetUpdateCoveragePlanArgsAsync looks up.
                if (input.IsDefault)
                {
                    var entities = await CoveragePlanManager.GetQueryableAsync();
                    var coveragePlan = entities.FirstOrDefault(x => x.IsDefault && x.InsuranceProvider.InsuranceProviderId == coveragePlanEntity.InsuranceProvider.InsuranceProviderId);
                    if (coveragePlan != null)
                    {
                        coveragePlan.SetIsDefault(false);
                    }
                }
                // The args carry the resolved price lists, currency and linked-form override, and
                // the manager applies them to the loaded entity.
                var entity = await CoveragePlanManager.UpdateAsync(coveragePlanEntity, args);
                if (entity.IsFailed) return Result.Fail<CoveragePlanDto>(entity.Errors).ToResultDto();
                // Passes the rows prepared above with the chosen action. On a locked plan whose
                // percentages did not change, the list is the plan's current services, untouched.
                var coveragePlanServiceUpdateResult = await CoveragePlanServiceManager.UpdateManyCoveragePlanServicesAsync(entity.Value.Id, servicesToBeUpdated, action);
                if (coveragePlanServiceUpdateResult.IsFailed) return Result.Fail<CoveragePlanDto>(coveragePlanServiceUpdateResult.Errors).ToResultDto();

                // Branch mirroring is skipped when the allowed set is unchanged, matching the
                // skipped AllowedBranches rebuild above.
                if (branchesChanged)
                {
                    var branchesMirrorResult = await MirrorAllowedBranchesToBranchesAsync(entity.Value, allowedBranchIds);
                    if (branchesMirrorResult.IsFailed) return Result.Fail<CoveragePlanDto>(branchesMirrorResult.Errors).ToResultDto();
                }
                Logger.LogDebug("Updating price plan in GLAB via AntiCorruption layer");

                // The plan itself is pushed to GLAB after all local writes and before commit; a
                // failure rolls the unit of work back.
                var glabUpdateResult = await SyncCoveragePlanUpdateToGlabAsync(entity.Value);
                if (glabUpdateResult.IsFailed)
                {
                    Logger.LogError("GLAB price plan update failed: {Error}", string.Join(", ",
                        glabUpdateResult.Errors.Select(e => e.Message)));
                    await uow.RollbackAsync();
                    return Result.Fail<CoveragePlanDto>(glabUpdateResult.Errors).ToResultDto();
                }

                // With reconcile true the rows go as upserts and the plan id is listed in
                // ReconcileCoveragePlanIds. The whole call is skipped when there are no rows.
                if (servicesToBeUpdated.Any())
                {
                    var glabServicesResult = await SyncCoveragePlanServicesToGlabAsync(entity.Value, servicesToBeUpdated, reconcile: true);
                    if (glabServicesResult.IsFailed)
                    {
                        Logger.LogError("GLAB coverage-plan services sync failed: {Error}",
                            string.Join(", ", glabServicesResult.Errors.Select(e => e.Message)));
                        await uow.RollbackAsync();
                        return Result.Fail<CoveragePlanDto>(glabServicesResult.Errors).ToResultDto();
                    }
                }

                // Commits only after the GLAB calls have succeeded.
                await uow.CompleteAsync();
                return Result.Ok(CoveragePlanMapper.ToCoveragePlanDto(entity.ValueOrDefault)).ToResultDto();
            }
        }

        /// <summary>
        /// The result always includes every branch flagged LinkToAllPricePlans, whatever the caller
        /// picked, and a null input counts as empty. Requested [A, B] with linked-to-all [B, C]
        /// gives [A, B, C].
        /// </summary>
        private async Task<List<Guid>> GetAllowedBranchIdsAsync(List<Guid> branchIds)
        {
            var linkedToAllBranchIds = await AsyncExecuter.ToListAsync(
                (await BranchManager.GetQueryableAsync()).Where(x => x.LinkToAllPricePlans).Select(x => x.Id));

            return (branchIds ?? new List<Guid>()).Union(linkedToAllBranchIds).Distinct().ToList();
        }

        /// <summary>
        /// An empty id list returns an empty list without a query; otherwise the branch manager's
        /// filtered query by those ids is run.
        /// </summary>
        private async Task<List<BranchEntity>> GetBranchesAsync(List<Guid> branchIds)
        {
            if (!branchIds.Any()) return [];

            return (await BranchManager.CreateFilteredQueryAsync(
                new Args.Branch.BranchCreateFilteredQueryArgs() { BranchIds = branchIds })).Value.ToList();
        }

        /// <summary>
        /// Collapses the manager's Result&lt;int&gt; into a plain Result: errors are kept on
        /// failure and the count is dropped on success. Null branch ids are sent as an empty list.
        /// </summary>
        private async Task<Result> MirrorAllowedBranchesToBranchesAsync(CoveragePlanEntity entity, List<Guid> branchIds)
        {
            FluentResults.Result<int> result = await BranchManager.SyncCoveragePlanBranchesAsync(
                new Args.Branch.SyncCoveragePlanBranchesArgs
                {
                    CoveragePlanId = entity.Id,
                    CoveragePlanName = entity.Name,
                    InsuranceProviderId = entity.InsuranceProvider.InsuranceProviderId,
                    InsuranceProviderName = entity.InsuranceProvider.InsuranceProviderName,
                    BranchIds = branchIds ?? new List<Guid>()
                });

            return result.IsFailed ? Result.Fail(result.Errors) : Result.Ok();
        }

        /// <summary>
        /// Maps the plan to GLAB's shape. Coverage and discount come from the parent price list
        /// only and become 0 when there is no parent. The decimal to byte cast drops fractions, so
        /// 12.5 becomes 12. Allowed branches are de-duplicated by branch id, and a null list is
        /// sent empty.
        /// </summary>
        private static ExternalCoveragePlanDto ToExternalCoveragePlanDto(CoveragePlanEntity entity)
        {
            int.TryParse(entity.Currency?.CurrencyCode, out var currencyExternalId);

            return new ExternalCoveragePlanDto
            {
                ExternalCoveragePlanId = entity.Id,
                ExternalCoveragePlanCode = entity.Code,
                Name = entity.Name,
                ExternalInsuranceProviderId = entity.InsuranceProvider?.InsuranceProviderId,
                IsDefault = entity.IsDefault,
                IsActive = entity.Active,
                NotificationSkipped = entity.NotificationSkipped,
                LockSyncWithParent = entity.LockSynchronization,
                CoveragePercentage = (byte)(entity.ParentCoveragePlan?.CoveragePercentage ?? 0),
                DefaultDiscountPercentage = (byte)(entity.ParentCoveragePlan?.DiscountPercentage ?? 0),
                AllowedBranches = entity.AllowedBranches?.Select(b => b.BranchId).Distinct().ToList() ?? new List<Guid>()
            };
        }

        /// <summary>
        /// Sends service prices to GLAB. With no rows and no reconcile nothing is sent; with
        /// reconcile set, the plan id is sent even if the upsert list is empty. Only the first GLAB
        /// error message is kept, and any exception becomes a failed Result instead of propagating,
        /// so callers can roll back.
        /// </summary>
        private async Task<Result> SyncCoveragePlanServicesToGlabAsync(CoveragePlanEntity entity, List<CoveragePlanServiceEntity> services, bool reconcile)
        {
            try
            {
                if ((services == null || services.Count == 0) && !reconcile)
                    return Result.Ok();

                var antiCorruptionService = LazyServiceProvider.LazyGetRequiredService<IAntiCorruptionCoveragePlanService>();

                // Each upsert is keyed by the plan id and the service's own id and carries the
                // row's patient price and insurance coverage price.
                var input = new SyncCoveragePlanServicesDto
                {
                    Upserts = (services ?? new List<CoveragePlanServiceEntity>()).Select(s => new ExternalCoveragePlanServiceDto
                    {
                        ExternalCoveragePlanId = entity.Id,
                        ExternalServiceId = s.Service.Id,
                        PatientPrice = s.PatientPrice,
                        CoveragePrice = s.InsuranceCoveragePrice
                    }).ToList(),
                    ReconcileCoveragePlanIds = reconcile ? [entity.Id] : new List<Guid>()
                };

                var result = await antiCorruptionService.SyncCoveragePlanServicesAsync(input);

                if (result.IsFailed)
                    return Result.Fail(result.Errors?.FirstOrDefault()?.Message ?? "Unknown GLAB coverage-plan services error");

                // The counts come from GLAB's reply; when Value is null, they are logged as empty.
                Logger.LogInformation(
                    "GLAB coverage-plan services synced: added {Added}, updated {Updated}, deleted {Deleted}, skipped {Skipped}",
                    result.Value?.AddedCount,
                    result.Value?.UpdatedCount,
                    result.Value?.DeletedCount,
                    result.Value?.SkippedCount);

                return Result.Ok();
            }
            catch (Exception ex)
            {
                Logger.LogError(ex, "Error calling AntiCorruption service for coverage-plan services sync");
                return Result.Fail(ex.Message);
            }
        }

        /// <summary>
        /// Creates the plan in GLAB and returns GLAB's LisPricePlanId. A success with no value is
        /// treated as a failure, using the first error message if there is one or a fixed text;
        /// exceptions are logged and returned as failures.
        /// </summary>
        private async Task<Result<int>> CreateCoveragePlanInGlabAsync(CoveragePlanEntity entity)
        {
            try
            {
                var antiCorruptionService = LazyServiceProvider.LazyGetRequiredService<IAntiCorruptionCoveragePlanService>();
                var result = await antiCorruptionService.CreateCoveragePlanAsync(ToExternalCoveragePlanDto(entity));

                if (result.IsSuccess && result.Value != null)
                {
                    return Result.Ok(result.Value.LisPricePlanId);
                }

                var firstError = result.Errors?.FirstOrDefault();
                return Result.Fail<int>(firstError?.Message ?? "Unknown GLAB creation error");
            }
            catch (Exception ex)
            {
                Logger.LogError(ex, "Error calling AntiCorruption service for price plan creation");
                return Result.Fail<int>(ex.Message);
            }
        }

        /// <summary>
        /// Pushes the current plan fields to GLAB. Only the first error message of a failed reply
        /// is kept, and exceptions are turned into a failed Result.
        /// </summary>
        private async Task<Result> SyncCoveragePlanUpdateToGlabAsync(CoveragePlanEntity entity)
        {
            try
            {
                var antiCorruptionService = LazyServiceProvider.LazyGetRequiredService<IAntiCorruptionCoveragePlanService>();
                var result = await antiCorruptionService.UpdateCoveragePlanAsync(ToExternalCoveragePlanDto(entity));

                if (result.IsFailed)
                {
                    var firstError = result.Errors?.FirstOrDefault();
                    return Result.Fail(firstError?.Message ?? "Unknown GLAB update error");
                }

                return Result.Ok();
            }
            catch (Exception ex)
            {
                Logger.LogError(ex, "Error calling AntiCorruption service for price plan update");
                return Result.Fail(ex.Message);
            }
        }

        /// <summary>
        /// Deletes through the manager only; unlike create and update, no GLAB call is made here. A
        /// failure is wrapped with Result.Fail&lt;bool&gt; so only its errors reach the DTO.
        /// </summary>
        public async Task<ResultDto> DeleteAsync(Guid id)
        {
            var result = await CoveragePlanManager.DeleteAsync(id);
            if (result.IsFailed) return Result.Fail<bool>(result.Errors).ToResultDto();
            return Result.Ok().ToResultDto();

        }

        /// <summary>
        /// Bulk form of DeleteAsync: the manager handles the whole id list in one call, and any
        /// failure comes back as one result.
        /// </summary>
        public async Task<ResultDto> DeleteManyAsync(List<Guid> ids)
        {
            var result = await CoveragePlanManager.DeleteManyAsync(ids);
            if (result.IsFailed) return Result.Fail<bool>(result.Errors).ToResultDto();
            return Result.Ok().ToResultDto();
        }

        /// <summary>
        /// Case-insensitive contains match on trimmed names across all providers, with no paging;
        /// TotalCount is the number of returned matches. The term " Gold " matches a plan named
        /// "Gold Plus" because both sides are trimmed and lower-cased.
        /// </summary>
        public async Task<ResultDto<PagedResultSelectDto<SelectTwoDto<Guid>>>> GetCoveragePlanNamesForAutoCompleteAsync(string term)
        {
            var entities = await CoveragePlanManager.GetQueryableAsync();

            var result = entities.Where(x => x.Name.Trim().ToLower().Contains(term.Trim().ToLower()))
                                    .Select(x => new SelectTwoDto<Guid>(x.Id) { Text = x.Name }).ToList();

            return Result.Ok(new PagedResultSelectDto<SelectTwoDto<Guid>>() { Results = result, TotalCount = result.Count }).ToResultDto();
        }

        /// <summary>
        /// Like the provider select list, but also filtered by the same trimmed, lower-cased
        /// contains match on the term. It queries the generic repository resolved on demand rather
        /// than the manager.
        /// </summary>
        public async Task<ResultDto<List<SelectTwoDto<Guid>>>> GetCoveragePlansSelectTwoListByProviderIdForAutoCompleteAsync(Guid providerId, string term)
        {
            IRepository<CoveragePlanEntity, Guid> CoveragePlanRepository = LazyServiceProvider.LazyGetRequiredService<IRepository<CoveragePlanEntity, Guid>>();

            var result = (await CoveragePlanRepository.GetQueryableAsync())
                                    .Where(x => x.InsuranceProvider.InsuranceProviderId == providerId
                                                && x.Name.Trim().ToLower().Contains(term.Trim().ToLower()))
                                                .Select(x => new SelectTwoDto<Guid>(x.Id) { Text = x.Name });

            return Result.Ok(await result.ToListAsync()).ToResultDto();
        }


        /// <summary>
        /// Reads without change tracking, flattens the AllowedBranches of the plan with that id and
        /// maps each to a DTO. An unknown id gives an empty list rather than a failure.
        /// </summary>
        public async Task<ResultDto<List<CoveragePlanBranchDto>>> GetCoveragePlanBranchesAsync(Guid coveragePlanId)
        {
            var result = (await CoveragePlanManager.GetQueryableAsync())
                .AsNoTracking()
                .Where(x => x.Id == coveragePlanId)
                .SelectMany(x => x.AllowedBranches)
                .Select(b => CoveragePlanMapper.ToCoveragePlanBranchDto(b))
                .ToList();

            return Result.Ok(result).ToResultDto();
        }

        /// <summary>
        /// Toggling goes through the manager, which returns the updated plan for the DTO; no GLAB
        /// call is made here.
        /// </summary>
        public async Task<ResultDto<CoveragePlanDto>> ToggleCoveragePlanActivationAsync(Guid id, bool isActive)
        {
            var result = await CoveragePlanManager.ToggleCoveragePlanActivationAsync(id, isActive);

            if (result.IsFailed)
                return Result.Fail<CoveragePlanDto>(result.Errors).ToResultDto();

            return Result.Ok(CoveragePlanMapper.ToCoveragePlanDto(result.Value)).ToResultDto();
        }


        /// <summary>
        /// Writes the plan and its service rows to a temporary xlsx file and returns it as a
        /// stream. A missing plan raises BusinessException with the errors joined by commas.
        /// </summary>
        public async Task<IRemoteStreamContent> ExportCoveragePlanAsync(Guid id)
        {
            var coveragePlan = await GetAsync(id);
            if (coveragePlan.IsFailed) throw new BusinessException(message: coveragePlan.Errors.JoinAsString(","));

            var coveragePlanServiceData = await (await CoveragePlanServiceManager.GetQueryableAsync())
                                            .Where(s => s.CoveragePlan.Id == id).ToListAsync();

            // A new GUID in the temp name keeps concurrent exports from writing to the same file.
            var fileName = Path.GetTempPath() + Guid.NewGuid().ToString() + ".xlsx";

            // A locked plan is exported with the full service catalog next to its own rows; an
            // unlocked plan's export is built with its price-list data instead.
            if (coveragePlan.Value.LockSynchronization)
            {
                var services = await (await ServiceManager.GetQueryableAsync())
                                    .Select(x => ServiceMapper.ToExportServiceToExcelDto(x))
                                    .ToListAsync();

                CoveragePlanExcelHelper.ExportCoveragePlanListServicesToExcel(
                    CoveragePlanMapper.ToCoveragePlanExcelDto(coveragePlan.Value, coveragePlanServiceData),
                    services,
                    Localizer,
                    fileName);
            }
            else
            {
                CoveragePlanExcelHelper.ExportCoveragePlanToExcel(
                     CoveragePlanMapper.ToCoveragePlanExcelWithPriceListsDto(coveragePlan.Value, coveragePlanServiceData),
                                                                             Localizer, fileName);
            }

            // The open stream is handed to the caller, which owns the file handle from here on; the file
            // is deleted when the stream is closed.
            var dataStream = new FileStream(fileName, FileMode.Open, FileAccess.Read, FileShare.None, 4096, FileOptions.DeleteOnClose);
            // The client receives the file as data.xlsx, whatever the temp name is.
            return new RemoteStreamContent(dataStream, "data.xlsx");
        }

        /// <summary>
        /// Applies an edited sheet to one plan. It parses the sheet and drops blank rows, then
        /// validates everything and throws one UserFriendlyException listing all problems. It then
        /// resolves the single plan named in the sheet and updates or adds a service row for each
        /// sheet row. Unlocked plans return success without any change.
        /// </summary>
        public async Task<ResultDto> UploadAsync(IRemoteStreamContent excelSheet)
        {
            var excelSheetData = CoveragePlanExcelHelper.ParseCoveragePlanXlsxFile(excelSheet.GetStream(), Localizer, true)
                                .Where(r => !IsRowEmpty(r)).ToList();

            // Only services that have a HIS code count as existing, both for the id and HIS code
            // sets and for adding new rows below.
            var existingServices = (await ServiceManager.GetQueryableAsync()).Where(s => s.HISCode != null);
            var existingServiceIdsSet = new HashSet<Guid>(existingServices.Select(s => s.Id));
            var existingServiceHisCodesSet = new HashSet<string>(existingServices.Select(s => s.HISCode));

            var validationErrors = await ValidateExcelDataAsync(excelSheetData, existingServiceHisCodesSet, existingServiceIdsSet);

            if (validationErrors.Any())
                throw new UserFriendlyException(string.Join("\n", validationErrors));

            // Validation has already required exactly one distinct non-blank plan name and one
            // provider name, so First() finds a value here.
            var coveragePlanName = excelSheetData.Where(x => !string.IsNullOrWhiteSpace(x[Localizer["CoveragePlanName"]]?.ToString()))
                                                    .Select(x => x[Localizer["CoveragePlanName"]].ToString()).Distinct().First();

            var providerName = excelSheetData.Where(x => !string.IsNullOrWhiteSpace(x[Localizer["InsuranceProviderName"]]?.ToString()))
                                                    .Select(x => x[Localizer["InsuranceProviderName"]].ToString()).Distinct().First();

            // The plan is matched by name and provider, as validation checked it exists.
            var coveragePlan = await (await CoveragePlanManager.GetQueryableAsync()).Where(cp => String.Equals(cp.Name, coveragePlanName)
                                                                        && String.Equals(cp.InsuranceProvider.InsuranceProviderName, providerName))
                                                                    .FirstOrDefaultAsync();

            // Sheet prices apply only to plans with LockSynchronization set; for other plans the
            // upload ends here as a success.
            if (!coveragePlan.LockSynchronization) return Result.Ok().ToResultDto();

            var provider = await (await ProviderManager.GetQueryableAsync()).Where(p => String.Equals(p.Name, providerName))
                                                                    .FirstOrDefaultAsync();

            // Keyed by service id so each sheet row finds its plan row in one lookup;
            // ToDictionaryAsync throws if the plan has two rows for the same service.
            var existingCoveragePlanServices = (await CoveragePlanServiceManager.GetQueryableAsync()).Where(s => s.CoveragePlan.Id == coveragePlan.Id);
            var existingCoveragePlanServicesDictionary = await existingCoveragePlanServices.ToDictionaryAsync(cp => cp.Service.Id, cp => cp);

            // A ConcurrentBag collects the rows because sheet rows are processed in parallel, so
            // the order of rows in it is not fixed.
            var servicesToAddOrUpdate = new ConcurrentBag<CoveragePlanServiceEntity>();
            var existingServiceDictionary = await existingServices.ToDictionaryAsync(s => s.Id, s => s);

            Parallel.ForEach(excelSheetData, row =>
            {
                // An unparsable ServiceId leaves Guid.Empty, and a row whose id is in neither
                // dictionary is skipped without an error. A row matching a plan row updates that
                // row; otherwise a known service gets a new plan row.
                Guid.TryParse(row[Localizer["ServiceId"]].ToString(), out var serviceId);

                if (existingCoveragePlanServicesDictionary.TryGetValue(serviceId, out var existingService))
                {
                    UpdateCoveragePlanService(existingService, row);
                    servicesToAddOrUpdate.Add(existingService);
                }
                else if (existingServiceDictionary.TryGetValue(serviceId, out var service))
                {
                    var newService = CreateCoveragePlanService(coveragePlan, service, row);
                    servicesToAddOrUpdate.Add(newService);
                }
            });

            // All collected rows, edited and new, are handed to the service manager in one call
            // with UpdateOnly.
            await CoveragePlanServiceManager.UpdateManyCoveragePlanServicesAsync(coveragePlan.Id, servicesToAddOrUpdate.ToList(), CoveragePlanServiceAction.UpdateOnly);

            // Registers this plan id with CoveragePlanServiceGlabSync through
            // ReconcileOnCompleted; this is the upload's GLAB step, in place of the direct sync
            // calls used by create and update.
            LazyServiceProvider.LazyGetRequiredService<CoveragePlanServiceGlabSync>()
                .ReconcileOnCompleted(new List<Guid> { coveragePlan.Id });

            return Result.Ok().ToResultDto();
        }


        /// <summary>
        /// Builds create args around a new id from GuidGenerator. Currency and provider must exist,
        /// otherwise a localized 414 error names the missing entity. Provider limits are copied
        /// onto the plan, and the linked form is set only when a non-empty id is given.
        /// </summary>
        private async Task<Result<CreateCoveragePlanArgs>> GetCreateCoveragePlanArgsAsync(CreateCoveragePlanDto input)
        {
            var args = CoveragePlanMapper.ToCreateCoveragePlanArgs(input, GuidGenerator.Create());

            var currency = await GetCurrencyDataAsync(input.CurrencyId);
            if (currency.IsFailed) return Result.Fail<CreateCoveragePlanArgs>(currency.Errors);
            args.Currency = currency.Value;

            var provider = await (await ProviderManager.GetQueryableAsync())
                        .FirstOrDefaultAsync(c => c.Id == input.ProviderId);

            if (provider == null) return Result.Fail<CreateCoveragePlanArgs>(Localizer["ErrorCode:Adminpanel:414", "InsuranceProviderEntity", "ProviderId"]);

            args.Provider = new CreateUpdateCoveragePlanEntityValueObjectArgs(provider.Id, provider.Code, provider.Name);
            // A null or Guid.Empty form id leaves the plan without a linked form.
            args.LinkedRequirementsForm = input.LinkedRequirementsFormId != null && input.LinkedRequirementsFormId != Guid.Empty ? new CreateUpdateLinkedRequirementsFormArgs()
            {
                LinkedRequirementsFormId = input.LinkedRequirementsFormId.Value,
                LinkedRequirementsFormName = input.LinkedRequirementsFormName,
            } : null;

            args.MaximumRequestLimitPerPatient = provider.MaximumRequestLimitPerPatient;
            args.MaximumCoverageLimitPerRequest = provider.MaximumCoverageLimitPerRequest;
            args.MaximumCoverageLimitPatientPerMonth = provider.MaximumCoverageLimitPatientPerMonth;
            args.MaximumCoverageLimitPatientPerYear = provider.MaximumCoverageLimitPatientPerYear;
            args.MaximumServicesNumber = provider.MaximumServicesNumber;
            // The override flag is set when the plan's linked form differs from the provider's,
            // with null counted as a value. Provider form X with none on the plan sets it; no form
            // on either side leaves it unset.
            if (provider.LinkedRequirementsForm?.LinkedRequirementsFormId != args.LinkedRequirementsForm?.LinkedRequirementsFormId)
            {
                args.LinkedRequirementsFormOverriden = true;
            }
            return Result.Ok(args);
        }

        /// <summary>
        /// Update args come from the input, but the provider is looked up from the stored plan, not
        /// the input. The currency is resolved only when its id changed; otherwise args.Currency
        /// stays as the mapper set it.
        /// </summary>
        private async Task<Result<UpdateCoveragePlanArgs>> GetUpdateCoveragePlanArgsAsync(UpdateCoveragePlanDto input, CoveragePlanEntity entity)
        {
            var args = CoveragePlanMapper.ToUpdateCoveragePlanArgs(input);
            var provider = await (await ProviderManager.GetQueryableAsync())
                .FirstOrDefaultAsync(c => c.Id == entity.InsuranceProvider.InsuranceProviderId);
            if (provider == null) return Result.Fail<UpdateCoveragePlanArgs>(Localizer["ErrorCode:Adminpanel:414", "InsuranceProviderEntity", "InsuranceProviderId"]);
            if (provider.LinkedRequirementsForm?.LinkedRequirementsFormId != args.LinkedRequirementsForm?.LinkedRequirementsFormId)
            {
                args.LinkedRequirementsFormOverriden = true;
            }

            if (entity.Currency.CurrencyId != input.CurrencyId)
            {
                var currency = await GetCurrencyDataAsync(input.CurrencyId);
                if (currency.IsFailed) return Result.Fail<UpdateCoveragePlanArgs>(currency.Errors);
                args.Currency = currency.Value;
            }

            return Result.Ok(args);
        }

        /// <summary>
        /// Resolves a currency id to its id, code and name for the plan's value object; an unknown
        /// id gives a localized 414 error.
        /// </summary>
        private async Task<Result<CreateUpdateCoveragePlanEntityValueObjectArgs>> GetCurrencyDataAsync(Guid currencyId)
        {
            var currency = await (await CurrencyManager.GetQueryableAsync()).FirstOrDefaultAsync(c => c.Id == currencyId);
            if (currency == null) return Result.Fail<CreateUpdateCoveragePlanEntityValueObjectArgs>(Localizer["ErrorCode:Adminpanel:414", "CurrencyEntity", "currencyId"]);

            return Result.Ok(new CreateUpdateCoveragePlanEntityValueObjectArgs(currency.Id, currency.Code, currency.Name));
        }

        /// <summary>
        /// Resolves the parent, complementary and last complementary lists in that order and builds
        /// priced service rows for each. If none of the referenced lists exist, or no parent is
        /// given, the result is empty data with no rows. A 414 error comes only when some list was
        /// found but a given level's list was not. Later levels add only services earlier levels
        /// lack: parent {S1, S2}, complementary {S2, S3} and last {S3, S4} give S1 and S2 from the
        /// parent, S3 from the complementary list and S4 from the last.
        /// </summary>
        private async Task<Result<CoveragePlanPriceListData>> GetPriceListDataAsync(Guid coveragePlanId, CreateUpdateCoveragePlanDto input)
        {
            List<MainPriceListEntity> priceListEntities = await GetMainPriceListsAsync(input);

            // This returns through FluentResults' implicit conversion from a value, so it is a
            // success, not a failure.
            if (!priceListEntities.Any())
                return new CoveragePlanPriceListData();

            if (input.ParentCoveragePlan is null)
                return Result.Ok(new CoveragePlanPriceListData());

            var parentPriceList = priceListEntities.FirstOrDefault(x => x.Id == input.ParentCoveragePlan.PriceListId);
            if (parentPriceList == null) return Result.Fail<CoveragePlanPriceListData>(Localizer["ErrorCode:Adminpanel:414", "MainPriceList", "PriceListId"]);

            CoveragePlanPriceListData result = new()
            {
                ParentCoveragePlan = CoveragePlanMapper.ToCreateCoveragePlanPriceListValueObjectArgs(parentPriceList,
                                                            input.ParentCoveragePlan.CoveragePercentage, input.ParentCoveragePlan.DiscountPercentage)
            };

            var parentServices = await MainPriceListServiceManager.GetQueryableByMainPriceListIdAsync(
                new MainPriceListServiceCreateFilteredQueryArgs() { MainPriceListId = input.ParentCoveragePlan.PriceListId });

            if (parentServices.IsFailed) return Result.Fail<CoveragePlanPriceListData>(parentServices.Errors);

            // Every service of the parent list is taken, priced with the parent level's discount
            // and coverage.
            result.ServiceList.AddRange(GetCoveragePlanServiceEntity(coveragePlanId, input, result.ParentCoveragePlan,
                                            await parentServices.Value.ToListAsync()));

            if (input.ComplementaryCoveragePlan is null)
                return Result.Ok(result);

            var complementaryPriceList = priceListEntities.FirstOrDefault(x => x.Id == input.ComplementaryCoveragePlan.PriceListId);
            if (complementaryPriceList == null) return Result.Fail<CoveragePlanPriceListData>(Localizer["ErrorCode:Adminpanel:414", "MainPriceList", "PriceListId"]);

            result.ComplementaryCoveragePlan = CoveragePlanMapper.ToCreateCoveragePlanPriceListValueObjectArgs(
                                            complementaryPriceList, input.ComplementaryCoveragePlan.CoveragePercentage, input.ComplementaryCoveragePlan.DiscountPercentage);

            var complementaryServicesResult = await MainPriceListServiceManager.GetQueryableByMainPriceListIdAsync(
                 new MainPriceListServiceCreateFilteredQueryArgs() { MainPriceListId = input.ComplementaryCoveragePlan.PriceListId });

            if (complementaryServicesResult.IsFailed) return Result.Fail<CoveragePlanPriceListData>(complementaryServicesResult.Errors);


            // This is a deferred projection over ServiceList and is evaluated inside the query
            // below. It is reassigned at the last-complementary step so that services added by the
            // complementary list are excluded as well.
            var serviceIds = result.ServiceList.Select(s => s.Service.Id);
            var complementaryServices = await complementaryServicesResult.Value.Where(s => !serviceIds.Contains(s.Service.Id)).ToListAsync();

            // Complementary rows are priced with the complementary list's own percentages, not the
            // parent's.
            result.ServiceList.AddRange(GetCoveragePlanServiceEntity(coveragePlanId, input, result.ComplementaryCoveragePlan,
                                                                            complementaryServices));

            if (input.LastComplementaryCoveragePlan is null)
                return Result.Ok(result);

            var lastCompPriceList = priceListEntities.FirstOrDefault(x => x.Id == input.LastComplementaryCoveragePlan.PriceListId);
            if (lastCompPriceList == null) return Result.Fail<CoveragePlanPriceListData>(Localizer["ErrorCode:Adminpanel:414", "MainPriceList", "PriceListId"]);

            result.LastComplementaryCoveragePlan = CoveragePlanMapper.ToCreateCoveragePlanPriceListValueObjectArgs(
                                    lastCompPriceList, input.LastComplementaryCoveragePlan.CoveragePercentage, input.LastComplementaryCoveragePlan.DiscountPercentage);

            var lastComplementaryServicesResult = await MainPriceListServiceManager.GetQueryableByMainPriceListIdAsync(
                 new MainPriceListServiceCreateFilteredQueryArgs() { MainPriceListId = input.LastComplementaryCoveragePlan.PriceListId });

            if (lastComplementaryServicesResult.IsFailed) return Result.Fail<CoveragePlanPriceListData>(lastComplementaryServicesResult.Errors);

            serviceIds = result.ServiceList.Select(s => s.Service.Id);
            var lastComplementaryServices = await lastComplementaryServicesResult.Value.Where(s => !serviceIds.Contains(s.Service.Id)).ToListAsync();

            // Last-complementary rows are priced with that list's own percentages.
            result.ServiceList.AddRange(GetCoveragePlanServiceEntity(coveragePlanId, input, result.LastComplementaryCoveragePlan,
                                                                            lastComplementaryServices));

            return Result.Ok(result);
        }

        // Computes the patient and coverage prices of a service after applying the price list discount and coverage percentage.
        private (decimal patientPrice, decimal coveragePrice, decimal originalPrice, decimal patientPercentage) CalculateServicePrices(
            decimal originalServicePrice, decimal discountPercentage, decimal coveragePercentage)
        {
            // Price 200, discount 10 and coverage 80 give a discounted price of 180, patient
            // percentage 20, patient price 36 and coverage price 144, so the patient and coverage
            // prices split the discounted price. A 100 percent discount makes every price 0.
            decimal originalPrice = originalServicePrice * (1 - (discountPercentage / 100));
            var patientPercentage = 100 - coveragePercentage;
            var patientPrice = originalPrice * (patientPercentage / 100);
            var coveragePrice = originalPrice * (coveragePercentage / 100);
            return (patientPrice, coveragePrice, originalPrice, patientPercentage);
        }

        /// <summary>
        /// One query returns the price lists whose ids appear at any set level, at most three; a
        /// null level adds no condition, and an id repeated across levels still returns a single
        /// list.
        /// </summary>
        private async Task<List<MainPriceListEntity>> GetMainPriceListsAsync(CreateUpdateCoveragePlanDto input)
        {
            return (await PriceListManager.GetQueryableAsync())
                                .Where(p => input.ParentCoveragePlan != null && p.Id == input.ParentCoveragePlan.PriceListId
                                            || input.ComplementaryCoveragePlan != null && p.Id == input.ComplementaryCoveragePlan.PriceListId
                                            || input.LastComplementaryCoveragePlan != null && p.Id == input.LastComplementaryCoveragePlan.PriceListId).ToList();
        }

        /// <summary>
        /// Creates one new plan service row per price-list service. Each row gets a fresh id,
        /// prices from CalculateServicePrices with the given list's discount and coverage, and
        /// value-object args for the plan and the price list.
        /// </summary>
        private List<CoveragePlanServiceEntity> GetCoveragePlanServiceEntity(Guid coveragePlanId, CreateUpdateCoveragePlanDto input,
            CreateCoveragePlanPriceListValueObjectArgs priceList, IReadOnlyCollection<MainPriceListServiceEntity> services)
        {
            return services.Select(s =>
            {
                var (patientPrice, coveragePrice, originalPrice, patientPercentage) =
                    CalculateServicePrices(s.ServicePrice, priceList.DiscountPercentage, priceList.CoveragePercentage);

                var coveragePlan = CoveragePlanMapper.ToCreateCoveragePlanValueObjectArgs(input, coveragePlanId);
                var mainPriceList = CoveragePlanMapper.ToCoveragePlanMainPriceListValueObjectArgs(priceList);
                var newServiceArgs = CoveragePlanMapper.ToCreateCoveragePlanServiceArgs(s, GuidGenerator.Create(), mainPriceList,
                    coveragePlan, patientPrice, coveragePrice, originalPrice, patientPercentage, priceList.CoveragePercentage);
                return CoveragePlanServiceEntity.Create(newServiceArgs);
            }).ToList();
        }

        /// <summary>
        /// Returns the plan's stored services. If no level changed its coverage or discount on the
        /// same list, they come back untouched. Otherwise only services tied to one of the input
        /// lists are returned, repriced with that list's new percentages; services with no
        /// MainPriceList or tied to another list are left out of the result.
        /// </summary>
        private async Task<List<CoveragePlanServiceEntity>> GetUpdatedCurrentPriceListsServicesAsync(CoveragePlanEntity entity, CreateUpdateCoveragePlanDto input)
        {
            var entityServices = await CoveragePlanServiceManager.GetQueryableAsync();
            var currentServicesList = entityServices.Where(x => x.CoveragePlan.Id == entity.Id).ToList();
            if (!ArePriceListsCoverageOrDiscountPercentageChanged(entity, input)) return currentServicesList;

            var priceLists = new[] { input.ParentCoveragePlan, input.ComplementaryCoveragePlan, input.LastComplementaryCoveragePlan };

            return priceLists
                .Where(plan => plan is not null)
                .SelectMany(plan => currentServicesList
                .Where(s => s.MainPriceList != null && s.MainPriceList.Id == plan.PriceListId)
                .Select(s =>
                {
                    // The stored price has the old discount taken off; the new one applies to the
                    // price before it (a 100 % discount leaves nothing to go back to).
                    var oldDiscount = s.MainPriceList.DiscountPercentage;
                    // A stored price of 180 after an old 10 percent discount gives 180 * 100 / 90
                    // = 200. With a new discount of 20 and coverage of 70, that becomes 160, with
                    // patient price 48 and coverage price 112.
                    var listPrice = oldDiscount == 100 ? s.ServicePrice : s.ServicePrice * 100 / (100 - oldDiscount);

                    // The new percentages are written to the row's price list only after the old
                    // discount has been read, since listPrice depends on the old value.
                    s.MainPriceList.SetCoveragePercentage(plan.CoveragePercentage);
                    s.MainPriceList.SetDiscountPercentage(plan.DiscountPercentage);

                    var (patientPrice, coveragePrice, originalPrice, patientPercentage) =
                        CalculateServicePrices(listPrice, plan.DiscountPercentage, plan.CoveragePercentage);

                    s.SetPatientPrice(patientPrice);
                    s.SetInsuranceCoveragePrice(coveragePrice);
                    s.SetPatientPercentage(patientPercentage);
                    // ServicePrice stores the discounted price, which the next repricing divides
                    // back up to the list price.
                    s.SetServicePrice(originalPrice);
                    s.SetInsuranceCoveragePercentage(plan.CoveragePercentage);
                    return s;
                }))
                .ToList();
        }

        /// <summary>
        /// Invalid only when a last complementary list is given without a complementary list or
        /// without a parent. A complementary list without a parent passes here, and
        /// GetPriceListDataAsync then stops at the missing parent and ignores it.
        /// </summary>
        private bool NotValidPriceListOrder(CreateCovergePlanPriceList parent, CreateCovergePlanPriceList com, CreateCovergePlanPriceList lastCom)
        {
            return lastCom is not null && com is null || lastCom is not null && parent is null;
        }

        /// <summary>
        /// True when any level points at a different list or a list was added or removed; a change
        /// in percentages alone does not count.
        /// </summary>
        private bool ArePriceListsChanged(CoveragePlanEntity entity, CreateUpdateCoveragePlanDto input)
        {
            return HasCoveragePlanChanged(entity.ParentCoveragePlan, input.ParentCoveragePlan) ||
                    HasCoveragePlanChanged(entity.ComplementaryCoveragePlan, input.ComplementaryCoveragePlan) ||
                    HasCoveragePlanChanged(entity.LastComplementaryCoveragePlan, input.LastComplementaryCoveragePlan);
        }

        /// <summary>
        /// Null on both sides is unchanged and null on one side is changed; otherwise only the list
        /// id is compared.
        /// </summary>
        private bool HasCoveragePlanChanged(CoveragePlanPriceListValueObject storedPriceList, CreateCovergePlanPriceList inputPriceList)
        {
            if (storedPriceList is null && inputPriceList == null) return false;
            if (storedPriceList is null || inputPriceList == null) return true;
            return storedPriceList.PriceListId != inputPriceList.PriceListId;
        }

        /// <summary>
        /// True when any level keeps its list id but changes its coverage or discount.
        /// </summary>
        private bool ArePriceListsCoverageOrDiscountPercentageChanged(CoveragePlanEntity entity, CreateUpdateCoveragePlanDto input)
        {
            return HasCoverageOrDiscountPercentageChanged(entity.ParentCoveragePlan, input.ParentCoveragePlan) ||
                    HasCoverageOrDiscountPercentageChanged(entity.ComplementaryCoveragePlan, input.ComplementaryCoveragePlan) ||
                    HasCoverageOrDiscountPercentageChanged(entity.LastComplementaryCoveragePlan, input.LastComplementaryCoveragePlan);
        }

        /// <summary>
        /// False when either side is null or the list id differs, since those cases are handled as
        /// list changes. The same list with coverage going from 80 to 70 returns true.
        /// </summary>
        private bool HasCoverageOrDiscountPercentageChanged(CoveragePlanPriceListValueObject storedPriceList, CreateCovergePlanPriceList inputPriceList)
        {
            if (storedPriceList is null || inputPriceList == null) return false;
            return storedPriceList.PriceListId == inputPriceList.PriceListId && (storedPriceList.CoveragePercentage != inputPriceList.CoveragePercentage || storedPriceList.DiscountPercentage != inputPriceList.DiscountPercentage);
        }

        /// <summary>
        /// Sheet prices replace the stored ones: the service price is the sum of patient and
        /// coverage prices, and the patient percentage is 100 minus the sheet's coverage
        /// percentage. Patient 30, coverage 70 and percentage 70 give service price 100 and patient
        /// percentage 30; the percentage is not checked against the prices.
        /// </summary>
        private void UpdateCoveragePlanService(CoveragePlanServiceEntity existingService, Dictionary<string, object> row)
        {
            var patientPrice = ParseDecimal(row[Localizer["PatientPrice"]]);
            var coveragePrice = ParseDecimal(row[Localizer["CoveragePrice"]]);
            var coveragePercentage = ParseDecimal(row[Localizer["CoveragePercentage"]]);

            existingService.SetServicePrice(patientPrice + coveragePrice);
            existingService.SetPatientPercentage(100 - coveragePercentage);
            existingService.SetPatientPrice(patientPrice);
            existingService.SetInsuranceCoveragePercentage(coveragePercentage);
            existingService.SetInsuranceCoveragePrice(coveragePrice);
        }

        /// <summary>
        /// Builds a new plan row for a service the plan lacks. Prices come from the sheet as in
        /// UpdateCoveragePlanService, flags are copied from the service, refundable is set to 100
        /// percent, and the id comes from Guid.NewGuid rather than GuidGenerator.
        /// </summary>
        private CoveragePlanServiceEntity CreateCoveragePlanService(CoveragePlanEntity coveragePlan, ServiceEntity service, Dictionary<string, object> row)
        {
            var patientPrice = ParseDecimal(row[Localizer["PatientPrice"]]);
            var coveragePrice = ParseDecimal(row[Localizer["CoveragePrice"]]);
            var coveragePercentage = ParseDecimal(row[Localizer["CoveragePercentage"]]);

            var createArgs = new CreateCoveragePlanServiceArgs
            {
                Id = Guid.NewGuid(),
                ServicePrice = patientPrice + coveragePrice,
                InsuranceCoveragePercentage = coveragePercentage,
                InsuranceCoveragePrice = coveragePrice,
                PatientPercentage = 100 - coveragePercentage,
                PatientPrice = patientPrice,
                Taxable = service.Taxable,
                Discountable = service.Discountable,
                PreAuthorization = service.PreAuthorization,
                Refundable = service.Refundable,
                RefundablePercentage = 100,
                CoveragePlan = CoveragePlanMapper.ToCreateCoveragePlanValueObjectArgs(coveragePlan),
                Service = new CreateUpdateCoveragePlanServiceValueObjectArgs
                {
                    ServiceId = service.Id,
                    ServiceCode = service.Code,
                    ServiceName = service.Name,
                    ServiceHisCode = service.HISCode,
                    ServiceType = service.ServiceType,
                    IsPrintable = service.IsPrintable
                }
            };
            return CoveragePlanServiceEntity.Create(createArgs);
        }

        /// <summary>
        /// Parses with the invariant culture, so the decimal separator is a dot; text that is not a
        /// number in that format throws FormatException, which escapes the upload.
        /// </summary>
        private decimal ParseDecimal(object value) =>
            decimal.Parse(value?.ToString() ?? string.Empty, System.Globalization.CultureInfo.InvariantCulture);

        /// <summary>
        /// Collects every problem instead of stopping at the first, so one upload reports all of
        /// them. The sheet must name exactly one existing provider and one existing plan of that
        /// provider. Each row needs a known HIS code and a name with a known, parseable service id,
        /// and neither HIS codes nor names may repeat in the sheet.
        /// </summary>
        private async Task<List<string>> ValidateExcelDataAsync(List<Dictionary<string, object>> excelData,
             HashSet<string> existingServiceHisCodesSet, HashSet<Guid> existingServiceIdsSet)
        {
            var errors = new List<string>();
            var serviceCodes = new HashSet<string>();
            var serviceNames = new HashSet<string>();
            var providerNames = excelData.Where(x => !string.IsNullOrWhiteSpace(x[Localizer["InsuranceProviderName"]]?.ToString()))
                                        .Select(x => x[Localizer["InsuranceProviderName"]].ToString()).Distinct().ToList();
            var coveragePlanNames = excelData.Where(x => !string.IsNullOrWhiteSpace(x[Localizer["CoveragePlanName"]]?.ToString()))
                                        .Select(x => x[Localizer["CoveragePlanName"]].ToString()).Distinct().ToList();

            if (providerNames.Count == 0)
            {
                errors.Add(Localizer["CoveragePlan:NoProviderInTheSheet"]);
            }
            else if (providerNames.Count > 1)
            {
                errors.Add(Localizer["CoveragePlan:MultipleProvidersInTheSheet", string.Join(", ", providerNames)]);
            }
            else
            {
                var providerName = providerNames[0];
                bool providerExists = await (await ProviderManager.GetQueryableAsync()).AnyAsync(p => p.Name == providerName);
                if (!providerExists)
                {
                    errors.Add(Localizer["CoveragePlan:ProviderNotExist", providerName]);
                }
            }

            if (coveragePlanNames.Count == 0)
            {
                errors.Add(Localizer["CoveragePlan:NoCoveragePlanInTheSheet"]);
            }
            else if (coveragePlanNames.Count > 1)
            {
                errors.Add(Localizer["CoveragePlan:MultipleCoveragePlansInTheSheet", string.Join(", ", coveragePlanNames)]);
            }
            else
            {
                var coveragePlanName = coveragePlanNames[0];
                var providerName = providerNames.FirstOrDefault();
                bool coveragePlanExists = await (await CoveragePlanManager.GetQueryableAsync()).AnyAsync(cp => cp.Name == coveragePlanName && cp.InsuranceProvider.InsuranceProviderName == providerName);
                if (!coveragePlanExists)
                {
                    errors.Add(Localizer["CoveragePlan:CoveragePlanNotExist", coveragePlanName, providerName]);
                }
            }

            for (int i = 0; i < excelData.Count; i++)
            {
                var row = excelData[i];
                // Index 0 is reported as row 2, counting one header row above the data.
                var rowNumber = i + 2;

                // The HIS code must be present and non-null, must belong to an existing service
                // that has a HIS code, and must not repeat in the sheet; HashSet.Add returning
                // false marks a repeat.
                if (row.TryGetValue(Localizer["ServiceHISCode"], out var serviceHisCode) && serviceHisCode is not null)
                {
                    string hisCode = serviceHisCode.ToString();
                    if (!existingServiceHisCodesSet.Contains(hisCode))
                    {
                        errors.Add(Localizer["CoveragePlan:ServiceDoesNotExist", rowNumber, hisCode]);
                    }

                    if (!serviceCodes.Add(hisCode))
                    {
                        errors.Add(Localizer["CoveragePlan:DuplicateService", rowNumber, "ServiceHISCode", hisCode]);
                    }
                }
                else
                {
                    errors.Add(Localizer["CoveragePlan:ServiceIsRequired", rowNumber, "ServiceHISCode"]);
                }

                // Name presence and a parseable ServiceId are checked together, so a row with a
                // name but an unparsable id is reported as ServiceIsRequired for ServiceName. When
                // a name is present, reading ServiceId by indexer throws KeyNotFoundException if
                // the sheet has no such column.
                if (row.TryGetValue(Localizer["ServiceName"], out var serviceName) && serviceName is not null
                    && Guid.TryParse(row[Localizer["ServiceId"]].ToString(), out var serviceId))
                {
                    string name = serviceName.ToString();
                    if (!existingServiceIdsSet.Contains(serviceId))
                    {
                        errors.Add(Localizer["CoveragePlan:ServiceDoesNotExist", rowNumber, name]);
                    }

                    if (!serviceNames.Add(name))
                    {
                        errors.Add(Localizer["CoveragePlan:DuplicateService", rowNumber, "ServiceName", name]);
                    }
                }
                else
                {
                    errors.Add(Localizer["CoveragePlan:ServiceIsRequired", rowNumber, "ServiceName"]);
                }
            }

            return errors;
        }

        /// <summary>
        /// A row counts as empty when each of the four identifying columns is missing, null or
        /// blank. Price columns are ignored, so a row holding only prices is dropped before
        /// validation.
        /// </summary>
        private bool IsRowEmpty(Dictionary<string, object> row)
        {

            // The keys are the same localized column titles used to read cells elsewhere in this
            // class.
            var requiredKeys = new[]
            {
                Localizer["InsuranceProviderName"],
                Localizer["CoveragePlanName"],
                Localizer["ServiceName"],
                Localizer["ServiceHISCode"]
            };

            return requiredKeys.All(key => !row.ContainsKey(key) || row[key] == null || string.IsNullOrWhiteSpace(row[key].ToString()));
        }
    }
}
