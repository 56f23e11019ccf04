/*
 * Application-service contract for tags: lookup by id, a paged filtered list, an id and name list
 * for select boxes, create, update and delete, with every call except delete returning a
 * ResultDto.
 */
using gardenor.lims.adminpanel.PagedResultToSelectTwo;

namespace gardenor.lims.adminpanel.Tag;

public interface ITagAppService : IApplicationService
{
    Task<ResultDto<TagDto>> GetAsync(Guid id);

    Task<ResultDto<PagedResultDto<TagDto>>> GetListAsync(TagGetListDto input);

    Task<ResultDto<List<SelectTwoDto<Guid>>>> GetTagsSelectTwoList();

    Task<ResultDto<TagDto>> CreateAsync(CreateTagDto input);

    Task<ResultDto<TagDto>> UpdateAsync(Guid id, UpdateTagDto input);

    Task DeleteAsync(Guid id);
}
