/*
 * Application contract for currencies: read one, a paged filtered list, a select-box list, create,
 * update and delete, each result wrapped in ResultDto.
 */
namespace gardenor.lims.adminpanel.Currency;

public interface ICurrencyAppService : IApplicationService
{
    Task<ResultDto<CurrencyDto>> GetAsync(Guid id);

    Task<ResultDto<PagedResultDto<CurrencyDto>>> GetListAsync(CurrencyGetListDto input);

    Task<ResultDto<List<SelectTwoDto<Guid>>>> GetCurrenciesSelectTwoListAsync();

    Task<ResultDto<CurrencyDto>> CreateAsync(CreateUpdateCurrencyDto input);

    Task<ResultDto<CurrencyDto>> UpdateAsync(Guid id, CreateUpdateCurrencyDto input);

    Task<ResultDto> DeleteAsync(Guid id);
}
