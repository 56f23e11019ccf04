/*
 * Application contract for additional info types: get one, a paged list, create, and update by id,
 * plus a select list and a full list keyed by a record kind code. Each reply is wrapped in
 * ResultDto.
 */
namespace gardenor.lims.adminpanel.AdditionalInfoType;

public interface IAdditionalInfoTypeAppService : IApplicationService
{
    Task<ResultDto<AdditionalInfoTypeDto>> GetAsync(Guid id);

    Task<ResultDto<PagedResultDto<AdditionalInfoTypeDto>>> GetListAsync(AdditionalInfoTypeGetListDto input);

    Task<ResultDto<List<SelectTwoDto<Guid>>>> GetAdditionalInfoTypesSelectTwoListAsync(string entityType);

    Task<ResultDto<List<AdditionalInfoTypeDto>>> GetAdditionalInfoTypesListAsync(string entityType);

    Task<ResultDto<AdditionalInfoTypeDto>> CreateAsync(CreateAdditionalInfoTypeDto input);

    Task<ResultDto<AdditionalInfoTypeDto>> UpdateAsync(Guid id, UpdateAdditionalInfoTypeDto input);
}
