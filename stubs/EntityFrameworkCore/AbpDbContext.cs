// Stand-in for ABP's Volo.Abp.EntityFrameworkCore package (not served by NuGet): a DbContext base
// that filters IMultiTenant entities by the current tenant, sets TenantId on insert and raises
// EntityVersion on update and publishes the entity change events of the entities that
// AbpDistributedEntityEventOptions lists, one per entity and kind in a unit of work; an entity whose
// child rows changed counts as updated. The module registers the generic repositories.
using System.Linq.Expressions;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.ChangeTracking;
using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Metadata;
using Microsoft.Extensions.Options;
using Volo.Abp.Auditing;
using Volo.Abp.Domain.Entities.Events.Distributed;
using Volo.Abp.EventBus.Distributed;
using Volo.Abp.Domain.Repositories;
using Volo.Abp.Modularity;
using Volo.Abp.MultiTenancy;
using Volo.Abp.Uow;

namespace Volo.Abp.EntityFrameworkCore
{
    public abstract class AbpDbContext<TDbContext> : DbContext where TDbContext : DbContext
    {
        protected AbpDbContext(DbContextOptions<TDbContext> options) : base(options)
        {
        }

        private ICurrentTenant? _currentTenant;

        // The entity events queued in this context's unit of work, by entity and kind.
        private readonly HashSet<(object Entity, Type EventType)> QueuedEntityEvents = new();

        protected IServiceProvider ApplicationServiceProvider =>
            this.GetService<IDbContextOptions>().FindExtension<CoreOptionsExtension>()!.ApplicationServiceProvider!;

        protected ICurrentTenant CurrentTenant => _currentTenant ??= ApplicationServiceProvider.GetRequiredService<ICurrentTenant>();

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
            // Unlike ABP's tenant filter, which IDataFilter can switch off, this one always
            // applies unless a query calls IgnoreQueryFilters. No ISoftDelete filter is added
            // either.
            Expression<Func<TEntity, bool>> filter = e => EF.Property<Guid?>(e, nameof(IMultiTenant.TenantId)) == CurrentTenantId;
            modelBuilder.Entity<TEntity>().HasQueryFilter(filter);
        }

        public override async Task<int> SaveChangesAsync(bool acceptAllChangesOnSuccess, CancellationToken cancellationToken = default)
        {
            var withChangedChildren = GetEntitiesWithChangedChildren();
            ApplyConcepts(withChangedChildren);
            var changes = GetEntityChanges(withChangedChildren);
            var result = await base.SaveChangesAsync(acceptAllChangesOnSuccess, cancellationToken);
            await PublishEntityEventsAsync(changes);
            return result;
        }

        public override int SaveChanges(bool acceptAllChangesOnSuccess)
        {
            var withChangedChildren = GetEntitiesWithChangedChildren();
            ApplyConcepts(withChangedChildren);
            var changes = GetEntityChanges(withChangedChildren);
            var result = base.SaveChanges(acceptAllChangesOnSuccess);
            PublishEntityEventsAsync(changes).GetAwaiter().GetResult();
            return result;
        }

        private Dictionary<Type, Type> EtoMappings =>
            ApplicationServiceProvider.GetRequiredService<IOptions<AbpDistributedEntityEventOptions>>().Value.EtoMappings;

        // Unchanged mapped entities with a child row (of a collection of theirs, owned ones too) that
        // is added, changed or removed.
        private HashSet<object> GetEntitiesWithChangedChildren()
        {
            var mappings = EtoMappings;
            var entries = ChangeTracker.Entries().ToList();
            var parents = entries.Where(e => e.State == EntityState.Unchanged && mappings.ContainsKey(e.Entity.GetType())).ToList();
            return entries.Where(e => e.State != EntityState.Unchanged)
                .SelectMany(child => child.Metadata.GetForeignKeys().Where(k => k.PrincipalToDependent != null)
                    .SelectMany(k => parents.Where(p => k.PrincipalEntityType.IsAssignableFrom(p.Metadata)
                        && KeyValues(p, k.PrincipalKey.Properties).SequenceEqual(KeyValues(child, k.Properties)))))
                .Select(p => p.Entity)
                .ToHashSet();
        }

