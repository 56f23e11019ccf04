/*
 * Extension methods that convert insurance provider data between the application DTOs, the domain
 * args, the entity and its value objects. The create and update mappers flatten the nested address
 * into separate region, city, state and country fields, and build a linked requirements form only
 * for a real form id. The entity mappers go the other way, turning the entity's value objects back
 * into nested DTOs. Positional constructor calls depend on argument order, so those calls must
 * follow the target constructors exactly.
 */
using System;
using System.Linq;
using gardenor.lims.adminpanel.Args.InsuranceProvider;
using gardenor.lims.adminpanel.Args.LinkedRequirementsForm;
using gardenor.lims.adminpanel.ProviderCategory;
using gardenor.lims.adminpanel.Shared;

namespace gardenor.lims.adminpanel.InsuranceProvider
{
    public static class InsuranceProviderMapper
    {
        /// <summary>
        /// A new Guid is generated on each call, so mapping the same DTO twice yields two different
        /// provider ids. Address is dereferenced without a null check, so the DTO must carry an
        /// address. The linked form is built only when its id is neither null nor Guid.Empty. For
        /// example, an id of Guid.Empty with a name gives a null form, and the name is dropped.
        /// </summary>
        public static CreateInsuranceProviderArgs ToCreateInsuranceProviderArgs(this CreateInsuranceProviderDto source)
        {
            return new CreateInsuranceProviderArgs
            {
                Id = Guid.NewGuid(),
                UserId = source.UserId,
                Name = source.Name,
                Code = source.Code,
                AddressLine = source.AddressLine,
                PhoneNumber = source.PhoneNumber,
                PaymentType = source.PaymentType,
                IsActive = source.IsActive,
                AutoRenewal = source.AutoRenewal,
                ContractStartDate = source.ContractStartDate,
                ContractExpireDate = source.ContractExpireDate,
                ProviderCategoryId = source.ProviderCategoryId,
                ProviderCategoryName = source.ProviderCategoryName,
                RegionId = source.Address.RegionId,
                RegionName = source.Address.RegionName,
                CityName = source.Address.CityName,
                CountryName = source.Address.CountryName,
                StateName = source.Address.StateName,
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
                LinkedRequirementsForm = source.LinkedRequirementsFormId != null && source.LinkedRequirementsFormId != Guid.Empty
                                        ? new CreateUpdateLinkedRequirementsFormArgs
                                        {
                                            LinkedRequirementsFormId = source.LinkedRequirementsFormId.Value,
                                            LinkedRequirementsFormName = source.LinkedRequirementsFormName
                                        }
                                        : null
            };
        }


        /// <summary>
        /// Every argument is positional, so their order must match the InsuranceProviderDto
        /// constructor. Address, ProviderCategory and AdditionalInfo are dereferenced directly and
        /// must not be null. A missing linked form maps to null. Additional info items are copied
        /// into a new list.
        /// </summary>
        public static InsuranceProviderDto ToInsuranceProviderDto(this InsuranceProviderEntity source)
        {
            return new InsuranceProviderDto(
                source.Id,
                source.UserId,
                source.Name,
                source.Code,
                source.PhoneNumber,
                source.PaymentType,
                source.IsActive,
                source.AutoRenewal,
                source.ContractStartDate,
                source.ContractExpireDate,
                source.AddressLine,
                source.Address.ToAddressDto(),
                new ProviderCategoryDto(source.ProviderCategory.ProviderCategoryId, source.ProviderCategory.ProviderCategoryName),
                source.AdditionalInfo.Select(x => x.ToInsuranceProviderAdditionalInfoDto()).ToList(),
                source.VisitMinimumPaidPercentage,
                source.MaximumServicesNumber,
                source.NotificationSkipped,
                source.PortalLoginAccess,
                source.PortalLoginUserName,
                source.PortalLoginPassword,
                source.MaximumCoverageLimitPerRequest,
                source.MaximumCoverageLimitPatientPerMonth,
                source.MaximumCoverageLimitPatientPerYear,
                source.MaximumRequestLimitPerPatient,
                source.LinkedRequirementsForm == null
                ? null
                : new InsuranceProviderLinkedRequirementsFormDto(source.LinkedRequirementsForm.LinkedRequirementsFormId,
                                                         source.LinkedRequirementsForm.LinkedRequirementsFormName));
        }


        /// <summary>
        /// Positional, with state name before country name, so the order must match the AddressDto
        /// constructor.
        /// </summary>
        public static AddressDto ToAddressDto(this InsuranceProviderAddressValueObject source)
        {
            return new AddressDto(source.RegionId, source.RegionName, source.CityName, source.StateName, source.CountryName);
        }

        /// <summary>
        /// Copies the same five address fields as ToAddressDto into the settable DTO used when
        /// building an update DTO from an entity.
        /// </summary>
        public static CreateUpdateAddressDto ToCreateUpdateProviderAddressDto(this InsuranceProviderAddressValueObject input)

