// Stand-ins for ABP modules named in [DependsOn] whose packages NuGet does not serve. They hold no
// services of their own here: what the code calls from them lives in the other files of stubs/.
using Volo.Abp.Modularity;

namespace Volo.Abp.Account
{
    public class AbpAccountApplicationModule : AbpModule
    {
    }
}

namespace Volo.Abp.EventBus.RabbitMq
{
    public class AbpEventBusRabbitMqModule : AbpModule
    {
    }
}

namespace Volo.Abp.PermissionManagement
{
    public class AbpPermissionManagementApplicationModule : AbpModule
    {
    }
}

namespace Volo.Abp.TenantManagement
{
    public class AbpTenantManagementApplicationModule : AbpModule
    {
    }
}

namespace Volo.Abp.FeatureManagement
{
    public class AbpFeatureManagementApplicationModule : AbpModule
    {
    }
}

namespace Volo.Abp.SettingManagement
{
    public class AbpSettingManagementApplicationModule : AbpModule
    {
    }
}

namespace Volo.Abp.AutoMapper
{
    // Collects the assemblies whose AutoMapper profiles the object mapper uses.
    public class AbpAutoMapperOptions
    {
        public List<System.Reflection.Assembly> ProfileAssemblies { get; } = new();

        public void AddMaps<TModule>() => ProfileAssemblies.Add(typeof(TModule).Assembly);
    }
}
