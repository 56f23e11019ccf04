/*
 * Application contract for provider categories: create, read, update, delete, paged listing, a
 * call that returns a default category, and lookups for select lists, the edit form and term
 * autocomplete. Results come wrapped in ResultDto, except delete, which returns a bare Task.
 */
using gardenor.lims.adminpanel.PagedResultToSelectTwo;

namespace gardenor.lims.adminpanel.ProviderCategory;

public interface IProviderCategoryAppService : IApplicationService
{
    Task<ResultDto<ProviderCategoryDto>> CreateAsync(CreateUpdateProviderCategoryDto input);

    Task DeleteAsync(Guid id);

    Task<ResultDto<ProviderCategoryDto>> GetAsync(Guid id);

    Task<ResultDto<ProviderCategoryDto>> GetDefaultProviderCategoryAsync();

    Task<ResultDto<ProviderCategoryDto>> UpdateAsync(Guid id, CreateUpdateProviderCategoryDto input);

    Task<ResultDto<PagedResultDto<ProviderCategoryDto>>> GetListAsync(ProviderCategoryGetListDto input);

    Task<ResultDto<List<SelectTwoDto<Guid>>>> GetProviderCategoriesSelectTwoListAsync();

    Task<ResultDto<CreateUpdateProviderCategoryDto>> GetProviderCategoryForUpdateAsync(Guid id);

    Task<ResultDto<PagedResultSelectDto<SelectTwoDto<Guid>>>> GetProviderCategoryNamesForAutoCompleteAsync(string term);
}
