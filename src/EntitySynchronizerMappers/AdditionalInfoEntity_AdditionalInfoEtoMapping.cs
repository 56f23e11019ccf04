/*
 * Converts an AdditionalInfoEntity into an AdditionalInfoEto for publishing. Values the entity
 * keeps on its nested AdditionalInfoType (id, name, validation regex, obligatoriness) are copied
 * onto the Eto as flat fields. The class implements ABP's IObjectMapper and is registered as a
 * transient dependency, so the object mapper can use it for this pair of types. Both overloads
 * copy the same ten values.
 */
using gardenor.lims.adminpanel.AdditionalInfo;
using Volo.Abp.DependencyInjection;
using Volo.Abp.ObjectMapping;

namespace gardenor.lims.adminpanel.EntitySynchronizerMappers;

public class AdditionalInfoEntity_AdditionalInfoEtoMapping : IObjectMapper<AdditionalInfoEntity, AdditionalInfoEto>, ITransientDependency
{
    public AdditionalInfoEto Map(AdditionalInfoEntity source)
    {
        AdditionalInfoEto destination = new AdditionalInfoEto();
        destination.Id = source.Id;
        destination.TenantId = source.TenantId;
        destination.AdditionalInfoValue = source.AdditionalInfoValue;
        destination.EntityType = source.EntityType;
        destination.EntityTypeId = source.EntityTypeId;
        // The nested AdditionalInfoType is read four times, so it must be loaded; if it is null
        // this line throws NullReferenceException and no Eto is returned.
        destination.AdditionalInfoTypeId = source.AdditionalInfoType.AdditionalInfoTypeId;
        destination.AdditionalInfoTypeName = source.AdditionalInfoType.AdditionalInfoTypeName;
        destination.ValidationRegex = source.AdditionalInfoType.ValidationRegex;
        destination.Obligatoriness = source.AdditionalInfoType.Obligatoriness;
        destination.EntityVersion = source.EntityVersion;

        return destination;
    }

    /// <summary>
    /// Writes into the caller's instance instead of creating one and returns that same instance;
    /// any other members of destination keep their previous values.
    /// </summary>
    public AdditionalInfoEto Map(AdditionalInfoEntity source, AdditionalInfoEto destination)
    {
        destination.Id = source.Id;
        destination.TenantId = source.TenantId;
        destination.AdditionalInfoValue = source.AdditionalInfoValue;
        destination.EntityType = source.EntityType;
        destination.EntityTypeId = source.EntityTypeId;
        destination.AdditionalInfoTypeId = source.AdditionalInfoType.AdditionalInfoTypeId;
        destination.AdditionalInfoTypeName = source.AdditionalInfoType.AdditionalInfoTypeName;
        destination.ValidationRegex = source.AdditionalInfoType.ValidationRegex;
        destination.Obligatoriness = source.AdditionalInfoType.Obligatoriness;
        destination.EntityVersion = source.EntityVersion;

        return destination;
    }
}
