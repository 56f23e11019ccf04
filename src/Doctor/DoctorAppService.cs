/*
 * Manages doctor records as an application service. It covers listing, lookup, export, activation
 * and deletion, plus creation and update that keep each doctor's identity login, additional info,
 * GLAB users, specialties and external doctor record in step. Creation begins its own
 * transactional unit of work and runs in a fixed order: ensure the "doctor" role, find a reusable
 * identity user, insert and flush the doctor, settle its code and create or link a login, attach
 * child data, then either write an id mapping (migrator runs) or sync to the external service,
 * committing only at the end. Updates change the identity user first, then the doctor and its
 * child data, then sync outward, rolling back the ambient unit of work on failure. Helper results
 * travel as FluentResults values and leave the service as ResultDto.
 */
#pragma warning disable CA1822 // Mark members as static

using gardenor.lims.adminpanel.AdditionalInfo;
using gardenor.lims.adminpanel.Args.Doctor;
using gardenor.lims.adminpanel.CustomIdentityManagement;
using gardenor.lims.adminpanel.LocalEventArgs.AdditionalInfo;
using gardenor.lims.adminpanel.Localization;
using gardenor.lims.adminpanel.PagedResultToSelectTwo;
using GARDENOR.LIS.AntiCorruption.DTOs.AclDoctor;
using GARDENOR.LIS.AntiCorruption.DTOs.DoctorMapping;
using GARDENOR.LIS.AntiCorruption.Services;
using gardenor.lims.filemanagement.Files;
using Microsoft.Extensions.Localization;
using Microsoft.Extensions.Options;



namespace gardenor.lims.adminpanel.Doctor;

/// <summary>
/// Public methods return ResultDto wrappers made with ToResultDto. CreateDoctorAsync and
/// UpdateDoctorAsync catch exceptions and return their messages as failed results, while
/// DeleteDoctorAsync and the uniqueness checks throw.
/// </summary>
public class DoctorAppService : ApplicationService, IDoctorAppService
{
    /// <summary>
    /// Username and email lookups for the uniqueness and reuse checks go through this service, and
    /// the Id, UserName and Email of what it returns are copied onto the doctor.
    /// </summary>
    private IGardenorIdentityUserLookupAppService GardenorIdentityUserLookupAppService;
    private IIdentityUserLookupAppService IdentityUserLookupAppService;
    private readonly IDistributedEventBus DistributedEventBus;

    /// <summary>
    /// Publishes the additional-info added, updated and deleted events once a doctor's additional
    /// info has changed.
    /// </summary>
    private readonly ILocalEventBus LocalEventBus;
    /// <summary>
    /// Builds the localized error messages, each from an error key plus an entity name and an
    /// identifying detail. Here 410 is used when a username, email or user link is already taken,
    /// and 414 when a doctor is not found.
    /// </summary>
    private IStringLocalizer<adminpanelResource> Localizer;

    /// <summary>
    /// Used only by DeleteOldImageAsync to remove a replaced photo or signature file by its id.
    /// </summary>
    private readonly IFilesAppService FilesAppService;
    private readonly IDoctorManager DoctorManager;
    private readonly IIdentityUserAppService IdentityUserAppService;
    private readonly IIdentityRoleAppService IdentityRoleAppService;
    /// <summary>
    /// Creates identity users and changes their roles, passwords, usernames, emails and active
    /// flag.
    /// </summary>
    private readonly IdentityUserManager IdentityUserManager;
    /// <summary>
    /// SetAsync is called on these options before UpdateIdentityUserAsync modifies a user.
    /// </summary>
    protected IOptions<IdentityOptions> IdentityOptions { get; }

    /// <summary>
    /// All constructor dependencies are stored as given. IdentityRoleManager,
    /// IAntiCorruptionDoctorService and IDoctorMappingService are instead resolved lazily in the
    /// methods that need them.
    /// </summary>
    public DoctorAppService(
        IDoctorManager doctorManager,
        IDistributedEventBus distributedEventBus,
        IFilesAppService filesAppService,
        IIdentityUserLookupAppService identityUserLookupAppService,
        IStringLocalizer<adminpanelResource> localizer,
        IGardenorIdentityUserLookupAppService gardenorIdentityUserLookupAppService,
        IIdentityUserAppService identityUserAppService,
        IIdentityRoleAppService identityRoleAppService,
        IdentityUserManager identityUserManager,
        ILocalEventBus localEventBus,
        IOptions<IdentityOptions> identityOptions
        )
    {
        Localizer = localizer;
        DoctorManager = doctorManager;
        FilesAppService = filesAppService;
        DistributedEventBus = distributedEventBus;
        IdentityUserLookupAppService = identityUserLookupAppService;
        GardenorIdentityUserLookupAppService = gardenorIdentityUserLookupAppService;
        IdentityUserAppService = identityUserAppService;
        IdentityRoleAppService = identityRoleAppService;
        IdentityUserManager = identityUserManager;
        LocalEventBus = localEventBus;
        IdentityOptions = identityOptions;
    }

    /// <summary>
    /// Reads .Value of the manager's result, and FluentResults throws when a failed result's Value
    /// is read, so a failed lookup surfaces as an exception rather than a failed ResultDto.
    /// </summary>
    public async Task<ResultDto<DoctorDto>> GetAsync(Guid id)
    {
        var entity = (await DoctorManager.GetAsync(id)).Value;
        return Result.Ok(DoctorMapper.ToDoctorDto(entity)).ToResultDto();
    }

