/*
 * Application operations on countries: get one, a paged and filtered list, select options for
 * every country, create, rename and delete, each keyed by the country's Guid id.
 */
using gardenor.lims.adminpanel.PagedResultToSelectTwo;

namespace gardenor.lims.adminpanel.Country;

public interface ICountryAppService : IApplicationService
{
    Task<ResultDto<CountryDto>> GetAsync(Guid id);

    Task<ResultDto<PagedResultDto<CountryDto>>> GetListAsync(CountryGetListDto input);

    Task<ResultDto<List<SelectTwoDto<Guid>>>> GetCountriesSelectTwoList();

    Task<ResultDto<CountryDto>> CreateAsync(CreateCountryDto input);

    Task<ResultDto<CountryDto>> UpdateAsync(Guid id, UpdateCountryDto input);

    Task DeleteAsync(Guid id);
}
