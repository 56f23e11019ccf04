// Stand-in for ABP's Volo.Abp.Ddd.Domain entity types (not served by NuGet): entity and aggregate
// root bases, multi-tenancy and entity-version markers, and the not-found exception.
namespace Volo.Abp.Domain.Entities
{
    public interface IEntity
    {
        object[] GetKeys();
    }

    public interface IEntity<TKey> : IEntity
    {
        TKey Id { get; }
    }

    public abstract class Entity<TKey> : IEntity<TKey>
    {
        public virtual TKey Id { get; protected set; }

        protected Entity()
        {
        }

        protected Entity(TKey id)
        {
            Id = id;
        }

        public object[] GetKeys() => new object[] { Id };
    }

    public interface IAggregateRoot<TKey> : IEntity<TKey>
    {
    }

    /// <summary>
    /// Unlike ABP's AggregateRoot, this one has no ExtraProperties, no ConcurrencyStamp and no
    /// domain event methods such as AddLocalEvent or AddDistributedEvent.
    /// </summary>
    public abstract class AggregateRoot<TKey> : Entity<TKey>, IAggregateRoot<TKey>
    {
        protected AggregateRoot()
        {
        }

        protected AggregateRoot(TKey id) : base(id)
        {
        }
    }

    public class EntityNotFoundException : AbpException
    {
        public Type EntityType { get; }

        public object Id { get; }

        public EntityNotFoundException(Type entityType, object id)
            : base($"There is no such an entity. Entity type: {entityType.FullName}, id: {id}")
        {
            EntityType = entityType;
            Id = id;
        }
    }
}

namespace Volo.Abp.MultiTenancy
{
    public interface IMultiTenant
    {
        Guid? TenantId { get; }
    }
}

namespace Volo.Abp.Auditing
{
    public interface IHasEntityVersion
    {
        int EntityVersion { get; }
    }
}
