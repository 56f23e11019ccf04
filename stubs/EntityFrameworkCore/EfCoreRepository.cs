// Stand-in for ABP's Volo.Abp.EntityFrameworkCore repository (not served by NuGet): one generic
// EF Core repository over the DbContext of the current unit of work.
using System.Linq.Expressions;
using Microsoft.EntityFrameworkCore;
using Volo.Abp.DependencyInjection;
using Volo.Abp.Domain.Entities;
using Volo.Abp.Domain.Repositories;
using Volo.Abp.Uow;

namespace Volo.Abp.EntityFrameworkCore
{
    public class EfCoreRepository<TEntity> : IRepository<TEntity> where TEntity : class
    {
        protected IUnitOfWorkManager UnitOfWorkManager { get; }

        protected IServiceProvider ServiceProvider { get; }

        public EfCoreRepository(IUnitOfWorkManager unitOfWorkManager, IServiceProvider serviceProvider)
        {
            UnitOfWorkManager = unitOfWorkManager;
            ServiceProvider = serviceProvider;
        }

        // The DbContext of the ambient unit of work, or of this scope when there is none.
        public virtual DbContext GetDbContext() =>
            (UnitOfWorkManager.Current as IUnitOfWorkWithDbContext)?.GetDbContext()
            ?? ServiceProvider.GetRequiredService<DbContext>();

        public Task<DbSet<TEntity>> GetDbSetAsync() => Task.FromResult(GetDbContext().Set<TEntity>());

        public virtual async Task<IQueryable<TEntity>> GetQueryableAsync() => await GetDbSetAsync();

        /// <summary>
        /// includeDetails is ignored here and in FindAsync and GetAsync. In ABP, true adds the
        /// includes the entity's WithDetails defines, so in this stub navigations are not loaded by
        /// these calls.
        /// </summary>
        public virtual async Task<List<TEntity>> GetListAsync(bool includeDetails = false, CancellationToken cancellationToken = default) =>
            await (await GetDbSetAsync()).ToListAsync(cancellationToken);

        public virtual async Task<List<TEntity>> GetListAsync(Expression<Func<TEntity, bool>> predicate, bool includeDetails = false, CancellationToken cancellationToken = default) =>
            await (await GetDbSetAsync()).Where(predicate).ToListAsync(cancellationToken);

        public virtual async Task<TEntity> InsertAsync(TEntity entity, bool autoSave = false, CancellationToken cancellationToken = default)
        {
            var dbContext = GetDbContext();
            await dbContext.Set<TEntity>().AddAsync(entity, cancellationToken);
            if (autoSave)
            {
                await dbContext.SaveChangesAsync(cancellationToken);
            }

            return entity;
        }

        public virtual async Task<TEntity> UpdateAsync(TEntity entity, bool autoSave = false, CancellationToken cancellationToken = default)
        {
            var dbContext = GetDbContext();
            if (dbContext.Entry(entity).State == EntityState.Detached)
            {
                dbContext.Update(entity);
            }

            if (autoSave)
            {
                await dbContext.SaveChangesAsync(cancellationToken);
            }

            return entity;
        }

        public virtual async Task DeleteAsync(TEntity entity, bool autoSave = false, CancellationToken cancellationToken = default)
        {
            var dbContext = GetDbContext();
            dbContext.Set<TEntity>().Remove(entity);
            if (autoSave)
            {
                await dbContext.SaveChangesAsync(cancellationToken);
            }
        }

        public virtual async Task<long> GetCountAsync(CancellationToken cancellationToken = default) =>
            await (await GetDbSetAsync()).LongCountAsync(cancellationToken);
    }

    public class EfCoreRepository<TEntity, TKey> : EfCoreRepository<TEntity>, IRepository<TEntity, TKey>
        where TEntity : class, IEntity<TKey>
    {
        public EfCoreRepository(IUnitOfWorkManager unitOfWorkManager, IServiceProvider serviceProvider)
            : base(unitOfWorkManager, serviceProvider)
        {
        }

        public virtual async Task<TEntity> GetAsync(TKey id, bool includeDetails = true, CancellationToken cancellationToken = default) =>
            await FindAsync(id, includeDetails, cancellationToken) ?? throw new EntityNotFoundException(typeof(TEntity), id);

        // An entity added in this unit of work and not saved yet is found too, as DbSet.Find finds it.
        public virtual async Task<TEntity?> FindAsync(TKey id, bool includeDetails = true, CancellationToken cancellationToken = default) =>
            GetDbContext().ChangeTracker.Entries<TEntity>()
                .FirstOrDefault(e => e.State == EntityState.Added && EqualityComparer<TKey>.Default.Equals(e.Entity.Id, id))?.Entity
            ?? await (await GetDbSetAsync()).FirstOrDefaultAsync(IdEquals(id), cancellationToken);

        private static Expression<Func<TEntity, bool>> IdEquals(TKey id)
        {
            var entity = Expression.Parameter(typeof(TEntity), "e");
            var key = Expression.Property(Expression.Constant(new KeyHolder { Id = id }), nameof(KeyHolder.Id));
            return Expression.Lambda<Func<TEntity, bool>>(Expression.Equal(Expression.Property(entity, nameof(IEntity<TKey>.Id)), key), entity);
        }

        private sealed class KeyHolder
        {
            public TKey Id { get; set; }
        }

        public virtual async Task DeleteAsync(TKey id, bool autoSave = false, CancellationToken cancellationToken = default)
        {
            var entity = await FindAsync(id, cancellationToken: cancellationToken);
            if (entity != null)
            {
                await DeleteAsync(entity, autoSave, cancellationToken);
            }
        }
    }
}
