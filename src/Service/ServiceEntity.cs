/*
 * A multi-tenant service aggregate whose fields all have private setters, so it changes only
 * through Create, Update and AssignGlabAnalysisCode. Create and Update copy the whole argument set
 * the same way, turning question and child-service inputs into value objects. Update replaces
 * every field and both lists rather than merging them. Questions is never null, while ChildService
 * stays null when no child services are given.
 */
using gardenor.lims.adminpanel.Args.Service;
using gardenor.lims.adminpanel.Enums;
using Volo.Abp.Auditing;
using Volo.Abp.Domain.Entities;
using Volo.Abp.MultiTenancy;

namespace gardenor.lims.adminpanel.Service;

/// <summary>
/// A lab service (test). For services kept in GLAB, Code is the GLAB analysis id.
/// </summary>
public class ServiceEntity : AggregateRoot<Guid>, IMultiTenant, IHasEntityVersion
{
    public Guid? TenantId { get; private set; }

    public int EntityVersion { get; private set; }

    public string Code { get; private set; }

    public string HISCode { get; private set; }

    public string Name { get; private set; }

    public ServiceTypeEnum ServiceType { get; private set; }

    public bool Taxable { get; private set; }

    public bool Discountable { get; private set; }

    public bool PreAuthorization { get; private set; }

    public bool Refundable { get; private set; }

    public bool IsPrintable { get; private set; }

    public bool IsProfile { get; private set; }

    public bool IsActive { get; private set; }

    public List<ServiceQuestionsValueObject> Questions { get; private set; } = new();

    // The services a profile is made of; null when none were given.
    public List<ServiceChildServiceValueObject>? ChildService { get; private set; }

    /// <summary>
    /// Private and empty, so outside code can build a service only through Create.
    /// </summary>
    private ServiceEntity()
    {
    }

    private ServiceEntity(CreateServiceArgs args) : base(args.Id)
    {
        Code = args.Code;
        HISCode = args.HISCode;
        Name = args.Name;
        ServiceType = args.ServiceType;
        Taxable = args.Taxable;
        Discountable = args.Discountable;
        PreAuthorization = args.PreAuthorization;
        Refundable = args.Refundable;
        IsPrintable = args.IsPrintable;
        IsProfile = args.IsProfile;
        IsActive = args.IsActive;
        // A null Questions input becomes an empty list; two input questions become two value
        // objects in the same order.
        Questions = args.Questions?.Select(q => new ServiceQuestionsValueObject(q.QuestionId, q.QuestionName)).ToList() ?? new();
        ChildService = args.ChildServices?.Select(c => new ServiceChildServiceValueObject(c.ServiceId, c.ServiceName)).ToList();
    }

    public static ServiceEntity Create(CreateServiceArgs args) => new(args);

    public void Update(UpdateServiceArgs args)
    {
        Code = args.Code;
        HISCode = args.HISCode;
        Name = args.Name;
        ServiceType = args.ServiceType;
        Taxable = args.Taxable;
        Discountable = args.Discountable;
        PreAuthorization = args.PreAuthorization;
        Refundable = args.Refundable;
        IsPrintable = args.IsPrintable;
        IsProfile = args.IsProfile;
        IsActive = args.IsActive;
        // Same conversion as the constructor: a null Questions input clears the list to empty, and
        // a null ChildServices input sets ChildService to null. So an update that leaves out
        // either list drops the stored entries.
        Questions = args.Questions?.Select(q => new ServiceQuestionsValueObject(q.QuestionId, q.QuestionName)).ToList() ?? new();
        ChildService = args.ChildServices?.Select(c => new ServiceChildServiceValueObject(c.ServiceId, c.ServiceName)).ToList();
    }

    /// <summary>
    /// Stores the number as its decimal text, so 1234 becomes Code "1234", overwriting any earlier
    /// code.
    /// </summary>
    public void AssignGlabAnalysisCode(int lisAnalysisId) => Code = lisAnalysisId.ToString();
}
