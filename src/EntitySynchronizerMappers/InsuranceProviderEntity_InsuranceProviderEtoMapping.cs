/*
 * Copies an insurance provider entity into an insurance provider transfer object, flattening its
 * provider category and address references into plain id and name fields. Contract, portal and
 * coverage-limit values pass through unchanged. One overload builds a new object; the other
 * overwrites a given destination field by field and returns that same instance. Both set the same
 * fields, so a field added to one must also be added to the other.
 */
using gardenor.lims.adminpanel.InsuranceProvider;
using Volo.Abp.DependencyInjection;
using Volo.Abp.ObjectMapping;

namespace gardenor.lims.adminpanel.EntitySynchronizerMappers;

public class InsuranceProviderEntity_InsuranceProviderEtoMapping : IObjectMapper<InsuranceProviderEntity, InsuranceProviderEto>, ITransientDependency
{

    /// <summary>
    /// ProviderCategory and Address must both be non-null, here and in the update overload, because
    /// neither is null-checked before its members are read.
    /// </summary>
    public InsuranceProviderEto Map(InsuranceProviderEntity source)
    {
        return new InsuranceProviderEto
        {
            Id = source.Id,
            TenantId = source.TenantId,
            Name = source.Name,
            Code = source.Code,
            AddressLine = source.AddressLine,
            PhoneNumber = source.PhoneNumber,
            PaymentType = source.PaymentType,
            IsActive = source.IsActive,
            AutoRenewal = source.AutoRenewal,
            ContractStartDate = source.ContractStartDate,
            ContractExpireDate = source.ContractExpireDate,
            ProviderCategoryId = source.ProviderCategory.ProviderCategoryId,
            ProviderCategoryName = source.ProviderCategory.ProviderCategoryName,
            RegionId = source.Address.RegionId,
            RegionName = source.Address.RegionName,
            CityName = source.Address.CityName,
            StateName = source.Address.StateName,
            CountryName = source.Address.CountryName,                        
            VisitMinimumPaidPercentage = source.VisitMinimumPaidPercentage,
            MaximumServicesNumber = source.MaximumServicesNumber,
            PortalLoginAccess = source.PortalLoginAccess,
            PortalLoginUserName = source.PortalLoginUserName,
            PortalLoginPassword = source.PortalLoginPassword,
            NotificationSkipped = source.NotificationSkipped,
            MaximumCoverageLimitPatientPerMonth = source.MaximumCoverageLimitPatientPerMonth,
            MaximumCoverageLimitPatientPerYear = source.MaximumCoverageLimitPatientPerYear,
            MaximumCoverageLimitPerRequest = source.MaximumCoverageLimitPerRequest,
            MaximumRequestLimitPerPatient = source.MaximumRequestLimitPerPatient,
            EntityVersion = source.EntityVersion

        };
    }

    public InsuranceProviderEto Map(InsuranceProviderEntity source, InsuranceProviderEto destination)
    {
        destination.Id = source.Id;
        destination.TenantId = source.TenantId;
        destination.Name = source.Name;
        destination.Code = source.Code;
        destination.AddressLine = source.AddressLine;
        destination.PhoneNumber = source.PhoneNumber;
        destination.PaymentType = source.PaymentType;
        destination.IsActive = source.IsActive;
        destination.AutoRenewal = source.AutoRenewal;
        // Contract dates are copied as stored, and neither overload compares them or derives
        // anything from AutoRenewal.
        destination.ContractStartDate = source.ContractStartDate;
        destination.ContractExpireDate = source.ContractExpireDate;
        destination.ProviderCategoryId = source.ProviderCategory.ProviderCategoryId;
        destination.ProviderCategoryName = source.ProviderCategory.ProviderCategoryName;
        // Unlike the doctor mapping, the address is read without a null guard, so a provider must
        // have an Address to be mapped.
        destination.RegionId = source.Address.RegionId;
        destination.RegionName = source.Address.RegionName;
        destination.CityName = source.Address.CityName;
        destination.StateName = source.Address.StateName;
        destination.CountryName = source.Address.CountryName;
        // Limits and percentages pass through with no range check or unit change. Whatever the
        // entity holds, including zero or negative values, reaches the transfer object.
        destination.VisitMinimumPaidPercentage = source.VisitMinimumPaidPercentage;
        destination.MaximumServicesNumber = source.MaximumServicesNumber;
        // The portal login name and password are copied along with the other fields, so the
        // transfer object carries them too.
        destination.PortalLoginAccess = source.PortalLoginAccess;
        destination.PortalLoginUserName = source.PortalLoginUserName;
        destination.PortalLoginPassword = source.PortalLoginPassword;
        destination.NotificationSkipped = source.NotificationSkipped;
        destination.MaximumCoverageLimitPatientPerMonth = source.MaximumCoverageLimitPatientPerMonth;
        destination.MaximumCoverageLimitPatientPerYear = source.MaximumCoverageLimitPatientPerYear;
        destination.MaximumCoverageLimitPerRequest = source.MaximumCoverageLimitPerRequest;
        destination.MaximumRequestLimitPerPatient = source.MaximumRequestLimitPerPatient;
        destination.EntityVersion = source.EntityVersion;
        
        // Returns the destination it was given, not a copy, so the caller's reference is already
        // updated.
        return destination;
    }
}