    /// <summary>
    /// Each step's failure returns before CompleteAsync, so the unit of work begun below is
    /// disposed without being committed. Only a full run of role, user check, doctor insert, login,
    /// child data and mapping or sync reaches the commit.
    /// </summary>
    public async Task<ResultDto<DoctorDto>> CreateDoctorAsync(CreateDoctorDto input, bool isMigrator = false)
    {
        Logger.LogInformation("Starting Doctor creation process");
  
        try
        {
            // If the caller is the migrator (or it's explicitly requested), return the existing
            // Doctor if one matches the code and just ensure the DoctorMapping record exists.
            // This avoids failing the entire batch when rows already exist in LIS v2 Staging.
            if (isMigrator)
            {
                // The code is tried as given and then with "RD" in front. A blank code gives null,
                // which falls through to a normal create.
                var existingDoctor = await GetExistingDoctorByCodeAsync(input.Code);
                if (existingDoctor is not null)
                {
                    Logger.LogInformation(
                        "Doctor with code {Code} already exists (Id: {Id}) - skipping create, ensuring DoctorMapping record only",
                        input.Code,
                        existingDoctor.Id);

                    // A separate transactional unit of work, so the mapping insert commits or
                    // rolls back on its own. Nothing else is written for an already existing
                    // doctor.
                    using (var mappingUow = UnitOfWorkManager.Begin(requiresNew: true, isTransactional: true))
                    {
                        var mappingResult = await CreateDoctorMappingRecordAsync(existingDoctor);
                        if (mappingResult.IsFailed)
                        {
                            await mappingUow.RollbackAsync();
                            return Result.Fail<DoctorDto>(mappingResult.Errors).ToResultDto();
                        }
                        await mappingUow.CompleteAsync();
                    }

                    // The existing doctor is returned as stored. Every input field other than Code
                    // is ignored on this path.
                    return Result.Ok(DoctorMapper.ToDoctorDto(existingDoctor)).ToResultDto();
                }
            }

            // requiresNew gives the create its own transaction, apart from any ambient one.
            // UnitOfWorkManager.Current refers to it until it is disposed.
            using var uow = UnitOfWorkManager.Begin(requiresNew: true, isTransactional: true);
            // Validate and get role
            Logger.LogDebug("Validating and getting role");
            // Looks up the role named "doctor" and creates it for the current tenant when absent.
            var roleResult = await CreateOrGetDoctorRoleAsync();
            if (roleResult.IsFailed)
            {
                Logger.LogInformation("Role validation failed");
                return Result.Fail<DoctorDto>("Failed to add doctor role").ToResultDto();
            }

            // Check for existing user
            Logger.LogDebug("Validating and getting user");
            // Yields the identity user to reuse, or null when a new one must be made or an
            // explicit UserId will be linked later. It fails when the username, email or UserId is
            // already taken.
            var userValidationResult = await ValidateAndGetUserAsync(input);
            if (userValidationResult.IsFailed)
            {
                Logger.LogInformation("User validation failed");
                return Result.Fail<DoctorDto>(userValidationResult.Errors).ToResultDto();
            }

            // Create and save doctor entity
            Logger.LogDebug("Creating and saving doctor");
            // The doctor is inserted and flushed before any identity user exists, so its Id and
            // Code are available to the login steps that follow.
            var doctorResult = await CreateAndSaveDoctorAsync(input, userValidationResult.Value);
            if (doctorResult.IsFailed)
            {
                Logger.LogInformation("Doctor creation failed");
                return Result.Fail<DoctorDto>(doctorResult.Errors).ToResultDto();
            }

            // Handle user creation/association
            Logger.LogDebug("Handling user creation");
            // Creates and links an identity user only when no reusable one was found. The returned
            // user itself is not used further here.
            var userResult = await HandleUserCreationAsync(doctorResult.Value, input, roleResult.Value, userValidationResult.Value);
            if (userResult.IsFailed)
            {
                Logger.LogInformation("User creation failed");
                return Result.Fail<DoctorDto>("Failed to add user").ToResultDto();
            }

            var entity = doctorResult.Value;
            
            // Handle additional info
            if (input.AdditionalInfo is not null && input.AdditionalInfo.Count > 0)
            {
                // The input entries are mapped to value objects for DoctorManager, while the event
                // below carries the raw (type id, value) pairs.
                var additionalInfoArgs = new AddAdditionalInfoToDoctorArgs()
                {
                    DoctorId = entity.Id,
                    AdditionalInfo = AdditionalInfoMapper.ToAdditionalInfo(input.AdditionalInfo)
                };
                var newEntity = await DoctorManager.AddAdditionalInfoAsync(entity, additionalInfoArgs);
                // This failure returns before CompleteAsync, so the doctor and login written so
                // far are not committed.
                if (newEntity.IsFailed) return Result.Fail<DoctorDto>(newEntity.Errors).ToResultDto();

                await LocalEventBus.PublishAsync(new AdditionalInfoValueObjectAddedLocalEto
                {
                    TenantId = entity.TenantId ?? Guid.Empty,
                    EntityId = entity.Id,
                    EntityType = "D",
                    AdditionalInfo = input.AdditionalInfo.Select(x => (x.AdditionalInfoTypeId , x.AdditionalInfoValue)).ToList()
                });

                Logger.LogDebug("AdditionalInfoValueObjectAddedLocalEto Event Published");

            }

            // Glab Users
            if (input.GlabUsers is not null && input.GlabUsers.Count > 0)
            {
                // Each entry becomes a value object keyed by the new doctor's Id. The entity is
                // changed in memory and the change is saved when the unit of work completes.
                var glabUsers = input.GlabUsers.Select(x => DoctorGlabUserValueObject.Create(entity.Id, x.GlabUserId, x.GlabUserName));
                entity.AddDoctorGlabUsersList(glabUsers.ToList());
            }

            // Speciality
            if (input.Specialties is not null && input.Specialties.Count > 0)
            {
                var specialties = input.Specialties.Select(x => DoctorSpecialtyValueObject.Create(entity.Id, x.SpecialtyId, x.Specialty));
                // Specialties follow the same pattern as the GLAB users: built per entry with the
                // new doctor's Id and handed to the entity as a list.
                entity.AddDoctorSpecialtiesList(specialties.ToList());
            }

            // Migrator runs only record the id mapping. All other creates push the doctor to the
            // external service through SyncDoctorToGlabAsync.
            if (isMigrator)
            {
                Logger.LogInformation("IsMigrator flag is true - skipping GLAB Doctor creation, only creating DoctorMapping");

                var doctorMappingResult = await CreateDoctorMappingRecordAsync(doctorResult.Value);
                if (doctorMappingResult.IsFailed)
                {
                    Logger.LogError("Error syncing doctor create to Glab");

                    // UnitOfWorkManager.Current is the unit of work begun above, so this discards
                    // the doctor, login and child data together.
                    await UnitOfWorkManager.Current.RollbackAsync();
                    return Result.Fail<DoctorDto>(doctorMappingResult.Errors).ToResultDto();
                }
            }
            else
            {
                var syncResult = await SyncDoctorToGlabAsync(entity, input);
                if (syncResult.IsFailed)
                {
                    Logger.LogError("Error syncing doctor create to Glab");

                    await UnitOfWorkManager.Current.RollbackAsync();
                    return Result.Fail<DoctorDto>(syncResult.Errors).ToResultDto();
                }
            }       
                    
            // Explicitly commit the transaction
            await uow.CompleteAsync();
            
            return Result.Ok(DoctorMapper.ToDoctorDto(entity)).ToResultDto();
        }
        catch (Exception ex)
        {
            // Any exception reaching here comes back as a failed result carrying only its message,
            // without the stack trace or error code.
            return Result.Fail<DoctorDto>(ex.Message).ToResultDto();
        }
   }

    /// <summary>
    /// Case-insensitive substring match on the trimmed name. For example, the term " ann " matches
    /// "Joanna". Every match is returned with no paging, and TotalCount is simply the list size.
    /// </summary>
    public async Task<ResultDto<PagedResultSelectDto<SelectTwoDto<Guid>>>> GetDoctorNamesForAutoCompleteAsync(string term)
    {
        
        var query = (await DoctorManager.GetQueryableAsync()).Where(x => (x.Name.Trim()).ToLower().Contains(term.Trim().ToLower()));

        var listResultDto = query.Select(
            x => new SelectTwoDto<Guid>(x.Id) { Text = x.Name != null ? x.Name + " " + x.SurName :  x.UserName});

        var resultList = listResultDto.ToList();

        PagedResultSelectDto<SelectTwoDto<Guid>> result = new () {
            Results = resultList ,
            TotalCount = resultList.Count,
        };

        return Result.Ok(result).ToResultDto();

    }

