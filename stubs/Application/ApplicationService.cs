// Stand-in for ABP's Volo.Abp.Ddd.Application package (not served by NuGet): the application
// service base with the members the code calls (L from its resource, else the default one), resolved through LazyServiceProvider, which the
// conventional registration sets when DI creates the service.
using Microsoft.Extensions.Localization;
using Microsoft.Extensions.Logging;
using Microsoft.Extensions.Logging.Abstractions;
using Microsoft.Extensions.Options;
using Volo.Abp.Localization;
using Volo.Abp.DependencyInjection;
using Volo.Abp.Guids;
using Volo.Abp.Linq;
using Volo.Abp.MultiTenancy;
using Volo.Abp.ObjectMapping;
using Volo.Abp.Uow;
using Volo.Abp.Users;

namespace Volo.Abp.Localization
{
    public class AbpLocalizationOptions
    {
        // The resource of services that name none.
        public Type? DefaultResourceType { get; set; }
    }
}

namespace Volo.Abp.Application.Services
{
    public interface IApplicationService
    {
    }

    public abstract class ApplicationService : IApplicationService, ITransientDependency
    {
        public IAbpLazyServiceProvider LazyServiceProvider { get; set; }

        protected Type? LocalizationResource { get; set; }

        protected Type? ObjectMapperContext { get; set; }

        protected IAsyncQueryableExecuter AsyncExecuter => LazyServiceProvider.LazyGetRequiredService<IAsyncQueryableExecuter>();

        protected IGuidGenerator GuidGenerator => LazyServiceProvider.LazyGetRequiredService<IGuidGenerator>();

        protected ILoggerFactory LoggerFactory => LazyServiceProvider.LazyGetRequiredService<ILoggerFactory>();

        protected ILogger Logger => LazyServiceProvider.LazyGetService<ILogger>(_ => LoggerFactory?.CreateLogger(GetType().FullName!) ?? NullLogger.Instance);

        protected ICurrentTenant CurrentTenant => LazyServiceProvider.LazyGetRequiredService<ICurrentTenant>();

        protected ICurrentUser CurrentUser => LazyServiceProvider.LazyGetRequiredService<ICurrentUser>();

        protected IUnitOfWorkManager UnitOfWorkManager => LazyServiceProvider.LazyGetRequiredService<IUnitOfWorkManager>();

        /// <summary>
        /// ObjectMapperContext is never read here, so ObjectMapper is always the plain
        /// IObjectMapper, whereas ABP resolves the context's IObjectMapper when it is set.
        /// </summary>
        protected IObjectMapper ObjectMapper => LazyServiceProvider.LazyGetRequiredService<IObjectMapper>();

        protected Volo.Abp.Settings.ISettingProvider SettingProvider => LazyServiceProvider.LazyGetRequiredService<Volo.Abp.Settings.ISettingProvider>();

        protected IUnitOfWork? CurrentUnitOfWork => UnitOfWorkManager?.Current;

        /// <summary>
        /// With neither LocalizationResource nor a default resource, L here falls back to the
        /// service's own type, whereas ABP throws.
        /// </summary>
        protected IStringLocalizer L => LazyServiceProvider.LazyGetService<IStringLocalizer>(provider =>
            provider.GetRequiredService<IStringLocalizerFactory>().Create(LocalizationResource
                ?? provider.GetRequiredService<IOptions<AbpLocalizationOptions>>().Value.DefaultResourceType ?? GetType()));
    }
}
