/*
 * Reads and writes the tenant's pathology preview-report URL and template, behind the
 * Adminpanel.PathologySettings policy. GetAsync returns each stored value or null, and UpdateAsync
 * writes both keys one after the other.
 */
using Microsoft.AspNetCore.Authorization;
using System.Threading.Tasks;
using Volo.Abp.Settings;
using Volo.Abp.SettingManagement;

namespace gardenor.lims.adminpanel.Settings.Pathology
{
    [Authorize("Adminpanel.PathologySettings")]
    public class PathologySettingsAppService : adminpanelAppService, IPathologySettingsAppService
    {
        private readonly ISettingManager SettingManager;
        public PathologySettingsAppService(ISettingManager settingManager)
        {
            SettingManager = settingManager;
        }
        public async Task<PathologySettingDto> GetAsync()
        {
            return new PathologySettingDto
            {
                PreviewReportUrl = await SettingManager.GetOrNullForCurrentTenantAsync("pathology.PreviewReportURL"),
                PreviewReportTemplate = await SettingManager.GetOrNullForCurrentTenantAsync("pathology.PreviewReportTemplate")
            };
        }

        public async Task UpdateAsync(PathologySettingDto input)
        {
            // Null inputs are stored as empty strings, so clearing a field makes a later GetAsync
            // return an empty string rather than null.
            await SettingManager.SetForCurrentTenantAsync("pathology.PreviewReportURL", input.PreviewReportUrl ?? string.Empty);
            await SettingManager.SetForCurrentTenantAsync("pathology.PreviewReportTemplate", input.PreviewReportTemplate ?? string.Empty);
        }
    }
}
