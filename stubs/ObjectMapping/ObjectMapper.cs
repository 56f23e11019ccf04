// Stand-in for ABP's Volo.Abp.ObjectMapping and Volo.Abp.AutoMapper packages (not served by
// NuGet): a registered IObjectMapper<S,D> maps when there is one, else AutoMapper with the
// profiles of the assemblies that AbpAutoMapperOptions names.
using AutoMapper;
using Microsoft.Extensions.Options;
using Volo.Abp.AutoMapper;
using Volo.Abp.DependencyInjection;
using Volo.Abp.Modularity;
using Volo.Abp.Reflection;

namespace Volo.Abp.ObjectMapping
{
    public interface IObjectMapper
    {
        TDestination Map<TSource, TDestination>(TSource source);

        TDestination Map<TSource, TDestination>(TSource source, TDestination destination);
    }

    public interface IObjectMapper<in TSource, TDestination>
    {
        TDestination Map(TSource source);

        TDestination Map(TSource source, TDestination destination);
    }

    public class DefaultObjectMapper : IObjectMapper, ITransientDependency
    {
        private readonly IServiceProvider ServiceProvider;
        private readonly AutoMapperHolder AutoMapper;

        public DefaultObjectMapper(IServiceProvider serviceProvider, AutoMapperHolder autoMapper)
        {
            ServiceProvider = serviceProvider;
            AutoMapper = autoMapper;
        }

        /// <summary>
        /// A null source goes on to the registered mapper or to AutoMapper here, while ABP's
        /// DefaultObjectMapper returns default for a null source before doing anything else.
        /// </summary>
        public TDestination Map<TSource, TDestination>(TSource source) =>
            ServiceProvider.GetService<IObjectMapper<TSource, TDestination>>() is { } mapper
                ? mapper.Map(source)
                : AutoMapper.Mapper.Map<TSource, TDestination>(source);

        public TDestination Map<TSource, TDestination>(TSource source, TDestination destination) =>
            ServiceProvider.GetService<IObjectMapper<TSource, TDestination>>() is { } mapper
                ? mapper.Map(source, destination)
                : AutoMapper.Mapper.Map(source, destination);
    }

    public class AutoMapperHolder : ISingletonDependency
    {
        public IMapper Mapper { get; }

        public AutoMapperHolder(IOptions<AbpAutoMapperOptions> options)
        {
            var configuration = new MapperConfiguration(expression => expression.AddMaps(options.Value.ProfileAssemblies));
            Mapper = configuration.CreateMapper();
        }
    }

    // Mappers are exposed by the IObjectMapper<S,D> interfaces they implement.
    public class AbpObjectMappingModule : AbpModule
    {
        public override void PreConfigureServices(ServiceConfigurationContext context)
        {
            context.Services.OnExposing(exposing =>
            {
                foreach (var mapperInterface in ReflectionHelper.GetImplementedGenericTypes(exposing.ImplementationType, typeof(IObjectMapper<,>)))
                {
                    if (!exposing.ExposedTypes.Contains(new ServiceIdentifier(mapperInterface)))
                    {
                        exposing.ExposedTypes.Add(new ServiceIdentifier(mapperInterface));
                    }
                }
            });
        }
    }
}
