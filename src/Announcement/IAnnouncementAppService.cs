/*
 * Announcement contract: the standard CRUD calls from ICrudAppService plus an autocomplete search
 * by term, a fetch of update input by id, and create and update calls that take an image.
 */
using gardenor.lims.adminpanel.PagedResultToSelectTwo;

namespace gardenor.lims.adminpanel.Announcement;

public interface IAnnouncementAppService :
    ICrudAppService<AnnouncementDto, Guid, AnnouncementGetListDto, CreateAnnouncementDto, UpdateAnnouncementDto>
{
    Task<PagedResultSelectDto<SelectTwoDto<Guid>>> GetAnnouncementListForAutoCompleteAsync(string term);

    Task<UpdateAnnouncementDto> GetUpdateAnnouncementDtoAsync(Guid id);

    Task<AnnouncementDto> CreateAnnouncementWithImageAsync(CreateAnnouncementDto input);

    Task<AnnouncementDto> UpdateAnnouncementWithImageAsync(UpdateAnnouncementDto input);
}
