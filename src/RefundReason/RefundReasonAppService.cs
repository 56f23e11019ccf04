/*
 * Serves refund reasons straight from the generic repository, with no domain manager in between,
 * and maps entities to DTOs on the way out. Only the paged list is wrapped in a ResultDto; the
 * other methods return plain DTOs and let repository exceptions, such as one for a missing id,
 * propagate to the caller.
 */
using Volo.Abp.Domain.Repositories;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using FluentResults;
using gardenor.lims.adminpanel.PagedResultToSelectTwo;
using Volo.Abp.Application.Dtos;

namespace gardenor.lims.adminpanel.RefundReason
{

    public class RefundReasonAppService : adminpanelAppService, IRefundReasonAppService
    {
        /// <summary>
        /// The repository is resolved through LazyServiceProvider on access instead of being
        /// injected through a constructor.
        /// </summary>
        private IRepository<RefundReasonEntity, Guid> _repository => LazyServiceProvider.LazyGetRequiredService<IRepository<RefundReasonEntity, Guid>>();

        public async Task<RefundReasonDto> GetAsync(Guid id)
        {
            return (await _repository.GetAsync(id)).ToRefundReasonDto();
        }

        public async Task<ResultDto<PagedResultDto<RefundReasonDto>>> GetListAsync(
            RefundReasonGetListDto input)
        {
            // Null or whitespace input skips the filter. Otherwise matching is a trimmed,
            // lower-cased substring test, so the input " Late " matches the text "Sample late".
            var query = (await _repository.GetQueryableAsync()).WhereIf(!string.IsNullOrWhiteSpace(input.Text), x => x.Text.Trim().ToLower().Contains(input.Text.Trim().ToLower()));

            var totalCount = await AsyncExecuter.CountAsync(query);

            query = query.ApplySorting(input.Sorting);
            query = query.ApplyPaging(input.SkipCount, input.MaxResultCount);

            var entities = await AsyncExecuter.ToListAsync(query);

            return Result.Ok(new PagedResultDto<RefundReasonDto>
            {
                Items = entities.Select(x => x.ToRefundReasonDto()).ToList(),
                TotalCount = totalCount
            }).ToResultDto();
        }

        public async Task<RefundReasonDto> CreateAsync(CreateUpdateRefundReasonDto input)
        {
            var entity = RefundReasonEntity.Create(
                GuidGenerator.Create(),
                input.Text
            );
            return (await _repository.InsertAsync(entity)).ToRefundReasonDto();
        }

        public async Task<RefundReasonDto> UpdateAsync(Guid id, CreateUpdateRefundReasonDto input)
        {
            var entity = await _repository.GetAsync(id);

            // Update receives the loaded entity and the new text; its return value is what gets
            // saved and mapped.
            var updatedEntity = RefundReasonEntity.Update(entity, input.Text);
            return (await _repository.UpdateAsync(updatedEntity)).ToRefundReasonDto();
        }

        public async Task<List<SelectTwoDto<Guid>>> GetSelectTwoListAsync()
        {
            // Builds one option per refund reason, with the id as value and the text as label.
            return (await _repository.GetQueryableAsync()).Select(c => new SelectTwoDto<Guid>(c.Id) { Text = c.Text }).ToList();
        }

        public Task DeleteAsync(Guid id)
        {
            return _repository.DeleteAsync(id);
        }
    }
}
