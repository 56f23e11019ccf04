// Stand-in for ABP's Volo.Abp.FluentValidation module (not served by NuGet): every
// FluentValidation validator in a module's assembly is registered as IValidator<T>; the HTTP
// stand-in runs them before each call.
using FluentValidation;
using Volo.Abp.DependencyInjection;
using Volo.Abp.Modularity;

namespace Volo.Abp.FluentValidation
{
    public class AbpFluentValidationModule : AbpModule
    {
        public override void PreConfigureServices(ServiceConfigurationContext context)
        {
            context.Services.AddConventionalRegistrar(new AbpFluentValidationConventionalRegistrar());
        }
    }

    public class AbpFluentValidationConventionalRegistrar : ConventionalRegistrarBase
    {
        public override void AddType(IServiceCollection services, Type type)
        {
            if (type.IsAbstract || type.IsGenericTypeDefinition || IsConventionalRegistrationDisabled(type))
            {
                return;
            }

            foreach (var validatorType in type.GetInterfaces().Where(i => i.IsGenericType && i.GetGenericTypeDefinition() == typeof(IValidator<>)))
            {
                services.AddTransient(validatorType, type);
            }
        }
    }
}
