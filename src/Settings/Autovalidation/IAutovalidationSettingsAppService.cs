/*
 * Reads and replaces the autovalidation settings as one DTO.
 */
namespace gardenor.lims.adminpanel.Settings.Autovalidation;

public interface IAutovalidationSettingsAppService : IApplicationService
{
    Task<AutovalidationSettingsDto> GetAsync();

    Task UpdateAsync(AutovalidationSettingsDto input);
}
