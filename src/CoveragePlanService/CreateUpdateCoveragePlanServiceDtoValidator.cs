using FluentValidation;
using Microsoft.Extensions.Localization;

namespace gardenor.lims.adminpanel.CoveragePlanService;

/// <summary>
/// Rules run per field on create and update alike. In FluentValidation, NotEmpty on a number also
/// fails for 0, so the prices and percentages checked with it must be non-zero; the patient's part
/// may be 0, for a fully covered service.
/// </summary>
public class CreateUpdateCoveragePlanServiceDtoValidator : AbstractValidator<CreateUpdateCoveragePlanServiceDto> {
  public CreateUpdateCoveragePlanServiceDtoValidator(IStringLocalizer<Localization.adminpanelResource> localizer) {
    RuleFor(c => c.CoveragePlanId).NotEmpty().WithMessage(localizer["ErrorCode:Adminpanel:412", "CoveragePlanId", "Coverage Plan Service"]).WithName("CoveragePlanId");
    RuleFor(c => c.ServiceId).NotNull().WithMessage(localizer["ErrorCode:Adminpanel:412", "ServiceId", "Coverage Plan Service"]).WithName("ServiceId");
    RuleFor(c => c.ServicePrice).NotNull().WithMessage(localizer["ErrorCode:Adminpanel:412", "ServicePrice", "Coverage Plan Service"]).WithName("ServicePrice");
    RuleFor(c => c.InsuranceCoveragePrice).NotEmpty().WithMessage(localizer["ErrorCode:Adminpanel:412", "InsuranceCoveragePrice", "Coverage Plan Service"]).WithName("InsuranceCoveragePrice");
    RuleFor(c => c.PatientPercentage).NotNull().WithMessage(localizer["ErrorCode:Adminpanel:412", "PatientPercentage", "Coverage Plan Service"]).InclusiveBetween(0,100).WithName("PatientPercentage");
    RuleFor(c => c.PatientPrice).NotNull().WithMessage(localizer["ErrorCode:Adminpanel:412", "PatientPrice", "Coverage Plan Service"]).WithName("PatientPrice");
    // Only presence is checked here. No upper bound is set for the refundable percentage.
    RuleFor(c => c.RefundablePercentage).NotEmpty().WithMessage(localizer["ErrorCode:Adminpanel:412", "RefundablePercentage", "Coverage Plan Service"]).WithName("RefundablePercentage");
  }
}
