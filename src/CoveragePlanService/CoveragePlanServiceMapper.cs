/*
 * Converts coverage-plan-service, coverage-plan, service and price-list data between persistence
 * entities, API DTOs, domain args and value objects, using static extension methods. Every mapping
 * builds a new object and copies fields one by one; none reads from a repository or changes its
 * source. Mappings from entities dereference navigations such as CoveragePlan and Service
 * directly, so callers must load them first. Only MainPriceList is treated as optional.
 */
using System;
using System.Linq;
using gardenor.lims.adminpanel.Args.CoveragePlan;
using gardenor.lims.adminpanel.Args.CoveragePlanService;
using gardenor.lims.adminpanel.CoveragePlan;
using gardenor.lims.adminpanel.MainPriceList;
using gardenor.lims.adminpanel.Service;
using gardenor.lims.adminpanel.Shared;
using Volo.Abp.Domain.Entities;

namespace gardenor.lims.adminpanel.CoveragePlanService;

public static class CoveragePlanServiceMapper {
  /// <summary>
  /// CoveragePlan and Service must be loaded, but MainPriceList may be null, which gives a null
  /// price-list id. The printable, profile and active flags always come from source.Service. The
  /// optional service argument only supplies the question and child-service lists. Each list is
  /// empty when that argument is null, and the child list is also empty when its ChildService is
  /// null.
  /// </summary>
  public static CoveragePlanServiceDto ToCoveragePlanServiceDto(this CoveragePlanServiceEntity source, ServiceEntity? service = null) {
    return new CoveragePlanServiceDto(
      source.Id,
      source.CoveragePlan.Id,
      source.CoveragePlan.Code,
      source.Service.Id,
      source.Service.Code,
      source.Service.HISCode,
      source.Service.Name,
      source.Service.ServiceType,
      source.ServicePrice,
      source.InsuranceCoveragePercentage,
      source.PatientPercentage,
      source.InsuranceCoveragePrice,
      source.PatientPrice,
      source.Taxable,
      source.Discountable,
      source.PreAuthorization,
      source.Refundable,
      source.Service.IsPrintable,
      source.Service.IsProfile,
      source.Service.IsActive,
      source.RefundablePercentage,
      source.MainPriceList?.Id,
      service == null ? [] : service.Questions.Select(x => x.ToServiceQuestionsDto()).ToList(),
      service == null || service.ChildService == null
          ? []
          : service.ChildService?.Select(x => x.ToServiceChildServiceDto()).ToList()
    );
  }
  
  /// <summary>
  /// Copies the plan and service ids together with the pricing and flag fields. It also fills
  /// IsPrintable, IsProfile and IsActive from the linked service entity, so those flags appear in
  /// the DTO even though the entity keeps them on the service.
  /// </summary>
  public static CreateUpdateCoveragePlanServiceDto ToCreateUpdateCoveragePlanServiceDto(this CoveragePlanServiceEntity source) {
    return new CreateUpdateCoveragePlanServiceDto {
      CoveragePlanId = source.CoveragePlan.Id,
      ServiceId = source.Service.Id,
      ServicePrice = source.ServicePrice,
      InsuranceCoveragePrice = source.InsuranceCoveragePrice,
      InsuranceCoveragePercentage = source.InsuranceCoveragePercentage,
      PatientPrice = source.PatientPrice,
      PatientPercentage = source.PatientPercentage,
      Taxable = source.Taxable,
      Discountable = source.Discountable,
      PreAuthorization = source.PreAuthorization,
      Refundable = source.Refundable,
      IsPrintable = source.Service.IsPrintable,
      IsProfile = source.Service.IsProfile,
      IsActive = source.Service.IsActive,
      RefundablePercentage = source.RefundablePercentage,
    };
  }
  
  /// <summary>
  /// The new id comes from the caller, not from the DTO. CoveragePlanId, ServiceId and the three
  /// service flags are left out, so plan and service links must be attached separately.
  /// </summary>
  public static CreateCoveragePlanServiceArgs ToCreateCoveragePlanServiceArgs(
    this CreateUpdateCoveragePlanServiceDto source, Guid id) {
    return new CreateCoveragePlanServiceArgs {
      Id = id,
      ServicePrice = source.ServicePrice,
      InsuranceCoveragePrice = source.InsuranceCoveragePrice,
      InsuranceCoveragePercentage = source.InsuranceCoveragePercentage,
      PatientPrice = source.PatientPrice,
      PatientPercentage = source.PatientPercentage,
      Taxable = source.Taxable,
      Discountable = source.Discountable,
      PreAuthorization = source.PreAuthorization,
      Refundable = source.Refundable,
      RefundablePercentage = source.RefundablePercentage,
    };
  }
  
