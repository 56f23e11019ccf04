/*
 * Booking settings as the settings service reads and writes them; either value may be null.
 */
namespace gardenor.lims.booking.Settings.Booking;

public class BookingSettingDto
{
    public string? SelectPricePlan { get; set; }

    public string? MobileNumberRegex { get; set; }
}
