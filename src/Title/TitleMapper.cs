/*
 * Copies a title entity's Id, Name and Code into a new TitleDto.
 */
namespace gardenor.lims.adminpanel.Title;

public static class TitleMapper
{
    public static TitleDto ToTitleDto(this TitleEntity source)
    {
        return new TitleDto(
            source.Id,
            source.Name,
            source.Code);
    }
}
