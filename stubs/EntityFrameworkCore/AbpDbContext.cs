// Stand-in for ABP's Volo.Abp.EntityFrameworkCore package (not served by NuGet): a DbContext base
// that filters IMultiTenant entities by the current tenant, sets TenantId on insert and raises
// EntityVersion on update; the module registers the generic repositories.
using System.Linq.Expressions;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Infrastructure;
using Volo.Abp.Auditing;
using Volo.Abp.Domain.Repositories;
using Volo.Abp.Modularity;
using Volo.Abp.MultiTenancy;

namespace Volo.Abp.EntityFrameworkCore
{
    public abstract class AbpDbContext<TDbContext> : DbContext where TDbContext : DbContext
    {
        protected AbpDbContext(DbContextOptions<TDbContext> options) : base(options)
        {
        }

        private ICurrentTenant? _currentTenant;

        protected ICurrentTenant CurrentTenant => _currentTenant ??=
            this.GetService<IDbContextOptions>().FindExtension<CoreOptionsExtension>()!.ApplicationServiceProvider!
                .GetRequiredService<ICurrentTenant>();

        protected Guid? CurrentTenantId => CurrentTenant.Id;

        protected override void OnModelCreating(ModelBuilder modelBuilder)
        {
            base.OnModelCreating(modelBuilder);
            foreach (var entityType in modelBuilder.Model.GetEntityTypes().ToList())
            {
                if (entityType.BaseType == null && !entityType.IsOwned() && typeof(IMultiTenant).IsAssignableFrom(entityType.ClrType))
                {
                    GetType().GetMethod(nameof(ConfigureTenantFilter), System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance)!
                        .MakeGenericMethod(entityType.ClrType).Invoke(this, new object[] { modelBuilder });
                }
            }
        }

        protected void ConfigureTenantFilter<TEntity>(ModelBuilder modelBuilder) where TEntity : class
        {
            Expression<Func<TEntity, bool>> filter = e => EF.Property<Guid?>(e, nameof(IMultiTenant.TenantId)) == CurrentTenantId;
            modelBuilder.Entity<TEntity>().HasQueryFilter(filter);
        }

        public override Task<int> SaveChangesAsync(bool acceptAllChangesOnSuccess, CancellationToken cancellationToken = default)
        {
            ApplyConcepts();
            return base.SaveChangesAsync(acceptAllChangesOnSuccess, cancellationToken);
        }

        public override int SaveChanges(bool acceptAllChangesOnSuccess)
        {
            ApplyConcepts();
            return base.SaveChanges(acceptAllChangesOnSuccess);
        }

        protected virtual void ApplyConcepts()
        {
            foreach (var entry in ChangeTracker.Entries().ToList())
            {
                if (entry.State == EntityState.Added && entry.Entity is IMultiTenant { TenantId: null } && CurrentTenantId.HasValue)
                {
                    entry.Property(nameof(IMultiTenant.TenantId)).CurrentValue = CurrentTenantId;
                }

                if (entry.State == EntityState.Modified && entry.Entity is IHasEntityVersion)
                {
                    var version = entry.Property(nameof(IHasEntityVersion.EntityVersion));
                    version.CurrentValue = (int)version.CurrentValue! + 1;
                }
            }
        }
    }

    public class AbpEntityFrameworkCoreModule : AbpModule
    {
        public override void ConfigureServices(ServiceConfigurationContext context)
        {
            context.Services.AddTransient(typeof(IRepository<>), typeof(EfCoreRepository<>));
            context.Services.AddTransient(typeof(IRepository<,>), typeof(EfCoreRepository<,>));
        }
    }

    public static class AbpDbContextServiceCollectionExtensions
    {
        // Registers the context and makes it the DbContext that units of work and repositories use.
        public static IServiceCollection AddAbpDbContext<TDbContext>(this IServiceCollection services,
            Action<DbContextOptionsBuilder> optionsAction) where TDbContext : DbContext
        {
            services.AddDbContext<TDbContext>(optionsAction);
            services.AddScoped<DbContext>(provider => provider.GetRequiredService<TDbContext>());
            return services;
        }
    }
}
