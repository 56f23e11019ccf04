/*
 * Converts coverage plan data between stored entities, the DTOs returned to callers and the
 * argument objects used to create or update records, all as static extension methods. Reading
 * flows from an entity to a DTO with nested provider, currency, price list and branch DTOs.
 * Writing flows from DTOs, or from main price list services plus prices computed by the caller,
 * into argument objects. Two methods flatten a plan DTO and its service entities into spreadsheet
 * rows, and one of them matches each service to one of the plan's three price list slots. Nothing
 * is shared between calls; each method builds a new object from its inputs.
 */
using gardenor.lims.adminpanel.Args.CoveragePlan;
using gardenor.lims.adminpanel.Args.CoveragePlanService;
using gardenor.lims.adminpanel.Args.LinkedRequirementsForm;
using gardenor.lims.adminpanel.CoveragePlanService;
using gardenor.lims.adminpanel.Enums;
using gardenor.lims.adminpanel.MainPriceListService;

namespace gardenor.lims.adminpanel.CoveragePlan
{
    public static class CoveragePlanMapper
    {
        /// <summary>
        /// The linked form and the parent, complementary and last complementary price lists are
        /// read with null-conditional access, so missing ones become null in the DTO.
        /// InsuranceProvider, Currency and AllowedBranches are dereferenced directly and must be
        /// non-null. The branches are projected into a new list.
        /// </summary>
        public static CoveragePlanDto ToCoveragePlanDto(this CoveragePlanEntity source) =>
            new(source.Id, source.Code, source.Name, source.Active, source.IsDefault, source.LockSynchronization, source.NotificationSkipped,
                    source.MaximumRequestLimitPerPatient, source.MaximumCoverageLimitPerRequest, source.MaximumCoverageLimitPatientPerMonth, source.MaximumCoverageLimitPatientPerYear, source.MaximumServicesNumber,
                    source.LinkedRequirementsForm?.LinkedRequirementsFormId,
                source.InsuranceProvider.ToCoveragePlanValueObjectDto(), source.Currency.ToCoveragePlanValueObjectDto(),
                source.ParentCoveragePlan?.ToCoveragePlanPriceListDto(),
                source.ComplementaryCoveragePlan?.ToCoveragePlanPriceListDto(),
                source.LastComplementaryCoveragePlan?.ToCoveragePlanPriceListDto(),
                 source.AllowedBranches.Select(b => b.ToCoveragePlanBranchDto()).ToList());

        /// <summary>
        /// Only the provider, name, id list and currency filters are carried into the query args.
        /// </summary>
        public static CoveragePlanCreateFilteredQueryArgs ToCoveragePlanCreateFilteredQueryArgs(this CoveragePlanGetListDto source) =>
            new()
            {
                ProviderId = source.ProviderId,
                Name = source.Name,
                Ids = source.Ids,
                CurrencyId = source.CurrencyId,
            };

        /// <summary>
        /// The linked form args are built only when the id is present and not Guid.Empty. Either
        /// null or Guid.Empty yields a null LinkedRequirementsForm, so an empty selection is
        /// treated the same as no selection. The name is copied as given.
        /// </summary>
        public static UpdateCoveragePlanArgs ToUpdateCoveragePlanArgs(this UpdateCoveragePlanDto source) =>
            new()
            {
                Code = source.Code,
                Name = source.Name,
                Active = source.Active,
                IsDefault = source.IsDefault,
                LockSynchronization = source.LockSynchronization,
                NotificationSkipped = source.NotificationSkipped,
                MaximumRequestLimitPerPatient = source.MaximumRequestLimitPerPatient,
                MaximumCoverageLimitPerRequest = source.MaximumCoverageLimitPerRequest,
                MaximumCoverageLimitPatientPerMonth = source.MaximumCoverageLimitPatientPerMonth,
                MaximumCoverageLimitPatientPerYear = source.MaximumCoverageLimitPatientPerYear,
                MaximumServicesNumber = source.MaximumServicesNumber,
                LinkedRequirementsForm = source.LinkedRequirementsFormId is not null && source.LinkedRequirementsFormId != Guid.Empty ?
                    new CreateUpdateLinkedRequirementsFormArgs
                    {
                        LinkedRequirementsFormId = source.LinkedRequirementsFormId.Value,
                        LinkedRequirementsFormName = source.LinkedRequirementsFormName
                    } :
                    null
            };

        /// <summary>
        /// The id comes from the caller, not the DTO. Only identity and flag fields are set here;
        /// the limit fields are not assigned by this mapping.
        /// </summary>
        public static CreateCoveragePlanArgs ToCreateCoveragePlanArgs(this CreateCoveragePlanDto source, Guid id) =>
            new()
            {
                Id = id,
                Code = source.Code,
                Name = source.Name,
                Active = source.Active,
                IsDefault = source.IsDefault,
                LockSynchronization = source.LockSynchronization,
                NotificationSkipped = source.NotificationSkipped,
            };

