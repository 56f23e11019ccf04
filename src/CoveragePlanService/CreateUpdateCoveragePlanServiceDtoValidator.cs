using FluentValidation;
using Microsoft.Extensions.Localization;

namespace gardenor.lims.adminpanel.CoveragePlanService;

/// <summary>
/// Rules run per field on create and update alike. In FluentValidation, NotEmpty on a number also
/// fails for 0, so these prices and percentages must be non-zero.
/// </summary>
public class CreateUpdateCoveragePlanServiceDtoValidator : AbstractValidator<CreateUpdateCoveragePlanServiceDto> {
  public CreateUpdateCoveragePlanServiceDtoValidator(IStringLocalizer<Localization.adminpanelResource> localizer) {
    RuleFor(c => c.CoveragePlanId).NotEmpty().WithMessage(localizer["ErrorCode:Adminpanel:412", "CoveragePlanId", "Coverage Plan Service"]).WithName("CoveragePlanId");
    RuleFor(c => c.ServiceId).NotNull().WithMessage(localizer["ErrorCode:Adminpanel:412", "ServiceId", "Coverage Plan Service"]).WithName("ServiceId");
    RuleFor(c => c.ServicePrice).NotNull().WithMessage(localizer["ErrorCode:Adminpanel:412", "ServicePrice", "Coverage Plan Service"]).WithName("ServicePrice");
    RuleFor(c => c.InsuranceCoveragePrice).NotEmpty().WithMessage(localizer["ErrorCode:Adminpanel:412", "InsuranceCoveragePrice", "Coverage Plan Service"]).WithName("InsuranceCoveragePrice");
    // Checked both as non-zero and between 0 and 100 inclusive, so the accepted range is above 0
    // up to 100.
    RuleFor(c => c.PatientPercentage).NotEmpty().WithMessage(localizer["ErrorCode:Adminpanel:412", "PatientPercentage", "Coverage Plan Service"]).InclusiveBetween(0,100).WithName("PatientPercentage");
    RuleFor(c => c.PatientPrice).NotEmpty().WithMessage(localizer["ErrorCode:Adminpanel:412", "PatientPrice", "Coverage Plan Service"]).WithName("PatientPrice");
    // Only presence is checked here. No upper bound is set for the refundable percentage.
    RuleFor(c => c.RefundablePercentage).NotEmpty().WithMessage(localizer["ErrorCode:Adminpanel:412", "RefundablePercentage", "Coverage Plan Service"]).WithName("RefundablePercentage");
  }
}