    /// <summary>
    /// Same as the name search, but it matches on the trimmed, lower-cased UserName. The display
    /// text is built the same way.
    /// </summary>
    public async Task<ResultDto<PagedResultSelectDto<SelectTwoDto<Guid>>>> GetDoctorUserNamesForAutoCompleteAsync(string term)
    {

        var query = (await DoctorManager.GetQueryableAsync()).Where(x => (x.UserName.Trim()).ToLower().Contains(term.Trim().ToLower()));

        var listResultDto = query.Select(
            x => new SelectTwoDto<Guid>(x.Id) { Text = x.Name != null ? x.Name + " " + x.SurName : x.UserName });

        var resultList = listResultDto.ToList();

        PagedResultSelectDto<SelectTwoDto<Guid>> result = new()
        {
            Results = resultList,
            TotalCount = resultList.Count,
        };

        return Result.Ok(result).ToResultDto();

    }

    /// <summary>
    /// Returns every doctor, with no filter or paging, for select lists.
    /// </summary>
    public async Task<ResultDto<PagedResultSelectDto<SelectTwoDto<Guid>>>> GetDoctorsSelectTwoListAsync()
    {
        var query = await DoctorManager.GetQueryableAsync();

        var listResultDto = query.Select(
            x => new SelectTwoDto<Guid>(x.Id)
            {
                Text = x.Name != null ? x.Name + " " + x.SurName : x.UserName
            });

        var resultList = listResultDto.ToList();

        PagedResultSelectDto<SelectTwoDto<Guid>> result = new()
        {
            Results = resultList,
            TotalCount = resultList.Count,
        };

        return Result.Ok(result).ToResultDto();
     }

    /// <summary>
    /// The filtered query is counted before sorting and paging, so TotalCount is the full match
    /// count while Items holds one page. For example, 45 matches with SkipCount 40 and
    /// MaxResultCount 10 give 5 items and TotalCount 45.
    /// </summary>
    public async Task<ResultDto<PagedResultDto<DoctorDto>>> GetListAsync(DoctorGetListDto input)
    {
        var filteredQuery = (await DoctorManager.CreateFilteredQuery(DoctorMapper.ToDoctorCreateFilteredQueryArgs(input))).Value;

        var totalCount = await AsyncExecuter.CountAsync(filteredQuery);

        filteredQuery = filteredQuery.ApplySorting(input.Sorting);
        filteredQuery = filteredQuery.ApplyPaging(input.SkipCount, input.MaxResultCount);
        var entities = await AsyncExecuter.ToListAsync(filteredQuery);

        var listResultDto = new PagedResultDto<DoctorDto>
        {
            Items = entities.Select(x => DoctorMapper.ToDoctorDto(x)).ToList(),
            TotalCount = totalCount
        };

        return Result.Ok(listResultDto).ToResultDto();
    }


    /// <summary>
    /// The code is tried as given, then with "RD" in front. For example, "31" is looked up as "31"
    /// and then as "RD31", and only the second lookup's failure is reported.
    /// </summary>
    public async Task<ResultDto<DoctorDto>> GetDoctorByGlabCodeAsync(string code)
    {
        var doctor = await DoctorManager.GetDoctorByCodeAsync(code);

        if (doctor.IsSuccess && doctor.ValueOrDefault is not null)
            return Result.Ok(DoctorMapper.ToDoctorDto(doctor.Value)).ToResultDto();

        doctor = await DoctorManager.GetDoctorByCodeAsync("RD" + code);

        return doctor.IsFailed ?
            Result.Fail<DoctorDto>(doctor.Errors).ToResultDto() :
            Result.Ok(DoctorMapper.ToDoctorDto(doctor.Value)).ToResultDto();

    }

    /// <summary>
    /// Queries the doctors directly by UserId, so a missing doctor yields a localized 414 failure
    /// naming that UserId.
    /// </summary>
    public async Task<ResultDto<DoctorDto>> GetByUserIdAsync(Guid id)
    {
        Logger.LogDebug($"Attempting to retrieve doctor with UserId: {id}");

        var entity = await (await DoctorManager.GetQueryableAsync())
            .FirstOrDefaultAsync(x => x.UserId == id);

        if (entity is null)
        {
            Logger.LogInformation($"Doctor not found for UserId: {id}");
            return Result.Fail<DoctorDto>(Localizer["ErrorCode:Adminpanel:414", "Doctor", "UserId:" + id.ToString()]).ToResultDto();
        }

        Logger.LogDebug($"Successfully retrieved doctor for UserId: {id}");
        return Result.Ok(DoctorMapper.ToDoctorDto(entity)).ToResultDto();
    }

    /// <summary>
    /// Same lookup as GetAsync, mapped to the update form's shape instead.
    /// </summary>
    public async Task<ResultDto<UpdateDoctorDto>> GetUpdateDoctorAsync(Guid id)
    {
        var entity = (await DoctorManager.GetAsync(id)).Value;
        return Result.Ok(DoctorMapper.ToUpdateDoctorDto(entity)).ToResultDto();
    }