        {
            return new CreateUpdateAddressDto
            {
                RegionId = input.RegionId,
                RegionName = input.RegionName,
                CityName = input.CityName,
                StateName = input.StateName,
                CountryName = input.CountryName
            };
        }

        /// <summary>
        /// Only the id list, code and name filters are carried over to the query args.
        /// </summary>
        public static InsuranceProviderCreateFilteredQueryArgs ToInsuranceProviderCreateFilteredQueryArgs(this InsuranceProviderGetListDto source)
        {
            return new InsuranceProviderCreateFilteredQueryArgs
            {
                Ids = source.Ids,
                Code = source.Code,
                Name = source.Name
            };
        }


        /// <summary>
        /// Rebuilds an update DTO from a stored entity, with every field taken from its current
        /// values. The form id and name become null when the entity has no linked form. Each
        /// additional info item keeps its type, value, validation regex and obligatoriness, but not
        /// the provider id and code that the value object also holds. ProviderCategory, Address and
        /// AdditionalInfo must not be null.
        /// </summary>
        public static UpdateInsuranceProviderDto ToUpdateInsuranceProviderDto(this InsuranceProviderEntity source)
        {
            return new UpdateInsuranceProviderDto
            {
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
                Address = source.Address.ToCreateUpdateProviderAddressDto(),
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
                LinkedRequirementsFormId = source.LinkedRequirementsForm?.LinkedRequirementsFormId,
                LinkedRequirementsFormName = source.LinkedRequirementsForm?.LinkedRequirementsFormName,
                AdditionalInfo = source.AdditionalInfo.Select(x => new AdditionalInfo.AdditionalInfoDtoForValueObject(x.AdditionalInfoTypeId,
                                                                                                       x.AdditionalInfoTypeName,
                                                                                                       x.AdditionalInfoValue,
                                                                                                       x.ValidationRegex,
                                                                                                       x.Obligatoriness)).ToList()

            };
        }


        /// <summary>
        /// Unlike the create mapper, this one accepts a null Address: the region id becomes
        /// Guid.Empty and the four names become empty strings. No Id is set here, and the DTO's
        /// AdditionalInfo is not copied into the args. The linked form rule matches the create
        /// mapper: it is built only for an id that is neither null nor Guid.Empty.
        /// </summary>
        public static UpdateInsuranceProviderArgs ToUpdateInsuranceProviderArgs(this UpdateInsuranceProviderDto source)
        {
            return new UpdateInsuranceProviderArgs
            {
                Name = source.Name,
                Code = source.Code,
                AddressLine = source.AddressLine,
                PhoneNumber = source.PhoneNumber,
                PaymentType = source.PaymentType,
                IsActive = source.IsActive,
                AutoRenewal = source.AutoRenewal,
                ContractStartDate = source.ContractStartDate,
                ContractExpireDate = source.ContractExpireDate,
                ProviderCategoryId = source.ProviderCategoryId,
                ProviderCategoryName = source.ProviderCategoryName,
                RegionId = source.Address?.RegionId ?? System.Guid.Empty,
                RegionName = source.Address?.RegionName ?? string.Empty,
                CityName = source.Address?.CityName ?? string.Empty,
                CountryName = source.Address?.CountryName ?? string.Empty,
                StateName = source.Address?.StateName ?? string.Empty,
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
                LinkedRequirementsForm = source.LinkedRequirementsFormId != null && source.LinkedRequirementsFormId != Guid.Empty
                                        ? new CreateUpdateLinkedRequirementsFormArgs
                                        {
                                            LinkedRequirementsFormId = source.LinkedRequirementsFormId.Value,
                                            LinkedRequirementsFormName = source.LinkedRequirementsFormName
                                        }
                                        : null
            };
        }

        /// <summary>
        /// Unlike the additional info built in ToUpdateInsuranceProviderDto, this keeps the
        /// provider id and code from the value object. The arguments are positional.
        /// </summary>
        public static InsuranceProviderAdditionalInfoDto ToInsuranceProviderAdditionalInfoDto(this InsuranceProviderAdditionalInfoValueObject source)
        {
            return new InsuranceProviderAdditionalInfoDto(source.InsuranceProviderId,
                                                              source.InsuranceProviderCode,
                                                              source.AdditionalInfoTypeId,
                                                              source.AdditionalInfoTypeName,
                                                              source.AdditionalInfoValue,
                                                              source.ValidationRegex,
                                                              source.Obligatoriness);
        }


        /// <summary>
        /// Positional mapping of one log entry. It keeps who acted, with creator id and name, what
        /// was done, with action, type and description, and when, with the creation time.
        /// </summary>
        public static InsuranceProviderLogDto ToInsuranceProviderLogDto(this InsuranceProviderLogValueObject source)
        {
            return new InsuranceProviderLogDto(source.InsuranceProviderId,
                                        source.InsuranceProviderCode, source.InsuranceProviderName,
                                        source.LogAction, source.LogType,
                                        source.CreatorId, source.CreatorName,
                                        source.ActionDescription,
                                        source.CreationTime);
        }
    }
}
