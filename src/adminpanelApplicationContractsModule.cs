/*
 * Makes adminpanelResource the default localization resource, so lookups that name no resource
 * type resolve against its texts.
 */
using gardenor.lims.adminpanel.Localization;
using Volo.Abp.Localization;
using Volo.Abp.Modularity;

namespace gardenor.lims.adminpanel;

public class adminpanelApplicationContractsModule : AbpModule
{
    public override void ConfigureServices(ServiceConfigurationContext context)
    {
        Configure<AbpLocalizationOptions>(options => options.DefaultResourceType = typeof(adminpanelResource));
    }
}
