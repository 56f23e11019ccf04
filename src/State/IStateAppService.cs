/*
 * Application contract for states: read one, page a list, get a select list of one country's
 * states, create, update and delete. Only DeleteAsync returns a bare Task.
 */
using gardenor.lims.adminpanel.PagedResultToSelectTwo;

namespace gardenor.lims.adminpanel.State;

public interface IStateAppService : IApplicationService
{
    Task<ResultDto<StateDto>> GetAsync(Guid id);

    Task<ResultDto<PagedResultDto<StateDto>>> GetListAsync(StateGetListDto input);

    Task<ResultDto<List<SelectTwoDto<Guid>>>> GetStatesSelectTwoListByCountryIdAsync(Guid countryId);

    Task<ResultDto<StateDto>> CreateAsync(CreateStateDto input);

    Task<ResultDto<StateDto>> UpdateAsync(Guid id, UpdateStateDto input);

    Task DeleteAsync(Guid id);
}
