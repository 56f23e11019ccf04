/*
 * Application contract for phlebotomists: single and bulk create, read, paged list, delete,
 * select-list and autocomplete lookups, and the list of user ids linked to phlebotomists. There is
 * no update call.
 */
namespace gardenor.lims.adminpanel.Phlebotomist;

public interface IPhlebotomistAppService : IApplicationService
{
    Task<ResultDto<PhlebotomistDto>> CreateAsync(CreatePhlebotomistDto input);

    Task<ResultDto> CreateManyAsync(List<CreatePhlebotomistDto> input);

    Task<ResultDto<PhlebotomistDto>> GetAsync(Guid id);

    Task<ResultDto<PagedResultDto<PhlebotomistDto>>> GetListAsync(PhlebotomistGetListDto input);

    Task DeleteAsync(Guid id);

    Task<ResultDto<PagedResultSelectDto<SelectTwoDto<Guid>>>> GetPhlebotomistForAutoCompleteAsync(string term);

    Task<ResultDto<List<SelectTwoDto<Guid>>>> GetPhlebotomistSelectTwoListAsync();

    Task<ResultDto<List<Guid>>> GetPhlebotomistUserIdListAsync();
}
