/*
 * Declares the main price list operations offered to callers, each answer wrapped in ResultDto.
 * They cover reads by id or name, a paged filtered list, a SelectTwoDto list and the paged log,
 * along with create, update, activate, deactivate and delete by id.
 */
namespace gardenor.lims.adminpanel.MainPriceList;

public interface IMainPriceListAppService : IApplicationService
{
    Task<ResultDto<MainPriceListDto>> GetAsync(Guid id);

    Task<ResultDto<MainPriceListDto>> GetMainPriceListByNameAsync(string name);

    Task<ResultDto<PagedResultDto<MainPriceListDto>>> GetListAsync(MainPriceListGetListDto input);

    Task<ResultDto<List<SelectTwoDto<Guid>>>> GetMainPriceListsSelectTwoListAsync();

    Task<ResultDto<PagedResultDto<MainPriceListLogDto>>> GetMainPriceListLogListAsync(MainPriceListLogGetListDto input);

    Task<ResultDto<MainPriceListDto>> CreateAsync(CreateMainPriceListDto input);

    Task<ResultDto<MainPriceListDto>> UpdateAsync(Guid id, UpdateMainPriceListDto input);

    Task<ResultDto> DeactivateMainPriceListAsync(Guid id);

    Task<ResultDto> ActivateMainPriceListAsync(Guid id);

    Task<ResultDto> DeleteAsync(Guid id);
}