    /// <summary>
    /// Updates the identity user first, then the doctor. Unless isGlabUpdate is true, it also
    /// replaces images, additional info, GLAB users and specialties, and in every case it pushes
    /// the result to the external service. Rollbacks here act on the ambient unit of work.
    /// </summary>
    public async Task<ResultDto<DoctorDto>> UpdateDoctorAsync(Guid id, UpdateDoctorDto input, bool? isGlabUpdate = false)
    {
        try
        {
            var entity = (await DoctorManager.GetAsync(id)).Value;

            // Stops before touching the doctor when an email, username or password change is
            // rejected. A duplicate email throws from the check, and the catch below turns that
            // into a failed result.
            var updatedUser = await UpdateIdentityUserAsync(input, entity);
            if (updatedUser is null || updatedUser.IsFailed) {
                await UnitOfWorkManager.Current.RollbackAsync();
                return Result.Fail<DoctorDto>("Failed to update user").ToResultDto();
            }

            // The old image ids are captured before UpdateAsync overwrites them, so the files they
            // point to can still be deleted afterwards.
            var (oldUserPhoto, oldSignatureImage) = (entity.UserPhoto, entity.SignatureImage);
            // isGlabUpdate is passed on to DoctorManager too, as well as deciding which steps run
            // below.
            var updatedEntityResult = await DoctorManager.UpdateAsync(entity, DoctorMapper.ToUpdateDoctorArgs(input), isGlabUpdate);

            if (updatedEntityResult.IsFailed)
            {
                // Rolls back the ambient unit of work, so the identity user changes made above are
                // discarded too.
                await UnitOfWorkManager.Current.RollbackAsync();

                // Combine all error messages into a single string
                var combinedErrorMessage = string.Join(" ", updatedEntityResult.Errors.Select(e => e.Message));

                // Return a failure result with the combined error message
                return Result.Fail<DoctorDto>(combinedErrorMessage).ToResultDto();
            }

            var updatedEntity = updatedEntityResult.Value;

            // A null value is treated like false. Only true skips the image, additional info, GLAB
            // user and specialty handling below.
            if (isGlabUpdate is null || isGlabUpdate == false)
            {
               
                // Each old file is deleted only when it differs from the id in the input. Keeping
                // the same photo id deletes nothing, while clearing it deletes the old file.
                await DeleteOldImageAsync(oldUserPhoto, input.UserPhoto);
                await DeleteOldImageAsync(oldSignatureImage, input.SignatureImage);

                // Handle additional info
                if (input.AdditionalInfo is not null && input.AdditionalInfo.Count > 0)
                {
                    var additionalInfoArgs = new AddAdditionalInfoToDoctorArgs()
                    {
                        DoctorId = updatedEntity.Id,
                        AdditionalInfo = AdditionalInfoMapper.ToAdditionalInfo(input.AdditionalInfo)
                    };
                    var newEntity = await DoctorManager.AddAdditionalInfoAsync(updatedEntity, additionalInfoArgs);
                    if (newEntity.IsFailed) return Result.Fail<DoctorDto>(newEntity.Errors).ToResultDto();

                    await LocalEventBus.PublishAsync(new AdditionalInfoValueObjectUpdatedLocalEto
                    {
                        TenantId = updatedEntity.TenantId ?? Guid.Empty,
                        EntityId = updatedEntity.Id,
                        EntityType = "D",
                        AdditionalInfo = input.AdditionalInfo.Select(x => (x.AdditionalInfoTypeId, x.AdditionalInfoValue)).ToList()
                    });

                    Logger.LogDebug("AdditionalInfoValueObjectUpdatedLocalEto Event Published");
                }
                else
                {
                    // No additional info in the input means all existing additional info is
                    // removed and a deleted event is published, so sending an empty list clears
                    // it.
                    await DoctorManager.RemoveAdditionalInfoAsync(updatedEntity);

                    await LocalEventBus.PublishAsync(new AdditionalInfoValueObjectDeletedLocalEto
                    {
                        TenantId = updatedEntity.TenantId ?? Guid.Empty,
                        EntityId = updatedEntity.Id
                    });
                    Logger.LogDebug("AdditionalInfoValueObjectDeletedLocalEto Event Published");
                }

                // Glab Users
                if (input.GlabUsers is not null && input.GlabUsers.Count > 0)
                {
                    // GLAB users and specialties follow the same rule: a non-empty list is handed
                    // to the entity, and an empty or null one removes all existing entries.
                    var glabUsers = input.GlabUsers
                        .Select(x => DoctorGlabUserValueObject.Create(updatedEntity.Id, x.GlabUserId, x.GlabUserName));

                    updatedEntity.AddDoctorGlabUsersList(glabUsers.ToList());
                }
                else
                {
                    updatedEntity.RemoveDoctorGlabUsers();
                }

                // Speciality
                if (input.Specialties is not null && input.Specialties.Count > 0)
                {
                    var specialties = input.Specialties.Select(x => DoctorSpecialtyValueObject.Create(updatedEntity.Id, x.SpecialtyId, x.Specialty));
                    updatedEntity.AddDoctorSpecialtiesList(specialties.ToList());
                }
                else
                {
                    updatedEntity.RemoveDoctorSpecialties();
                }


            }

            // Sync to new AntiCorruption pattern
            var syncResult = await SyncDoctorUpdateToGlabAsync(updatedEntity, input);
            // This sync also runs for isGlabUpdate calls. Its failure rolls back the ambient unit
            // of work along with the doctor and identity user changes.
            if (syncResult.IsFailed)
            {
                Logger.LogError("Error syncing doctor update to Glab");
                await UnitOfWorkManager.Current.RollbackAsync();
                return Result.Fail<DoctorDto>(syncResult.Errors).ToResultDto();
            }

            return Result.Ok(DoctorMapper.ToDoctorDto(updatedEntity)).ToResultDto();
        }
        catch (Exception ex)
        {
            return Result.Fail<DoctorDto>(ex.Message).ToResultDto();
        }
    }


    /// <summary>
    /// Throws a BusinessException with code 414 when no doctor matches the id. Otherwise it deletes
    /// the doctor, its additional info and its linked identity user, then publishes the deleted
    /// event.
    /// </summary>
    public async Task<ResultDto> DeleteDoctorAsync(Guid id)
    {
        // First, find the entity
        var entity = (await DoctorManager.FirstOrDefaultAsync(x => x.Id == id)).Value;

        if (entity is null)
            throw new BusinessException(Localizer["ErrorCode:Adminpanel:414", "Doctor", id], "ErrorCode:Adminpanel:414");


        // Delete the doctor
        await DoctorManager.DeleteAsync(id);

        // Remove additional info
        await DoctorManager.RemoveAdditionalInfoAsync(entity);

        // Delete the associated user
        await IdentityUserAppService.DeleteAsync(entity.UserId.Value);

        // Publish event
        await LocalEventBus.PublishAsync(new AdditionalInfoValueObjectDeletedLocalEto
        {
            TenantId = entity.TenantId ?? Guid.Empty,
            EntityId = entity.Id
        });

        Logger.LogDebug("AdditionalInfoValueObjectDeletedLocalEto Event Published");

        // Return success
        return new ResultDto();
    }

    /// <summary>
    /// The identity user's active flag is changed first, and the doctor's flag is updated only if
    /// that succeeded, so a failed user update leaves the doctor as it was.
    /// </summary>
    public async Task<ResultDto<DoctorDto>> ToggleUserActivationAsync(Guid id, bool isActive)
    {
        var entity = (await DoctorManager.GetAsync(id)).Value;

        var user = await IdentityUserManager.GetByIdAsync(entity.UserId.Value);

        user.SetIsActive(isActive);

        var result = await IdentityUserManager.UpdateAsync(user);

         if (!result.Succeeded)
        {
            return Result.Fail<DoctorDto>("User Activation Status Update Falied:" + result.ToString()).ToResultDto();
        }

        entity = (await DoctorManager.ToggleUserActivationAsync(entity, isActive)).Value;

        return Result.Ok(DoctorMapper.ToDoctorDto(entity)).ToResultDto();
    }


    /// <summary>
    /// Returns the ids from the manager's result. Reading .Value throws if that result is failed.
    /// </summary>
    public async Task<ResultDto<List<Guid>>> GetDoctorGlabUsersIdsListAsync(Guid id)
    {
        var glabUsersResult = await DoctorManager.GetDoctorGlabUsersIdsListAsync(id);

        
        return Result.Ok<List<Guid>>(glabUsersResult.Value).ToResultDto();
     }

