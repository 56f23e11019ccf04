/*
 * Validates a coverage plan creation request with FluentValidation. Name, currency, provider and
 * branch list must be non-empty, and each failure uses the same localized 412 message filled with
 * the field name and "Coverage Plan". Each optional linked plan that is present must have discount
 * and coverage percentages from 0 to 100 inclusive.
 */
using FluentValidation;
using gardenor.lims.adminpanel.Localization;
using Microsoft.Extensions.Localization;

namespace gardenor.lims.adminpanel.CoveragePlan;

public class CreateCoveragePlanDtoValidator : AbstractValidator<CreateCoveragePlanDto>
{
    public CreateCoveragePlanDtoValidator(IStringLocalizer<adminpanelResource> localizer)
    {
        RuleFor(c => c.Name).NotEmpty().WithMessage(localizer["ErrorCode:Adminpanel:412", "Name", "Coverage Plan"])
            .WithName("Name");
        RuleFor(c => c.CurrencyId).NotEmpty()
            .WithMessage(localizer["ErrorCode:Adminpanel:412", "CurrencyId", "Coverage Plan"])
                .WithName("CurrencyId");
        RuleFor(c => c.ProviderId).NotEmpty()
            .WithMessage(localizer["ErrorCode:Adminpanel:412", "ProviderId", "Coverage Plan"]).WithName("ProviderId");
        // NotEmpty also fails an empty collection, so a new plan needs at least one branch id.
        RuleFor(c => c.BranchIds).NotEmpty()
            .WithMessage(localizer["ErrorCode:Adminpanel:412", "BranchIds", "Coverage Plan"]).WithName("BranchIds");
       
        // The null guard stops the nested rules from reading a property of an absent plan, so an
        // omitted linked plan passes with no percentage checks.
        When(c => c.ParentCoveragePlan != null, () =>
        {
           // The range rules use the default messages. All three plans report under the same
           // names, so an error does not show which plan it came from.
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
 
    }
}
