/*
 * Manages lab users that exist as two linked records, an identity user (login name, email, role,
 * active flag, password) and a GlabUserEntity (profile data and a code), and keeps both in step
 * with an external user service and a user-mapping service resolved on demand. Create, update and
 * activate/deactivate each write the identity user first, then the entity, then call the external
 * service, and ask the current unit of work to roll back when a later step returns a failure.
 * Successful creates, updates and deletes publish distributed events built from the new state. A
 * bulk method pushes every entity that has no mapping entry to the external service in parallel.
 */
namespace gardenor.lims.adminpanel.GlabUser;

/// <summary>
/// Dependencies arrive through the primary constructor and are copied into the members below; the
/// user store is the only one checked, and the service cannot be built if it lacks password-store
/// support.
/// </summary>
public class GlabUserAppService(
    IGardenorIdentityUserLookupAppService gardenorIdentityUserLookupAppService,
    IStringLocalizer<adminpanelResource> localizer,
    IGlabUserManager glabUserManager,
    IFilesAppService filesAppService,
    IDistributedEventBus distributedEventBus,
    ILocalEventBus localEventBus,
    IIdentityUserAppService identityUserAppService,
    IdentityRoleManager identityRoleManager,
    IdentityUserManager identityUserManager,
    IAbpExtBranchAuthorityAppService abpExtBranchAuthorityAppService,
    IBranchAuthorityAppService branchAuthorityAppService,
    IOptions<IdentityOptions> identityOptions,
    IUserStore<IdentityUser> userStore)
    : ApplicationService, IGlabUserAppService
{
    private IGardenorIdentityUserLookupAppService GardenorIdentityUserLookupAppService { get; } = gardenorIdentityUserLookupAppService;
    private IStringLocalizer<adminpanelResource> Localizer { get; } = localizer; // المترجم للنصوص بناءً على الموارد
    private readonly IGlabUserManager GlabUserManager = glabUserManager;
    private readonly IFilesAppService FilesAppService = filesAppService;
    private readonly IDistributedEventBus DistributedEventBus = distributedEventBus;
    private readonly ILocalEventBus LocalEventBus = localEventBus;
    private readonly IIdentityUserAppService IdentityUserAppService = identityUserAppService;
    private readonly IdentityRoleManager IdentityRoleManager = identityRoleManager;
    private readonly IdentityUserManager IdentityUserManager = identityUserManager;
    private readonly IAbpExtBranchAuthorityAppService AbpExtBranchAuthorityAppService = abpExtBranchAuthorityAppService;
    private readonly IBranchAuthorityAppService BranchAuthorityAppService = branchAuthorityAppService;
    /// <summary>
    /// The password-store view of the store lets CreateIdentityUserInternalAsync write an already
    /// hashed password for migrated users directly, which the user manager's own password methods
    /// would hash again.
    /// </summary>
    private readonly IUserPasswordStore<IdentityUser> _userStore = userStore as IUserPasswordStore<IdentityUser> 
        ?? throw new ArgumentException("UserStore must implement IUserPasswordStore<IdentityUser>");
    /// <summary>
    /// Refreshed through SetAsync before identity users are created or edited, so those calls run
    /// with the current identity settings.
    /// </summary>
    protected IOptions<IdentityOptions> IdentityOptions { get; } = identityOptions;
    
        public async Task<ResultDto<GlabUserDto>> GetAsync(Guid id)
    {
        // Unlike the code and user-name lookups below, success of the manager's result is not
        // checked before Value is read.
        GlabUserEntity entity = (await GlabUserManager.GetAsync(id)).Value;
        return ResultDto.Ok(entity.ToGlabUserDto());
    }

    /// <summary>
    /// Stored codes carry a "U" prefix (see HandleDuplicatedGeneratedCodeAsync), so the code is
    /// tried as given and then prefixed: for "1234", first "1234", then "U1234".
    /// </summary>
    public async Task<ResultDto<GlabUserDto>> GetGlabUserByGlabCodeAsync(string code)
    {
        Result<GlabUserEntity?> findResult = await GlabUserManager.GetGlabUserByCodeAsync(code);
        // A successful lookup with a null value counts as not found and falls through to the
        // prefixed search.
        if(findResult.IsSuccess && findResult.ValueOrDefault != null) return ResultDto.Ok(findResult.Value.ToGlabUserDto());
        findResult =  await GlabUserManager.GetGlabUserByCodeAsync($"U{code}");
        // Only a failure of the second lookup is passed back; the first lookup's outcome is
        // discarded once the prefixed search runs.
        if(findResult.IsFailed) return findResult.ToResultDto<GlabUserDto>();
        return ResultDto.Ok(findResult.Value.ToGlabUserDto());
    }
    
    public async Task<ResultDto<GlabUserDto>> GetGlabUserByGlabUserNameAsync(string userName)
    {
        Result<GlabUserEntity?> findResult = await GlabUserManager.GetGlabUserByUserNameAsync(userName);
        // Only a found user yields Ok; a failure or an empty success is handed on through
        // ToResultDto.
        if(findResult.IsSuccess && findResult.ValueOrDefault != null) return ResultDto.Ok(findResult.Value.ToGlabUserDto());
        return findResult.ToResultDto<GlabUserDto>();
    }
    
    /// <summary>
    /// Besides counting users on both sides, this sends each local user lacking a mapping entry to
    /// the external service. The counts are only reported; whether to sync is decided from the
    /// mapping table alone.
    /// </summary>
    public async Task<ResultDto<GlabUserSyncSummaryDto>> CompareGlabUsersCountInGlabAndAdminPanelAsync(CancellationToken cancellationToken = default)
    {
        Logger.LogInformation("Starting optimized GlabUser synchronization from AdminPanel to GLAB");

        try
        {
            var summary = new GlabUserSyncSummaryDto();

            // Get AdminPanel users
            Logger.LogDebug("Getting AdminPanel users");
            var adminPanelUsersQuery = await GlabUserManager.GetQueryableAsync();
            // All entities are loaded into memory at once, because both the mapping check and the
            // parallel loop below work over the whole list.
            var adminPanelUsers = await adminPanelUsersQuery.ToListAsync(cancellationToken);
            summary.AdminPanelUserCount = adminPanelUsers.Count;

            // With no local users the summary returns with the GLAB count and the synced and
            // failed counts left at their defaults, since GLAB is never queried.
            if (summary.AdminPanelUserCount == 0)
            {
                Logger.LogInformation("No AdminPanel users found. Skipping sync.");
                return ResultDto.Ok(summary);
            }

            Logger.LogInformation("AdminPanel user count: {Count}", summary.AdminPanelUserCount);

            // Get ALL GLAB user IDs and all mapped external IDs in parallel
            Logger.LogDebug("Getting all GLAB user IDs");
            // The external user and mapping services are resolved lazily here rather than taken
            // through the constructor.
            var aclUserService = LazyServiceProvider.LazyGetRequiredService<IAntiCorruptionUserService>();
            var mappingService = LazyServiceProvider.LazyGetRequiredService<IUserMappingAppService>();
            // Both calls are started before either is awaited so they run together; after WhenAll
            // the two awaits only read finished results, and an exception from either goes to the
            // catch below.
            var glabUserIdsTask = aclUserService.GetAllGlabUserIdsAsync(cancellationToken);
            var mappedExternalIdsTask = mappingService.GetMappedExternalUserIdsAsync(cancellationToken);
            await Task.WhenAll(glabUserIdsTask, mappedExternalIdsTask);
            var glabUserIdsResult = await glabUserIdsTask;
            var mappedExternalIdsResult = await mappedExternalIdsTask;

            // Only the GLAB ID call is checked for failure; a failed mapping call is handled below
            // as an empty mapping set.
            if (glabUserIdsResult.IsFailed)
            {
                // The null-conditional chain falls back to a fixed message when the result carries
                // no error message.
                return ResultDto.Fail<GlabUserSyncSummaryDto>(glabUserIdsResult?.Errors?.FirstOrDefault()?.Message ?? "Failed to get GLAB user IDs");
            }

            // This counts every user known to GLAB, which may include users that no longer exist
            // here.
            summary.GlabUserCount = glabUserIdsResult.Value.Count;
            Logger.LogInformation("GLAB user count: {Count}", summary.GlabUserCount);

            // Quick check: sync only when some AdminPanel user has no mapping (GLAB may hold users
            // no longer here, so the counts alone can match while users are missing)
            if (adminPanelUsers.All(u => mappedExternalIdsResult.ValueOrDefault?.Contains(u.Id) == true))
            {
                Logger.LogInformation("Sync not needed. AdminPanel: {AdminCount}, GLAB: {GlabCount}",
                    summary.AdminPanelUserCount, summary.GlabUserCount);
                return ResultDto.Ok(summary);
            }

            // Mapped IDs go into a HashSet so each user's check in the filter below is a
            // constant-time lookup; a failed call yields an empty set, which marks every user as
            // needing sync.
            var mappedExternalIds = mappedExternalIdsResult.IsSuccess && mappedExternalIdsResult.Value != null
                ? new HashSet<Guid>(mappedExternalIdsResult.Value!)
                : new HashSet<Guid>();

            Logger.LogInformation("Found {Count} users in UserMapping table", mappedExternalIds.Count);

            // Filter users that need sync (not in UserMapping)
            var usersNeedingSync = adminPanelUsers
                .Where(u => !mappedExternalIds.Contains(u.Id))
                .ToList();

            // Reports the case where the filter leaves nobody to sync and returns the counts
            // gathered so far.
            if (usersNeedingSync.Count == 0)
            {
                Logger.LogInformation("No users need synchronization. All AdminPanel users already mapped.");
                return ResultDto.Ok(summary);
            }

            Logger.LogInformation("Users needing sync: {Count} out of {Total}", usersNeedingSync.Count, summary.AdminPanelUserCount);

            // Sync only the users that need it using parallel processing
            Logger.LogInformation("Starting synchronization for {Count} users", usersNeedingSync.Count);
            // Shared by all parallel workers and changed only through Interlocked, so concurrent
            // increments are not lost.
            var syncedCount = 0;
            var failedCount = 0;

            // Use parallel processing with optimized worker count (balance between speed and resource usage)
            var options = new ParallelOptions
            {
                MaxDegreeOfParallelism = 10,
                CancellationToken = cancellationToken
            };

            await Parallel.ForEachAsync(usersNeedingSync, options, async (user, ct) =>
            {
                // SyncUserSafelyAsync catches its own exceptions and returns false, so one user's
                // failure is counted rather than ending the loop.
                var success = await SyncUserSafelyAsync(user, ct);
                if (success)
                    Interlocked.Increment(ref syncedCount);
                else
                    Interlocked.Increment(ref failedCount);
            });

            // Read only after ForEachAsync has finished, so every worker's increment is included.
            summary.SyncedCount = syncedCount;
            summary.FailedCount = failedCount;

            Logger.LogInformation(
                "Sync completed. AdminPanel: {AdminCount}, GLAB: {GlabCount}, NeedingSync: {NeedingSync}, Synced: {SyncedCount}, Failed: {FailedCount}",
                summary.AdminPanelUserCount,
                summary.GlabUserCount,
                usersNeedingSync.Count,
                summary.SyncedCount,
                summary.FailedCount);

            return ResultDto.Ok(summary);
        }
        catch (Exception ex)
        {
            // Any exception, cancellation included, ends here as a failure with its message; no
            // compensating call is made for users already sent.
            Logger.LogError(ex, "Error during user synchronization");
            return ResultDto.Fail<GlabUserSyncSummaryDto>(ex.Message);
        }
    }

    /// <summary>
    /// isMigrator changes two steps: a password containing ':' is stored as an existing hash, and
    /// the external step creates only a mapping, with input.Code parsed as an integer, instead of
    /// creating an external user.
    /// </summary>
    public async Task<ResultDto<GlabUserDto>> CreateGlabUserAsync(CreateGlabUserDto input, bool isMigrator = false)
    {
        Logger.LogInformation("Starting GlabUser creation process");
        try
        {
            // The duplicate-email exception is thrown inside the try, so the catch below logs it,
            // asks for a rollback and returns its message as the failure.
            UserData? existingUserByEmail = await GardenorIdentityUserLookupAppService.FindByEmailAsync(input.Email);
            if (existingUserByEmail is not null)
                throw new UserFriendlyException(Localizer["ErrorCode:Adminpanel:410", "User", input.Email], "ErrorCode:Adminpanel:410");
            
            // The role is found by the fixed name "glabuser" or created on first use.
            Result<IdentityRole> roleResult = await ValidateAndGetGlabUserRoleAsync();
            if (roleResult.IsFailed)
            {
                Logger.LogInformation("Role validation failed");
                return ResultDto.Fail<GlabUserDto>("Failed to add user");
            }
            
            //create Identity User
            string email = string.IsNullOrWhiteSpace(input.Email) ? input.UserName + "@local.local" : input.Email;

            var existingUserByName = await GardenorIdentityUserLookupAppService.FindByUserNameAsync(input.UserName);
            if (existingUserByName is not null)
            {
                // A taken name gets a random suffix from 99 to 998, since Next excludes its upper
                // bound: "jdoe" becomes e.g. "jdoe_123".
                input.UserName = $"{input.UserName}_{new Random().Next(99,999)}";
                // Only a placeholder email follows the new name; a real email is kept unchanged.
                if (email.Contains("@local.local")) email = input.UserName + "@local.local";
            }

            // The new identity user's Id becomes the entity's UserId below, which links the two
            // records.
            Result<IdentityUser> identityUserResult = await CreateIdentityUserInternalAsync(input.UserName, email, input, roleResult.Value, isMigrator);

            if (identityUserResult.IsFailed)
            {
                Logger.LogInformation("Identity user creation failed");
                return ResultDto.Fail<GlabUserDto>("Failed to add user");
            }

            GlabUserEntity glabUser = GlabUserEntity.Create(new CreateGlabUserArgs
            {
                Id = GuidGenerator.Create(),
                UserId = identityUserResult.Value.Id,
                UserName = input.UserName,
                Email = email,
                IsActive = input.IsActive,
                LockoutEnabled = input.LockoutEnabled,
                SignatureImage = input.SignatureImage,
                GivenName = input.GivenName,
                MiddleName = input.MiddleName,
                LastName = input.LastName,
                PhoneNumber = input.PhoneNumber,
                Password = input.Password,
                UserPhoto = input.UserPhoto,
                Attachments = input.Attachments,
                EmployeeID = input.EmployeeID,
                EmploymentDate = input.EmploymentDate,
                IdentityNumber = input.IdentityNumber
            });
            
            // Value is read without a success check, so the rest of the method assumes the create
            // succeeded.
            var createdEntity = (await GlabUserManager.CreateAsync(glabUser)).Value;

            //move to dedicated method to handle duplicated generated code
            await UnitOfWorkManager.Current!.SaveChangesAsync();
            var getUser = await GlabUserManager.GetAsync(createdEntity.Id);
            // Returns the entity with its final U-prefixed code and the email, which may have been
            // rebuilt from that code.
            var (createdEntityWithCode, updatedEmail) = await HandleDuplicatedGeneratedCodeAsync(getUser.Value, input, email);
            createdEntity = createdEntityWithCode;
            email = updatedEmail;
            
            // Sync external user using passed isMigrator flag
            var syncResult = isMigrator ? await SyncMigratorAsync(createdEntity, input) :
                 await SyncExternalUserAsync(createdEntity, input, email);

            if (syncResult.IsFailed)
            {
                // Asks the unit of work to roll back the identity and entity writes made above, so
                // a user is not kept locally when the external side rejected it.
                await UnitOfWorkManager.Current!.RollbackAsync();
                return ResultDto.Fail<GlabUserDto>(syncResult.Errors);
            }

            // Published only after the external step succeeded, so listeners never learn of a user
            // that was rolled back.
            await DistributedEventBus.PublishAsync(new SendCreateGlabUser
            {
                UserName = createdEntity.UserName,
                UserId = createdEntity.Id,
                Email = email,
                Attachments = input.Attachments,
                IsActive = input.IsActive,
                EmployeeID = input.EmployeeID,
                EmploymentDate = input.EmploymentDate,
                IdentityNumber = input.IdentityNumber,
                Password = input.Password,
                PhoneNumber = input.PhoneNumber,
                UserPhoto = input.UserPhoto,
                SignatureImage = input.SignatureImage,
                LockoutEnabled = input.LockoutEnabled,
                Name = input.GivenName,
                SurName = input.LastName,
                CurrentUserId = CurrentUser?.Id,
                CurrentUserName = CurrentUser?.Name,
                TenantId = CurrentTenant.Id
            });

            Logger.LogInformation("Successfully created GlabUser");
            // The returned DTO carries the final code set by HandleDuplicatedGeneratedCodeAsync.
            return ResultDto.Ok(createdEntity.ToGlabUserDto());
        }
        catch (Exception ex)
        {
            // Every failure on this path, thrown or caught from a helper, ends the same way: log,
            // rollback request, and the exception message as the result.
            Logger.LogError($"Error creating GlabUser: {ex.Message}");
            await UnitOfWorkManager.Current!.RollbackAsync();
            return ResultDto.Fail<GlabUserDto>(ex.Message);
        }
    }

    public async Task<ResultDto<PagedResultDto<GlabUserDto>>> GetListAsync(GlabUserGetListDto input)
    {
        var filteredQuery = (await GlabUserManager.CreateFilteredQuery(input.ToGlabUserCreateFilteredQueryArgs())).Value;

        // The count is taken before sorting and paging so TotalCount covers the whole filtered
        // set: 45 matches with SkipCount 20 and MaxResultCount 10 give 10 items and TotalCount 45.
        var totalCount = await AsyncExecuter.CountAsync(filteredQuery);
        filteredQuery = filteredQuery.ApplySorting(input.Sorting);
        filteredQuery = filteredQuery.ApplyPaging(input.SkipCount, input.MaxResultCount);
        var entities = await AsyncExecuter.ToListAsync(filteredQuery);
        var dto = new PagedResultDto<GlabUserDto>
        {
            Items = entities.Select(x => x.ToGlabUserDto()).ToList(),
            TotalCount = totalCount
        };
        return ResultDto.Ok(dto);
    }
    
    public async Task<ResultDto<PagedResultSelectDto<SelectTwoDto<Guid>>>> GetUserNamesForAutoCompleteAsync(string term)
    {
        var query = await GlabUserManager.GetQueryableAsync();
        // Both sides are trimmed and lower-cased, so the match ignores case and outer spaces: " Ad
        // " matches "admin".
        query = query.Where(x => x.UserName.Trim().ToLower().Contains(term.Trim().ToLower()));

        var results = query.Select(x => new SelectTwoDto<Guid>(x.Id)
        {
            Text = x.UserName
        }).ToList();
    
        
        // No paging is applied; TotalCount is simply the number of names returned.
        return ResultDto.Ok(new PagedResultSelectDto<SelectTwoDto<Guid>> { Results = results, TotalCount = results.Count });
    }



    public async Task<ResultDto<UpdateGlabUserDto>> GetUpdateGlabUserAsync(Guid id)
    {
        GlabUserEntity entity = (await GlabUserManager.GetAsync(id)).Value;
        
        // Maps the stored entity into the shape used to pre-fill an edit form.
        return ResultDto.Ok(entity.ToUpdateGlabUserDto());
    }

    public async Task<ResultDto<GlabUserDto>> ActivateUserAsync(Guid id)
    {
        GlabUserEntity entity =  (await GlabUserManager.GetAsync(id)).Value;
        IdentityUser user = await IdentityUserManager.GetByIdAsync(entity.UserId);
        // The identity flag changes first; if saving it fails, the method returns before the
        // entity is touched.
        user.SetIsActive(true);
        IdentityResult result = await IdentityUserManager.UpdateAsync(user);
        if (!result.Succeeded)
        {
            return ResultDto.Fail<GlabUserDto>("User Activation Status Update Failed:"+ result.ToString());
        }
        // No update call follows; the change lives in the tracked entity only.
        entity.Activate();
        // The external status call is keyed by the entity id, not by the identity UserId.
        var syncResult = await SyncToggleUserAsync(id, true);
        if (syncResult.IsFailed)
        {
            // A rejection by the external service asks for a rollback of both the identity flag
            // and the entity change.
            await UnitOfWorkManager.Current!.RollbackAsync();
            return ResultDto.Fail<GlabUserDto>("User Activation Status Update Failed:" + syncResult);
        }
        return ResultDto.Ok(entity.ToGlabUserDto());
    }

    public async Task<ResultDto<GlabUserDto>> DeactivateUserAsync(Guid id)
    {
        // Mirrors ActivateUserAsync with the flag set to false; the order of steps and the
        // rollback on external failure are the same.
        GlabUserEntity entity = (await GlabUserManager.GetAsync(id)).Value;
        IdentityUser user = await IdentityUserManager.GetByIdAsync(entity.UserId);
        user.SetIsActive(false);
        IdentityResult result = await IdentityUserManager.UpdateAsync(user);
        if (!result.Succeeded)
        {
            return ResultDto.Fail<GlabUserDto>("User Deactivation Status Update Failed:"+ result.ToString());
        }
        entity.Deactivate();
        var syncResult = await SyncToggleUserAsync(id, false);
        if (syncResult.IsFailed)
        {
            await UnitOfWorkManager.Current!.RollbackAsync();
            return ResultDto.Fail<GlabUserDto>("User Deactivation Status Update Failed:" + syncResult);
        }
        return ResultDto.Ok(entity.ToGlabUserDto());
    }
    
    
    /// <summary>
    /// isGlabUpdate marks an update arriving from GLAB: the stored middle name, last name, lockout
    /// flag, signature, attachments and employment fields are kept, and signature cleanup and
    /// additional-info handling are skipped.
    /// </summary>
    public async Task<ResultDto<GlabUserDto>> UpdateGlabUserAsync(Guid id, UpdateGlabUserDto input, bool isGlabUpdate = false)
    {
        var response = await GlabUserManager.GetAsync(id);
        GlabUserEntity entity = response.Value;
        
        // These checks throw UserFriendlyException before anything is written and are not caught
        // in this method; a user's own name and email pass.
        await CheckUserExistsAsync(entity.UserId);
        await CheckEmailIsUniqueAsync(input.Email, entity.UserId);
        await CheckUserNameIsUniqueAsync(input.UserName, entity.UserId);
        
        // The old image ids are captured before the update replaces them, since cleanup below
        // needs to compare old against new.
        var (oldUserPhoto, oldSignatureImage) = (entity.UserPhoto, entity.SignatureImage);
        
        Logger.LogDebug("Updating user information");
        var updatedUserResult = await UpdateIdentityUserAsync(input, entity, isGlabUpdate);
        
        if (updatedUserResult.IsFailed)
        {
            Logger.LogError("Failed to update user information: {Errors}", updatedUserResult.Errors);
            // Only the identity changes exist at this point; the rollback request discards them.
            await UnitOfWorkManager.Current!.RollbackAsync();
            return ResultDto.Fail<GlabUserDto>(updatedUserResult.Errors);
        }
        
        Logger.LogDebug("User information updated successfully for UserId: {UserId}", entity.UserId);
        
        // The entity is written second, so a failure here requests a rollback of the identity
        // change as well.
        var updatedEntity = await UpdateGlabUserInternalAsync(entity, input, isGlabUpdate);
        if (updatedEntity.IsFailed)
        {
            Logger.LogError("Failed to update Glab User: {Errors}", updatedEntity.Errors);
            await UnitOfWorkManager.Current!.RollbackAsync();
            return ResultDto.Fail<GlabUserDto>(updatedEntity.Errors);
        }
        Logger.LogDebug("GlabUser Entity with UserName: {username} Updated Successfully", input.UserName);

        // The full name joins three parts with single spaces, so a blank middle name leaves two
        // spaces: "Ann", "", "Lee" gives "Ann  Lee". IsActive goes out as 1 or 0.
        var dto = new ExternalUpdateUserDto
        {
            ExternalUserCode = updatedEntity.Value.Code,
            ExternalUserId = updatedEntity.Value.Id,
            Username = updatedEntity.Value.UserName,
            IsActive = Convert.ToByte(updatedEntity.Value.IsActive),
            Photo = updatedEntity.Value.UserPhoto?.ToString(),
            Phone = updatedEntity.Value.PhoneNumber,
            FullName = $"{updatedEntity.Value.GivenName} {updatedEntity.Value.MiddleName} {updatedEntity.Value.LastName}",
            Email = input.Email
        };

        var aclService = LazyServiceProvider.LazyGetRequiredService<IAntiCorruptionUserService>();
        // The external update comes after both local writes; its failure requests a rollback of
        // both.
        var aclResult = await aclService.UpdateUserAsync(dto);
        if (aclResult.IsFailed)
        {
            Logger.LogError("Failed to sync user with external service: {Errors}", aclResult.Errors);
            await UnitOfWorkManager.Current!.RollbackAsync();
            return ResultDto.Fail<GlabUserDto>(aclResult.Errors);
        }

        // The replaced images are deleted only once the update has gone through.
        Logger.LogDebug("Processing image updates");
        await DeleteOldImageAsync(oldUserPhoto, input.UserPhoto);
        // A GLAB update keeps the stored signature, so its image is not cleaned up in that case.
        if(!isGlabUpdate) await DeleteOldImageAsync(oldSignatureImage, input.SignatureImage);

        // The event is built from the updated entity, so listeners get the stored values,
        // including fields a GLAB update kept.
        await PublishGlabUserUpdatedEventAsync(updatedEntity.Value);

        if (!isGlabUpdate)
        {
            // A non-empty list is written to the entity and announced; a null or empty list
            // removes all of the user's additional info instead.
            if (input.AdditionalInfo != null &&input.AdditionalInfo.Any())
            {
                var additionalInfoArgs = new AddAdditionalInfoToGlabUserArgs
                {
                    GlabUserId = entity.Id,
                    AdditionalInfo = input.AdditionalInfo.ToAdditionalInfo()
                };
                var newEntity = await GlabUserManager.AddAdditionalInfoAsync(
                    entity,additionalInfoArgs);
                if (newEntity.IsFailed) return ResultDto.Fail<GlabUserDto>(newEntity.Errors);

                // "U" tags the entity type for listeners; an entity without a tenant is sent with
                // Guid.Empty as its tenant.
                await LocalEventBus.PublishAsync(new AdditionalInfoValueObjectUpdatedLocalEto
                {
                    TenantId = entity.TenantId ?? Guid.Empty,
                    EntityId = entity.Id,
                    EntityType = "U",
                    AdditionalInfo = input.AdditionalInfo.Select(x => (x.AdditionalInfoTypeId, x.AdditionalInfoValue)).ToList()
                });
                Logger.LogDebug("AdditionalInfoValueObjectUpdatedLocalEto Event Published");
            }
            else
            {
                await GlabUserManager.RemoveAdditionalInfoAsync(entity);
                //publish AdditionalInfoValueObjectDeletedLocalEto
                await LocalEventBus.PublishAsync(new AdditionalInfoValueObjectDeletedLocalEto
                {
                    TenantId = entity.TenantId ?? Guid.Empty,
                    EntityId = entity.Id
                });
                Logger.LogDebug("AdditionalInfoValueObjectDeletedLocalEto Event Published");
            }
        }
        
        // Built from entity, the instance loaded at the start and handed to the update calls
        // above.
        return ResultDto.Ok(entity.ToGlabUserDto());
    }

    public async Task<ResultDto> DeleteGlabUserAsync(Guid id)
    {
        GlabUserEntity entity = (await GlabUserManager.GetAsync(id)).Value;
        if (entity == null)
        {
            throw new BusinessException(Localizer["ErrorCode:Adminpanel:414", "GlabUser", id],
                "ErrorCode:Adminpanel:414");
        }

        // The entity is deleted first, then its additional info, then the identity user, and only
        // then are the events sent.
        await GlabUserManager.DeleteAsync(id);
        await GlabUserManager.RemoveAdditionalInfoAsync(entity);
        // The identity user goes through the identity application service rather than the user
        // manager used elsewhere in this class.
        await IdentityUserAppService.DeleteAsync(entity.UserId);
        await DistributedEventBus.PublishAsync(new SendDeleteGlabUser
        {
            Id = entity.Id,
            UserId = entity.UserId,
            CurrentUserId = CurrentUser.Id,
            CurrentUserName = CurrentUser.UserName,
            TenantId = CurrentTenant?.Id
        });
        Logger.LogDebug("SendDeleteGlabUser Event Published");
        // Lets local listeners drop the deleted user's additional-info values.
        await LocalEventBus.PublishAsync(new AdditionalInfoValueObjectDeletedLocalEto
        {
            TenantId = entity.TenantId ?? Guid.Empty,
            EntityId = entity.Id
        });
        Logger.LogDebug("AdditionalInfoValueObjectDeletedLocalEto Event Published");
        return new ResultDto();
    }
    
    public async Task<ResultDto<PagedResultDto<GlabUserBranchRolesDto>>> GetGlabUserBranchRoleDtoListAsync(Guid id)
    {
        GlabUserEntity entity = (await GlabUserManager.GetAsync(id)).Value;
        
        // The list comes from the entity's own branch-role collection with no paging; TotalCount
        // is its size.
        var result = new PagedResultDto<GlabUserBranchRolesDto>
        {
            Items = entity.UserBranchRoles.ToGlabUserBranchRolesListDto(),
            TotalCount = entity.UserBranchRoles.Count
        };
        return ResultDto.Ok(result);
    }
    
    public async Task<ResultDto<PagedResultDto<GlabUserBranchRolesDto>>> GetGlabUserBranchRoleDtoListByUserIdAsync(Guid id)
    {
        // Same as the method above, but keyed by the identity user id that the entity stores as
        // UserId.
        GlabUserEntity entity = (await GlabUserManager.GetGlabUserByUserIdAsync(id)).Value;
        
        if (entity == null)
        {
            throw new UserFriendlyException(Localizer["ErrorCode:Adminpanel:414", "GlabUserEntity", "UserId"]);
        }
        
        var result = new PagedResultDto<GlabUserBranchRolesDto>
        {
            Items = entity.UserBranchRoles.ToGlabUserBranchRolesListDto(),
            TotalCount = entity.UserBranchRoles.Count
        };
        return ResultDto.Ok(result);
    }

    
    public async Task<ResultDto<List<string>>> GetGlabUserDefaultBranchRolesByUserIdAsync(Guid userId)
    {
        // Get the default branch roles for the specified user
        GlabUserEntity entity = (await GlabUserManager.GetGlabUserByUserIdAsync(userId)).Value;
        
        if (entity == null)
        {
            throw new UserFriendlyException(Localizer["ErrorCode:Adminpanel:414", "GlabUserEntity", "UserId"]);
        }
        
        // Retrieve the default branch roles from the entity
        var defaultBranchRoles = entity.UserBranchRoles.Where(x => x.IsDefault).SelectMany(x => x.Roles)
            .ToList();
        return ResultDto.Ok(defaultBranchRoles);
    }
    
    public async Task<ResultDto<List<SelectTwoDto<Guid>>>> GetSelectTwoGlabUserListAsync()
    {
        var query = await GlabUserManager.GetQueryableAsync();
        // The display text joins given, middle and last names with spaces and is built in the
        // query.
        var glabUsers = query.Select(x => new SelectTwoDto<Guid>(x.Id)
        {
            Text = x.GivenName + " " + x.MiddleName + " " + x.LastName
        }).ToList();
        return ResultDto.Ok(glabUsers);
    }
    
    public async Task<ResultDto<List<SelectTwoDto<string>>>> GetGlabUserNameSelectListAsync()
    {
        var query = await GlabUserManager.GetQueryableAsync();
        query = query.OrderBy(x => x.UserName);
        // The user name serves as both value and text, and the list comes sorted by it.
        var glabUsers = query.Select(x => new SelectTwoDto<string>(x.UserName)
        {
            Text = x.UserName
        }).ToList();
        return ResultDto.Ok(glabUsers);
    }
    
    /// <summary>
    /// Rebuilds the entity's branch-role list from the branch authority service, taking branch
    /// names from a second lookup keyed by branch id.
    /// </summary>
    public async Task<ResultDto<GlabUserDto>> UpdateGlabUserAuthorityBranchRolesAsync(Guid userId)
    {
        // Fetch the GlabUser entity by userId
        var entityResult = await GlabUserManager.GetGlabUserByUserIdAsync(userId);
        
        if(entityResult.IsFailed) return ResultDto.Fail<GlabUserDto>(entityResult.Errors);
        // A successful lookup with no entity is turned into a localized not-found failure.
        if(entityResult.Value is null) return ResultDto.Fail<GlabUserDto>(Localizer["ErrorCode:Adminpanel:414", "GlabUser", $"UserId: {userId}"]);
        var userBranchAuthorities = await BranchAuthorityAppService.GetUserBranchAuthoritiesAsync(userId);
        var branches = await  AbpExtBranchAuthorityAppService.GetUserAuthorityBranchConfigurationsAsync(userId);
        // With no authority data the entity is returned unchanged as Ok.
        if (userBranchAuthorities == null) return ResultDto.Ok(entityResult.Value.ToGlabUserDto());
        var entity = entityResult.Value;
        // Each branch configuration becomes a value object holding the entity id, the identity
        // user id, the branch id, its name (empty when the name lookup lacks that id), its roles
        // and its default flag.
        var glabUserBranchAuthorityList = userBranchAuthorities.UserAuthorityBranchConfigurations.Select(
            b => GlabUserBranchAuthorityRoleValueObject.Create(entity.Id, userId,
                b.AuthorityBranchId, branches.GetValueOrDefault(b.AuthorityBranchId) ?? string.Empty, b.Roles,
                b.IsDefault)).ToList();

        // Update the entity's UserBranchRoles with the List<GlabUserBranchAuthorityRoleValueObject>
        entityResult.Value.AddUserBranchAuthorityRoleList(glabUserBranchAuthorityList);

        // Return the updated entity as a DTO
        return ResultDto.Ok(entityResult.Value.ToGlabUserDto());
    }

    
    public async Task<ResultDto<GlabUserDto>> ResetPasswordAsync(ResetPasswordDto input)
    {
        Logger.LogInformation($"Starting password reset process for  ID: {input.Id}");
        
        try
        {
            var userResult = await GlabUserManager.GetAsync(input.Id);
            
            if (userResult.IsFailed)
            {
                Logger.LogWarning($"User not found with ID: {input.Id}");
                return ResultDto.Fail<GlabUserDto>("User not found");
            }
            
            var user = userResult.Value;
            
            // Find the associated IdentityUser
            var identityUser = await IdentityUserManager.FindByIdAsync(user.UserId.ToString());
            if (identityUser == null)
            {
                Logger.LogError($"Identity user not found for UserId: {user.UserId}");
                return ResultDto.Fail<GlabUserDto>("Identity user not found");
            }
            
            // Remove existing password
            var removeResult = await IdentityUserManager.RemovePasswordAsync(identityUser);
            
            if (!removeResult.Succeeded)
            {
                Logger.LogError($"Failed to remove old password for user: {user.UserName}");
                var errors = string.Join(", ", removeResult.Errors.Select(e => e.Description));
                await UnitOfWorkManager.Current!.RollbackAsync();
                return ResultDto.Fail<GlabUserDto>($"Failed to remove old password: {errors}");
            }
            
            // Add new password
            var addResult = await IdentityUserManager.AddPasswordAsync(identityUser, input.NewPassword);
            
            if (!addResult.Succeeded)
            {
                Logger.LogError($"Failed to set new password for user: {user.UserName}");
                var errors = string.Join(", ", addResult.Errors.Select(e => e.Description));
                await UnitOfWorkManager.Current!.RollbackAsync();
                return ResultDto.Fail<GlabUserDto>($"Failed to set new password: {errors}");
            }
            
            // Update password in GlabUserEntity
            var resetResult = await GlabUserManager.ResetPasswordAsync(user, input.NewPassword);
            
            if (resetResult.IsFailed)
            {
                Logger.LogError($"Failed to update password in GlabUser for user: {user.UserName}");
                return ResultDto.Fail<GlabUserDto>("Failed to update password");
            }
            
            Logger.LogInformation($"Password changed successfully for user: {user.UserName}");
            
            return ResultDto.Ok(resetResult.Value.ToGlabUserDto());
        }
        catch (Exception ex)
        {
            // An exception is logged and returned as a message; this path makes no rollback
            // request.
            Logger.LogError(ex, $"Error changing password for  ID: {input.Id}");
            return ResultDto.Fail<GlabUserDto>($"An error occurred while resetting password: {ex.Message}");
        }
    }

    public async Task<ResultDto> UpdateUserBranchesInGlabAsync(UpdateGlabUserBranchesDto input)
    {
        var glabUser = await GlabUserManager.GetGlabUserByUserIdAsync(input.UserId);
        if (glabUser.IsFailed) return ResultDto.Fail<GlabUserDto>(glabUser.Errors);
        if (glabUser.Value is null) return ResultDto.Fail<GlabUserDto>(Localizer["ErrorCode:Adminpanel:414", "GlabUser", $"UserId: {input.UserId}"]);
         // The entity id is sent as ExternalUserId together with the branch ids exactly as
         // received.
         var dto = new UpdateBranchToGlabUser
        {
            ExternalUserId = glabUser.Value.Id,
            BranchIds = input.BranchIds
        };
        var aclService = LazyServiceProvider.LazyGetRequiredService<IAntiCorruptionUserService>();
        var result = await aclService.UpdateBranchToGlabUserAsync(dto);
        if (result.IsFailed) return ResultDto.Fail<GlabUserDto>(result.Errors);
        return Result.Ok().ToResultDto();
    }

    
     #region Private methods

     /// <summary>
     /// Deletes the old image if it has changed.
     /// </summary>
     /// <param name="currentImageId">Current image ID.</param>
     /// <param name="newImageId">New image ID.</param>
     private async Task DeleteOldImageAsync(Guid? currentImageId, Guid? newImageId)
     {
         // Deletes only when a stored image exists and differs from the new one: current A with
         // new B deletes A; current A with new null also deletes A; equal ids or no current image
         // delete nothing.
         if (currentImageId != null && currentImageId != Guid.Empty && currentImageId != newImageId)
         {
             await FilesAppService.DeleteAsync(currentImageId.Value);
         }
     }

     /// <summary>
     /// Validates and gets the glabUser role.
     /// </summary>
     /// <returns>Result of the role validation.</returns>
     private async Task<Result<IdentityRole>> ValidateAndGetGlabUserRoleAsync()
     {
         // Validation here consists only of finding or creating the role.
         return await GetOrCreateIdentityGlabUserRoleAsync();
     }

     /// <summary>
     /// Gets or creates the glabUser role.
     /// </summary>
     /// <returns>Result of the glabUser role.</returns>
     private async Task<Result<IdentityRole>> GetOrCreateIdentityGlabUserRoleAsync()
     {
         // The role is looked up by the fixed name "glabuser"; when it is absent, one is created
         // for the current tenant.
         IdentityRole? role = await IdentityRoleManager.FindByNameAsync("glabuser");

         if (role != null)
         {
             return Result.Ok(role);
         }

         var newRole = new IdentityRole(GuidGenerator.Create(), "glabuser", CurrentTenant?.Id);
         IdentityResult result = await IdentityRoleManager.CreateAsync(newRole);

         if (result.Succeeded)
         {
             return Result.Ok(newRole);
         }

         return Result.Fail("Failed to add role");
     }

     /// <summary>
     /// Updates the identity user information.
     /// </summary>
     /// <param name="input">Update input.</param>
     /// <param name="entity">GlabUser entity.</param>
     /// <param name="isGlabUpdate">A GLAB update carries no middle or last name: the staff record's stay.</param>
     /// <returns>Result of the update.</returns>
     private async Task<ResultDto<IdentityUser>> UpdateIdentityUserAsync(UpdateGlabUserDto input, GlabUserEntity entity, bool isGlabUpdate)
     {
         IdentityUser user = await IdentityUserManager.GetByIdAsync(entity.UserId);
         if (user == null)
         {
             return  ResultDto.Fail<IdentityUser>("Identity user not found");
         }

         await IdentityOptions.SetAsync();

         // A GLAB update keeps the stored middle name; the identity Name becomes given plus
         // middle: "Ann" and "Marie" give "Ann Marie", a blank middle name gives "Ann".
         var middleName = isGlabUpdate ? entity.MiddleName : input.MiddleName;
         user.Name = !string.IsNullOrWhiteSpace(middleName) ? input.GivenName + " " + middleName : input.GivenName;
         user.Surname = isGlabUpdate ? entity.LastName : input.LastName;
         user.SetIsActive(input.IsActive);

         // The user name changes only if the new one is non-blank and differs case-sensitively, so
         // a change of case alone is applied too.
         if (!string.IsNullOrWhiteSpace(input.UserName) && !string.Equals(entity.UserName, input.UserName, StringComparison.Ordinal))
         {
             IdentityResult changeUserNameResult = await IdentityUserManager.SetUserNameAsync(user, input.UserName);
             if (!changeUserNameResult.Succeeded) return  ResultDto.Fail<IdentityUser>(changeUserNameResult.Errors.Select(x => x.Description).JoinAsString(","));
         }

         // A blank phone number keeps the stored one; a new number is set as already confirmed.
         if(!string.IsNullOrWhiteSpace(input.PhoneNumber))
         {
             user.SetPhoneNumber(input.PhoneNumber, true);
         }
         if (!string.IsNullOrWhiteSpace(input.Email) && !string.Equals(entity.Email, input.Email, StringComparison.OrdinalIgnoreCase))
         {
             IdentityResult changeEmailResult = await IdentityUserManager.SetEmailAsync(user, input.Email);
             if (!changeEmailResult.Succeeded) return  ResultDto.Fail<IdentityUser>(changeEmailResult.Errors.Select(x => x.Description).JoinAsString(","));
         }

         // All edits made above to the tracked user are saved in this single call; the name and
         // email setters have already run their own checks.
         IdentityResult userResult = await IdentityUserManager.UpdateAsync(user);
         if (!userResult.Succeeded)
         {
             return ResultDto.Fail<IdentityUser>("Failed to update identity user");
         }

         return ResultDto.Ok(user);
     }

     /// <summary>
     /// Checks if the provided GlabUserName is unique.
     /// </summary>
     /// <param name="userName">GlabUserName to check.</param>
     /// <param name="currentUserId">Current glabUser ID.</param>
     /// <exception cref="UserFriendlyException">Thrown if GlabUserName is not unique.</exception>
     private async Task CheckUserNameIsUniqueAsync(string? userName, Guid currentUserId)
     {
         // Throws only when another user holds the name; the user's own record with that name
         // passes.
         UserData? user = await GardenorIdentityUserLookupAppService.FindByUserNameAsync(userName);
         if (user is not null && user.Id != currentUserId)
         {
             throw new UserFriendlyException(Localizer["ErrorCode:Adminpanel:410", "User", $"Username: {userName}"],
                 "ErrorCode:Adminpanel:410");
         }
     }

     /// <summary>
     /// Checks if the user exists.
     /// </summary>
     /// <param name="userId">User ID.</param>
     /// <exception cref="UserFriendlyException">Thrown if the user does not exist.</exception>
     private async Task CheckUserExistsAsync(Guid userId)
     {
         // Confirms the linked identity user still exists before any uniqueness check is made
         // against it.
         UserData? user = await GardenorIdentityUserLookupAppService.FindByIdAsync(userId);
         if (user is null)
         {
             throw new UserFriendlyException(Localizer["ErrorCode:Adminpanel:414", "User", $"Id: {userId}"],
                 "ErrorCode:Adminpanel:414");
         }
     }

     /// <summary>
     /// Checks if the provided email address is unique.
     /// </summary>
     /// <param name="email">Email address to check.</param>
     /// <param name="currentUserId">Current glabUser ID.</param>
     /// <exception cref="UserFriendlyException">Thrown if Email is not unique.</exception>
     private async Task CheckEmailIsUniqueAsync(string email, Guid currentUserId)
     {
         // Throws only when another user holds the email; the user's own record passes.
         UserData? emailUser = await GardenorIdentityUserLookupAppService.FindByEmailAsync(email);
         if (emailUser is not null && emailUser.Id != currentUserId)
         {
             throw new UserFriendlyException(Localizer["ErrorCode:Adminpanel:410", "User", $"Email: {email}"],
                 "ErrorCode:Adminpanel:410");
         }
     }
    
    /// <summary>
    /// Updates the glabUser domain entity with the provided input data.
    /// </summary>
    private async Task<Result<GlabUserEntity>> UpdateGlabUserInternalAsync(GlabUserEntity entity, UpdateGlabUserDto input, bool isGlabUpdate)
    {
        // Code, user name, email, active flag, given name, phone and photo always come from input;
        // the remaining fields keep their stored values when the update comes from GLAB.
        var updateGlabUserArgs = new UpdateGlabUserArgs
        {
            Code = input.Code,
            UserName = input.UserName,
            Email = input.Email,
            IsActive = input.IsActive,
            GivenName = input.GivenName,
            PhoneNumber = input.PhoneNumber,
            UserPhoto = input.UserPhoto,
            LockoutEnabled = isGlabUpdate ? entity.LockoutEnabled : input.LockoutEnabled,
            SignatureImage = isGlabUpdate ? entity.SignatureImage : input.SignatureImage,
            MiddleName = isGlabUpdate ? entity.MiddleName : input.MiddleName,
            LastName = isGlabUpdate ? entity.LastName : input.LastName,
            Attachments = isGlabUpdate ? entity.Attachments : input.Attachments,
            EmploymentDate = isGlabUpdate ? entity.EmploymentDate : input.EmploymentDate,
            EmployeeID = isGlabUpdate ? entity.EmployeeID : input.EmployeeID,
            IdentityNumber = isGlabUpdate ? entity.IdentityNumber : input.IdentityNumber
        };

        // The flag is passed on so the manager can apply its own GLAB-specific handling.
        return await GlabUserManager.UpdateAsync(entity,updateGlabUserArgs, isGlabUpdate);
    }

     /// <summary>
     /// Publishes the event for glabUser update.
     /// </summary>
     private async Task PublishGlabUserUpdatedEventAsync(GlabUserEntity entity)
     {
         // Tenant and acting user come from the current context; everything else comes from the
         // entity after the update.
         var eventData = new SendUpdateGlabUser
         {
             Id = entity.Id,
             UserId = entity.UserId,
             Attachments = entity.Attachments,
             Email = entity.Email,
             Password = entity.Password,
             PhoneNumber = entity.PhoneNumber,
             UserPhoto = entity.UserPhoto,
             SignatureImage = entity.SignatureImage,
             GivenName = entity.GivenName,
             MiddleName = entity.MiddleName,
             UserName = entity.UserName,
             LastName = entity.LastName,
             IsActive = entity.IsActive,
             EmployeeID = entity.EmployeeID,
             EmploymentDate = entity.EmploymentDate,
             LockoutEnabled = entity.LockoutEnabled,
             IdentityNumber = entity.IdentityNumber,
             TenantId = CurrentTenant.Id,
             CurrentUserId = CurrentUser.Id,
             CurrentUserName = CurrentUser.UserName
         };
         await DistributedEventBus.PublishAsync(eventData);
         Logger.LogDebug("SendUpdateGlabUser Event Published");
     }
     
     /// <summary>
    /// Handles the duplicated generated code scenario.
    /// </summary>
    private async Task<(GlabUserEntity entity, string email)> HandleDuplicatedGeneratedCodeAsync(GlabUserEntity entity, CreateGlabUserDto input, string email)
    {
        // if code provided → give user prefix + code.
        if (!string.IsNullOrWhiteSpace(input.Code))
        {
            var codePrefixed = "U" + input.Code;
            entity = (await GlabUserManager.UpdateCodeAsync(entity, codePrefixed)).Value;
            if (email.Contains("@local.local")) email = codePrefixed + "@local.local";
            return (entity, email);
        }
        
        // otherwise prefix the generated code and make it unique.
        if (!string.IsNullOrWhiteSpace(entity.Code))
        {
            // The generated code is prefixed and then checked against existing user names and
            // other entities' codes.
            var codePrefixed = "U" + entity.Code;
            var userWithCodeUserName = await GardenorIdentityUserLookupAppService.FindByUserNameAsync(codePrefixed);
            var codeIsNotUnique = await GlabUserManager.CheckIfCodeIsNotUnique(entity.Id, codePrefixed);
            if (codeIsNotUnique || userWithCodeUserName is not null)
            {
                Random random = new ();
                // On a clash a random suffix from 99 to 998 is added, e.g. "U57" becomes
                // "U57_412"; a blank input email then becomes a placeholder built from that
                // suffixed code.
                var code = $"{codePrefixed}_{random.Next(99,999)}";
                email = string.IsNullOrWhiteSpace(input.Email) ? code + "@local.local" : input.Email;
                entity = (await GlabUserManager.UpdateCodeAsync(entity, code)).Value;
            }
            else
            {
                // With no clash the prefixed code is stored and the email is returned as it came
                // in.
                entity = (await GlabUserManager.UpdateCodeAsync(entity, codePrefixed)).Value;
            }
        }

        // When neither an input code nor a generated code exists, the entity and email come back
        // unchanged.
        return (entity, email);
    }

    /// <summary>
    /// Creates the identity user internally.
    /// </summary>
    private async Task<Result<IdentityUser>> CreateIdentityUserInternalAsync(string userName, string email, CreateGlabUserDto input, IdentityRole role, bool isMigrator)
    {
        await IdentityOptions.SetAsync();
        
        // Created for the current tenant with given and last name only; the middle name is not
        // part of the identity user here.
        var user = new IdentityUser(GuidGenerator.Create(), userName, email, CurrentTenant?.Id)
        {
            Name = input.GivenName,
            Surname = input.LastName
        };

        // A phone number is set only when given, and is marked as already confirmed.
        if (!string.IsNullOrWhiteSpace(input.PhoneNumber)) user.SetPhoneNumber(input.PhoneNumber, true);
        user.SetIsActive(input.IsActive);
        
        IdentityResult createResult;
        
        // For migrator with hashed password, use direct password manager approach
        if (isMigrator && !string.IsNullOrEmpty(input.Password) && input.Password.Contains(":"))
        {
            // Create user without password first
            createResult = await IdentityUserManager.CreateAsync(user);
            if (createResult.Succeeded)
            {
                // Now set the hashed password directly
                var passwordStore = _userStore;
                if (passwordStore != null)
                {
                    // The hash is written exactly as received and then saved with the update call
                    // below.
                    await passwordStore.SetPasswordHashAsync(user, input.Password, System.Threading.CancellationToken.None);
                    await IdentityUserManager.UpdateAsync(user);
                }
                else
                {
                    return Result.Fail<IdentityUser>("Password store not available");
                }
            }
        }
        else
        {
            // Regular user creation with plain password
            createResult = await IdentityUserManager.CreateAsync(user, input.Password);
        }
        
        if (!createResult.Succeeded) return Result.Fail<IdentityUser>("Failed to create identity user");

        // The role is added only after creation succeeded, so a user is never created with a role
        // but without an account.
        IdentityResult roleResult = await IdentityUserManager.AddToRoleAsync(user, role.Name);
        if (!roleResult.Succeeded) return Result.Fail<IdentityUser>("Failed to assign role");

        return Result.Ok(user);
    }

    /// <summary>
    /// Creates the user mapping for a migrated user using the ACL service.
    /// </summary>
    private async Task<ResultDto<bool>> SyncMigratorAsync(GlabUserEntity createdEntity, CreateGlabUserDto input)
    {
        // LisUserId is parsed from input.Code, so a blank, non-numeric or too large code throws,
        // which CreateGlabUserAsync catches and turns into a rollback request.
        var dto = new ExternalCreateUserMappingDto
        {
            ExternalUserCode = createdEntity.Code,
            ExternalUserId = createdEntity.Id,
            LisUserId = int.Parse(input.Code)
        };
        var service = LazyServiceProvider.LazyGetRequiredService<IUserMappingAppService>();
        var result = await service.CreateUserMappingAsync(dto);
        return  result.IsSuccess ? ResultDto.Ok(result.Value) : ResultDto.Fail<bool>(result.Errors);
    }
    
    /// <summary>
    /// Syncs the external user using the ACL service.
    /// </summary>
    private async Task<ResultDto<bool>> SyncExternalUserAsync(GlabUserEntity createdEntity, CreateGlabUserDto input, string email)
    {
        // The entity id becomes ExternalUserId; the full name joins three parts with single
        // spaces, as in the update path.
        var dto = new ExternalCreateUserDto
        {
            ExternalUserCode = createdEntity.Code,
            ExternalUserId = createdEntity.Id,
            Username = createdEntity.UserName,
            IsActive = Convert.ToByte(createdEntity.IsActive),
            Photo = createdEntity.UserPhoto?.ToString(),
            Phone = createdEntity.PhoneNumber,
            FullName = $"{createdEntity.GivenName} {createdEntity.MiddleName} {createdEntity.LastName}",
            Password = input.Password,
            Email = email
        };
        var service = LazyServiceProvider.LazyGetRequiredService<IAntiCorruptionUserService>();
        var result = await service.CreateUserAsync(dto);
        // Success is reduced to true, and a failure keeps the service's errors.
        return  result.IsSuccess ? ResultDto.Ok(true) : ResultDto.Fail<bool>(result.Errors);
    }
    
    /// <summary>
    /// Syncs a single user to GLAB using SyncExternalUserAsync.
    /// </summary>
    private async Task<bool> SyncUserSafelyAsync(GlabUserEntity user, CancellationToken cancellationToken)
    {
        try
        {
            // Rebuilds a create DTO from the stored entity, so the entity's stored password and
            // email are what the external service receives.
            var syncResult = await SyncExternalUserAsync(user, new CreateGlabUserDto
            {
                UserName = user.UserName,
                Email = user.Email,
                GivenName = user.GivenName,
                MiddleName = user.MiddleName,
                LastName = user.LastName,
                PhoneNumber = user.PhoneNumber,
                IsActive = user.IsActive,
                LockoutEnabled = user.LockoutEnabled,
                SignatureImage = user.SignatureImage,
                UserPhoto = user.UserPhoto,
                EmployeeID = user.EmployeeID,
                EmploymentDate = user.EmploymentDate,
                IdentityNumber = user.IdentityNumber,
                Code = user.Code,
                Password = user.Password
            },user.Email);

            if (syncResult.IsFailed)
            {
                // Only the first error message is logged; the caller only counts the outcome.
                Logger.LogError("Failed to sync user {UserId} (Code: {Code}): {Error}",
                    user.Id, user.Code, syncResult.Errors.FirstOrDefault()?.Message);
                return false;
            }

            Logger.LogDebug("Successfully synced user {UserId} (Code: {Code})", user.Id, user.Code);
            return true;
        }
        catch (Exception ex)
        {
            // Exceptions are caught so one user cannot stop the parallel loop; they are logged and
            // counted as failed.
            Logger.LogError(ex, "Exception syncing user {UserId} (Code: {Code})", user.Id, user.Code);
            return false;
        }
    }

    /// <summary>
    /// Syncs the external user's state using the ACL service.
    /// </summary>
    private async Task<ResultDto<bool>> SyncToggleUserAsync(Guid id,bool status)
    {
        var aclService = LazyServiceProvider.LazyGetRequiredService<IAntiCorruptionUserService>();
        // The id passed in is the entity id, the same value sent as ExternalUserId when the user
        // was created.
        var result = await aclService.UpdateStatusAsync(id, status);
        if (result.IsFailed) return ResultDto.Fail<bool>(result.Errors);
        return ResultDto.Ok(true);
    }

     #endregion

}