    /// <summary>
    /// Same as the GLAB user ids, but for specialty ids: the manager's result value is wrapped as
    /// is.
    /// </summary>
    public async Task<ResultDto<List<Guid>>> GetDoctorSpecialtiesIdsListAsync(Guid id)
    {
        var specialtiesIdsResult = await DoctorManager.GetDoctorSpecialtiesIdsListAsync(id);


        return Result.Ok<List<Guid>>(specialtiesIdsResult.Value).ToResultDto();
    }

     /// <summary>
     /// Reuses GetListAsync with the page size raised to int.MaxValue. The input's filters, sorting
     /// and SkipCount still apply, so the export holds every match after the skipped ones.
     /// </summary>
     public async Task<IRemoteStreamContent> ExportDoctorAsync(DoctorGetListDto input)
    {
        // The call runs in process, so the shared page-size cap of other requests is left as it is.
        input.MaxResultCount = int.MaxValue;
        
        var data = (await GetListAsync(input)).Value;

        // A fresh Guid name in the temp folder keeps concurrent exports from writing to the same
        // file.
        var fileName = Path.GetTempPath() + Guid.NewGuid() + ".xlsx";

        // These DoctorDto properties are left out of the spreadsheet's columns.
        var skipColumns = new string[] { "LastLoginDate", "CreationTime", "LockoutEnabled" , "UserPhoto" , "SignatureImage",
                                         "AdditionalInfo", "Id","UserId","Specialties","Address","GlabUsers" };

        CoveragePlanExcelHelper.ExportListToExcel(data.Items, Localizer, fileName, skipColumns);

        // DeleteOnClose removes the temp file when the returned stream is closed, so the file
        // lasts only as long as the download.
        Stream dataStream = new FileStream(fileName, FileMode.Open, FileAccess.Read, FileShare.None, 4096, FileOptions.DeleteOnClose);

        // The client receives the fixed name data.xlsx, whatever the temp file is called.
        return new RemoteStreamContent(dataStream, "data.xlsx");
    }

    /// <summary>
    /// Deletes the current file only when its id is set, is not Guid.Empty and differs from the new
    /// id. A set current id with a null new id therefore deletes the current file.
    /// </summary>
    private async Task DeleteOldImageAsync(Guid? currentImageId = default, Guid? newImageId = default)
    {
        if (currentImageId is not null &&
            currentImageId != Guid.Empty &&
            currentImageId != newImageId)
            await FilesAppService.DeleteAsync(currentImageId!.Value);
    }


    /// <summary>
    /// Numeric usernames are normalized by parsing, so "0031" is looked up as "31". A match throws
    /// UserFriendlyException with code 410.
    /// </summary>
    private async Task CheckIfUserNameIsUniqueForCreateAsync(string userName)
    {
        if (int.TryParse(userName, out int codeValue))
        {
            userName = codeValue.ToString();
        }

        var user = await GardenorIdentityUserLookupAppService.FindByUserNameAsync(userName);
        if (user is not null)
        {
            throw new UserFriendlyException(Localizer["ErrorCode:Adminpanel:410", "User", $"Username: {userName}"], "ErrorCode:Adminpanel:410");
        }
    }

    /// <summary>
    /// Throws UserFriendlyException with code 410 when any user already has this email.
    /// </summary>
    private async Task CheckUserEmailIsUniqueForCreateAsync(string email)
    {
        var emailUserCheck = await GardenorIdentityUserLookupAppService.FindByEmailAsync(email);

        if (emailUserCheck is not null)
        {
            throw new UserFriendlyException(Localizer["ErrorCode:Adminpanel:410", "User", $"Email: {email}"], "ErrorCode:Adminpanel:410");
        }
    }

    /// <summary>
    /// IdentityRoleManager is resolved lazily. A missing "doctor" role is created with a new id and
    /// the current tenant's id, and a failed create is reported as a failed result.
    /// </summary>
    private async Task<FluentResults.Result<IdentityRole>> CreateOrGetDoctorRoleAsync()
    {
        var identityRoleManager = LazyServiceProvider.LazyGetRequiredService<IdentityRoleManager>();

        var role = await identityRoleManager.FindByNameAsync("doctor");

        if (role is not null)
        {
            return Result.Ok(role);
        }

        var newRole = new IdentityRole(GuidGenerator.Create(), "doctor", CurrentTenant?.Id);
        var result = await identityRoleManager.CreateAsync(newRole);

        return result.Succeeded
            ? Result.Ok(newRole)
            : Result.Fail<IdentityRole>("Failed to add role doctor");
    }

    /// <summary>
    /// Settles the doctor's final code and the login email. With an input Code, the code becomes
    /// "RD" plus that code, e.g. "31" gives "RD31". Without one, and when UserName or the entity
    /// code is blank, "RD" plus the entity code is used unless a doctor or user already holds it.
    /// In that case a random suffix from 99 to 998 is added, e.g. "RD31_512". Otherwise the code
    /// and email are left unchanged.
    /// </summary>
    private async Task<(DoctorEntity Entity, string Email)> HandleDuplicatedGeneratedCodeAsync(
    DoctorEntity entity, CreateDoctorDto input, string email)
    {
        if (!string.IsNullOrWhiteSpace(input.Code))
        {
            var codePrefixed = "RD" + input.Code;

            // Only emails containing "@local.local" are rebuilt from the prefixed code, such as
            // the one made from the code when no email was given. A real email is kept.
            if (email.Contains("@local.local")) email = codePrefixed + "@local.local";

            entity = (await DoctorManager.UpdateCodeAsync(entity, codePrefixed)).Value;

            return (entity, email);
        }
        else if (string.IsNullOrWhiteSpace(input.UserName) || string.IsNullOrWhiteSpace(entity.Code))
        {
            var codePrefixed = "RD" + entity.Code;

            // A real input email wins. Otherwise the email is rebuilt as the prefixed code plus
            // "@local.local".
            email = !string.IsNullOrWhiteSpace(input.Email) && !email.Contains("@local.local")
                ? input.Email
                : codePrefixed + "@local.local";

            var userWithCodeUserName = await GardenorIdentityUserLookupAppService.FindByUserNameAsync(codePrefixed);

            // Check both Identity users and doctors for unique codes
            var codeIsNotUnique = await DoctorManager.CheckIfCodeIsNotUnique(entity.Id, codePrefixed);

            // A clash with either an existing doctor code or an existing username switches to the
            // randomized code and its matching email.
            if (codeIsNotUnique || userWithCodeUserName is not null)
            {
                var random = new Random();
                var code = $"RD{entity.Code}_{random.Next(99, 999)}";
                email = !string.IsNullOrWhiteSpace(input.Email) && !email.Contains("@local.local")
                    ? input.Email
                    : code + "@local.local";
                entity = (await DoctorManager.UpdateCodeAsync(entity, code)).Value;
            }
            else
            {
                entity = (await DoctorManager.UpdateCodeAsync(entity, codePrefixed)).Value;
            }
        }

        return (entity, email);
    }