        /// <summary>
        /// Flattens currency and insurance provider value objects into the same id, code and name
        /// DTO shape, so both nested members of the plan DTO share one type.
        /// </summary>
        public static CoveragePlanValueObjectDto ToCoveragePlanValueObjectDto(this CoveragePlanCurrencyValueObject source) =>
            new(source.CurrencyId, source.CurrencyCode, source.CurrencyName);

        public static CoveragePlanValueObjectDto ToCoveragePlanValueObjectDto(this CoveragePlanInsuranceProviderValueObject source) =>
            new(source.InsuranceProviderId, source.InsuranceProviderCode, source.InsuranceProviderName);


        /// <summary>
        /// Rebuilds the update DTO from a stored entity, roughly the reverse of
        /// ToUpdateCoveragePlanArgs, with branches reduced to their ids. Price lists go through
        /// ToCreateCovergePlanPriceList, which accepts a null receiver, so empty slots stay null.
        /// Currency is dereferenced directly.
        /// </summary>
        public static UpdateCoveragePlanDto ToUpdateCoveragePlanDto(this CoveragePlanEntity source) =>
            new()
            {
                Code = source.Code,
                Name = source.Name,
                Active = source.Active,
                IsDefault = source.IsDefault,
                LockSynchronization = source.LockSynchronization,
                NotificationSkipped = source.NotificationSkipped,
                CurrencyId = source.Currency.CurrencyId,
                BranchIds = source.AllowedBranches.Select(x => x.BranchId).ToList(),
                MaximumRequestLimitPerPatient = source.MaximumRequestLimitPerPatient,
                MaximumCoverageLimitPerRequest = source.MaximumCoverageLimitPerRequest,
                MaximumCoverageLimitPatientPerMonth = source.MaximumCoverageLimitPatientPerMonth,
                MaximumCoverageLimitPatientPerYear = source.MaximumCoverageLimitPatientPerYear,
                MaximumServicesNumber = source.MaximumServicesNumber,
                ParentCoveragePlan = source.ParentCoveragePlan.ToCreateCovergePlanPriceList(),
                ComplementaryCoveragePlan = source.ComplementaryCoveragePlan.ToCreateCovergePlanPriceList(),
                LastComplementaryCoveragePlan = source.LastComplementaryCoveragePlan.ToCreateCovergePlanPriceList(),
                LinkedRequirementsFormId = source.LinkedRequirementsForm?.LinkedRequirementsFormId,
                LinkedRequirementsFormName = source.LinkedRequirementsForm?.LinkedRequirementsFormName,
            };

        /// <summary>
        /// Being an extension method, this can be called on a null reference and returns null then.
        /// Price list code and name are dropped; only id, coverage and discount are kept, in that
        /// positional order.
        /// </summary>
        public static CreateCovergePlanPriceList? ToCreateCovergePlanPriceList(this CoveragePlanPriceListValueObject source) =>
            source is null ? null : new CreateCovergePlanPriceList(
                source.PriceListId,
                source.CoveragePercentage,
                source.DiscountPercentage);

        /// <summary>
        /// Produces one row per service in input order, with capacity preset to the service count;
        /// an empty list gives an empty result.
        /// </summary>
        public static List<CoveragePlanExcelWithPriceListsDto> ToCoveragePlanExcelWithPriceListsDto(this CoveragePlanDto coveragePlan, List<CoveragePlanServiceEntity> coveragePlanServices)
        {
            List<CoveragePlanExcelWithPriceListsDto> data = new(coveragePlanServices.Count);
            foreach (var service in coveragePlanServices)
            {
                // Chooses which of the plan's price lists supplies the name, discount and type
                // columns for this row.
                var mainPriceListData = GetMainPriceListData(coveragePlan, service);

                // A service without a Service value gets empty strings for its name and HIS code
                // instead of null.
                CoveragePlanExcelWithPriceListsDto row = new(
                    coveragePlan.InsuranceProvider.Name, coveragePlan.Name, service.InsuranceCoveragePercentage,
                    mainPriceListData.Name, mainPriceListData.Discount, service.Service?.Name ?? string.Empty, service.PatientPrice,
                    service.InsuranceCoveragePrice, service.Service?.HISCode ?? string.Empty, mainPriceListData.Type);
                data.Add(row);
            }
            return data;
        }


