/*
 * Copies a service entity's identifiers, codes, service type, and billing and printing flags into
 * a ServiceEto, either as a new instance or onto an existing one, and is registered as a transient
 * ABP object mapper for that pair.
 */
using gardenor.lims.adminpanel.Service;
using Volo.Abp.DependencyInjection;
using Volo.Abp.ObjectMapping;

namespace gardenor.lims.adminpanel.EntitySynchronizerMappers;

public class ServiceEntity_ServiceEtoMapping : IObjectMapper<ServiceEntity, ServiceEto>, ITransientDependency
{
    /// <summary>
    /// Every property is a direct copy with no conversion, so Code, HISCode and each flag reach the
    /// transfer object unchanged.
    /// </summary>
    public ServiceEto Map(ServiceEntity source)
    {
        return new ServiceEto
        {
            Id = source.Id,
            TenantId = source.TenantId,
            Name = source.Name,
            Code = source.Code,
            HISCode = source.HISCode,
            ServiceType = source.ServiceType,
            Taxable = source.Taxable,
            Discountable = source.Discountable,
            PreAuthorization = source.PreAuthorization,
            Refundable = source.Refundable,
            IsPrintable = source.IsPrintable,
            IsActive = source.IsActive,
            EntityVersion = source.EntityVersion
        };
    }

    /// <summary>
    /// Overwrites the destination with the same fields as the creating overload and returns that
    /// instance; the two overloads' field lists must be kept in step.
    /// </summary>
    public ServiceEto Map(ServiceEntity source, ServiceEto destination)
    {
        destination.Id = source.Id;
        destination.TenantId = source.TenantId;
        destination.Name = source.Name;
        destination.Code = source.Code;
        destination.HISCode = source.HISCode;
        destination.ServiceType = source.ServiceType;
        destination.Taxable = source.Taxable;
        destination.Discountable = source.Discountable;
        destination.PreAuthorization = source.PreAuthorization;
        destination.Refundable = source.Refundable;
        destination.IsPrintable = source.IsPrintable;
        destination.IsActive = source.IsActive;
        destination.EntityVersion = source.EntityVersion;
        return destination;
    }
}
