/*
 * Reads and replaces the request settings as one DTO.
 */
namespace gardenor.lims.adminpanel.Settings.Requests;

public interface IRequestsSettingsAppService : IApplicationService
{
    Task<RequestsSettingDto> GetAsync();

    Task UpdateAsync(RequestsSettingDto input);
}
