/*
 * Reads and writes the tenant's result-review URL and reporting-service domain, behind the
 * Adminpanel.RequestsSettings policy. GetAsync returns each stored value or null, and UpdateAsync
 * writes both keys in turn.
 */
using Microsoft.AspNetCore.Authorization;
using System.Threading.Tasks;
using Volo.Abp.DependencyInjection;
using Volo.Abp.Settings;
using Volo.Abp.SettingManagement;

namespace gardenor.lims.adminpanel.Settings.Requests
{
    [Authorize("Adminpanel.RequestsSettings")]
    public class RequestsSettingsAppService : adminpanelAppService, IRequestsSettingsAppService, ITransientDependency
    {
        private readonly ISettingManager SettingManager;

        public RequestsSettingsAppService(ISettingManager settingManager)
        {
            SettingManager = settingManager;
        }

        public async Task<RequestsSettingDto> GetAsync()
        {
            return new RequestsSettingDto
            {
                ResultReviewUrl = await SettingManager.GetOrNullForCurrentTenantAsync("requests.ResultReviewUrl"),
                ReportingServiceDomain = await SettingManager.GetOrNullForCurrentTenantAsync("requests.ReportingServiceDomain"),
            };
        }

        public async Task UpdateAsync(RequestsSettingDto input)
        {
            // Null inputs are stored as empty strings, so after a cleared update GetAsync returns
            // an empty string instead of null for that field.
            await SettingManager.SetForCurrentTenantAsync("requests.ResultReviewUrl", input.ResultReviewUrl ?? string.Empty);
            await SettingManager.SetForCurrentTenantAsync("requests.ReportingServiceDomain", input.ReportingServiceDomain ?? string.Empty);
        }
    }
}
