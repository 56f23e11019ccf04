// Stand-in for ABP's Volo.Abp.EventBus packages (not served by NuGet): the local and distributed
// event bus contracts, event names, the entity change events, and the local event bus. Local
// events published inside a unit of work run when it completes, in the same transaction; the
// distributed bus itself is the product's RabbitMQ bus (src/gardenor/lims/EventBus).
using System.Reflection;
using Volo.Abp.DependencyInjection;
using Volo.Abp.Modularity;
using Volo.Abp.Reflection;
using Volo.Abp.Uow;

namespace Volo.Abp.EventBus
{
    public interface IEventHandler
    {
    }

    public interface ILocalEventHandler<in TEvent> : IEventHandler
    {
        Task HandleEventAsync(TEvent eventData);
    }

    [AttributeUsage(AttributeTargets.Class)]
    public class EventNameAttribute : Attribute
    {
        public string Name { get; }

        public EventNameAttribute(string name)
        {
            Name = name;
        }

        // The attribute's name, else the full class name; a generic entity event adds its postfix
        // to the name of its argument (EntityCreatedEto<TagEto> -> "<TagEto's name>.Created").
        public static string GetNameOrDefault(Type eventType)
        {
            if (eventType.IsGenericType && eventType.GetCustomAttribute<GenericEventNameAttribute>() is { } generic)
            {
                return GetNameOrDefault(eventType.GetGenericArguments()[0]) + generic.Postfix;
            }

            return eventType.GetCustomAttribute<EventNameAttribute>()?.Name ?? eventType.FullName!;
        }
    }

    [AttributeUsage(AttributeTargets.Class)]
    public class GenericEventNameAttribute : Attribute
    {
        public string Postfix { get; set; }
    }

    // Event handlers are exposed by the handler interfaces they implement, so buses find them in DI.
    public class AbpEventBusModule : AbpModule
    {
        public override void PreConfigureServices(ServiceConfigurationContext context)
        {
            context.Services.OnExposing(exposing =>
            {
                foreach (var handlerInterface in ReflectionHelper.GetImplementedGenericTypes(exposing.ImplementationType, typeof(ILocalEventHandler<>))
                             .Concat(ReflectionHelper.GetImplementedGenericTypes(exposing.ImplementationType, typeof(Distributed.IDistributedEventHandler<>))))
                {
                    if (!exposing.ExposedTypes.Contains(new ServiceIdentifier(handlerInterface)))
                    {
                        exposing.ExposedTypes.Add(new ServiceIdentifier(handlerInterface));
                    }
                }
            });
        }
    }
}

namespace Volo.Abp.EventBus.Local
{
    public interface ILocalEventBus
    {
        Task PublishAsync<TEvent>(TEvent eventData, bool onUnitOfWorkComplete = true) where TEvent : class;
    }

    public class LocalEventBus : ILocalEventBus, ITransientDependency
    {
        private readonly IUnitOfWorkManager UnitOfWorkManager;
        private readonly IServiceProvider ServiceProvider;

        public LocalEventBus(IUnitOfWorkManager unitOfWorkManager, IServiceProvider serviceProvider)
        {
            UnitOfWorkManager = unitOfWorkManager;
            ServiceProvider = serviceProvider;
        }

        public Task PublishAsync<TEvent>(TEvent eventData, bool onUnitOfWorkComplete = true) where TEvent : class
        {
            if (onUnitOfWorkComplete && UnitOfWorkManager.Current is IUnitOfWorkWithLocalEvents unitOfWork)
            {
                unitOfWork.AddLocalEvent(() => TriggerHandlersAsync(eventData));
                return Task.CompletedTask;
            }

            return TriggerHandlersAsync(eventData);
        }

        // Each handler runs in a unit of work: the current one when there is one, else its own.
        private async Task TriggerHandlersAsync<TEvent>(TEvent eventData)
        {
            var provider = UnitOfWorkManager.Current?.ServiceProvider ?? ServiceProvider;
            foreach (var handler in provider.GetServices<ILocalEventHandler<TEvent>>())
            {
                using var unitOfWork = UnitOfWorkManager.Begin();
                await handler.HandleEventAsync(eventData);
                await unitOfWork.CompleteAsync();
            }
        }
    }
}

namespace Volo.Abp.EventBus.Distributed
{
    public interface IDistributedEventHandler<in TEvent> : IEventHandler
    {
        Task HandleEventAsync(TEvent eventData);
    }

    public interface IDistributedEventBus
    {
        Task PublishAsync<TEvent>(TEvent eventData, bool onUnitOfWorkComplete = true, bool useOutbox = true) where TEvent : class;

        Task PublishAsync(Type eventType, object eventData, bool onUnitOfWorkComplete = true, bool useOutbox = true);
    }
}

namespace Volo.Abp.Domain.Entities.Events.Distributed
{
    using Volo.Abp.EventBus;

    public abstract class EntityEto<TEntityEto>
    {
        public TEntityEto Entity { get; set; }

        protected EntityEto()
        {
        }

        protected EntityEto(TEntityEto entity)
        {
            Entity = entity;
        }
    }

    [GenericEventName(Postfix = ".Created")]
    public class EntityCreatedEto<TEntityEto> : EntityEto<TEntityEto>
    {
        public EntityCreatedEto()
        {
        }

        public EntityCreatedEto(TEntityEto entity) : base(entity)
        {
        }
    }

    [GenericEventName(Postfix = ".Updated")]
    public class EntityUpdatedEto<TEntityEto> : EntityEto<TEntityEto>
    {
        public EntityUpdatedEto()
        {
        }

        public EntityUpdatedEto(TEntityEto entity) : base(entity)
        {
        }
    }

    [GenericEventName(Postfix = ".Deleted")]
    public class EntityDeletedEto<TEntityEto> : EntityEto<TEntityEto>
    {
        public EntityDeletedEto()
        {
        }

        public EntityDeletedEto(TEntityEto entity) : base(entity)
        {
        }
    }

    // Which entities publish change events, and the Eto each is mapped to.
    public class AbpDistributedEntityEventOptions
    {
        public Dictionary<Type, Type> EtoMappings { get; } = new();

        public void Add<TEntity, TEntityEto>() => EtoMappings[typeof(TEntity)] = typeof(TEntityEto);
    }
}
