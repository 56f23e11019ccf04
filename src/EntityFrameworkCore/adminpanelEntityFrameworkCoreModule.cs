using Microsoft.EntityFrameworkCore;
using Volo.Abp;
using Volo.Abp.EntityFrameworkCore;
using Volo.Abp.Modularity;

namespace gardenor.lims.adminpanel.EntityFrameworkCore;

[DependsOn(typeof(adminpanelDomainModule))]
[DependsOn(typeof(AbpEntityFrameworkCoreModule))]
public class adminpanelEntityFrameworkCoreModule : AbpModule
{
    public override void PreConfigureServices(ServiceConfigurationContext context)
    {
        // Local DateTime values are stored as they are, as the code sets them with DateTime.Now.
        AppContext.SetSwitch("Npgsql.EnableLegacyTimestampBehavior", true);
    }

    public override void ConfigureServices(ServiceConfigurationContext context)
    {
        var connectionString = context.Services.GetConfiguration().GetConnectionString("Default");
        context.Services.AddAbpDbContext<adminpanelDbContext>(options => options.UseNpgsql(connectionString));
    }

    public override void OnApplicationInitialization(ApplicationInitializationContext context)
    {
        // No migrations: the schema is created from the model when the database has none.
        using var scope = context.ServiceProvider.CreateScope();
        scope.ServiceProvider.GetRequiredService<adminpanelDbContext>().Database.EnsureCreated();
    }
}
