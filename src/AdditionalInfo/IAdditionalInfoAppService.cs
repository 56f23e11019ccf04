/*
 * Application contract for additional info fields: get one by id, get a paged list, get a select
 * list, and create; each reply is wrapped in ResultDto.
 */
namespace gardenor.lims.adminpanel.AdditionalInfo;

public interface IAdditionalInfoAppService : IApplicationService
{
    Task<ResultDto<AdditionalInfoDto>> GetAsync(Guid id);

    Task<ResultDto<PagedResultDto<AdditionalInfoDto>>> GetListAsync(AdditionalInfoGetListDto input);

    Task<ResultDto<List<SelectTwoDto<Guid>>>> GetAdditionalInfoSelectTwoListAsync();

    Task<ResultDto<AdditionalInfoDto>> CreateAsync(CreateAdditionalInfoDto input);
}
