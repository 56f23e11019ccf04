/*
 * Declares the application operations on GLAB users. They cover lookups by id, GLAB code and user
 * name, paged lists, select lists and autocomplete, create, update, activation and deactivation,
 * and deletion. They also cover branch roles, password reset, sending a user's branches to GLAB
 * and a count comparison between GLAB and the admin panel. Every method wraps its answer in a
 * ResultDto.
 */
namespace gardenor.lims.adminpanel.GlabUser;

public interface IGlabUserAppService : IApplicationService
{
    Task<ResultDto<GlabUserDto>> GetAsync(Guid id);

    Task<ResultDto<GlabUserDto>> GetGlabUserByGlabCodeAsync(string code);

    Task<ResultDto<GlabUserDto>> GetGlabUserByGlabUserNameAsync(string userName);

    /// <summary>
    /// The counts come back in a GlabUserSyncSummaryDto; the token defaults to none, so callers may
    /// leave it out.
    /// </summary>
    Task<ResultDto<GlabUserSyncSummaryDto>> CompareGlabUsersCountInGlabAndAdminPanelAsync(CancellationToken cancellationToken = default);

    /// <summary>
    /// isMigrator defaults to false, so ordinary callers leave it out.
    /// </summary>
    Task<ResultDto<GlabUserDto>> CreateGlabUserAsync(CreateGlabUserDto input, bool isMigrator = false);

    Task<ResultDto<PagedResultDto<GlabUserDto>>> GetListAsync(GlabUserGetListDto input);

    Task<ResultDto<PagedResultSelectDto<SelectTwoDto<Guid>>>> GetUserNamesForAutoCompleteAsync(string term);

    Task<ResultDto<UpdateGlabUserDto>> GetUpdateGlabUserAsync(Guid id);

    Task<ResultDto<GlabUserDto>> ActivateUserAsync(Guid id);

    Task<ResultDto<GlabUserDto>> DeactivateUserAsync(Guid id);

    /// <summary>
    /// isGlabUpdate defaults to false here, while the manager's UpdateAsync takes the flag with no
    /// default.
    /// </summary>
    Task<ResultDto<GlabUserDto>> UpdateGlabUserAsync(Guid id, UpdateGlabUserDto input, bool isGlabUpdate = false);

    Task<ResultDto> DeleteGlabUserAsync(Guid id);

    Task<ResultDto<PagedResultDto<GlabUserBranchRolesDto>>> GetGlabUserBranchRoleDtoListAsync(Guid id);

    Task<ResultDto<PagedResultDto<GlabUserBranchRolesDto>>> GetGlabUserBranchRoleDtoListByUserIdAsync(Guid id);

    Task<ResultDto<List<string>>> GetGlabUserDefaultBranchRolesByUserIdAsync(Guid userId);

    Task<ResultDto<List<SelectTwoDto<Guid>>>> GetSelectTwoGlabUserListAsync();

    Task<ResultDto<List<SelectTwoDto<string>>>> GetGlabUserNameSelectListAsync();

    Task<ResultDto<GlabUserDto>> UpdateGlabUserAuthorityBranchRolesAsync(Guid userId);

    Task<ResultDto<GlabUserDto>> ResetPasswordAsync(ResetPasswordDto input);

    Task<ResultDto> UpdateUserBranchesInGlabAsync(UpdateGlabUserBranchesDto input);
}
