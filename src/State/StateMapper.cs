/*
 * Maps a state entity to its DTO, flattening the entity's Country value into separate country id
 * and country name fields.
 */
namespace gardenor.lims.adminpanel.State
{
    public static class StateMapper
    {
        public static StateDto ToStateDto(this StateEntity source)
        {
            return new StateDto(source.Id,
                source.StateName,
                source.Country.CountryId,
                source.Country.CountryName
                );
        }

    }
}
