/*
 * Application operations on cities: get one, list a state's cities page by page, select options
 * for a state, create, rename and delete; UpdateCityDto carries only the name.
 */
using gardenor.lims.adminpanel.PagedResultToSelectTwo;

namespace gardenor.lims.adminpanel.City;

public interface ICityAppService : IApplicationService
{
    Task<ResultDto<CityDto>> GetAsync(Guid id);

    Task<ResultDto<PagedResultDto<CityDto>>> GetListAsync(CityGetListDto input);

    Task<ResultDto<List<SelectTwoDto<Guid>>>> GetCitiesSelectTwoListByStateIdAsync(Guid stateId);

    Task<ResultDto<CityDto>> CreateAsync(CreateCityDto input);

    Task<ResultDto<CityDto>> UpdateAsync(Guid id, UpdateCityDto input);

    Task DeleteAsync(Guid id);
}