        /// <summary>
        /// Compares the service's main price list id with the parent, then complementary, then last
        /// complementary slot, and the first match wins. If one price list id sits in two slots,
        /// the earlier slot is reported. Example: parent id A and complementary id B, with the
        /// service on B, gives (B's name, B's discount, Complementary). The value returned is the
        /// discount percentage, not the coverage percentage.
        /// </summary>
        private static (string Name, decimal Discount, CoveragePlanMainPriceListTypeEnum Type) GetMainPriceListData(CoveragePlanDto coveragePlan, CoveragePlanServiceEntity service)
        {
            if (coveragePlan.ParentCoveragePlan is not null && coveragePlan.ParentCoveragePlan.PriceListId == service.MainPriceList?.Id)
            {
                return (coveragePlan.ParentCoveragePlan.PriceListName, coveragePlan.ParentCoveragePlan.DiscountPercentage, CoveragePlanMainPriceListTypeEnum.Parent);
            }
            else if (coveragePlan.ComplementaryCoveragePlan is not null && coveragePlan.ComplementaryCoveragePlan.PriceListId == service.MainPriceList?.Id)
            {
                return (coveragePlan.ComplementaryCoveragePlan.PriceListName, coveragePlan.ComplementaryCoveragePlan.DiscountPercentage, CoveragePlanMainPriceListTypeEnum.Complementary);
            }
            else if (coveragePlan.LastComplementaryCoveragePlan is not null && coveragePlan.LastComplementaryCoveragePlan.PriceListId == service.MainPriceList?.Id)
            {
                return (coveragePlan.LastComplementaryCoveragePlan.PriceListName, coveragePlan.LastComplementaryCoveragePlan.DiscountPercentage, CoveragePlanMainPriceListTypeEnum.LastComplementary);
            }
            else
            {
                // When nothing matches, including when the service has no main price list, the row
                // gets an empty name, zero discount and the Parent type. The empty name is what
                // tells such a row apart from a real Parent match.
                return (string.Empty, decimal.Zero, CoveragePlanMainPriceListTypeEnum.Parent);
            }
        }

        /// <summary>
        /// Same row-per-service flattening as the price list variant, without the price list name,
        /// discount and type columns.
        /// </summary>
        public static List<CoveragePlanExcelDto> ToCoveragePlanExcelDto(this CoveragePlanDto coveragePlan, List<CoveragePlanServiceEntity> coveragePlanServices)
        {
            List<CoveragePlanExcelDto> data = new(coveragePlanServices.Count);
            foreach (var service in coveragePlanServices)
            {
                CoveragePlanExcelDto row = new(
                    coveragePlan.InsuranceProvider.Name, coveragePlan.Name, service.InsuranceCoveragePercentage,
                    service.Service?.Name ?? string.Empty, service.PatientPrice,
                    service.InsuranceCoveragePrice, service.Service?.HISCode ?? string.Empty);
                data.Add(row);
            }
            return data;
        }

        /// <summary>
        /// Builds the embedded plan reference stored on related records from an existing entity:
        /// id, code, name and lock flag.
        /// </summary>
        public static CreateUpdateCoveragePlanValueObjectArgs ToCreateCoveragePlanValueObjectArgs(this CoveragePlanEntity source) =>
            new()
            {
                Id = source.Id,
                Code = source.Code,
                Name = source.Name,
                LockSynchronization = source.LockSynchronization,
            };

        /// <summary>
        /// Combines a main price list service with prices the caller has already computed.
        /// ServicePrice receives the discounted price argument, while the taxable, discountable,
        /// pre-authorization and refundable flags are copied from the service. RefundablePercentage
        /// is always set to 100, whatever the input.
        /// </summary>
        public static CreateCoveragePlanServiceArgs ToCreateCoveragePlanServiceArgs(this MainPriceListServiceEntity source, Guid id, CoveragePlanMainPriceListValueObjectArgs priceList,
            CreateUpdateCoveragePlanValueObjectArgs coveragePlan, decimal patientPrice, decimal coveragePrice, decimal discountedServicePrice,
            decimal patientPercentage, decimal insurancePercentage) =>
            new()
            {
                Id = id,
                MainPriceList = priceList,
                CoveragePlan = coveragePlan,
                Service = source.Service.ToCreateUpdateCoveragePlanServiceValueObjectArgs(),
                ServicePrice = discountedServicePrice,
                InsuranceCoveragePrice = coveragePrice,
                InsuranceCoveragePercentage = insurancePercentage,
                PatientPrice = patientPrice,
                PatientPercentage = patientPercentage,
                Taxable = source.Service.Taxable,
                Discountable = source.Service.Discountable,
                PreAuthorization = source.Service.PreAuthorization,
                Refundable = source.Service.Refundable,
                RefundablePercentage = 100
            };

        /// <summary>
        /// Same reference shape as the entity overload above, but taken from a DTO with a
        /// caller-supplied id, for plans not yet stored.
        /// </summary>
        public static CreateUpdateCoveragePlanValueObjectArgs ToCreateCoveragePlanValueObjectArgs(this CreateUpdateCoveragePlanDto source, Guid id) =>
            new()
            {
                Id = id,
                Name = source.Name,
                Code = source.Code,
                LockSynchronization = source.LockSynchronization,
            };

