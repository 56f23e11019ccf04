/*
 * Extension methods that convert a NationalityEntity into its output DTO and into its edit-form
 * DTO.
 */
namespace gardenor.lims.adminpanel.Nationality
{
    public static class NationalityMapper
    {
        public static NationalityDto ToNationalityDto(this NationalityEntity source)
        {
            return new NationalityDto(source.Id, source.Name);
        }
        /// <summary>
        /// Only Name is copied, because the id is not part of this DTO.
        /// </summary>
        public static CreateUpdateNationalityDto ToCreateUpdateNationalityDto(this NationalityEntity source)
        {
            return new CreateUpdateNationalityDto
            {
                Name = source.Name,
            };
        }
    }
}
