using Volo.Abp.Modularity;

namespace gardenor.lims.shared;

public class sharedApplicationModule : AbpModule
{
}