        private static IEnumerable<object?> KeyValues(EntityEntry entry, IEnumerable<IProperty> properties) =>
            properties.Select(p => entry.Property(p.Name).CurrentValue);

        private List<(object Entity, Type EtoType, Type EventType)> GetEntityChanges(HashSet<object> withChangedChildren)
        {
            var mappings = EtoMappings;
            var changes = new List<(object Entity, Type EtoType, Type EventType)>();
            foreach (var entry in ChangeTracker.Entries())
            {
                if (mappings.TryGetValue(entry.Entity.GetType(), out var etoType))
                {
                    var eventType = entry.State switch
                    {
                        EntityState.Added => typeof(EntityCreatedEto<>),
                        EntityState.Modified => typeof(EntityUpdatedEto<>),
                        EntityState.Deleted => typeof(EntityDeletedEto<>),
                        _ when withChangedChildren.Contains(entry.Entity) => typeof(EntityUpdatedEto<>),
                        _ => null,
                    };
                    if (eventType != null)
                    {
                        changes.Add((entry.Entity, etoType, eventType.MakeGenericType(etoType)));
                    }
                }
            }

            return changes;
        }

        // In a unit of work, one event per entity and kind goes out after it commits, mapped from the
        // entity as it stands then; outside one, each change goes out at once.
        private async Task PublishEntityEventsAsync(List<(object Entity, Type EtoType, Type EventType)> changes)
        {
            if (changes.Count == 0)
            {
                return;
            }

            var unitOfWork = ApplicationServiceProvider.GetRequiredService<IUnitOfWorkManager>().Current;
            foreach (var (entity, etoType, eventType) in changes)
            {
                if (unitOfWork == null)
                {
                    await PublishEntityEventAsync(entity, etoType, eventType);
                }
                else if (QueuedEntityEvents.Add((entity, eventType)))
                {
                    unitOfWork.OnCompleted(() => PublishEntityEventAsync(entity, etoType, eventType));
                }
            }
        }

        // Through the entity's IObjectMapper<TEntity, TEto>.
        private Task PublishEntityEventAsync(object entity, Type etoType, Type eventType)
        {
            var mapperType = typeof(Volo.Abp.ObjectMapping.IObjectMapper<,>).MakeGenericType(entity.GetType(), etoType);
            var mapper = ApplicationServiceProvider.GetRequiredService(mapperType);
            var eto = mapperType.GetMethod("Map", new[] { entity.GetType() })!.Invoke(mapper, new[] { entity });
            return ApplicationServiceProvider.GetRequiredService<IDistributedEventBus>()
                .PublishAsync(eventType, Activator.CreateInstance(eventType, eto)!, onUnitOfWorkComplete: false);
        }

        /// <summary>
        /// This only sets TenantId on added rows and raises EntityVersion. Unlike ABP's, it sets no
        /// Guid ids, no creation or modification audit properties and no concurrency stamps, and it
        /// does not turn the delete of an ISoftDelete entity into an update.
        /// </summary>
        protected virtual void ApplyConcepts(HashSet<object> withChangedChildren)
        {
            foreach (var entry in ChangeTracker.Entries().ToList())
            {
                if (entry.State == EntityState.Added && entry.Entity is IMultiTenant { TenantId: null } && CurrentTenantId.HasValue)
                {
                    entry.Property(nameof(IMultiTenant.TenantId)).CurrentValue = CurrentTenantId;
                }

                if ((entry.State == EntityState.Modified || withChangedChildren.Contains(entry.Entity)) && entry.Entity is IHasEntityVersion)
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
            // Unlike ABP, which registers repositories per DbContext through
            // AddDefaultRepositories, these open generic registrations give any entity type a
            // repository over whichever DbContext the unit of work or scope resolves.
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
            // Unlike ABP's AddAbpDbContext, whose argument configures repository registration
            // while the provider options come from AbpDbContextOptions, the action here configures
            // the EF Core options directly.
            services.AddDbContext<TDbContext>(optionsAction);
            services.AddScoped<DbContext>(provider => provider.GetRequiredService<TDbContext>());
            return services;
        }
    }
}
