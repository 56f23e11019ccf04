namespace gardenor.lims.adminpanel.InsuranceProvider;

using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using FluentResults;
using gardenor.lims;
using gardenor.lims.adminpanel.AdditionalInfo;
using gardenor.lims.adminpanel.Args.InsuranceProvider;
using gardenor.lims.adminpanel.CustomIdentityManagement;
using gardenor.lims.adminpanel.LocalEventArgs.AdditionalInfo;
using gardenor.lims.adminpanel.Localization;
using gardenor.lims.adminpanel.PagedResultToSelectTwo;
using GARDENOR.LIS.AntiCorruption.DTOs.InsuranceProviderMapping;
using GARDENOR.LIS.AntiCorruption.Services;
using IdentityOptions = Microsoft.AspNetCore.Identity.IdentityOptions;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.Localization;
using Microsoft.Extensions.Logging;
using Microsoft.Extensions.Options;
using Volo.Abp;
using Volo.Abp.Application.Dtos;
using Volo.Abp.Application.Services;
using Volo.Abp.EventBus.Local;
using Volo.Abp.Identity;
using Volo.Abp.Users;

/// <summary>
/// Insurance provider application service. Operations return ResultDto instead of throwing, except
/// DeleteAsync. Creates and updates run in their own transaction and end by sending the provider to
/// GLAB through the AntiCorruption service unless the call is flagged as coming from GLAB.
/// </summary>
public class InsuranceProviderAppService(
    IInsuranceProviderManager insuranceProviderManager,
    IStringLocalizer<adminpanelResource> localizer,
    ILocalEventBus localEventBus,
    IIdentityUserAppService identityUserAppService,
    IdentityRoleManager identityRoleManager,
    IdentityUserManager identityUserManager,
    IGardenorIdentityUserLookupAppService gardenorIdentityUserLookupAppService,
    IOptions<IdentityOptions> identityOptions) : ApplicationService, IInsuranceProviderAppService
{
    // FIELDS

    /// <summary>
    /// Dependency-injected identity user lookup service used to resolve Identity users by username or email.
    /// </summary>
    private IGardenorIdentityUserLookupAppService GardenorIdentityUserLookupAppService =
        gardenorIdentityUserLookupAppService;

    private readonly IInsuranceProviderManager InsuranceProviderManager =
        insuranceProviderManager;

    private readonly IStringLocalizer<adminpanelResource> Localizer = localizer;

    private readonly ILocalEventBus LocalEventBus = localEventBus;

    private readonly IIdentityUserAppService IdentityUserAppService = identityUserAppService;

    private readonly IdentityRoleManager IdentityRoleManager = identityRoleManager;

    private readonly IdentityUserManager IdentityUserManager = identityUserManager;
    protected IOptions<IdentityOptions> IdentityOptions { get; } = identityOptions;


    // PUBLIC TASKS
    public async Task<ResultDto<InsuranceProviderDto>> GetAsync(Guid id)
    {
        var entity = await InsuranceProviderManager.GetAsync(id);
        if (entity.IsFailed)
            return Result.Fail<InsuranceProviderDto>(entity.Errors).ToResultDto();


        return Result.Ok(InsuranceProviderMapper.ToInsuranceProviderDto(entity.Value)).ToResultDto();
    }

    /// <summary>
    /// Retrieves a paginated list of insuranceProvider based on the specified criteria.
    /// </summary>
    /// <param name="input">The paginated request parameters, including search and filter options.</param>
    /// <returns>A paginated list of insuranceProvider matching the specified criteria.</returns>
    public async Task<ResultDto<PagedResultDto<InsuranceProviderDto>>> GetListAsync(
        InsuranceProviderGetListDto input)
    {
        // Value throws if the manager could not build the query.
        var filteredQuery = (await InsuranceProviderManager.CreateFilteredQuery(
            InsuranceProviderMapper.ToInsuranceProviderCreateFilteredQueryArgs(input))).Value;
        // Counted before sorting and paging so TotalCount covers the whole filter. For example, 57
        // matches with SkipCount 20 and MaxResultCount 10 return 10 items with TotalCount 57.
        var totalCount = await AsyncExecuter.CountAsync(filteredQuery);

        filteredQuery = filteredQuery.ApplySorting(input.Sorting);
        filteredQuery = filteredQuery.ApplyPaging(input.SkipCount, input.MaxResultCount);
        var entities = await AsyncExecuter.ToListAsync(filteredQuery);
        return Result.Ok(new PagedResultDto<InsuranceProviderDto>
        {
            Items = entities.Select(x => InsuranceProviderMapper.ToInsuranceProviderDto(x)).ToList(),
            TotalCount = totalCount
        }).ToResultDto();
    }

    /// <summary>
    /// Retrieve insuranceProvider entity by UserId in ABP Identity system.
    /// </summary>
    /// <param name="id"> Guid of User </param>
    /// <returns> ResultDto containing InsuranceProviderDto. </returns>
    public async Task<ResultDto<InsuranceProviderDto>> GetByUserIdAsync(Guid id)
    {
        Logger.LogDebug($"Attempting to retrieve insuranceProvider with UserId: {id}");
        // Get the queryable and filter by UserId
        var entity = await (await InsuranceProviderManager.GetQueryableAsync())
            .FirstOrDefaultAsync(x => x.UserId == id);

        // Handle entity not found scenario
        if (entity == null)
        {
            Logger.LogInformation($"InsuranceProvider not found for UserId: {id}");
            return Result.Fail<InsuranceProviderDto>(Localizer["ErrorCode:Adminpanel:414",
                    $"InsuranceProvider",
                    $"UserId:{id}"])
                .ToResultDto();
        }

        Logger.LogDebug($"Successfully retrieved insuranceProvider for UserId: {id}");
        // Return the found entity
        return Result
            .Ok(InsuranceProviderMapper.ToInsuranceProviderDto(entity))
            .ToResultDto();
    }

    public async
        Task<ResultDto<InsuranceProviderDto>>
        GetInsuranceProviderByCodeAsync(string code)
    {
        Logger.LogDebug($"Attempting to retrieve insurance provider with code: {code}");

        // Get insurance provider by code
        var entity = (await InsuranceProviderManager.GetInsuranceProviderByCodeAsync(code))
            .ValueOrDefault;

        // A failed lookup and a missing provider both map to the same 414 not-found error. The
        // manager's own errors are discarded.
        if (entity == null)
        {
            Logger.LogInformation($"Insurance Provider not found for code: {code}");
            return Result.Fail<InsuranceProviderDto>(Localizer[
                    $"ErrorCode:Adminpanel:414",
                    $"Insurance Provider",
                    $"Code:{code}"])
                .ToResultDto();
        }

        Logger.LogDebug($"Successfully retrieved insurance provider for code: {code}");
        return Result
            .Ok(InsuranceProviderMapper.ToInsuranceProviderDto(entity))
            .ToResultDto();
    }

    public async
        Task<ResultDto<InsuranceProviderDto>>
        GetInsuranceProviderByGlabCodeAsync(string code)
    {
        // The code is looked up as given first. A failed lookup or a null value then falls through
        // to the "I"-prefixed form, e.g. "123" and then "I123", matching the prefix added at
        // creation.
        var insuranceProvider =
            await InsuranceProviderManager.GetInsuranceProviderByCodeAsync(code);

        if (insuranceProvider.IsSuccess &&
            insuranceProvider.ValueOrDefault is not null)
            return
                Result
                    .Ok(InsuranceProviderMapper.ToInsuranceProviderDto(insuranceProvider.Value))
                    .ToResultDto();

        insuranceProvider =
            await InsuranceProviderManager.GetInsuranceProviderByCodeAsync("I" + code);

        // The errors returned come from the prefixed lookup only. The first lookup's errors are
        // dropped.
        return
            insuranceProvider.IsFailed
                ? Result.Fail<InsuranceProviderDto>(insuranceProvider.Errors)
                    .ToResultDto()
                : Result
                    .Ok(InsuranceProviderMapper.ToInsuranceProviderDto(insuranceProvider.Value))
                    .ToResultDto();
    }

    /// <summary>
    /// Creates a new insuranceProvider record in the system. This method validates
    /// the input, creates a user account if needed, and fully integrates with
    /// the external system (GLAB) when enabled.
    /// </summary>
    /// <param name="input">The insuranceProvider creation data.</param>
    /// <returns>A result containing the created insuranceProvider details.</returns>
    public async Task<ResultDto<InsuranceProviderDto>> CreateAsync(CreateInsuranceProviderDto input, bool isGlabSync = false)
    {
        Logger.LogInformation("Starting Insurance Provider creation process");

        try
        {
            // Everything in the create path runs in its own transactional unit of work. Nothing is
            // committed until CompleteAsync. Every early return leaves the block without
            // completing, so the role, entity, user and additional-info writes made so far are not
            // kept.
            using (var uow = UnitOfWorkManager.Begin(
                       requiresNew: true,
                       isTransactional: true))
            {
                //MobileNumberValidation
                if (!string.IsNullOrWhiteSpace(input.PhoneNumber) &&
                    !await MobileNumberValidationAsync(input.PhoneNumber))
                {
                    return Result
                        .Fail<InsuranceProviderDto>(Localizer[
                            "InsuranceProvider:NotValidPhoneNumber"])
                        .ToResultDto();
                }

                // Validate contract dates
                var contractDatesResult = ValidateContractDates(input);
                if (contractDatesResult.IsFailed)
                {
                    Logger.LogCritical("Contract Expire Date is Less than Start Date");
                    return Result.Fail<InsuranceProviderDto>(contractDatesResult.Errors).ToResultDto();
                }

                // Validate and get role
                Logger.LogDebug("Validating and getting role");
                // The role is fetched or created before any provider row is written. A role
                // created here is discarded with the rest if creation fails later.
                var roleResult = await GetOrCreateIdentityInsuranceProviderRoleAsync();
                if (roleResult.IsFailed)
                {
                    Logger.LogInformation("Role validation failed");
                    return Result.Fail<InsuranceProviderDto>(
                            "Failed to get or create insurance provider role")
                        .ToResultDto();
                }

                // Validate and get user if needed
                Logger.LogDebug("Validating and getting user");
                // Must run before the entity is created, because its result decides whether the
                // new provider is linked to an existing user or gets a new one.
                var userValidationResult = await ValidateAndGetUserAsync(input);

                if (userValidationResult.IsFailed)
                {
                    Logger.LogInformation("User validation failed");
                    return Result.Fail<InsuranceProviderDto>(userValidationResult.Errors)
                        .ToResultDto();
                }


                // Create and save insuranceProvider
                Logger.LogDebug("Creating and saving insurance provider");
                var entityResult = await CreateAndSaveInsuranceProviderAsync(
                    input,
                    userValidationResult.Value);
                if (entityResult.IsFailed)
                {
                    Logger.LogInformation("Insurance provider creation failed");
                    return Result.Fail<InsuranceProviderDto>(entityResult.Errors).ToResultDto();
                }


                // Handle user creation if needed

                Logger.LogDebug("Handling user creation");
                // Runs after the save because it needs the stored entity's code and id to build
                // the username, email and user link.
                var userResult = await HandleUserCreationAsync(
                    entityResult.Value,
                    input,
                    roleResult.Value,
                    userValidationResult.Value);

                if (userResult.IsFailed)
                {
                    Logger.LogInformation("User creation failed");
                    return Result.Fail<InsuranceProviderDto>("Failed to add user")
                        .ToResultDto();
                }

                //creation additional info
                if (input.AdditionalInfo is not null && input.AdditionalInfo.Count > 0)
                {
                    // Additional info needs the saved entity's Id and Code, so it comes after user
                    // creation has possibly rewritten the code.
                    var additionalInfoArgs = new InsuranceProviderAdditionalInfoArgs
                    {
                        InsuranceProviderId = entityResult.Value.Id,
                        InsuranceProviderCode = entityResult.Value.Code,
                        AdditionalInfo = input.AdditionalInfo.ToAdditionalInfo()
                    };
                    var newEntity =
                        await InsuranceProviderManager.AddAdditionalInfoAsync(
                            entityResult.Value,
                            additionalInfoArgs);
                    if (newEntity.IsFailed)
                        return Result.Fail<InsuranceProviderDto>(newEntity.Errors).ToResultDto();

                    // A null tenant is sent as Guid.Empty. The event carries the input pairs of
                    // type id and value, not the stored form.
                    await LocalEventBus.PublishAsync(
                        new AdditionalInfoValueObjectAddedLocalEto
                        {
                            TenantId = entityResult.Value.TenantId ?? Guid.Empty,
                            EntityId = entityResult.Value.Id,
                            EntityType = "I",
                            AdditionalInfo = input.AdditionalInfo
                                .Select(x => new ValueTuple<Guid, string>(
                                    x.AdditionalInfoTypeId, x.AdditionalInfoValue))
                                .ToList()
                        });
                    Logger.LogDebug("AdditionalInfoValueObjectAddedLocalEto Event Published");
                }

                // Sync with GLAB if enabled

                if (!isGlabSync)
                {
                    // Skipped when isGlabSync is true. The data sent is built from the saved
                    // entity, including any code rewritten during user creation.
                    Logger.LogDebug("Creating insurance company in GLAB via AntiCorruption layer");
                    var glabResult = await CreateInsuranceProviderInGlabAsync(entityResult.Value);
                    if (glabResult.IsFailed)
                    {
                        Logger.LogError(
                            "GLAB insurance company creation failed: {Error}",
                            string.Join(", ", glabResult.Errors.Select(e => e.Message)));
                        // Rolls back the local writes when GLAB rejects the record. GLAB runs last
                        // so that a remote failure can still undo everything done locally.
                        await UnitOfWorkManager.Current.RollbackAsync();
                        return Result.Fail<InsuranceProviderDto>(glabResult.Errors)
                            .ToResultDto();
                    }

                    Logger.LogInformation(
                        "Successfully created insurance company in GLAB with Id {LisInsuranceCompanyId}",
                        glabResult.Value);
                }

                // Complete the Unit Of Work
                await uow.CompleteAsync();
                Logger.LogInformation("Successfully created insurance provider");

                return Result.Ok(
                        InsuranceProviderMapper.ToInsuranceProviderDto(entityResult.ValueOrDefault))
                    .ToResultDto();
            }
        }
        catch (Exception ex)
        {
            // Any exception becomes a failed result with the exception message. The unit of work
            // is disposed uncompleted.
            return Result
                .Fail<InsuranceProviderDto>(ex.Message)
                .ToResultDto();
        }
    }


    public async Task<ResultDto<PagedResultSelectDto<SelectTwoDto<Guid>>>>
        GetInsuranceProviderNamesForAutoCompleteAsync(string term)
    {
        // This is a case-insensitive substring match on the trimmed name, and term must not be
        // null. A blank term matches every provider. There is no paging, so TotalCount equals the
        // number of items returned.
        var filteredQuery =
            (await InsuranceProviderManager.GetQueryableAsync()).Where(x => x.Name.Trim()
                .ToLower()
                .Contains(term.Trim().ToLower()));

        var dtos = filteredQuery
            .Select(x => new SelectTwoDto<Guid>
            {
                Id = x.Id,
                Text = x.Name
            })
            .ToList();
        return Result.Ok(new PagedResultSelectDto<SelectTwoDto<Guid>>
        {
            Results = dtos,
            TotalCount = dtos.Count
        }).ToResultDto();
    }

    public async Task<ResultDto<List<SelectTwoDto<Guid>>>>
        GetInsuranceProvidersSelectTwoListAsync()
    {
        // Returns every provider visible to the query with no filter or paging.
        var query = await InsuranceProviderManager.GetQueryableAsync();
        var result = await query.Select(t => new SelectTwoDto<Guid>
        {
            Id = t.Id,
            Text = t.Name
        }).ToListAsync();
        return Result.Ok(result).ToResultDto();
    }

    /// <summary>
    /// Retrieves an InsuranceProvider by the specified ID.
    /// </summary>
    /// <param name="id">The ID of the insuranceProvider to retrieve.</param>
    /// <returns>The InsuranceProvider DTO.</returns>
    public async Task<ResultDto<UpdateInsuranceProviderDto>> GetInsuranceProviderForUpdateAsync(
        Guid id)
    {
        // Attempt to Get the Entity
        var entity = await InsuranceProviderManager.GetAsync(id);

        // Handle entity not found scenario
        if (entity.IsFailed)
            return Result
                .Fail<UpdateInsuranceProviderDto>(entity.Errors)
                .ToResultDto();


        return Result
            .Ok(InsuranceProviderMapper.ToUpdateInsuranceProviderDto(entity.Value))
            .ToResultDto();
    }

    /// <summary>
    /// Updates an existing insuranceProvider based on the provided input. This method updates
    /// both the InsuranceProvider record and the associated AbpUsers record.
    /// </summary>
    /// <param name="id">The unique identifier of the insuranceProvider to update.</param>
    /// <param name="input">The update request containing the updated insuranceProvider information.</param>
    /// <returns>A result indicating the result of the update operation.</returns>
    public async Task<ResultDto<InsuranceProviderDto>> UpdateAsync(
        Guid id,
        UpdateInsuranceProviderDto input,
        bool? isGlabUpdate = false)
    {
        Logger.LogInformation("Starting Insurance Provider update process");

        try
        {
            using (var uow = UnitOfWorkManager.Begin(
                       requiresNew: true,
                       isTransactional: true))
            {
                // Mobile number validation
                if (!string.IsNullOrWhiteSpace(input.PhoneNumber) &&
                    !await MobileNumberValidationAsync(input.PhoneNumber))
                {
                    return Result
                        .Fail<InsuranceProviderDto>(Localizer[
                            "InsuranceProvider:NotValidPhoneNumber"])
                        .ToResultDto();
                }

                // Validate contract dates
                var contractDatesResult = ValidateContractDatesForUpdate(input);
                if (contractDatesResult.IsFailed)
                {
                    Logger.LogCritical("Contract Expire Date is Less than Start Date");
                    return Result.Fail<InsuranceProviderDto>(contractDatesResult.Errors).ToResultDto();
                }

                // The entity is loaded only after input validation, so invalid input never touches
                // the store.
                var entity = await InsuranceProviderManager.GetAsync(id);
                if (entity.IsFailed)
                {
                    return Result.Fail<InsuranceProviderDto>(entity.Errors).ToResultDto();
                }

                ResultDto<IdentityUser> identityUpdateResult =
                    await UpdateIdentityUserAsync(input, entity.Value);

                if (identityUpdateResult.IsFailed)
                {
                    return Result
                        .Fail<InsuranceProviderDto>(identityUpdateResult.Errors)
                        .ToResultDto();
                }

                // A null isGlabUpdate is treated like false, so local edits are pushed to GLAB.
                if (isGlabUpdate == null || !isGlabUpdate.Value)
                {
                    // A non-empty list is added through the manager and announced as updated. A
                    // null or empty list removes all additional info and publishes a deleted
                    // event. An update that omits AdditionalInfo therefore clears it. The whole
                    // block is skipped when isGlabUpdate is true.
                    if (input.AdditionalInfo is not null && input.AdditionalInfo.Count > 0)
                    {
                        var additionalInfoArgs = new InsuranceProviderAdditionalInfoArgs
                        {
                            InsuranceProviderId = entity.Value.Id,
                            InsuranceProviderCode = entity.Value.Code,
                            AdditionalInfo = input.AdditionalInfo.ToAdditionalInfo()
                        };
                        var newEntity =
                            await InsuranceProviderManager.AddAdditionalInfoAsync(
                                entity.Value,
                                additionalInfoArgs);
                        if (newEntity.IsFailed)
                            return Result.Fail<InsuranceProviderDto>(newEntity.Errors).ToResultDto();

                        await LocalEventBus.PublishAsync(
                            new AdditionalInfoValueObjectUpdatedLocalEto
                            {
                                TenantId = entity.Value.TenantId ?? Guid.Empty,
                                EntityId = entity.Value.Id,
                                EntityType = "I",
                                AdditionalInfo = input.AdditionalInfo
                                    .Select(x => new ValueTuple<Guid, string>(
                                        x.AdditionalInfoTypeId, x.AdditionalInfoValue))
                                    .ToList()
                            });
                        Logger.LogDebug("AdditionalInfoValueObjectUpdatedLocalEto Event Published");
                    }
                    else
                    {
                        await InsuranceProviderManager.RemoveAdditionalInfoAsync(entity.Value);

                        await LocalEventBus.PublishAsync(
                            new AdditionalInfoValueObjectDeletedLocalEto
                            {
                                TenantId = entity.Value.TenantId ?? Guid.Empty,
                                EntityId = entity.Value.Id
                            });
                        Logger.LogDebug("AdditionalInfoValueObjectDeletedLocalEto Event Published");
                    }
                }

                // Update insuranceProviders
                var result = await InsuranceProviderManager.UpdateAsync(
                    entity.Value,
                    InsuranceProviderMapper.ToUpdateInsuranceProviderArgs(input), isGlabUpdate);
                if (result.IsFailed)
                    return Result.Fail<InsuranceProviderDto>(result.Errors).ToResultDto();

                // Pushes the updated entity to GLAB after the local update, so a remote failure
                // can still roll it back.
                if (isGlabUpdate == null || !isGlabUpdate.Value)
                {
                    Logger.LogDebug(
                        "Updating insurance company in GLAB via AntiCorruption layer");
                    var glabResult = await SyncInsuranceProviderUpdateToGlabAsync(result.Value);
                    if (glabResult.IsFailed)
                    {
                        Logger.LogError(
                            "GLAB insurance company update failed: {Error}",
                            string.Join(", ", glabResult.Errors.Select(e => e.Message)));
                        await UnitOfWorkManager.Current.RollbackAsync();
                        return Result.Fail<InsuranceProviderDto>(glabResult.Errors)
                            .ToResultDto();
                    }
                }

                // Complete the Unit Of Work
                await uow.CompleteAsync();

                return Result.Ok(InsuranceProviderMapper.ToInsuranceProviderDto(result.Value))
                    .ToResultDto();
            }
        }
        catch (Exception ex)
        {
            return Result
                .Fail<InsuranceProviderDto>(ex.Message)
                .ToResultDto();
        }
    }

    /// <summary>
    /// Field names differ between the two sides, and this pairing decides which local limit each
    /// GLAB field receives. A null portal password is sent as an empty string. The byte cast
    /// expects the percentage to fit 0 to 255.
    /// </summary>
    private static ExternalInsuranceProviderDto ToExternalInsuranceProviderDto(
        InsuranceProviderEntity entity)
    {
        return new ExternalInsuranceProviderDto
        {
            ExternalInsuranceProviderId = entity.Id,
            ExternalInsuranceProviderCode = entity.Code,
            Name = entity.Name,
            MaxTestPerPatient = entity.MaximumServicesNumber,
            MaxTestPerClient = entity.MaximumRequestLimitPerPatient,
            MaxAmountPerUser = entity.MaximumCoverageLimitPatientPerMonth,
            MaxAmountPerClient = entity.MaximumCoverageLimitPerRequest,
            ContractStartTime = entity.ContractStartDate,
            ContractEndTime = entity.ContractExpireDate,
            ContractPassword = entity.PortalLoginPassword ?? string.Empty,
            ContractAutoRenewal = entity.AutoRenewal,
            VisitMinimumPaidPercentage = (byte)entity.VisitMinimumPaidPercentage,
            IsActive = entity.IsActive
        };
    }

    /// <summary>
    /// Success with a null payload counts as failure. Only the first error message is kept, and
    /// exceptions are logged and returned as a failed result rather than thrown.
    /// </summary>
    private async Task<Result<int>> CreateInsuranceProviderInGlabAsync(
        InsuranceProviderEntity entity)
    {
        try
        {
            var antiCorruptionService =
                LazyServiceProvider.LazyGetRequiredService<IAntiCorruptionInsuranceProviderService>();

            var result = await antiCorruptionService.CreateInsuranceProviderAsync(
                ToExternalInsuranceProviderDto(entity));

            if (result.IsSuccess && result.Value is not null)
            {
                return Result.Ok(result.Value.LisInsuranceCompanyId);
            }

            return Result.Fail<int>(
                result.Errors?.FirstOrDefault()?.Message ?? "Unknown GLAB creation error");
        }
        catch (Exception ex)
        {
            Logger.LogError(
                ex,
                "Error calling AntiCorruption service for insurance company creation");
            return Result.Fail<int>(ex.Message);
        }
    }

    /// <summary>
    /// Only the first GLAB error message is kept. Exceptions are logged and returned as a failed
    /// result so UpdateAsync can roll back.
    /// </summary>
    private async Task<Result> SyncInsuranceProviderUpdateToGlabAsync(
        InsuranceProviderEntity entity)
    {
        try
        {
            var antiCorruptionService =
                LazyServiceProvider.LazyGetRequiredService<IAntiCorruptionInsuranceProviderService>();

            var result = await antiCorruptionService.UpdateInsuranceProviderAsync(
                ToExternalInsuranceProviderDto(entity));

            if (result.IsFailed)
            {
                return Result.Fail(
                    result.Errors?.FirstOrDefault()?.Message ?? "Unknown GLAB update error");
            }

            return Result.Ok();
        }
        catch (Exception ex)
        {
            Logger.LogError(
                ex,
                "Error calling AntiCorruption service for insurance company update");
            return Result.Fail(ex.Message);
        }
    }

    /// <summary>
    /// Checks if an Identity user with the specified username already exists. An existing user
    /// with a numeric username is reused and given the insurance provider role.
    /// </summary>
    /// <param name="userName">The username to check for existing Identity users.</param>
    /// <returns>
    /// A result indicating whether the username is available or holding the reused user.
    /// Returns a Fail result if the username exists and is not numeric.
    /// </returns>
    private async Task<Result<UserData>> CheckIfIdentityUserNameExists(string userName)
    {
        try
        {
            // A blank username means nothing to reuse, so the result carries no user.
            if (string.IsNullOrWhiteSpace(userName)) return Result.Ok();

            // Check if user already exists
            var user = await GardenorIdentityUserLookupAppService.FindByUserNameAsync(userName);

            if (user == null)
                return Result.Ok();


            // int.TryParse accepts a sign and surrounding whitespace, so "-5" and " 42 " count as
            // numeric. A username such as "3000000000" overflows int and does not count. A
            // non-numeric existing username is a 410 conflict.
            if (int.TryParse(userName, out var numericUserName))
            {
                var existingUser = await IdentityUserManager.GetByIdAsync(user.Id);
                // The role is added before ValidateAndGetUserAsync checks for another provider on
                // this user. It runs inside the caller's unit of work, so a later failure discards
                // it. The returned IdentityResult is not inspected.
                var existingUserRoleResult = await IdentityUserManager.AddToRoleAsync(
                    existingUser,
                    "insurance provider");

                return Result.Ok(user);
            }


            // Username exists for a different user - this is an error condition
            return Result.Fail(Localizer[
                "ErrorCode:Adminpanel:410",
                $"User",
                $"Username: {userName}"]);
        }
        catch (Exception ex)
        {
            return Result.Fail(ex.Message);
        }
    }

    /// <summary>
    /// Checks if an Identity user with the specified username already exists and determines
    /// whether it's the same username found in a specific insurance provider by comparing user IDs.
    /// </summary>
    /// <param name="userName">The username to check for existing Identity users.</param>
    /// <param name="userId">The user ID to compare against the existing user's ID.</param>
    /// <exception cref="UserFriendlyException">Thrown when the username exists and belongs to a different user.</exception>
    private async Task CheckIfIdentityUserNameExistsForUpdate(string userName, Guid userId)
    {
        // Check if user already exists
        var user = await GardenorIdentityUserLookupAppService.FindByUserNameAsync(userName);

        // Throws rather than returning a result. Keeping one's own username passes.
        if (user is not null && user.Id != userId)
            throw new UserFriendlyException(Localizer[
                    "ErrorCode:Adminpanel:410",
                    "User",
                    $"Username: {userName}"],
                code: "ErrorCode:Adminpanel:410");
    }

    /// <summary>
    /// Checks if an Identity user with the specified email already exists. An existing user
    /// with a generated local email is reused and given the insurance provider role.
    /// </summary>
    /// <param name="email">The email to check for existing Identity users.</param>
    /// <returns>
    /// A result indicating whether the email is available or holding the reused user.
    /// Returns a Fail result if the email exists and is not a generated local email.
    /// </returns>
    private async Task<Result<UserData>> CheckIfIdentityUserEmailExists(string email)
    {
        try
        {
            if (string.IsNullOrWhiteSpace(email)) return Result.Ok();

            // Check if user already exists
            var emailUserCheck = await GardenorIdentityUserLookupAppService.FindByEmailAsync(email);

            if (emailUserCheck == null)
                return Result.Ok();

            var localEmail = email.ToLower();

            if (localEmail.EndsWith("@local.local") &&
                int.TryParse(localEmail.Replace("@local.local", ""), out var idAsEmail))
            {
                var existingUser =
                    await IdentityUserManager.GetByIdAsync(emailUserCheck.Id);
                var existingUserRoleResult = await IdentityUserManager.AddToRoleAsync(
                    existingUser,
                    "insurance provider");

                return Result.Ok(emailUserCheck);
            }

            // Email exists for a different user - this is an error condition
            return Result.Fail(Localizer[
                "ErrorCode:Adminpanel:410",
                $"User",
                $"Email: {email}"]);
        }
        catch (Exception ex)
        {
            return Result.Fail(ex.Message);
        }
    }


    /// <summary>
    /// Checks if an Identity user with the specified email already exists and determines
    /// whether it's the same email found in a specific insurance provider by comparing user IDs.
    /// </summary>
    /// <param name="email">The email to check for existing Identity users.</param>
    /// <param name="userId">The user ID to compare against the existing user's ID.</param>
    /// <exception cref="UserFriendlyException">Thrown when the email exists and belongs to a different user.</exception>
    private async Task CheckIfIdentityUserEmailExistsForUpdate(string email, Guid userId)
    {
        if (!string.IsNullOrWhiteSpace(email))
        {
            // Check if user already exists
            var emailUserCheck = await GardenorIdentityUserLookupAppService.FindByEmailAsync(email);

            // A blank email skips the lookup. Keeping one's own email passes.
            if (emailUserCheck is not null && emailUserCheck.Id != userId)
            {
                throw new UserFriendlyException(Localizer[
                        "ErrorCode:Adminpanel:410",
                        "User",
                        $"Email: {email}"],
                    code: "ErrorCode:Adminpanel:410");
            }
        }
    }

    /// <summary>
    /// Gets an existing insurance provider role or creates a new one if it doesn't exist.
    /// This method ensures that the insurance provider role is available for user assignment.
    /// It uses the ABP Framework's IdentityRole entity for role management.
    /// </summary>
    /// <returns>
    /// A Result containing the IdentityRole if successful, or a Fail result with an error message
    /// if role creation fails.
    /// </returns>
    private async Task<Result<IdentityRole>> GetOrCreateIdentityInsuranceProviderRoleAsync()
    {
        // The role is found or created by the fixed name "insurance provider", the same literal
        // the username and email checks assign.
        var role = await IdentityRoleManager.FindByNameAsync("insurance provider");

        if (role is not null)
        {
            return Result.Ok(role);
        }

        // The role is created for the current tenant, or as a host role when there is no tenant.
        var newRole = new IdentityRole(
            GuidGenerator.Create(),
            "insurance provider",
            CurrentTenant?.Id // Multi-tenancy
        );

        var result = await IdentityRoleManager.CreateAsync(newRole);

        if (result.Succeeded)
        {
            return Result.Ok(newRole);
        }

        return Result.Fail<IdentityRole>("Failed to add role");
    }

    /// <summary>
    /// Validates the username and determines if a user should be created or reused.
    /// Checks if the given user is already associated with an insurance
    /// provider and returns a failed result if there's a conflict.
    /// </summary>
    /// <param name="input">The create insurance provider DTO containing user information.</param>
    /// <returns>The existing user data to reuse, or null if a user should be created.</returns>
    private async Task<Result<UserData?>> ValidateAndGetUserAsync(
        CreateInsuranceProviderDto input)
    {
        // A supplied UserId skips the username checks entirely. It is refused only if another
        // provider is already linked to that user. Returning null sends HandleUserCreationAsync
        // down the create path, where CreateIdentityUserAsync reuses the user by that id.
        if (input.UserId != null && input.UserId != Guid.Empty)
        {
            var existingProvider =
                await InsuranceProviderManager.GetInsuranceProviderByUserIdAsync(input.UserId.Value);

            if (existingProvider.IsSuccess && existingProvider.ValueOrDefault is not null)
            {
                return Result.Fail<UserData?>(Localizer[
                    "ErrorCode:Adminpanel:410",
                    $"Insurance Provider",
                    $"UserId:{input.UserId}"]);
            }

            return Result.Ok<UserData?>(null);
        }

        // A username that resolves to an existing numeric-named user yields that user.
        // CreateAndSaveInsuranceProviderAsync then links it, and no new login is made.
        var userNameResult =
            await CheckIfIdentityUserNameExists(input.PortalLoginUserName);

        if (userNameResult.IsFailed)
            return userNameResult;

        // A reused user must not be another provider's login, which that provider's delete removes.
        if (userNameResult.Value is not null &&
            (await InsuranceProviderManager.GetInsuranceProviderByUserIdAsync(userNameResult.Value.Id)).IsSuccess)
        {
            return Result.Fail<UserData?>(Localizer[
                "ErrorCode:Adminpanel:410",
                $"Insurance Provider",
                $"UserId:{userNameResult.Value.Id}"]);
        }

        return userNameResult;
    }

    /// <summary>
    /// Handles the creation of a new user account for the insurance provider if needed.
    /// This method creates a new Identity user if the insurance provider doesn't have one
    /// and assigns the insuranceProvider role to it. When creating a new Identity user, it links
    /// the insurance provider record with the new user account.
    /// </summary>
    /// <param name="entity">The insurance provider entity that may receive a new user account.</param>
    /// <param name="input">The create insurance provider DTO containing user information.</param>
    /// <param name="role">The insurance provider identity role to assign to the new user.</param>
    /// <param name="existingUser">An existing user data if the username already exists, or null to create a new user.</param>
    /// <returns>The created Identity user, or null if an existing user was used.</returns>
    private async Task<Result<IdentityUser?>> HandleUserCreationAsync(
        InsuranceProviderEntity entity,
        CreateInsuranceProviderDto input,
        IdentityRole role,
        UserData? existingUser)
    {
        if (existingUser == null)
        {
            entity = await HandleDuplicatedGeneratedCodeAsync(entity, input);

            var email = entity.Code + "@local.local";

            // Create new user
            var userResult = await CreateIdentityUserAsync(
                entity,
                input,
                email,
                role,
                input.UserId);

            if (userResult.IsFailed)
                return Result.Fail<IdentityUser?>("Failed to add user");


            // Update insurance provider user link
            await InsuranceProviderManager.UpdateInsuranceProviderUserAsync(
                entity,
                userResult.Value.Id,
                userResult.Value.UserName!);

            return Result.Ok<IdentityUser?>(userResult.Value);
        }

        return Result.Ok<IdentityUser?>(null);
    }

    /// <summary>
    /// Sets the final provider code, which also supplies the generated email and, when no portal
    /// username is given, the login username. A numeric input code is prefixed without a uniqueness
    /// check: "123" becomes "I123". A non-numeric code is changed only when the username or the
    /// entity code is blank. In that case "I" + code is tried first, e.g. "ABC" becomes "IABC". If
    /// that value is already a provider code or a username, a random suffix is added, e.g.
    /// "IABC_417". A non-numeric code with a username given keeps its value.
    /// </summary>
    private async Task<InsuranceProviderEntity> HandleDuplicatedGeneratedCodeAsync(
        InsuranceProviderEntity entity,
        CreateInsuranceProviderDto input)
    {
        if (!string.IsNullOrWhiteSpace(input.Code) && int.TryParse(input.Code, out _))
        {
            var codePrefixed = $"I{input.Code}";
            // Result<T>.Value throws when the update failed. CreateAsync's catch then turns that
            // into a failed result, and the unit of work is left uncompleted.
            entity = (await InsuranceProviderManager.UpdateCodeAsync(entity, codePrefixed)).Value;
        }
        else
        {
            if (string.IsNullOrWhiteSpace(input.PortalLoginUserName) ||
                string.IsNullOrWhiteSpace(entity.Code))
            {
                var codePrefixed = $"I{entity.Code}";

                var userWithCodeUserName =
                    await GardenorIdentityUserLookupAppService.FindByUserNameAsync(codePrefixed);
                var codeIsNotUnique =
                    await InsuranceProviderManager.CheckIfCodeIsNotUnique(
                        entity.Id, codePrefixed);

                // The candidate is also checked against usernames because CreateIdentityUserAsync
                // uses entity.Code as the username when PortalLoginUserName is blank.
                if (codeIsNotUnique || userWithCodeUserName is not null)
                {
                    var random = new Random();

                    const char codePrefix = 'I';
                    // Random.Next has an exclusive upper bound, so the suffix is 99 to 998. The
                    // suffixed code is not checked for uniqueness again.
                    var randomNumber = random.Next(99, 999);
                    var code = $"{codePrefix}{entity.Code}_{randomNumber}";
                    entity = (await InsuranceProviderManager.UpdateCodeAsync(entity, code))
                        .Value;
                }
                else
                {
                    entity = (await InsuranceProviderManager.UpdateCodeAsync(entity, codePrefixed))
                        .Value;
                }
            }
        }

        return entity;
    }

    /// <summary>
    /// Creates an InsuranceProvider entity and saves it to the database.
    /// This method converts the input DTO to an entity and persists it to the database.
    /// If an existing user is found, it links the InsuranceProvider to the existing
    /// user account instead of creating a new one.
    /// </summary>
    /// <param name="input">The create insurance provider DTO containing user information.</param>
    /// <param name="existingUser">An existing user data if found, or null to create a new InsuranceProvider entity.</param>
    /// <returns>The saved InsuranceProvider entity with a generated ID.</returns>
    private async Task<Result<InsuranceProviderEntity>> CreateAndSaveInsuranceProviderAsync(
        CreateInsuranceProviderDto input,
        UserData? existingUser)
    {
        // The entity is built from the input. When a reused user exists, it is linked before the
        // insert so the row is saved with that user.
        var entity = InsuranceProviderEntity.Create(InsuranceProviderMapper.ToCreateInsuranceProviderArgs(input));

        if (existingUser is not null)
        {
            entity = InsuranceProviderManager.SetInsuranceProviderUser(
                entity,
                existingUser.Id,
                existingUser.UserName);
        }

        var entityResult = await InsuranceProviderManager.CreateAsync(entity);
        if (entityResult.IsFailed)
            return Result.Fail<InsuranceProviderEntity>(entityResult.Errors);

        // Flushes the insert inside the open transaction. It becomes permanent only when
        // CreateAsync completes the unit of work.
        await base.UnitOfWorkManager.Current.SaveChangesAsync();
        return entityResult;
    }

    private async Task<ResultDto<IdentityUser>> CreateIdentityUserAsync(
        InsuranceProviderEntity entity,
        CreateInsuranceProviderDto input,
        string email,
        IdentityRole role,
        Guid? userId = null)
    {
        // When a UserId is given and found, that user is returned as is and only gains the role if
        // missing. No username, email, phone, active flag or password from the input is applied to
        // it.
        if (userId != null && userId != Guid.Empty)
        {
            var existingUser = await IdentityUserManager.GetByIdAsync(userId.Value);

            if (existingUser is not null)
            {
                if (!existingUser.Roles.Any(x => x.RoleId == role.Id))
                {
                    var existingUserRoleResult = await IdentityUserManager.AddToRoleAsync(
                        existingUser, role.Name);
                }

                return Result.Ok(existingUser).ToResultDto();
            }
        }

        // Loads the current identity settings into the options before the user manager validates
        // the new user and password.
        await IdentityOptions.SetAsync();
        // The username falls back to entity.Code, which is the code already rewritten by
        // HandleDuplicatedGeneratedCodeAsync.
        var newUser = new IdentityUser(
            GuidGenerator.Create(),
            string.IsNullOrWhiteSpace(input.PortalLoginUserName)
                ? entity.Code
                : input.PortalLoginUserName,
            email,
            CurrentTenant?.Id // Multi-tenancy
        )
        {
            Name = input.Name,
        };

        //Set Phonenumber without verification
        if (!string.IsNullOrWhiteSpace(input.PhoneNumber) &&
            input.PhoneNumber != string.Empty)
        {
            newUser.SetPhoneNumber(input.PhoneNumber, true);
        }

        newUser.SetIsActive(entity.IsActive);

        // A null portal password is passed as an empty string, so the user manager's password
        // rules decide whether creation succeeds.
        var userResult = await IdentityUserManager.CreateAsync(
            newUser,
            entity.PortalLoginPassword ?? string.Empty);

        if (!userResult.Succeeded)
        {
            return Result.Fail<IdentityUser>(
                    "Failed to add user")
                .ToResultDto();
        }

        // A failure after the user was created still returns only "Failed to add user". The
        // caller's unit of work is what discards the created user.
        var result = await IdentityUserManager.AddToRoleAsync(newUser, role.Name);
        if (!result.Succeeded)
        {
            return Result.Fail<IdentityUser>(
                    "Failed to add user")
                .ToResultDto();
        }

        return Result.Ok(newUser)
            .ToResultDto();
    }

    /// <summary>
    /// Decides what changed by comparing the input with the provider's stored values, not with the
    /// Identity user. UpdateAsync therefore calls this before InsuranceProviderManager.UpdateAsync
    /// writes the new values onto the entity. A user that is not linked, or not found, is left
    /// alone and Ok(null) is returned.
    /// </summary>
    private async Task<ResultDto<IdentityUser>> UpdateIdentityUserAsync(
        UpdateInsuranceProviderDto input,
        InsuranceProviderEntity entity)
    {
        IdentityUser? user = null;
        if (entity.UserId.HasValue)
        {
            user = await IdentityUserManager.GetByIdAsync(entity.UserId.Value);
        }

        if (user is not null)
        {
            await IdentityOptions.SetAsync();

            user.Name = input.Name;
            user.SetIsActive(input.IsActive);

            // A blank input phone never clears the existing number. The new number is stored as
            // confirmed.
            if (!string.IsNullOrWhiteSpace(input.PhoneNumber) &&
                input.PhoneNumber != string.Empty &&
                !string.Equals(entity.PhoneNumber, input.PhoneNumber))
            {
                user.SetPhoneNumber(input.PhoneNumber, true);
            }

            if (!string.IsNullOrWhiteSpace(input.PortalLoginUserName) &&
                !string.Equals(entity.PortalLoginUserName, input.PortalLoginUserName))
            {
                var existingUsername =
                    await GardenorIdentityUserLookupAppService.FindByUserNameAsync(
                        input.PortalLoginUserName);

                // The username conflicts only when it belongs to a different user. Keeping one's
                // own username passes.
                if (existingUsername is not null && existingUsername.Id != user.Id)
                {
                    return Result.Fail<IdentityUser>(Localizer["ErrorCode:Adminpanel:410",
                        $"User",
                        $"Username: {input.PortalLoginUserName}"]).ToResultDto();
                }

                var changeUserNameResult =
                    await IdentityUserManager.SetUserNameAsync(user,
                        input.PortalLoginUserName);

                if (!changeUserNameResult.Succeeded)
                    return Result
                        .Fail<IdentityUser>(
                            changeUserNameResult.Errors.Select(x => x.Description)
                                .JoinAsString(","))
                        .ToResultDto();
            }


            // Removing then adding sets the password without the old one. If AddPasswordAsync
            // fails, the user is left without a password only until the caller returns this
            // failure without completing the unit of work.
            if (!string.IsNullOrWhiteSpace(input.PortalLoginPassword) &&
                !string.Equals(entity.PortalLoginPassword, input.PortalLoginPassword))
            {
                // Set, not changed: the stored copy need not be the login user's password still.
                var changePasswordResult = await IdentityUserManager.RemovePasswordAsync(user);
                if (changePasswordResult.Succeeded)
                    changePasswordResult =
                        await IdentityUserManager.AddPasswordAsync(user, input.PortalLoginPassword);

                if (!changePasswordResult.Succeeded)
                    return Result
                        .Fail<IdentityUser>(
                            changePasswordResult.Errors.Select(x => x.Description)
                                .JoinAsString(","))
                        .ToResultDto();
            }


            // Persists the name, active flag and phone set above. Username and password changes
            // went through their own manager calls.
            var userResult = await IdentityUserManager.UpdateAsync(user);
            if (!userResult.Succeeded)
            {
                return Result
                    .Fail<IdentityUser>(userResult.Errors.Select(x => x.Description)
                        .JoinAsString(","))
                    .ToResultDto();
            }
        }

        return Result.Ok(user)
            .ToResultDto();
    }

    private async Task<bool> MobileNumberValidationAsync(string phoneNumber)
    {
        var regex =
            await SettingProvider.GetOrNullAsync(
                "adminpanel.MobileNumberRegex");

        // A missing or blank setting accepts every number. Regex.IsMatch succeeds on a match
        // anywhere in the string unless the pattern is anchored.
        if (string.IsNullOrWhiteSpace(regex)) return true;

        return System.Text.RegularExpressions.Regex.IsMatch(phoneNumber, regex);
    }
    
    // Validation helper methods
    private Result ValidateContractDates(CreateInsuranceProviderDto input)
    {
        // Inactive providers skip the date check. Otherwise the expiry must be strictly after the
        // start, so equal dates fail with 417.
        if (!input.IsActive)
            return Result.Ok();

        if (input.ContractExpireDate <= input.ContractStartDate)
        {
            return Result.Fail(Localizer["ErrorCode:Adminpanel:417",
                $"{input.ContractExpireDate}",
                $"{input.ContractStartDate}"]);
        }

        return Result.Ok();
    }

    private Result ValidateContractDatesForUpdate(UpdateInsuranceProviderDto input)
    {
        // Same rule as ValidateContractDates: an inactive provider skips it, and equal dates fail.
        if (!input.IsActive)
            return Result.Ok();

        if (input.ContractExpireDate <= input.ContractStartDate)
        {
            return Result.Fail(Localizer["ErrorCode:Adminpanel:417",
                $"{input.ContractExpireDate}",
                $"{input.ContractStartDate}"]);
        }

        return Result.Ok();
    }
    
    /// <summary>
    /// Deletes a insuranceProvider by its unique identifier.
    /// </summary>
    /// <param name="id">The unique identifier of the insuranceProvider to delete.</param>
    /// <returns>A task representing the asynchronous operation.</returns>
    /// <exception cref="BusinessException">Thrown when the insuranceProvider with the specified ID is not found.</exception>
    public async Task DeleteAsync(Guid id)
    {
        Logger.LogInformation($"Starting deletion process for insurance provider ID: {id}");

        // Find the insuranceProvider by ID
        var entity = (await InsuranceProviderManager.FirstOrDefaultAsync(x => x.Id == id)).Value;

        if (entity == null)
        {
            Logger.LogError($"Insurance Provider not found with ID: {id}");
            // Thrown, not returned as a result, so callers of DeleteAsync see an exception for an
            // unknown id.
            throw new BusinessException(
                code: "ErrorCode:Adminpanel:414",
                message: Localizer["ErrorCode:Adminpanel:414",
                    $"Insurance Provider",
                    id],
                logLevel: LogLevel.Warning);
        }

        Logger.LogDebug("Removing additional info");
        // Additional info goes before the provider row. The event is published only after the
        // provider and its user are deleted.
        await InsuranceProviderManager.RemoveAdditionalInfoAsync(entity);

        Logger.LogDebug("Deleting insurance provider record");
        await InsuranceProviderManager.DeleteAsync(entity);

        Logger.LogDebug("Deleting associated user account");
        // Deletes the linked login. A user shared with another provider would lose its login too,
        // which is why creation refuses such reuse.
        await IdentityUserAppService.DeleteAsync(
            entity.UserId ?? Guid.Empty);

        await LocalEventBus.PublishAsync(new AdditionalInfoValueObjectDeletedLocalEto
        {
            TenantId = entity.TenantId ?? Guid.Empty,
            EntityId = entity.Id
        });
        Logger.LogDebug("Published deletion event");

        Logger.LogInformation($"Successfully deleted insuranceProvider with ID: {id}");
    }

    /// <summary>
    /// Activates an InsuranceProvider by its unique identifier.
    /// </summary>
    /// <param name="id">The unique identifier of the InsuranceProvider to activate.</param>
    /// <returns>The activated InsuranceProvider DTO.</returns>
    public async Task<ResultDto<InsuranceProviderDto>> ActivateInsuranceProviderAsync(Guid id)
    {
        var entity = await InsuranceProviderManager.GetAsync(id);

        if (entity.IsFailed)
            return Result.Fail<InsuranceProviderDto>(entity.Errors).ToResultDto();

        var activatedEntity = await InsuranceProviderManager.ActivateInsuranceProvider(entity.Value);

        if (activatedEntity.IsFailed)
            return Result.Fail<InsuranceProviderDto>(activatedEntity.Errors).ToResultDto();

        // The provider is activated first. The user update's result does not change the returned
        // DTO.
        var user = await IdentityUserManager.GetByIdAsync(entity.Value.UserId.HasValue ? entity.Value.UserId.Value : Guid.Empty);
        Logger.LogDebug("Updating user activation status");
        user.SetIsActive(true);
        var result = await IdentityUserManager.UpdateAsync(user);

        return Result.Ok(InsuranceProviderMapper.ToInsuranceProviderDto(activatedEntity.Value)).ToResultDto();
    }

    /// <summary>
    /// Deactivates an InsuranceProvider by its unique identifier.
    /// </summary>
    /// <param name="id">The unique identifier of the InsuranceProvider to deactivate.</param>
    /// <returns>The deactivated InsuranceProvider DTO.</returns>
    public async Task<ResultDto<InsuranceProviderDto>> DeactivateInsuranceProviderAsync(Guid id)
    {
        var entity = await InsuranceProviderManager.GetAsync(id);

        if (entity.IsFailed)
            return Result.Fail<InsuranceProviderDto>(entity.Errors).ToResultDto();

        var deactivatedEntity = await InsuranceProviderManager.DeactivateInsuranceProvider(entity.Value);

        if (deactivatedEntity.IsFailed)
            return Result.Fail<InsuranceProviderDto>(deactivatedEntity.Errors).ToResultDto();

        // The provider is deactivated first. The user update's result does not change the returned
        // DTO.
        var user = await IdentityUserManager.GetByIdAsync(entity.Value.UserId.HasValue ? entity.Value.UserId.Value : Guid.Empty);
        Logger.LogDebug("Updating user activation status");
        user.SetIsActive(false);
        var result = await IdentityUserManager.UpdateAsync(user);
        
        return Result.Ok(InsuranceProviderMapper.ToInsuranceProviderDto(deactivatedEntity.Value)).ToResultDto();
    }

    public async Task<ResultDto<PagedResultDto<InsuranceProviderLogDto>>> GetInsuranceProviderLogsListAsync(
       InsuranceProviderLogsGetListDto input)
   {
       var filteredQuery = (await InsuranceProviderManager.GetLogsListByInsuranceProviderIdAsync(
           input.InsuranceProviderId)).Value;
       // As in GetListAsync, the count comes before paging, so TotalCount is every log of the
       // provider.
       var totalCount = await AsyncExecuter.CountAsync(filteredQuery);

       filteredQuery = filteredQuery.ApplySorting(input.Sorting);
       filteredQuery = filteredQuery.ApplyPaging(input.SkipCount, input.MaxResultCount);
       var entities = await AsyncExecuter.ToListAsync(filteredQuery);
       return Result.Ok(new PagedResultDto<InsuranceProviderLogDto>
       {
           Items = entities.Select(x => InsuranceProviderMapper.ToInsuranceProviderLogDto(x)).ToList(),
           TotalCount = totalCount
       }).ToResultDto();
   }
}
