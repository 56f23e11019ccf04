/*
 * Exposes the tenant's common.GlabUserName setting for reading and writing, behind the
 * Adminpanel.CommonSettings policy, using the injected setting manager in both directions.
 */
using Microsoft.AspNetCore.Authorization;
using System.Threading.Tasks;
using Volo.Abp.Settings;
using Volo.Abp.SettingManagement;

namespace gardenor.lims.adminpanel.Settings.Common
{
    [Authorize("Adminpanel.CommonSettings")]
    public class CommonSettingsAppService : adminpanelAppService, ICommonSettingsAppService
    {
        private readonly ISettingManager SettingManager;

        public CommonSettingsAppService(ISettingManager settingManager)
        {
            SettingManager = settingManager;
        }

        public async Task<CommonSettingDto> GetAsync()
        {
            // A missing setting comes back as an empty string rather than null, so callers never
            // receive a null GlabUserName.
            return new CommonSettingDto
            {
                GlabUserName = await SettingManager.GetOrNullForCurrentTenantAsync("common.GlabUserName") ?? string.Empty
            };
        }

        public async Task UpdateAsync(CommonSettingDto input)
        {
            await SettingManager.SetForCurrentTenantAsync("common.GlabUserName", input.GlabUserName);
        }
    }
}
