using gardenor.lims.adminpanel.Args.AdditionalInfo;
using Volo.Abp.Auditing;
using Volo.Abp.Domain.Entities;
using Volo.Abp.MultiTenancy;

namespace gardenor.lims.adminpanel.AdditionalInfo;

/// <summary>
/// One additional info field of a record: EntityType is the kind of record (U user, P patient, D
/// doctor, H phlebotomist, B branch, R registration, I insurance provider), EntityTypeId its id.
/// </summary>
public class AdditionalInfoEntity : AggregateRoot<Guid>, IMultiTenant, IHasEntityVersion
{
    public Guid? TenantId { get; private set; }

    public int EntityVersion { get; private set; }

    public string? AdditionalInfoValue { get; private set; }

    public string EntityType { get; private set; }

    public Guid EntityTypeId { get; private set; }

    public AdditionalInfoTypeValueObject AdditionalInfoType { get; private set; }

    private AdditionalInfoEntity()
    {
    }

    private AdditionalInfoEntity(CreateAdditionalInfoArgs args) : base(args.Id)
    {
        AdditionalInfoValue = args.AdditionalInfoValue;
        EntityType = args.EntityType;
        EntityTypeId = args.EntityTypeId;
        AdditionalInfoType = new AdditionalInfoTypeValueObject(args.AdditionalInfoTypeId, args.AdditionalInfoTypeName,
            args.ValidationRegex, args.Obligatoriness);
    }

    public static AdditionalInfoEntity Create(CreateAdditionalInfoArgs args) => new(args);

    public void SetAdditionalInfoType(AdditionalInfoTypeValueObject additionalInfoType) => AdditionalInfoType = additionalInfoType;
}