  /// <summary>
  /// Only the child service's id and name are carried over.
  /// </summary>
  public static CreateCoveragePlanServiceChildServicesArgs ToCreateServiceChildServiceArgs(
    this CreateUpdateServiceChildServiceDto source) {
    return new CreateCoveragePlanServiceChildServicesArgs {
      ServiceId = source.ServiceId,
      ServiceName = source.ServiceName,
    };
  }
  
  /// <summary>
  /// Carries LockSynchronization so that the value object keeps the plan's synchronization lock
  /// along with its identity.
  /// </summary>
  public static CreateUpdateCoveragePlanValueObjectArgs ToCreateCoveragePlanValueObjectArgs(this CoveragePlanEntity source) {
    return new CreateUpdateCoveragePlanValueObjectArgs {
      Id = source.Id,
      Code = source.Code,
      Name = source.Name,
      LockSynchronization = source.LockSynchronization,
    };
  }
  
  public static CreateUpdateCoveragePlanServiceValueObjectArgs ToCreateUpdateCoveragePlanServiceValueObjectArgs(this ServiceEntity source) {
    return new CreateUpdateCoveragePlanServiceValueObjectArgs {
      ServiceId = source.Id,
      ServiceCode = source.Code,
      ServiceHisCode = source.HISCode,
      ServiceName = source.Name,
      ServiceType = source.ServiceType,
      IsPrintable = source.IsPrintable,
      IsProfile = source.IsProfile,
      IsActive = source.IsActive,
    };
  }
  
  /// <summary>
  /// Uses the same pricing and flag fields as the create mapping, but without an id. It also leaves
  /// out the plan, service and service-flag values, so an update cannot move a row to another plan
  /// or service.
  /// </summary>
  public static UpdateCoveragePlanServiceArgs ToUpdateCoveragePlanServiceArgs(
    this CreateUpdateCoveragePlanServiceDto source) {
    return new UpdateCoveragePlanServiceArgs {
      ServicePrice = source.ServicePrice,
      InsuranceCoveragePercentage = source.InsuranceCoveragePercentage,
      InsuranceCoveragePrice = source.InsuranceCoveragePrice,
      PatientPrice = source.PatientPrice,
      PatientPercentage = source.PatientPercentage,
      Taxable = source.Taxable,
      Discountable = source.Discountable,
      PreAuthorization = source.PreAuthorization,
      Refundable = source.Refundable,
      RefundablePercentage = source.RefundablePercentage,
    };
  }
  
  /// <summary>
  /// Passes the list filter through unchanged, including a possibly empty ServiceIds collection.
  /// </summary>
  public static CoveragePlanServiceCreateFilteredQueryArgs ToCoveragePlanServiceCreateFilteredQueryArgs(
    this CoveragePlanServiceGetListDto source) {
    return new CoveragePlanServiceCreateFilteredQueryArgs {
      CoveragePlanId = source.CoveragePlanId,
      ServiceIds = source.ServiceIds,
      Name = source.Name,
      IsActive = source.IsActive,
    };
  }
  
  /// <summary>
  /// Both percentages come from the caller, because the price-list entity does not hold them.
  /// Parameter order is coverage first, then discount.
  /// </summary>
  public static CreateCoveragePlanPriceListValueObjectArgs ToCreateCoveragePlanPriceListValueObjectArgs(
    this MainPriceListEntity source, decimal coveragePercentage, decimal discountPercentage) {
    return new CreateCoveragePlanPriceListValueObjectArgs {
      PriceListId = source.Id,
      PriceListCode = source.Code,
      PriceListName = source.Name,
      CoveragePercentage = coveragePercentage,
      DiscountPercentage = discountPercentage,
    };
  }
  
  /// <summary>
  /// Arguments are positional, with discount placed before coverage, so the order must match the
  /// DTO constructor.
  /// </summary>
  public static CoveragePlanPriceListDto ToCoveragePlanPriceListDto(
    this CoveragePlanPriceListValueObject source) {
    return new CoveragePlanPriceListDto(source.PriceListId, source.PriceListCode, source.PriceListName,
      source.DiscountPercentage, source.CoveragePercentage);
  }
  
  
  /// <summary>
  /// Keeps the existing price list's id, code and name and replaces both percentages. Parameter
  /// order here is discount first, then coverage, the reverse of the overload that takes an entity.
  /// For example, passing (10, 80) gives a discount of 10 and a coverage of 80.
  /// </summary>
  public static CreateCoveragePlanPriceListValueObjectArgs ToCreateCoveragePlanPriceListValueObjectArgs(
    this CoveragePlanPriceListValueObject source, decimal newDiscountPercentage, decimal newCoveragePercentage) {
    return new CreateCoveragePlanPriceListValueObjectArgs {
      PriceListId = source.PriceListId,
      PriceListCode = source.PriceListCode,
      PriceListName = source.PriceListName,
      DiscountPercentage = newDiscountPercentage,
      CoveragePercentage = newCoveragePercentage,
    };
  }
}
