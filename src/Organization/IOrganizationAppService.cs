/*
 * Declares the organization operations offered to callers: read one, a filtered page, select2
 * options, the values for an edit form, create, update and delete. Each wraps its outcome in a
 * ResultDto.
 */
namespace gardenor.lims.adminpanel.Organization;

public interface IOrganizationAppService : IApplicationService
{
    Task<ResultDto<OrganizationDto>> GetAsync(Guid id);

    Task<ResultDto<PagedResultDto<OrganizationDto>>> GetListAsync(OrganizationGetListDto input);

    Task<ResultDto<List<SelectTwoDto<Guid>>>> GetOrganizationSelectTwoListAsync();

    Task<ResultDto<CreateUpdateOrganizationDto>> GetOrganizationForUpdateAsync(Guid id);

    Task<ResultDto<OrganizationDto>> CreateAsync(CreateUpdateOrganizationDto input);

    Task<ResultDto<OrganizationDto>> UpdateAsync(Guid id, CreateUpdateOrganizationDto input);

    Task<ResultDto<bool>> DeleteAsync(Guid id);
}
