/*
 * Validates a coverage plan update request. Name, currency and branch list must be non-empty, with
 * the localized 412 message. The five maximum limits must be zero or greater. Any linked parent,
 * complementary or last complementary plan that is present must have discount and coverage
 * percentages from 0 to 100. Unlike the create validator, this one does not require a provider.
 */
using FluentValidation;
using gardenor.lims.adminpanel.Localization;
using Microsoft.Extensions.Localization;

namespace gardenor.lims.adminpanel.CoveragePlan;

public class UpdateCoveragePlanDtoValidator : AbstractValidator<UpdateCoveragePlanDto>
{
    public UpdateCoveragePlanDtoValidator(IStringLocalizer<adminpanelResource> localizer)
    {
        RuleFor(c => c.Name).NotEmpty().WithMessage(localizer["ErrorCode:Adminpanel:412", "Name", "Coverage Plan"])
            .WithName("Name");
        // Only a lower bound is set: zero passes, negative values fail, and any large value is
        // accepted. These limit rules use default messages, not the localized one.
        RuleFor(c => c.MaximumRequestLimitPerPatient).GreaterThanOrEqualTo(0).WithName("MaximumRequestLimitPerPatient");
        RuleFor(c => c.MaximumCoverageLimitPerRequest).GreaterThanOrEqualTo(0).WithName("MaximumCoverageLimitPerRequest");
        RuleFor(c => c.MaximumCoverageLimitPatientPerMonth).GreaterThanOrEqualTo(0).WithName("MaximumCoverageLimitPatientPerMonth");
        RuleFor(c => c.MaximumCoverageLimitPatientPerYear).GreaterThanOrEqualTo(0).WithName("MaximumCoverageLimitPatientPerYear");
        RuleFor(c => c.MaximumServicesNumber).GreaterThanOrEqualTo(0).WithName("MaximumServicesNumber");

       
   // Each block applies only when its plan is present, so a missing linked plan skips its checks
   // instead of failing on a null reference.
   When(c => c.ParentCoveragePlan != null, () =>
        {
           RuleFor(c => c.ParentCoveragePlan.DiscountPercentage).GreaterThanOrEqualTo(0).LessThanOrEqualTo(100).WithName("DiscountPercentage");
           RuleFor(c => c.ParentCoveragePlan.CoveragePercentage).GreaterThanOrEqualTo(0).LessThanOrEqualTo(100).WithName("CoveragePercentage");
        });
        When(c => c.ComplementaryCoveragePlan != null, () =>
        {    
            RuleFor(c => c.ComplementaryCoveragePlan.DiscountPercentage).GreaterThanOrEqualTo(0).LessThanOrEqualTo(100).WithName("DiscountPercentage");
            RuleFor(c => c.ComplementaryCoveragePlan.CoveragePercentage).GreaterThanOrEqualTo(0).LessThanOrEqualTo(100).WithName("CoveragePercentage");
        });
        When(c => c.LastComplementaryCoveragePlan != null, () =>
        {
            RuleFor(c => c.LastComplementaryCoveragePlan.DiscountPercentage).GreaterThanOrEqualTo(0).LessThanOrEqualTo(100).WithName("DiscountPercentage");
            RuleFor(c => c.LastComplementaryCoveragePlan.CoveragePercentage).GreaterThanOrEqualTo(0).LessThanOrEqualTo(100).WithName("CoveragePercentage");
        });
 
        // FluentValidation still evaluates every rule by default, so placing these checks after
        // the plan rules changes only the order of the reported errors.
        RuleFor(c => c.CurrencyId).NotEmpty()
            .WithMessage(localizer["ErrorCode:Adminpanel:412", "CurrencyId", "Coverage Plan"])
                .WithName("CurrencyId");
        RuleFor(c => c.BranchIds).NotEmpty()
            .WithMessage(localizer["ErrorCode:Adminpanel:412", "BranchIds", "Coverage Plan"]).WithName("BranchIds");
    
        }
}
