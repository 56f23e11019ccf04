/*
 * A date format choice; the code names only day-month-year order.
 */
namespace gardenor.lims.adminpanel.Enums;

public enum DateFormatEnum
{
    DDMMYYYY
}
