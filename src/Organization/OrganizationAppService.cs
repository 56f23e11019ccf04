/*
 * Handles create, read, update, delete, paging and dropdown requests for organizations, and wraps
 * each outcome in a FluentResults result turned into a ResultDto. Organization data goes through
 * the organization manager, while portal logins live in the ABP identity services. Create and
 * update may make a login account, give it a role and store its id on the organization, and delete
 * removes that account after the organization. Before either write, the phone number is checked
 * against a regex held in settings. A duplicate username or email stops a login change by throwing
 * a user-friendly exception instead of returning a failed result.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using System.Threading.Tasks;
using System.Text.RegularExpressions;
using FluentResults;
using gardenor.lims.adminpanel.Args.Organization;
using gardenor.lims.adminpanel.CustomIdentityManagement;
using gardenor.lims.adminpanel.Enums;
using gardenor.lims.adminpanel.Localization;
using gardenor.lims.adminpanel.PagedResultToSelectTwo;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.Localization;
using Volo.Abp;
using Volo.Abp.Application.Dtos;
using Volo.Abp.Identity;
using Volo.Abp.Settings;

namespace gardenor.lims.adminpanel.Organization;

public class OrganizationAppService : adminpanelAppService, IOrganizationAppService
{
    private readonly IOrganizationManager OrganizationManager;
    private readonly ISettingProvider SettingProvider;
    private readonly IIdentityUserAppService IdentityUserAppService;
    private readonly IIdentityRoleAppService IdentityRoleAppService;
    private IGardenorIdentityUserLookupAppService GardenorIdentityUserLookupAppService;
    private IStringLocalizer<adminpanelResource> Localizer;

    public OrganizationAppService(IOrganizationManager organizationManager,
        ISettingProvider settingProvider,
        IStringLocalizer<adminpanelResource> localizer,
        IIdentityUserAppService identityUserAppService,
        IIdentityRoleAppService identityRoleAppService,
        IGardenorIdentityUserLookupAppService gardenorIdentityUserLookupAppService)
    {
        OrganizationManager = organizationManager;
        SettingProvider = settingProvider;
        Localizer = localizer;
        IdentityUserAppService = identityUserAppService;
        IdentityRoleAppService = identityRoleAppService;
        GardenorIdentityUserLookupAppService = gardenorIdentityUserLookupAppService;
    }

    /// <summary>
    /// Validates the phone number, optionally creates the login, then builds the entity and inserts
    /// it; any failure errors from the manager are passed back unchanged.
    /// </summary>
    public async Task<ResultDto<OrganizationDto>> CreateAsync(CreateUpdateOrganizationDto input)
    {
        if (!await MobileNumberValidationAsync(input.PhoneNumber))
            return Result.Fail<OrganizationDto>(Localizer["Organization:NorValidPhoneNumber"]).ToResultDto();

        // The portal login is created before the organization, so its id can be stored on the
        // entity; if the organization insert then fails, the login account stays behind. Without
        // portal access the organization has no login, whatever user id the caller sent.
        input.UserId = null;
        if (input.AccessPortal)
        {
            Guid createdUserId = await CreateOrganizationUserAsync(input);
            // Guid.Empty is the helper's signal that the identity service returned no user.
            if (createdUserId == Guid.Empty)
                return Result.Fail<OrganizationDto>(Localizer["Organization:FailedToCreateOrganizationUser"]).ToResultDto();

            input.UserId = createdUserId;
        }

        // The id comes from GuidGenerator here rather than from the input, so a caller cannot
        // choose it.
        var organizationEntity = OrganizationEntity.Create(input.ToCreateOrganizationArgs(GuidGenerator.Create()));
        var entity = await OrganizationManager.CreateAsync(organizationEntity);
        if (entity.IsFailed) return Result.Fail<OrganizationDto>(entity.Errors).ToResultDto();

        return Result.Ok(entity.ValueOrDefault.ToOrganizationDto()).ToResultDto();
    }

    /// <summary>
    /// Loads the organization first so its linked user id is known; a missing organization returns
    /// the manager's errors and nothing is deleted.
    /// </summary>
    public async Task<ResultDto<bool>> DeleteAsync(Guid id)
    {
        var organization = await OrganizationManager.GetAsync(id);
        if (organization.IsFailed) return Result.Fail<bool>(organization.Errors).ToResultDto();

        await OrganizationManager.DeleteAsync(id);
        // The login account is removed only after the organization itself is deleted, and only
        // when one was linked.
        if (organization.Value.UserId.HasValue)
        {
            await IdentityUserAppService.DeleteAsync(organization.Value.UserId.Value);
        }
        return Result.Ok(true).ToResultDto();
    }

    public async Task<ResultDto<OrganizationDto>> GetAsync(Guid id)
    {
        var entity = await OrganizationManager.GetAsync(id);
        if (entity.IsFailed) return Result.Fail<OrganizationDto>(entity.Errors).ToResultDto();

        return Result.Ok(entity.Value.ToOrganizationDto()).ToResultDto();
    }

    public async Task<ResultDto<PagedResultDto<OrganizationDto>>> GetListAsync(OrganizationGetListDto input)
    {
        // Builds a query from the list filters that has not run yet; the database is hit only by
        // CountAsync and ToListAsync below.
        var filteredQuery = ((
            await OrganizationManager.CreateFilteredQuery(input.ToOrganizationCreateFilteredQueryArgs())).Value);

        // Counting before sorting and paging keeps TotalCount the size of the whole filtered set:
        // with 45 matches, SkipCount 40 and MaxResultCount 10, Items holds 5 rows while TotalCount
        // is 45.
        var totalCount = await AsyncExecuter.CountAsync(filteredQuery);

        filteredQuery = filteredQuery.ApplySorting(input.Sorting).ApplyPaging(input.SkipCount, input.MaxResultCount);

        var entities = await AsyncExecuter.ToListAsync(filteredQuery);
        var dtos = new PagedResultDto<OrganizationDto>
        {
            Items = entities.Select(x => x.ToOrganizationDto()).ToList(),
            TotalCount = totalCount
        };

        return Result.Ok(dtos).ToResultDto();
    }

    public async Task<ResultDto<List<SelectTwoDto<Guid>>>> GetOrganizationSelectTwoListAsync()
    {
        var query = await OrganizationManager.GetQueryableAsync();

        // Only the id and name are selected in the query, and the list is neither sorted nor
        // paged.
        var organizationList = await query.Select(c => new SelectTwoDto<Guid>(c.Id)
        {
            Text = c.Name,
        }).ToListAsync();

        return Result.Ok(organizationList).ToResultDto();
    }

    /// <summary>
    /// Validates the phone number, loads the stored organization, settles which login it keeps or
    /// gains, updates an existing login, then saves the organization through the manager.
    /// </summary>
    public async Task<ResultDto<OrganizationDto>> UpdateAsync(Guid id, CreateUpdateOrganizationDto input)
    {
        if (!await MobileNumberValidationAsync(input.PhoneNumber))
            return Result.Fail<OrganizationDto>(Localizer["Organization:NorValidPhoneNumber"]).ToResultDto();

        var organizationResult = await OrganizationManager.GetAsync(id);
        if (organizationResult.IsFailed) return Result.Fail<OrganizationDto>(organizationResult.Errors).ToResultDto();

        var organizationEntity = organizationResult.Value;
        // The stored user id overrides whatever the caller sent, so a request cannot point the
        // organization at another account.
        input.UserId = organizationEntity.UserId;
        // A login is created only when portal access is requested and none is linked yet; turning
        // AccessPortal off leaves an existing login in place.
        if (input.AccessPortal && !organizationEntity.UserId.HasValue)
        {
            Guid createdUserId = await CreateOrganizationUserAsync(input);
            if (createdUserId == Guid.Empty)
                return Result.Fail<OrganizationDto>(Localizer["Organization:FailedToCreateOrganizationUser"]).ToResultDto();

            input.UserId = createdUserId;
        }

        // This tests the id stored before this call, so a login just created above is not updated
        // again, while a login linked earlier gets the new username, email, phone and password.
        if (organizationEntity.UserId.HasValue)
        {
            input.UserId = organizationEntity.UserId;
            await UpdateOrganizationUserAsync(input);
        }

        // The args carry the final UserId, so a login created above is stored on the organization
        // here.
        var entity = await OrganizationManager.UpdateAsync(organizationEntity, input.ToUpdateOrganizationArgs());

        if (entity.IsFailed) return Result.Fail<OrganizationDto>(entity.Errors).ToResultDto();

        return Result.Ok(entity.ValueOrDefault.ToOrganizationDto()).ToResultDto();
    }

    /// <summary>
    /// Returns the edit-form shape, with the address flattened into separate fields and no password
    /// set.
    /// </summary>
    public async Task<ResultDto<CreateUpdateOrganizationDto>> GetOrganizationForUpdateAsync(Guid id)
    {
        var entity = await OrganizationManager.GetAsync(id);
        if (entity.IsFailed) return Result.Fail<CreateUpdateOrganizationDto>(entity.Errors).ToResultDto();

        return Result.Ok(entity.ValueOrDefault.ToCreateUpdateOrganizationDto()).ToResultDto();
    }

    #region private methods

    /// <summary>
    /// An empty or whitespace setting turns validation off and every number passes. Regex.IsMatch
    /// accepts a match anywhere in the string, so the configured pattern needs ^ and $ to check the
    /// whole number.
    /// </summary>
    private async Task<bool> MobileNumberValidationAsync(string phoneNumber)
    {
        var regex = await SettingProvider.GetOrNullAsync("adminpanel.MobileNumberRegex");
        if (string.IsNullOrWhiteSpace(regex))
            return true;

        return Regex.IsMatch(phoneNumber, regex);
    }

    /// <summary>
    /// Refuses a username or email already in use, finds or creates the role given to organization
    /// logins, then creates an active user with that role and the supplied password. Returns the
    /// new user's id, or Guid.Empty when the identity service returns null.
    /// </summary>
    private async Task<Guid> CreateOrganizationUserAsync(CreateUpdateOrganizationDto input)
    {
        var user = await GardenorIdentityUserLookupAppService.FindByUserNameAsync(input.LoginUserName);
        if (user is not null)
        {
            throw new UserFriendlyException(
                Localizer["ErrorCode:Adminpanel:410", "User", $"Username: {input.LoginUserName}"],
                "ErrorCode:Adminpanel:410", null, null, Microsoft.Extensions.Logging.LogLevel.Warning);
        }
        var emailUserCheck = await GardenorIdentityUserLookupAppService.FindByEmailAsync(input.Email);
        if (emailUserCheck is not null)
        {
            throw new UserFriendlyException(Localizer["ErrorCode:Adminpanel:410", "User", $"Email: {input.Email}"],
                "ErrorCode:Adminpanel:410", null, null, Microsoft.Extensions.Logging.LogLevel.Warning);
        }

        // The first role in the filtered list is used; when the list is empty, a public,
        // non-default role named organization is created and its name used instead, so later calls
        // find it.
        var roles = await IdentityRoleAppService.GetListAsync(new GetIdentityRolesInput() { Filter = "organization" });
        var roleName = roles.Items.Count > 0 ? roles.Items.FirstOrDefault()?.Name :
          (await IdentityRoleAppService.CreateAsync(new IdentityRoleCreateDto()
          {
              Name = "organization",
              IsDefault = false,
              IsPublic = true,
          })).Name;

        var createdUser = await IdentityUserAppService.CreateAsync(new IdentityUserCreateDto()
        {
            UserName = input.LoginUserName,
            Email = input.Email,
            PhoneNumber = input.PhoneNumber,
            IsActive = true,
            RoleNames = new[] { roleName },
            Password = input.Password
        });

        return createdUser?.Id ?? Guid.Empty;
    }
    /// <summary>
    /// Runs the same duplicate checks as creation, except that a match on the organization's own
    /// linked user is allowed, so saving unchanged details does not fail. The returned user is not
    /// inspected.
    /// </summary>
    private async Task UpdateOrganizationUserAsync(CreateUpdateOrganizationDto input)
    {
        var user = await GardenorIdentityUserLookupAppService.FindByUserNameAsync(input.LoginUserName);
        // input.UserId here is the stored id that UpdateAsync forced onto the input, so a caller
        // cannot widen the exemption.
        if (user is not null && user.Id != input.UserId)
        {
            throw new UserFriendlyException(
                Localizer["ErrorCode:Adminpanel:410", "User", $"Username: {input.LoginUserName}"],
                "ErrorCode:Adminpanel:410", null, null, Microsoft.Extensions.Logging.LogLevel.Warning);
        }
        var emailUserCheck = await GardenorIdentityUserLookupAppService.FindByEmailAsync(input.Email);
        if (emailUserCheck is not null && emailUserCheck.Id != input.UserId)
        {
            throw new UserFriendlyException(Localizer["ErrorCode:Adminpanel:410", "User", $"Email: {input.Email}"],
                "ErrorCode:Adminpanel:410", null, null, Microsoft.Extensions.Logging.LogLevel.Warning);
        }

        // UpdateAsync calls this only when the stored id has a value, so UserId.Value does not
        // throw here.
        var updatedUser = await IdentityUserAppService.UpdateAsync(input.UserId.Value, new IdentityUserUpdateDto
        {
            Email = input.Email,
            PhoneNumber = input.PhoneNumber,
            UserName = input.LoginUserName,
            Password = input.Password
        });
    }

    #endregion private methods
}