    /// <summary>
    /// With a non-empty userId, the existing user is reused and given the role if it lacks it, and
    /// nothing new is created. Otherwise a new user gets input.UserName or the doctor's code as
    /// username, the doctor's Password and active flag, and is then added to the role.
    /// </summary>
    private async Task<ResultDto<IdentityUser>> CreateIdentityUserAsync(
    DoctorEntity entity, CreateDoctorDto input, string email, IdentityRole role, Guid? userId = null)
    {
        if (userId != null && userId != Guid.Empty)
        {
            var existingUser = await IdentityUserManager.GetByIdAsync(userId.Value);

            if (existingUser is not null)
            {
                if (!existingUser.Roles.Any(x => x.RoleId == role.Id))
                {
                    var existingUserRoleResult = await IdentityUserManager.AddToRoleAsync(existingUser, role.Name!);
                }

                return Result.Ok(existingUser).ToResultDto();
            }
        }

        var identityOptions = LazyServiceProvider.LazyGetRequiredService<IOptions<IdentityOptions>>();
        // Identity options are loaded through the lazily resolved options before the new user is
        // created and validated.
        await identityOptions.SetAsync();

        var user = new IdentityUser(GuidGenerator.Create(),
            string.IsNullOrWhiteSpace(input.UserName) ? entity.Code : input.UserName,
            email, CurrentTenant?.Id)
        {
            Name = !string.IsNullOrWhiteSpace(input.SurName) ? input.Name + " " + input.SurName : input.Name,
            Surname = input.SurName
        };

        if (!string.IsNullOrWhiteSpace(input.PhoneNumber) && input.PhoneNumber != string.Empty)
        {
            // The phone number is stored as already confirmed.
            user.SetPhoneNumber(input.PhoneNumber, true);
        }

        user.SetIsActive(entity.IsActive);

        // Creation fails when the username, email or password breaks the identity rules, and the
        // whole doctor create then fails with a generic message.
        var userResult = await IdentityUserManager.CreateAsync(user, entity.Password);
        if (!userResult.Succeeded)
        {
            return Result.Fail<IdentityUser>("Failed to add user").ToResultDto();
        }

        var result = await IdentityUserManager.AddToRoleAsync(user, role.Name!);
        if (!result.Succeeded)
        {
            return Result.Fail<IdentityUser>("Failed to add user").ToResultDto();
        }

        return Result.Ok(user).ToResultDto();
    }

    /// <summary>
    /// A blank email skips the check. A match that belongs to a different user id throws
    /// UserFriendlyException with code 410.
    /// </summary>
    private async Task CheckIfIdentityUserEmailExistsForUpdate(string email, Guid userId)
    {
        if (!string.IsNullOrWhiteSpace(email))
        {
            var emailUserCheck = await GardenorIdentityUserLookupAppService.FindByEmailAsync(email);

            if (emailUserCheck is not null && emailUserCheck.Id != userId)
            {
                throw new UserFriendlyException(Localizer["ErrorCode:Adminpanel:410", "User", $"Email: {email}"], "ErrorCode:Adminpanel:410");
            }
        }
    }

    /// <summary>
    /// Throws code 410 when another user holds the username. The user's own current name passes.
    /// </summary>
    private async Task CheckIfIdentityUserNameExistsForUpdate(string userName, Guid userId)
    {
        var user = await GardenorIdentityUserLookupAppService.FindByUserNameAsync(userName);

        if (user is not null && user.Id != userId)
        {
            throw new UserFriendlyException(Localizer["ErrorCode:Adminpanel:410", "User", $"Username: {userName}"], "ErrorCode:Adminpanel:410");
        }
    }

    /// <summary>
    /// Copies the form's name, active flag and any changed phone, username, password and email onto
    /// the linked identity user, then saves it with UpdateAsync. Whether a field changed is judged
    /// against the doctor's stored copy, not the identity user's. The first rejected change returns
    /// a failed result with the identity error descriptions joined by commas.
    /// </summary>
    private async Task<ResultDto<IdentityUser>> UpdateIdentityUserAsync(UpdateDoctorDto input, DoctorEntity entity)
    {
        // The email is checked against other users up front. Unlike the checks below, this one
        // throws instead of returning a failure.
        if (!string.IsNullOrWhiteSpace(input.Email) && !string.Equals(input.Email, entity.Email))
        {
            await CheckIfIdentityUserEmailExistsForUpdate(input.Email, entity.UserId != null ? entity.UserId.Value : Guid.Empty);
        }

            var user = await IdentityUserManager.GetByIdAsync(entity.UserId.Value);

        if (user is not null)
        {   
            await IdentityOptions.SetAsync();

            user.Name = input.Name;
            user.SetIsActive(input.IsActive);

            if (!string.IsNullOrWhiteSpace(input.PhoneNumber) && input.PhoneNumber != string.Empty
                && !string.Equals(entity.PhoneNumber, input.PhoneNumber))
            {
                user.SetPhoneNumber(input.PhoneNumber, true);
            }

            if (!string.IsNullOrWhiteSpace(input.UserName) && !string.Equals(entity.UserName, input.UserName))
            {
                // Makes sure no other user holds the new username before SetUserNameAsync is
                // called.
                var existingUsername = await GardenorIdentityUserLookupAppService.FindByUserNameAsync(input.UserName);
                if (existingUsername is not null && existingUsername.Id != user.Id)
                {
                    return Result.Fail<IdentityUser>(Localizer["ErrorCode:Adminpanel:410", "User", $"Username: {input.UserName}"]).ToResultDto();
                }
                var changeUserNameResult = await IdentityUserManager.SetUserNameAsync(user, input.UserName);
                if (!changeUserNameResult.Succeeded) return Result.Fail<IdentityUser>(changeUserNameResult.Errors.Select(x => x.Description).JoinAsString(",")).ToResultDto();
            }

            if (!string.IsNullOrWhiteSpace(input.Password) && !string.Equals(entity.Password, input.Password))
            {
               // The login's password is replaced, not changed from the doctor's copy, which is stale
               // once the password was changed elsewhere.
               var removePasswordResult = await IdentityUserManager.RemovePasswordAsync(user);
               if (!removePasswordResult.Succeeded) return Result.Fail<IdentityUser>(removePasswordResult.Errors.Select(x => x.Description).JoinAsString(",")).ToResultDto();
               // AddPasswordAsync fails for a user that still has a password, which is why the
               // password is removed first.
               var changePasswordResult = await IdentityUserManager.AddPasswordAsync(user, input.Password);
                if (!changePasswordResult.Succeeded) return Result.Fail<IdentityUser>(changePasswordResult.Errors.Select(x => x.Description).JoinAsString(",")).ToResultDto();
            }

            if (!string.IsNullOrWhiteSpace(input.Email) && !string.Equals(entity.Email, input.Email))
            {
                 // In ASP.NET Core Identity, SetEmailAsync also marks the new email as
                 // unconfirmed.
                 var changeEmailResult = await IdentityUserManager.SetEmailAsync(user, input.Email);
                if (!changeEmailResult.Succeeded) return Result.Fail<IdentityUser>(changeEmailResult.Errors.Select(x => x.Description).JoinAsString(",")).ToResultDto();
            }

              // Saves the name, active flag and phone number, which were set only on the in-memory
              // user above.
              var userResult = await IdentityUserManager.UpdateAsync(user);
            if (!userResult.Succeeded)
            {
                return Result.Fail<IdentityUser>(userResult.Errors.Select(x => x.Description).JoinAsString(",")).ToResultDto();
            }
        }

        return Result.Ok(user).ToResultDto();
    }

