/*
 * Declares the domain operations on GlabUserEntity: lookups, queryables, create, update, code
 * change, additional info, password reset, last-login stamping and delete. Most answers come in a
 * Result. The lookups by code, user name and user id may carry a null entity, while GetAsync by id
 * declares a non-null one. RemoveAdditionalInfoAsync and DeleteAsync return a bare Task, and
 * GetQueryableAsync returns an unwrapped query.
 */
using gardenor.lims.adminpanel.Args.AdditionalInfo;
using static gardenor.lims.adminpanel.Args.GlabUserArgs;

namespace gardenor.lims.adminpanel.GlabUser;

public interface IGlabUserManager
{
    Task<Result<GlabUserEntity>> GetAsync(Guid id);

    Task<Result<GlabUserEntity?>> GetGlabUserByCodeAsync(string code);

    Task<Result<GlabUserEntity?>> GetGlabUserByUserNameAsync(string userName);

    Task<Result<GlabUserEntity?>> GetGlabUserByUserIdAsync(Guid userId);

    Task<IQueryable<GlabUserEntity>> GetQueryableAsync();

    Task<Result<IQueryable<GlabUserEntity>>> CreateFilteredQuery(GlabUserCreateFilteredQueryArgs args);

    Task<Result<GlabUserEntity>> CreateAsync(GlabUserEntity glabUser);

    Task<Result<GlabUserEntity>> UpdateAsync(GlabUserEntity glabUser, UpdateGlabUserArgs args, bool isGlabUpdate);

    Task<Result<GlabUserEntity>> UpdateCodeAsync(GlabUserEntity glabUser, string code);

    Task<bool> CheckIfCodeIsNotUnique(Guid id, string code);

    Task<Result<GlabUserEntity>> AddAdditionalInfoAsync(GlabUserEntity glabUser, AddAdditionalInfoToGlabUserArgs args);

    Task RemoveAdditionalInfoAsync(GlabUserEntity glabUser);

    Task<Result> UpdateAdditionalInfoAsync(Guid glabUserId, UpdateAdditionalInfoValueObjectArgs args);

    Task<Result<GlabUserEntity>> ResetPasswordAsync(GlabUserEntity glabUser, string newPassword);

    Task<Result<GlabUserEntity>> UpdateLastLoginDateAsync(GlabUserEntity glabUser, DateTime lastLoginDate);

    Task DeleteAsync(Guid id);
}
