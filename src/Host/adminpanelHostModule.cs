/*
 * Root ABP module of the host. It depends on the application, Entity Framework Core and ASP.NET
 * Core MVC modules, and it binds the FilemanagementApi configuration section to
 * FilemanagementApiOptions.
 */
using gardenor.lims.adminpanel.EntityFrameworkCore;
using gardenor.lims.adminpanel.Options;
using Volo.Abp.AspNetCore.Mvc;
using Volo.Abp.Modularity;

namespace gardenor.lims.adminpanel.Host;

[DependsOn(typeof(adminpanelApplicationModule))]
[DependsOn(typeof(adminpanelEntityFrameworkCoreModule))]
[DependsOn(typeof(AbpAspNetCoreMvcModule))]
public class adminpanelHostModule : AbpModule
{
    public override void ConfigureServices(ServiceConfigurationContext context)
    {
        Configure<FilemanagementApiOptions>(context.Services.GetConfiguration().GetSection("FilemanagementApi"));
    }
}
