/*
 * Extension methods that convert between additional-info shapes. One flattens an entity, together
 * with its nested AdditionalInfoType, into the flat AdditionalInfoDto. The other turns a list of
 * value-object DTOs into the argument objects used to build value objects.
 */
using gardenor.lims.adminpanel.Args.AdditionalInfo;
using gardenor.lims.adminpanel.PagedResultToSelectTwo;

namespace gardenor.lims.adminpanel.AdditionalInfo;

public static class AdditionalInfoMapper
{
    /// <summary>
    /// The last four fields are read from source.AdditionalInfoType, so that nested object must be
    /// populated before mapping.
    /// </summary>
    public static AdditionalInfoDto ToAdditionalInfoDto(this AdditionalInfoEntity source) => new(
        source.Id,
        source.AdditionalInfoValue,
        source.EntityType,
        source.EntityTypeId,
        source.AdditionalInfoType.AdditionalInfoTypeId,
        source.AdditionalInfoType.AdditionalInfoTypeName,
        source.AdditionalInfoType.ValidationRegex,
        source.AdditionalInfoType.Obligatoriness);

    /// <summary>
    /// Maps items one to one and keeps their order, so an empty list gives an empty list. Select
    /// throws on a null list.
    /// </summary>
    public static List<AdditionalInfoValueObjectArgs> ToAdditionalInfo(
        this List<AdditionalInfoDtoForValueObject> additionalInfo)
        => additionalInfo.Select(x => new AdditionalInfoValueObjectArgs
        {
            AdditionalInfoTypeId = x.AdditionalInfoTypeId,
            AdditionalInfoTypeName = x.AdditionalInfoTypeName,
            AdditionalInfoValue = x.AdditionalInfoValue,
            ValidationRegex = x.ValidationRegex,
            Obligatoriness = x.Obligatoriness
        }).ToList();

}
