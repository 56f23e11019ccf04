/*
 * Application contract for refund reasons. Unlike the other services here, only the paged list
 * comes wrapped in ResultDto; get, create, update and the select list return plain values.
 */
using gardenor.lims.adminpanel.PagedResultToSelectTwo;

namespace gardenor.lims.adminpanel.RefundReason;

public interface IRefundReasonAppService : IApplicationService
{
    Task<RefundReasonDto> GetAsync(Guid id);

    Task<ResultDto<PagedResultDto<RefundReasonDto>>> GetListAsync(RefundReasonGetListDto input);

    Task<RefundReasonDto> CreateAsync(CreateUpdateRefundReasonDto input);

    Task<RefundReasonDto> UpdateAsync(Guid id, CreateUpdateRefundReasonDto input);

    Task<List<SelectTwoDto<Guid>>> GetSelectTwoListAsync();

    Task DeleteAsync(Guid id);
}