    /// <summary>
    /// An explicit UserId short-circuits the checks: it fails if a doctor already uses that user
    /// and otherwise returns null, leaving the linking to CreateIdentityUserAsync. Without one, the
    /// username is checked first, and the email only when no user was found by name.
    /// </summary>
    private async Task<Result<UserData?>> ValidateAndGetUserAsync(CreateDoctorDto input)
    {
        // Handle explicit UserId
        if (input.UserId != null && input.UserId != Guid.Empty)
        {
            var existingDoctor = await DoctorManager.GetDoctorByUserIdAsync((Guid)input.UserId);
            if (existingDoctor.IsSuccess && existingDoctor.ValueOrDefault is not null)
            {
                return Result.Fail<UserData?>(Localizer["ErrorCode:Adminpanel:410", "Doctor", "UserId:" + input.UserId.ToString()]);
            }
            return Result.Ok<UserData?>(null);
        }

        // First check username for 100% duplication
        var userNameResult = await CheckIfIdentityUserNameExists(input.UserName);
        if (userNameResult.IsFailed) return userNameResult;
        // A failure or a found reusable user stops here. A success with no value falls through to
        // the email check.
        if (userNameResult.IsSuccess && userNameResult.ValueOrDefault is not null) return userNameResult;

        // Then check email if available
        return await CheckIfIdentityUserEmailExists(input.Email);
    }

    /// <summary>
    /// Blank or unknown usernames give a success with no value. A taken, purely numeric username
    /// such as "31" counts as reusable: the user gets the doctor role and is returned. Any other
    /// taken username is a 410 failure, and exceptions become failures carrying their message.
    /// </summary>
    private async Task<Result<UserData?>> CheckIfIdentityUserNameExists(string userName)
    {
        try
        {
            // If no username provided, return null result
            if (string.IsNullOrWhiteSpace(userName)) return Result.Ok();

            var user = await GardenorIdentityUserLookupAppService.FindByUserNameAsync(userName);

            if (user is null) return Result.Ok();

            // Role User logic
            if (int.TryParse(userName, out var codeValue))
            {
                var existingUser = await IdentityUserManager.GetByIdAsync(user.Id);
                // The role result is not inspected, so a user already in the role is still
                // returned as reusable.
                var existingUserRoleResult = await IdentityUserManager.AddToRoleAsync(existingUser, "doctor");
                return Result.Ok<UserData?>(user);
            }

            return Result.Fail(Localizer["ErrorCode:Adminpanel:410", "User", $"Username: {userName}"]);
        }
        catch (Exception ex)
        {
            return Result.Fail(ex.Message);
        }
    }

    private async Task<Result<UserData?>> CheckIfIdentityUserEmailExists(string email)
    {
        try
        {
            if (string.IsNullOrWhiteSpace(email)) return Result.Ok();

            var emailUserCheck = await GardenorIdentityUserLookupAppService.FindByEmailAsync(email);

            if (emailUserCheck is null) return Result.Ok();

            // If it already exists and is created automatically
            var localEmail = email.ToLower();
            if (localEmail.EndsWith("@local.local") && int.TryParse(localEmail.Replace("@local.local", ""), out var r))
            {
                var existingUser = await IdentityUserManager.GetByIdAsync(emailUserCheck.Id);
                var existingUserRoleResult = await IdentityUserManager.AddToRoleAsync(existingUser, "doctor");
                return Result.Ok<UserData?>(emailUserCheck);
            }

            return Result.Fail(Localizer["ErrorCode:Adminpanel:410", "User", $"Email: {email}"]);
        }
        catch (Exception ex)
        {
            return Result.Fail(ex.Message);
        }
    }

    /// <summary>
    /// Builds the entity from the input. When a reusable user was found, its id, username and email
    /// are set on the doctor before the insert.
    /// </summary>
    private async Task<Result<DoctorEntity>> CreateAndSaveDoctorAsync(CreateDoctorDto input, UserData? existingUser)
    {
        // Create and save entity
        var entity = DoctorEntity.Create(DoctorMapper.ToCreateDoctorArgs(input));

        if (existingUser is not null)
        {
            entity = DoctorManager.SetDoctorUserInfo(entity, existingUser.Id, existingUser.UserName, existingUser.Email);
        }

        var entityResult = await DoctorManager.CreateAsync(entity);
        if (entityResult.IsFailed) return Result.Fail<DoctorEntity>(entityResult.Errors);

        // Flushes the insert inside the open transaction before the identity user steps run.
        await UnitOfWorkManager.Current.SaveChangesAsync();
        return entityResult;
    }

    private async Task<Result<IdentityUser?>> HandleUserCreationAsync(DoctorEntity entity, CreateDoctorDto input, IdentityRole role, UserData? existingUser)
    {
        var email = string.IsNullOrWhiteSpace(input.Email) ? entity.Code + "@local.local" : input.Email;

        // If existing user is null, add an identity user
        if (existingUser is null)
        {
            var (processedEntity, processedEmail) = await HandleDuplicatedGeneratedCodeAsync(entity, input, email);
            entity = processedEntity;
            email = processedEmail;

            var userResult = await CreateIdentityUserAsync(entity, input, email, role, input.UserId);
            // The specific identity errors are replaced here by a generic message.
            if (userResult.IsFailed) return Result.Fail<IdentityUser?>("Failed to add user");

            await DoctorManager.UpdateDoctorUserAsync(entity, userResult.Value.Id, userResult.Value.UserName, email);

            return Result.Ok<IdentityUser?>(userResult.Value);
        }

        return Result.Ok<IdentityUser?>(null);
    }

