/*
 * Converts a phlebotomist entity into its DTO by copying Id, Name and UserId.
 */
#nullable enable

namespace gardenor.lims.adminpanel.Phlebotomist
{
    public static class PhlebotomistMapper
    {
        public static PhlebotomistDto ToPhlebotomistDto(this PhlebotomistEntity source)
        {
            return new PhlebotomistDto(source.Id,
                                       source.Name,
                                       source.UserId);
        }
    }
}
