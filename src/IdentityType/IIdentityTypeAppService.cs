/*
 * Declares identity-type operations: create, read, update, delete, a paged list filtered by name,
 * a full select list and a term-based autocomplete.
 */
using gardenor.lims.adminpanel.PagedResultToSelectTwo;

namespace gardenor.lims.adminpanel.IdentityType;

public interface IIdentityTypeAppService : IApplicationService
{
    Task<ResultDto<IdentityTypeDto>> CreateAsync(CreateUpdateIdentityTypeDto input);

    /// <summary>
    /// DeleteAsync alone returns a bare Task instead of a ResultDto.
    /// </summary>
    Task DeleteAsync(Guid id);

    Task<ResultDto<IdentityTypeDto>> GetAsync(Guid id);

    Task<ResultDto<IdentityTypeDto>> UpdateAsync(Guid id, CreateUpdateIdentityTypeDto input);

    Task<ResultDto<PagedResultDto<IdentityTypeDto>>> GetListAsync(IdentityTypeGetListDto input);

    Task<ResultDto<List<SelectTwoDto<Guid>>>> GetIdentityTypesSelectTwoListAsync();

    /// <summary>
    /// Returns only the editable Name of one type, in the create-update shape.
    /// </summary>
    Task<ResultDto<CreateUpdateIdentityTypeDto>> GetIdentityTypeForUpdateAsync(Guid id);

    Task<ResultDto<PagedResultSelectDto<SelectTwoDto<Guid>>>> GetIdentityTypeNamesForAutoCompleteAsync(string term);
}