    /// <summary>
    /// Creates the corresponding doctor record in LISv2 via the anti-corruption service.
    /// </summary>
    private async Task<FluentResults.Result> SyncDoctorToGlabAsync(DoctorEntity entity, CreateDoctorDto input)
    {
        try
        {
            var antiCorruptionDoctorService = LazyServiceProvider.LazyGetRequiredService<IAntiCorruptionDoctorService>();
            // The external record is keyed by the local doctor Id and final Code. Only the first
            // specialty is sent, and a null input password falls back to the doctor's stored one.
            var createDoctorDto = new CreateExternalDoctorDto
            {
                ExternalDoctorId = entity.Id ,
                ExternalDoctorCode = entity.Code,
                DoctorName = !string.IsNullOrWhiteSpace(input.SurName) ? input.Name + " " + input.SurName : input.Name ?? string.Empty,
                Specialty = input.Specialties?.FirstOrDefault()?.Specialty,
                PhoneNumber = input.PhoneNumber,
                Email = string.IsNullOrWhiteSpace(input.Email) ? null : input.Email,
                IsActive = input.IsActive,
                password = input.Password ?? entity.Password,
                Note = null
            };

            var resultInGlab = await antiCorruptionDoctorService.CreateAsync(createDoctorDto);

            // A result that reports success but still carries errors is treated as a failure too.
            if (!resultInGlab.IsSuccess || resultInGlab.Errors.Any())
            {
                Logger.LogError("Failed to sync doctor to LISv2: {Errors}",
                    string.Join(", ", resultInGlab.Errors.Select(e => e.Message)));
                // The current unit of work is rolled back here, before the caller sees the
                // failure.
                await UnitOfWorkManager.Current.RollbackAsync();
                return Result.Fail("Failed to sync doctor to LISv2");
            }

            Logger.LogInformation("Successfully synced doctor {DoctorId} to LISv2", entity.Id);
            return Result.Ok();
        }
        catch (Exception ex)
        {
            Logger.LogError(ex, "Error syncing doctor to LISv2");
            await UnitOfWorkManager.Current.RollbackAsync();
            return Result.Fail("Error syncing to LISv2: " + ex.Message);
        }
    }

    /// <summary>
    /// Updates the corresponding doctor record in LISv2 via the anti-corruption service.
    /// </summary>
    private async Task<FluentResults.Result> SyncDoctorUpdateToGlabAsync(DoctorEntity updatedEntity, UpdateDoctorDto input)
    {
        try
        {
            var antiCorruptionDoctorService = LazyServiceProvider.LazyGetRequiredService<IAntiCorruptionDoctorService>();
            // Unlike creation, the password is sent exactly as given in the input, with no
            // fallback to the stored one.
            var updateDoctorDto = new UpdateExternalDoctorDto
            {
                ExternalDoctorId = updatedEntity.Id ,
                ExternalDoctorCode = updatedEntity.Code,
                DoctorName = !string.IsNullOrWhiteSpace(input.SurName) ? input.Name + " " + input.SurName : input.Name,
                Specialty = input.Specialties?.FirstOrDefault()?.Specialty,
                PhoneNumber = input.PhoneNumber,
                Email = string.IsNullOrWhiteSpace(input.Email) ? null : input.Email,
                IsActive = input.IsActive,
                password = input.Password,
                Note = null
            };

            var resultInGlab = await antiCorruptionDoctorService.UpdateAsync(updateDoctorDto);

            if (!resultInGlab.IsSuccess || resultInGlab.Errors.Any())
            {
                Logger.LogError("Failed to sync doctor update to Glab: {Errors}",
                    string.Join(", ", resultInGlab.Errors.Select(e => e.Message)));
                await UnitOfWorkManager.Current.RollbackAsync();
                return Result.Fail("Failed to sync doctor update to Glab");
            }

            Logger.LogInformation("Successfully synced doctor {DoctorId} update to Glab", updatedEntity.Id);
            return Result.Ok();
        }
        catch (Exception ex)
        {
            Logger.LogError(ex, "Error syncing doctor update to Glab");
            await UnitOfWorkManager.Current.RollbackAsync();
            return Result.Fail("Error syncing doctor update to Glab: " + ex.Message);
        }
    }

    /// <summary>
    /// Gets existing doctor by code - tries both formats (code and RD+code)
    /// </summary>
    private async Task<DoctorEntity?> GetExistingDoctorByCodeAsync(string code)
    {
        if (string.IsNullOrWhiteSpace(code))
            return null;

        // Try with the code as-is
        var result = await DoctorManager.GetDoctorByCodeAsync(code);
        if (result.IsSuccess && result.ValueOrDefault is not null)
            return result.Value;

        // Try with RD prefix
        result = await DoctorManager.GetDoctorByCodeAsync("RD" + code);
        // A success from the prefixed lookup returns its value, which may be null. A failed lookup
        // gives null.
        return result.IsSuccess ? result.ValueOrDefault : null;
    }
    
    /// <summary>
    /// Creates DoctorMapping record for the created Doctor
    /// </summary>
    private async Task<FluentResults.Result> CreateDoctorMappingRecordAsync(DoctorEntity adminDoctor)
    {
        try
        {
            // IDoctorMappingService is resolved lazily, only when a mapping is needed.
            var antiCorruptionService = LazyServiceProvider.LazyGetRequiredService<IDoctorMappingService>();
            // Extract LisDoctorId from the code (e.g., "RD31" -> 31)
            var codeWithoutPrefix = adminDoctor.Code.StartsWith("RD")
                ? adminDoctor.Code.Substring(2)
                : adminDoctor.Code;

            // int.Parse throws for codes that are not digits once "RD" is removed, such as
            // "RD31_512". The catch below logs that exception and rethrows it.
            int lisDoctorId = int.Parse(codeWithoutPrefix);

            // Idempotency: return success if a mapping already exists for this LIS doctor id.
            var existingMapping = await antiCorruptionService.GetByLisDoctorIdAsync(lisDoctorId);
            if (existingMapping.IsSuccess && existingMapping.ValueOrDefault is not null)
            {
                Logger.LogInformation(
                    "DoctorMapping already exists for LisDoctorId {LisDoctorId} (ExternalDoctorId {ExternalDoctorId}); skipping create",
                    lisDoctorId, adminDoctor.Id);
                return FluentResults.Result.Ok();
            }

            Logger.LogInformation("Creating DoctorMapping record for ExternalDoctorId {ExternalDoctorId}, lisDoctorId {lisDoctorId}",
                adminDoctor.Id, lisDoctorId);

            var dto = new CreateDoctorMappingDto
            {
                ExternalDoctorId = adminDoctor.Id,
                ExternalDoctorCode = adminDoctor.Code,
                LisDoctorId = lisDoctorId
            };

            var result = await antiCorruptionService.CreateAsync(dto);

            if (result.IsFailed)
            {
                Logger.LogWarning("Failed to create DoctorMapping record for ExternalDoctorId {ExternalDoctorId}: {Error}",
                    adminDoctor.Id, result.Errors?.FirstOrDefault()?.Message ?? "Unknown error");
                // The mapping service's errors are passed on unchanged to the caller.
                return FluentResults.Result.Fail(result.Errors);
            }

            Logger.LogInformation("Successfully created DoctorMapping record for ExternalDoctorId {ExternalDoctorId}, LisDoctorId {LisDoctorId}",
                adminDoctor.Id, lisDoctorId);
            
            return FluentResults.Result.Ok();
        }
        catch (Exception ex)
        {
            Logger.LogError(ex, "Error creating DoctorMapping record for ExternalDoctorId {ExternalDoctorId}",
                adminDoctor.Id);
            throw; // Re-throw to trigger transaction rollback
        }
    }
}
#pragma warning restore CA1822 // Mark members as static
