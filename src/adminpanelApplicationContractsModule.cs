using Volo.Abp.Modularity;

namespace gardenor.lims.adminpanel;

public class adminpanelApplicationContractsModule : AbpModule
{
}
