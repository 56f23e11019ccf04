/*
 * Reads and writes the two booking settings for the current tenant through ABP's setting manager,
 * behind the booking settings permission.
 */
using gardenor.lims.adminpanel;
using gardenor.lims.booking.Settings.Booking;
using Microsoft.AspNetCore.Authorization;
using System.Threading.Tasks;
using Volo.Abp.SettingManagement;

namespace gardenor.lims.booking.Settings.Booking;

[Authorize("Adminpanel.BookingSettings")]
public class BookingSettingsAppService : adminpanelAppService, IBookingSettingsAppService
{
    private readonly ISettingManager SettingManager;

    public BookingSettingsAppService(ISettingManager settingManager)
    {
        SettingManager = settingManager;
    }

    /// <summary>
    /// Each value is a string, or null when the tenant has none set.
    /// </summary>
    public async Task<BookingSettingDto> GetAsync()
    {
        return new BookingSettingDto()
        {
            SelectPricePlan =
                await SettingManager.GetOrNullForCurrentTenantAsync("booking.SelectPricePlan"),
            MobileNumberRegex =
                await SettingManager.GetOrNullForCurrentTenantAsync("booking.MobileNumberRegex")
        };
    }

    /// <summary>
    /// Both keys are overwritten with the input as given, null included, and the setting names must
    /// match those read in GetAsync.
    /// </summary>
    public async Task UpdateAsync(BookingSettingDto input)
    {
        await SettingManager.SetForCurrentTenantAsync("booking.SelectPricePlan", input.SelectPricePlan);
        await SettingManager.SetForCurrentTenantAsync("booking.MobileNumberRegex", input.MobileNumberRegex);
    }
}
