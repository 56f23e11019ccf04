/*
 * Reads and replaces the registration settings as one DTO.
 */
namespace gardenor.lims.adminpanel.Settings.Registration;

public interface IRegistrationSettingsAppService : IApplicationService
{
    Task<RegistrationSettingsDto> GetAsync();

    Task UpdateAsync(RegistrationSettingsDto input);
}
