/*
 * ABP module that wires up the admin panel application layer. It declares the modules it builds
 * on, registers the AutoMapper profiles of this module's assembly and binds the PritavikUser
 * options. The two lifecycle overrides only call their base methods. Services deriving from
 * adminpanelAppService use this module type as their object-mapping context, so their mappings
 * come from the profiles registered here.
 */
using gardenor.lims.EtoEventArgs;
using gardenor.lims.shared;
using Microsoft.Extensions.Options;
using Microsoft.Extensions.DependencyInjection;
using RabbitMQ.Client;
using Volo.Abp;
using Volo.Abp.Account;
using Volo.Abp.AutoMapper;
using Volo.Abp.FeatureManagement;
using Volo.Abp.FluentValidation;
using Volo.Abp.Identity;
using Volo.Abp.Modularity;
using Volo.Abp.PermissionManagement;
using Volo.Abp.SettingManagement;
using Volo.Abp.TenantManagement;
using Volo.Abp.EventBus.RabbitMq;
using AbpExt.BranchAuthorityManagement;
using Microsoft.Extensions.Configuration;

namespace gardenor.lims.adminpanel;

/// <summary>
/// ABP initializes every listed module before this one, so their services, such as identity,
/// tenants, settings and the RabbitMQ event bus, are available here.
/// </summary>
[DependsOn(typeof(sharedApplicationModule))]
[DependsOn(typeof(adminpanelDomainModule))]
[DependsOn(typeof(AbpAccountApplicationModule))]
[DependsOn(typeof(adminpanelApplicationContractsModule))]
[DependsOn(typeof(AbpIdentityApplicationModule))]
[DependsOn(typeof(AbpEventBusRabbitMqModule))]
[DependsOn(typeof(AbpPermissionManagementApplicationModule))]
[DependsOn(typeof(AbpTenantManagementApplicationModule))]
[DependsOn(typeof(AbpFeatureManagementApplicationModule))]
[DependsOn(typeof(AbpSettingManagementApplicationModule))]
[DependsOn(typeof(AbpFluentValidationModule))]
[DependsOn(typeof(BranchAuthorityManagementApplicationModule))]
public class adminpanelApplicationModule : AbpModule
{
    public override void PreConfigureServices(ServiceConfigurationContext context)
    {
        base.PreConfigureServices(context);
    }

    public override void ConfigureServices(ServiceConfigurationContext context)
    {
        // Scans this module's assembly for AutoMapper Profile classes and registers them.
        Configure<AbpAutoMapperOptions>(options => { options.AddMaps<adminpanelApplicationModule>(); });

        // Binds the "PritavikUser" configuration section, and a missing section leaves the option
        // defaults in place.
        Configure<PritavikUserOptions>(context.Services.GetConfiguration().GetSection("PritavikUser"));
    }

    public override void OnPreApplicationInitialization(ApplicationInitializationContext context)
    {
        base.OnPreApplicationInitialization(context);
    }
}
