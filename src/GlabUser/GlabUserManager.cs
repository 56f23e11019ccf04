/*
 * Loads, filters, creates and changes staff users for the application layer, wrapping most results
 * in Result so callers can test success. Lookups by code or user name fail with the localized 414
 * error when nothing matches, while lookup by login user returns Ok with null. Changes go through
 * the entity's own methods and are then saved with the repository, and UpdateAsync also announces
 * a changed attachment list on the local event bus.
 */
using gardenor.lims.adminpanel.Args.AdditionalInfo;
using static gardenor.lims.adminpanel.Args.GlabUserArgs;
using gardenor.lims.adminpanel.LocalEventArgs.Shared;
using gardenor.lims.adminpanel.Localization;
using Volo.Abp.DependencyInjection;
using Volo.Abp.Domain.Repositories;
using Volo.Abp.EventBus.Local;

namespace gardenor.lims.adminpanel.GlabUser;

public class GlabUserManager : IGlabUserManager, ITransientDependency
{
    /// <summary>
    /// Holds the staff user rows; every read and write here goes through it.
    /// </summary>
    private readonly IRepository<GlabUserEntity, Guid> GlabUserRepository;
    /// <summary>
    /// Builds the 414 not-found message, filled with the entity name and the key looked up.
    /// </summary>
    private readonly IStringLocalizer<adminpanelResource> Localizer;
    /// <summary>
    /// Raises AttachementUpdatedEto after an update changes the attachment list.
    /// </summary>
    private readonly ILocalEventBus LocalEventBus;

    public GlabUserManager(IRepository<GlabUserEntity, Guid> glabUserRepository, IStringLocalizer<adminpanelResource> localizer,
        ILocalEventBus localEventBus)
    {
        GlabUserRepository = glabUserRepository;
        Localizer = localizer;
        LocalEventBus = localEventBus;
    }

    // An unknown id throws EntityNotFoundException from the repository.
    public async Task<Result<GlabUserEntity>> GetAsync(Guid id) => Result.Ok(await GlabUserRepository.GetAsync(id));

    // Fails when no staff user has the code.
    public async Task<Result<GlabUserEntity?>> GetGlabUserByCodeAsync(string code) =>
        NotFoundIfNull(await FirstOrDefaultAsync(u => u.Code == code), $"Code: {code}");

    // Fails when no staff user has the user name.
    public async Task<Result<GlabUserEntity?>> GetGlabUserByUserNameAsync(string userName) =>
        NotFoundIfNull(await FirstOrDefaultAsync(u => u.UserName == userName), $"UserName: {userName}");

    // Ok(null) when the login user is no staff user: callers test the value for null.
    public async Task<Result<GlabUserEntity?>> GetGlabUserByUserIdAsync(Guid userId) =>
        Result.Ok(await FirstOrDefaultAsync(u => u.UserId == userId));

    /// <summary>
    /// Gives the unfiltered query, for callers that add their own conditions.
    /// </summary>
    public Task<IQueryable<GlabUserEntity>> GetQueryableAsync() => GlabUserRepository.GetQueryableAsync();

    // Only the filters that are set apply.
    public async Task<Result<IQueryable<GlabUserEntity>>> CreateFilteredQuery(GlabUserCreateFilteredQueryArgs args)
    {
        // Each WhereIf adds its condition only when its filter has a value, and all added
        // conditions must hold; text filters match by substring, so UserName "ann" finds "joanna".
        // Roles keeps a user with any of the listed roles in any branch, and BranchIds one with a
        // role entry in any listed branch.
        var query = await GlabUserRepository.GetQueryableAsync();
        return Result.Ok(query
            .WhereIf(args.Ids is { Count: > 0 }, u => args.Ids!.Contains(u.Id))
            .WhereIf(args.UserIds is { Count: > 0 }, u => args.UserIds!.Contains(u.UserId))
            .WhereIf(!string.IsNullOrWhiteSpace(args.UserName), u => u.UserName.Contains(args.UserName!))
            .WhereIf(!string.IsNullOrWhiteSpace(args.Email), u => u.Email.Contains(args.Email!))
            .WhereIf(!string.IsNullOrWhiteSpace(args.Name), u => u.GivenName.Contains(args.Name!)
                || u.MiddleName.Contains(args.Name!) || u.LastName.Contains(args.Name!))
            .WhereIf(!string.IsNullOrWhiteSpace(args.PhoneNumber), u => u.PhoneNumber.Contains(args.PhoneNumber!))
            .WhereIf(args.IsActive.HasValue, u => u.IsActive == args.IsActive)
            .WhereIf(!string.IsNullOrWhiteSpace(args.EmployeeID), u => u.EmployeeID.Contains(args.EmployeeID!))
            .WhereIf(!string.IsNullOrWhiteSpace(args.IdentityNumber), u => u.IdentityNumber.Contains(args.IdentityNumber!))
            .WhereIf(args.Roles is { Count: > 0 }, u => u.UserBranchRoles.Any(b => b.Roles.Any(r => args.Roles!.Contains(r))))
            .WhereIf(args.BranchIds is { Count: > 0 }, u => u.UserBranchRoles.Any(b => args.BranchIds!.Contains(b.AuthorityBranchId))));
    }

