/*
 * Contract for reading and saving the booking settings as one object.
 */
namespace gardenor.lims.booking.Settings.Booking;

public interface IBookingSettingsAppService : IApplicationService
{
    Task<BookingSettingDto> GetAsync();

    Task UpdateAsync(BookingSettingDto input);
}
