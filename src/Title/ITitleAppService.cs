/*
 * Application-service contract for titles, with the same operations as tags plus lookup by code;
 * each call except DeleteAsync reports its outcome as a ResultDto.
 */
using gardenor.lims.adminpanel.PagedResultToSelectTwo;

namespace gardenor.lims.adminpanel.Title;

public interface ITitleAppService : IApplicationService
{
    Task<ResultDto<TitleDto>> GetAsync(Guid id);

    Task<ResultDto<TitleDto>> GetByCodeAsync(string code);

    Task<ResultDto<PagedResultDto<TitleDto>>> GetListAsync(TitleGetListDto input);

    Task<ResultDto<List<SelectTwoDto<Guid>>>> GetTitlesSelectTwoList();

    Task<ResultDto<TitleDto>> CreateAsync(CreateTitleDto input);

    Task<ResultDto<TitleDto>> UpdateAsync(Guid id, UpdateTitleDto input);

    Task DeleteAsync(Guid id);
}