    // A user without a code gets the next number; the app service then puts a "U" before it.
    public async Task<Result<GlabUserEntity>> CreateAsync(GlabUserEntity glabUser)
    {
        if (string.IsNullOrWhiteSpace(glabUser.Code))
        {
            // The count is of the users the repository sees now; with 4 users the new code is "5".
            glabUser.SetCode((await GlabUserRepository.GetCountAsync() + 1).ToString());
        }

        return Result.Ok(await GlabUserRepository.InsertAsync(glabUser));
    }

    // GLAB names the user by its code without the "U", so a GLAB update keeps the stored code. Removed
    // attachments go to AttachementUpdatedEventHandler, which deletes their files.
    public async Task<Result<GlabUserEntity>> UpdateAsync(GlabUserEntity glabUser, UpdateGlabUserArgs args, bool isGlabUpdate)
    {
        // Captured before Update, which swaps in a new list, so this still holds the old
        // attachment ids.
        var oldAttachments = glabUser.Attachments;
        if (!isGlabUpdate && !string.IsNullOrWhiteSpace(args.Code))
        {
            glabUser.SetCode(args.Code);
        }

        glabUser.Update(args);
        await GlabUserRepository.UpdateAsync(glabUser);
        // SequenceEqual compares order too: ["a","b"] changing to ["b","a"] still publishes the
        // event.
        if (!oldAttachments.SequenceEqual(glabUser.Attachments))
        {
            await LocalEventBus.PublishAsync(new AttachementUpdatedEto
            {
                TenantId = glabUser.TenantId ?? Guid.Empty,
                OldAttachementList = oldAttachments,
                NewAttachementList = glabUser.Attachments
            });
        }

        return Result.Ok(glabUser);
    }

    public async Task<Result<GlabUserEntity>> UpdateCodeAsync(GlabUserEntity glabUser, string code)
    {
        glabUser.SetCode(code);
        return Result.Ok(await GlabUserRepository.UpdateAsync(glabUser));
    }

    /// <summary>
    /// True when another user already has the code; the user's own row is left out, so saving its
    /// current code is no clash.
    /// </summary>
    public Task<bool> CheckIfCodeIsNotUnique(Guid id, string code) => GlabUserRepository.AnyAsync(u => u.Code == code && u.Id != id);

    public async Task<Result<GlabUserEntity>> AddAdditionalInfoAsync(GlabUserEntity glabUser, AddAdditionalInfoToGlabUserArgs args)
    {
        glabUser.SetAdditionalInfo(args.AdditionalInfo);
        return Result.Ok(await GlabUserRepository.UpdateAsync(glabUser));
    }

    // Also called on a user just deleted, so the tracked entity is changed without an update.
    public Task RemoveAdditionalInfoAsync(GlabUserEntity glabUser)
    {
        glabUser.RemoveAdditionalInfo();
        return Task.CompletedTask;
    }

    public async Task<Result> UpdateAdditionalInfoAsync(Guid glabUserId, UpdateAdditionalInfoValueObjectArgs args)
    {
        // Unlike GetAsync, an unknown id gives a failed result instead of an exception.
        var glabUser = await GlabUserRepository.FindAsync(glabUserId);
        if (glabUser == null)
        {
            return Result.Fail(Localizer["ErrorCode:Adminpanel:414", "GlabUser", glabUserId]);
        }

        glabUser.UpdateAdditionalInfoType(args);
        await GlabUserRepository.UpdateAsync(glabUser);
        return Result.Ok();
    }

    // The login user's password is changed by the caller; the staff user keeps a copy for GLAB.
    public async Task<Result<GlabUserEntity>> ResetPasswordAsync(GlabUserEntity glabUser, string newPassword)
    {
        // Stores the new password as given; no hashing happens here.
        glabUser.SetPassword(newPassword);
        return Result.Ok(await GlabUserRepository.UpdateAsync(glabUser));
    }

    public async Task<Result<GlabUserEntity>> UpdateLastLoginDateAsync(GlabUserEntity glabUser, DateTime lastLoginDate)
    {
        glabUser.SetLastLoginDate(lastLoginDate);
        return Result.Ok(await GlabUserRepository.UpdateAsync(glabUser));
    }

    public Task DeleteAsync(Guid id) => GlabUserRepository.DeleteAsync(id);

    /// <summary>
    /// Runs the predicate as an async query over the repository's queryable and returns the first
    /// match or null.
    /// </summary>
    private async Task<GlabUserEntity?> FirstOrDefaultAsync(System.Linq.Expressions.Expression<Func<GlabUserEntity, bool>> predicate) =>
        await (await GlabUserRepository.GetQueryableAsync()).FirstOrDefaultAsync(predicate);

    /// <summary>
    /// The key shows what was looked up in the message, as in "Code: 12".
    /// </summary>
    private Result<GlabUserEntity?> NotFoundIfNull(GlabUserEntity? glabUser, string key) => glabUser != null
        ? Result.Ok<GlabUserEntity?>(glabUser)
        : Result.Fail<GlabUserEntity?>(Localizer["ErrorCode:Adminpanel:414", "GlabUser", key]);
}
