/*
 * Reads and replaces the common settings as one DTO.
 */
namespace gardenor.lims.adminpanel.Settings.Common;

public interface ICommonSettingsAppService : IApplicationService
{
    Task<CommonSettingDto> GetAsync();

    Task UpdateAsync(CommonSettingDto input);
}
