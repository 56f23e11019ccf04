// Stand-in for ABP's Volo.Abp.Ddd.Domain repositories (not served by NuGet): the repository
// interfaces the code calls. EfCoreRepository (EntityFrameworkCore/) is the one implementation.
using System.Linq.Expressions;
using Volo.Abp.Domain.Entities;

namespace Volo.Abp.Domain.Repositories
{
    public interface IRepository<TEntity> where TEntity : class
    {
        Task<IQueryable<TEntity>> GetQueryableAsync();

        Task<List<TEntity>> GetListAsync(bool includeDetails = false, CancellationToken cancellationToken = default);

        Task<List<TEntity>> GetListAsync(Expression<Func<TEntity, bool>> predicate, bool includeDetails = false, CancellationToken cancellationToken = default);

        Task<TEntity> InsertAsync(TEntity entity, bool autoSave = false, CancellationToken cancellationToken = default);

        Task<TEntity> UpdateAsync(TEntity entity, bool autoSave = false, CancellationToken cancellationToken = default);

        Task DeleteAsync(TEntity entity, bool autoSave = false, CancellationToken cancellationToken = default);

        Task<long> GetCountAsync(CancellationToken cancellationToken = default);
    }

    public interface IRepository<TEntity, TKey> : IRepository<TEntity> where TEntity : class, IEntity<TKey>
    {
        Task<TEntity> GetAsync(TKey id, bool includeDetails = true, CancellationToken cancellationToken = default);

        Task<TEntity?> FindAsync(TKey id, bool includeDetails = true, CancellationToken cancellationToken = default);

        Task DeleteAsync(TKey id, bool autoSave = false, CancellationToken cancellationToken = default);
    }

    public static class RepositoryAsyncExtensions
    {
        public static async Task<bool> AnyAsync<TEntity>(this IRepository<TEntity> repository, Expression<Func<TEntity, bool>> predicate)
            where TEntity : class
        {
            // Unlike ABP, which runs this through the repository's async queryable executer, EF
            // Core's AnyAsync is called directly, so a queryable not backed by EF Core makes it
            // throw.
            return await Microsoft.EntityFrameworkCore.EntityFrameworkQueryableExtensions.AnyAsync(await repository.GetQueryableAsync(), predicate);
        }
    }
}
