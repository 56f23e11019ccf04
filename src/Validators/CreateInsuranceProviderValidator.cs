/*
 * Validates input for creating an insurance provider. Name is required, and the minimum paid
 * percentage must lie between 0 and 100 inclusive. Each of the four coverage and request limits
 * must be zero or more.
 */
using FluentValidation;
using Microsoft.Extensions.Localization;
using gardenor.lims.adminpanel.InsuranceProvider;
using gardenor.lims.adminpanel.Localization;

namespace gardenor.lims.adminpanel.Validators
{
    public class CreateInsuranceProviderValidator : AbstractValidator<CreateInsuranceProviderDto>
    {
        public CreateInsuranceProviderValidator(IStringLocalizer<adminpanelResource> localizer)
        {
            // Only Name is required on create; the update validator also requires Code.
            RuleFor(x => x.Name).NotNull().NotEmpty();

            RuleFor(x => x.VisitMinimumPaidPercentage).InclusiveBetween(0, 100);
            // Zero passes as a valid limit; any negative value fails.
            RuleFor(x => x.MaximumCoverageLimitPatientPerMonth).GreaterThanOrEqualTo(0);
            RuleFor(x => x.MaximumCoverageLimitPatientPerYear).GreaterThanOrEqualTo(0);
            RuleFor(x => x.MaximumCoverageLimitPerRequest).GreaterThanOrEqualTo(0);
            RuleFor(x => x.MaximumRequestLimitPerPatient).GreaterThanOrEqualTo(0);
        }
    }
}
