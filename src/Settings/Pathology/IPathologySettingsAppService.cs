/*
 * Reads and replaces the pathology settings as one DTO.
 */
namespace gardenor.lims.adminpanel.Settings.Pathology;

public interface IPathologySettingsAppService : IApplicationService
{
    Task<PathologySettingDto> GetAsync();

    Task UpdateAsync(PathologySettingDto input);
}
