// Stand-in for ABP's CrudAppService and ICrudAppService (Volo.Abp.Ddd.Application, not served by
// NuGet): get, paged and sorted list, create, update and delete of one entity through its
// repository, mapping with the object mapper.
using System.Linq.Dynamic.Core;
using Volo.Abp.Application.Dtos;
using Volo.Abp.Domain.Entities;
using Volo.Abp.Domain.Repositories;

namespace Volo.Abp.Application.Services
{
    public interface ICrudAppService<TEntityDto, in TKey, in TGetListInput, in TCreateInput, in TUpdateInput> : IApplicationService
    {
        Task<TEntityDto> GetAsync(TKey id);

        Task<PagedResultDto<TEntityDto>> GetListAsync(TGetListInput input);

        Task<TEntityDto> CreateAsync(TCreateInput input);

        Task<TEntityDto> UpdateAsync(TKey id, TUpdateInput input);

        Task DeleteAsync(TKey id);
    }

    /// <summary>
    /// No permission is checked here, whereas ABP's CRUD service checks any policy named for get,
    /// list, create, update or delete.
    /// </summary>
    public abstract class CrudAppService<TEntity, TEntityDto, TKey, TGetListInput, TCreateInput, TUpdateInput>
        : ApplicationService, ICrudAppService<TEntityDto, TKey, TGetListInput, TCreateInput, TUpdateInput>
        where TEntity : class, IEntity<TKey>
        where TEntityDto : IEntityDto<TKey>
    {
        protected IRepository<TEntity, TKey> Repository { get; }

        protected CrudAppService(IRepository<TEntity, TKey> repository)
        {
            Repository = repository;
        }

        public virtual async Task<TEntityDto> GetAsync(TKey id) =>
            ObjectMapper.Map<TEntity, TEntityDto>(await Repository.GetAsync(id));

        public virtual async Task<PagedResultDto<TEntityDto>> GetListAsync(TGetListInput input)
        {
            var query = await CreateFilteredQueryAsync(input);
            var totalCount = await AsyncExecuter.CountAsync(query);

            // Sorting and paging are read only from these two DTO classes, not from ABP's request
            // interfaces, and no sorting always means order by Id, whereas ABP puts entities with
            // a creation time newest first.
            query = input is PagedAndSortedResultRequestDto { Sorting: { Length: > 0 } sorting }
                ? query.OrderBy(sorting)
                : query.OrderBy(e => e.Id);
            if (input is PagedResultRequestDto paged)
            {
                query = query.Skip(paged.SkipCount).Take(paged.MaxResultCount);
            }

            var entities = await AsyncExecuter.ToListAsync(query);
            return new PagedResultDto<TEntityDto>(totalCount, entities.Select(e => ObjectMapper.Map<TEntity, TEntityDto>(e)).ToList());
        }

        public virtual async Task<TEntityDto> CreateAsync(TCreateInput input)
        {
            var entity = ObjectMapper.Map<TCreateInput, TEntity>(input);
            var idProperty = typeof(TEntity).GetProperty(nameof(IEntity<TKey>.Id))!;
            if (idProperty.GetValue(entity) is Guid id && id == Guid.Empty)
            {
                idProperty.SetValue(entity, GuidGenerator.Create());
            }

            await Repository.InsertAsync(entity, autoSave: true);
            return ObjectMapper.Map<TEntity, TEntityDto>(entity);
        }

        public virtual async Task<TEntityDto> UpdateAsync(TKey id, TUpdateInput input)
        {
            var entity = await Repository.GetAsync(id);
            // The entity named by the path is updated: an update DTO that carries an id gets the path's id
            // before it is mapped.
            if (input != null && typeof(TUpdateInput).GetProperty(nameof(IEntity<TKey>.Id)) is { CanWrite: true } idProperty && idProperty.PropertyType == typeof(TKey))
            {
                idProperty.SetValue(input, id);
            }

            ObjectMapper.Map(input, entity);
            await Repository.UpdateAsync(entity, autoSave: true);
            return ObjectMapper.Map<TEntity, TEntityDto>(entity);
        }

        public virtual Task DeleteAsync(TKey id) => Repository.DeleteAsync(id, autoSave: true);

        protected virtual Task<IQueryable<TEntity>> CreateFilteredQueryAsync(TGetListInput input) => Repository.GetQueryableAsync();
    }
}
