/*
 * Base class for admin panel app services; it fixes their localization and object-mapping context
 * and builds tenant-specific file download links.
 */
using gardenor.lims.adminpanel.Options;
using Microsoft.Extensions.Options;
using Volo.Abp.Application.Services;

namespace gardenor.lims.adminpanel;

/* Inherit your application services from this class.
 */
public abstract class adminpanelAppService : ApplicationService
{
    protected adminpanelAppService()
    {
        LocalizationResource = typeof(lims.adminpanel.Localization.adminpanelResource);
        ObjectMapperContext = typeof(adminpanelApplicationModule);
    }

    public string GetImageUrl(string imageId)
    {
        var filemanagementApiOptions = LazyServiceProvider.LazyGetRequiredService<IOptions<FilemanagementApiOptions>>();
        var link = filemanagementApiOptions.Value.DownloadFileApiUrl;
        // Tenant "t1" turns "{0}.files/" into "t1.files/", while the host or an unnamed tenant
        // drops "{0}." entirely before the id is appended.
        link = link.Replace("{0}.",
            CurrentTenant.IsAvailable && !string.IsNullOrEmpty(CurrentTenant.Name)
                ? CurrentTenant.Name + "."
                : string.Empty);
        return link + imageId;
    }
}
