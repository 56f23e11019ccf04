/*
 * Declares the nationality operations offered to callers: create, read, update and delete, a
 * filtered and paged list, and option lists for select2 dropdowns and autocomplete. Every member
 * except DeleteAsync wraps its outcome in a ResultDto.
 */
using gardenor.lims.adminpanel.PagedResultToSelectTwo;

namespace gardenor.lims.adminpanel.Nationality;

public interface INationalityAppService : IApplicationService
{
    Task<ResultDto<NationalityDto>> CreateAsync(CreateUpdateNationalityDto input);

    Task DeleteAsync(Guid id);

    Task<ResultDto<NationalityDto>> GetAsync(Guid id);

    Task<ResultDto<NationalityDto>> UpdateAsync(Guid id, CreateUpdateNationalityDto input);

    Task<ResultDto<PagedResultDto<NationalityDto>>> GetListAsync(NationalityGetListDto input);

    Task<ResultDto<List<SelectTwoDto<Guid>>>> GetNationalitiesSelectTwoListAsync();

    Task<ResultDto<CreateUpdateNationalityDto>> GetNationalityForUpdateAsync(Guid id);

    Task<ResultDto<PagedResultSelectDto<SelectTwoDto<Guid>>>> GetNationalityNamesForAutoCompleteAsync(string term);
}
