/*
 * Maps a tag entity to its DTO by copying only its id and name.
 */
using gardenor.lims.adminpanel.PagedResultToSelectTwo;

namespace gardenor.lims.adminpanel.Tag
{
    public static class TagMapper
    {
        public static TagDto ToTagDto(this TagEntity source)
        {
            return new TagDto(source.Id, source.Name);
        }

    }
}