        /// <summary>
        /// Renames the PriceList-prefixed fields to Id, Name and Code; both percentages pass
        /// through unchanged.
        /// </summary>
        public static CoveragePlanMainPriceListValueObjectArgs ToCoveragePlanMainPriceListValueObjectArgs(this CreateCoveragePlanPriceListValueObjectArgs source) =>
            new()
            {
                Id = source.PriceListId,
                Name = source.PriceListName,
                Code = source.PriceListCode,
                CoveragePercentage = source.CoveragePercentage,
                DiscountPercentage = source.DiscountPercentage,
            };

        /// <summary>
        /// Maps the service value object to args with Service-prefixed fields; ServiceId is taken
        /// from the value object's Id.
        /// </summary>
        public static CreateUpdateCoveragePlanServiceValueObjectArgs ToCreateUpdateCoveragePlanServiceValueObjectArgs(this MainPriceListServiceValueObject source) =>
            new()
            {
                ServiceId = source.Id,
                ServiceCode = source.Code,
                ServiceName = source.Name,
                ServiceHisCode = source.HISCode,
                ServiceType = source.ServiceType
            };

        /// <summary>
        /// Creates a branch link for a plan, using the plan id and code given by the caller.
        /// BranchActive is taken from the entity's ActiveStatus.
        /// </summary>
        public static CreateCoveragePlanBranchValueObjectArgs ToCreateCoveragePlanBranchValueObjectArgs(this Branch.BranchEntity source, Guid coveragePlanId, string coveragePlanCode) =>
            new()
            {
                CoveragePlanId = coveragePlanId,
                CoveragePlanCode = coveragePlanCode,
                BranchId = source.Id,
                BranchCode = source.BranchCode,
                BranchName = source.Name,
                BranchActive = source.ActiveStatus
            };

        /// <summary>
        /// Copies the branch link value object into its DTO field for field.
        /// </summary>
        public static CoveragePlanBranchDto ToCoveragePlanBranchDto(this CoveragePlanBranchValueObject source) =>
            new(source.CoveragePlanId,
                source.CoveragePlanCode,
                source.BranchId,
                source.BranchCode,
                source.BranchName,
                source.BranchActive);

        /// <summary>
        /// The caller supplies the percentages in the order coverage, then discount.
        /// </summary>
        public static CreateCoveragePlanPriceListValueObjectArgs ToCreateCoveragePlanPriceListValueObjectArgs(this MainPriceList.MainPriceListEntity source, decimal coveragePercentage, decimal discountPercentage) =>
            new()
            {
                PriceListId = source.Id,
                PriceListCode = source.Code,
                PriceListName = source.Name,
                CoveragePercentage = coveragePercentage,
                DiscountPercentage = discountPercentage
            };

        /// <summary>
        /// The constructor takes discount before coverage. The arguments are positional, so
        /// swapping them would silently exchange the two values.
        /// </summary>
        public static CoveragePlanPriceListDto ToCoveragePlanPriceListDto(this CoveragePlanPriceListValueObject source) =>
            new(source.PriceListId,
                source.PriceListCode,
                source.PriceListName,
                source.DiscountPercentage,
                source.CoveragePercentage);

        /// <summary>
        /// Unlike the entity overload above, this one takes discount first and coverage second, so
        /// each call must match the overload it uses. The price list id, code and name are kept
        /// from the existing value.
        /// </summary>
        public static CreateCoveragePlanPriceListValueObjectArgs ToCreateCoveragePlanPriceListValueObjectArgs(this CoveragePlanPriceListValueObject source, decimal newDiscountPercentage, decimal newCoveragePercentage) =>
            new()
            {
                PriceListId = source.PriceListId,
                PriceListCode = source.PriceListCode,
                PriceListName = source.PriceListName,
                DiscountPercentage = newDiscountPercentage,
                CoveragePercentage = newCoveragePercentage,
            };


        /// <summary>
        /// Copies the log entry positionally, including the changed, old and updated values, the
        /// creator and the creation time.
        /// </summary>
        public static CoveragePlanLogDto ToCoveragePlanLogDto(this CoveragePlanLogValueObject source) =>
            new(source.CoveragePlanId,
                source.CoveragePlanCode,
                source.CoveragePlanName,
                source.Action,
                source.ServiceId,
                source.ServiceHISCode,
                source.ServiceCode,
                source.ServiceName,
                source.ChangedValue,
                source.OldValue,
                source.UpdatedValue,
                source.CreatorId,
                source.CreatorName,
                source.ActionDescription,
                source.CreationTime);

    }
}
