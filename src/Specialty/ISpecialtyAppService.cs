/*
 * Application contract for specialties: read one, page a list, get a select list, create, update
 * and delete. Unlike the others, DeleteAsync returns a bare Task, not a ResultDto.
 */
using gardenor.lims.adminpanel.PagedResultToSelectTwo;

namespace gardenor.lims.adminpanel.Specialty;

public interface ISpecialtyAppService : IApplicationService
{
    Task<ResultDto<SpecialtyDto>> GetAsync(Guid id);

    Task<ResultDto<PagedResultDto<SpecialtyDto>>> GetListAsync(SpecialtyGetListDto input);

    Task<ResultDto<List<SelectTwoDto<Guid>>>> GetSpecialtiesSelectTwoListAsync();

    Task<ResultDto<SpecialtyDto>> CreateAsync(CreateSpecialtyDto input);

    Task<ResultDto<SpecialtyDto>> UpdateAsync(Guid id, UpdateSpecialtyDto input);

    Task DeleteAsync(Guid id);
}
