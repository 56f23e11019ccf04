// Stand-in for ABP's Volo.Abp.Ddd.Application module and its Autofac property injection (neither is
// served by NuGet): classes with a settable LazyServiceProvider property get it set when DI
// creates them, and localization is registered.
using Microsoft.Extensions.DependencyInjection.Extensions;
using Volo.Abp.DependencyInjection;
using Volo.Abp.EventBus;
using Volo.Abp.Modularity;
using Volo.Abp.ObjectMapping;

namespace Volo.Abp.Application
{
    [DependsOn(typeof(AbpEventBusModule), typeof(AbpObjectMappingModule))]
    public class AbpDddApplicationModule : AbpModule
    {
        public override void PreConfigureServices(ServiceConfigurationContext context)
        {
            var registrars = context.Services.GetConventionalRegistrars();
            var index = registrars.FindIndex(r => r.GetType() == typeof(DefaultConventionalRegistrar));
            if (index >= 0)
            {
                registrars[index] = new LazyServiceProviderConventionalRegistrar();
            }
        }

        public override void ConfigureServices(ServiceConfigurationContext context)
        {
            context.Services.AddLocalization();
            context.Services.TryAddTransient<IAbpLazyServiceProvider, AbpLazyServiceProvider>();
        }
    }

    public class LazyServiceProviderConventionalRegistrar : DefaultConventionalRegistrar
    {
        protected override ServiceDescriptor CreateServiceDescriptor(Type implementationType, object? serviceKey,
            Type exposingServiceType, List<ServiceIdentifier> allExposingServiceTypes, ServiceLifetime lifeTime)
        {
            var property = implementationType.GetProperty("LazyServiceProvider");
            // Only a non-keyed service whose own LazyServiceProvider property is a writable
            // IAbpLazyServiceProvider gets it set here; no other property is injected, whereas ABP
            // with Autofac fills any public settable property it can resolve.
            if (serviceKey != null || property?.PropertyType != typeof(IAbpLazyServiceProvider) || !property.CanWrite)
            {
                return base.CreateServiceDescriptor(implementationType, serviceKey, exposingServiceType, allExposingServiceTypes, lifeTime);
            }

            return ServiceDescriptor.Describe(exposingServiceType, provider =>
            {
                var service = ActivatorUtilities.CreateInstance(provider, implementationType);
                property.SetValue(service, provider.GetRequiredService<IAbpLazyServiceProvider>());
                return service;
            }, lifeTime);
        }
    }
}
