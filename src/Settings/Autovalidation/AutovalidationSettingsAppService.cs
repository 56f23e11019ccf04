/*
 * Reads and writes the current tenant's autovalidation switch through ABP's setting manager,
 * behind the Adminpanel.AutovalidationSettings policy; GetAsync returns the stored text unchanged
 * and UpdateAsync stores the input under the same key.
 */
using Microsoft.AspNetCore.Authorization;
using System.Threading.Tasks;
using Volo.Abp.DependencyInjection;
using Volo.Abp.Settings;
using Volo.Abp.SettingManagement;

namespace gardenor.lims.adminpanel.Settings.Autovalidation
{
    [Authorize("Adminpanel.AutovalidationSettings")]
    public class AutovalidationSettingsAppService : adminpanelAppService, IAutovalidationSettingsAppService, ITransientDependency
    {
        private readonly ISettingManager SettingManager;

        public AutovalidationSettingsAppService(ISettingManager settingManager)
        {
            SettingManager = settingManager;
        }

        /// <summary>
        /// No parsing or null replacement happens, so Enabled is null when the tenant never set it,
        /// and the key must match the one written in UpdateAsync.
        /// </summary>
        public async Task<AutovalidationSettingsDto> GetAsync()
        {
            return new AutovalidationSettingsDto
            {
                Enabled = await SettingManager.GetOrNullForCurrentTenantAsync("autovalidation.Enabled")
            };
        }

        public async Task UpdateAsync(AutovalidationSettingsDto input)
        {
            await SettingManager.SetForCurrentTenantAsync("autovalidation.Enabled", input.Enabled);
        }
    }
}
