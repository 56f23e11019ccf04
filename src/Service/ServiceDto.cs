/*
 * Output shape of a service, with its flags, questions and child services, all set once by the
 * constructor. Questions is declared non-nullable while ChildServices is nullable. The entity
 * keeps the same split: a missing child list stays null, but missing questions become an empty
 * list.
 */
using gardenor.lims.adminpanel.Enums;

namespace gardenor.lims.adminpanel.Service;

public class ServiceDto : EntityDto<Guid>
{
    public string Code { get; set; }

    public string HISCode { get; set; }

    public string Name { get; set; }

    public ServiceTypeEnum ServiceType { get; set; }

    public bool Taxable { get; set; }

    public bool Discountable { get; set; }

    public bool PreAuthorization { get; set; }

    public bool Refundable { get; set; }

    public bool IsPrintable { get; set; }

    public bool IsProfile { get; set; }

    public bool IsActive { get; set; }

    public List<ServiceQuestionsDto> Questions { get; set; }

    public List<ServiceChildServiceDto>? ChildServices { get; set; }

    /// <summary>
    /// Id goes to the EntityDto base; every other argument maps to the property of the same name.
    /// </summary>
    public ServiceDto(Guid id, string code, string hisCode, string name, ServiceTypeEnum serviceType, bool taxable, bool discountable,
        bool preAuthorization, bool refundable, bool isPrintable, bool isProfile, bool isActive, List<ServiceQuestionsDto> questions,
        List<ServiceChildServiceDto>? childServices)
    {
        Id = id;
        Code = code;
        HISCode = hisCode;
        Name = name;
        ServiceType = serviceType;
        Taxable = taxable;
        Discountable = discountable;
        PreAuthorization = preAuthorization;
        Refundable = refundable;
        IsPrintable = isPrintable;
        IsProfile = isProfile;
        IsActive = isActive;
        Questions = questions;
        ChildServices = childServices;
    }
}
