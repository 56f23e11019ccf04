/*
 * Validates input for updating an insurance provider. Name and Code are required, and the minimum
 * paid percentage must lie between 0 and 100 inclusive. Each of the four coverage and request
 * limits must be zero or more.
 */
using FluentValidation;
using Microsoft.Extensions.Localization;
using gardenor.lims.adminpanel.InsuranceProvider;
using gardenor.lims.adminpanel.Localization;

namespace gardenor.lims.adminpanel.Validators
{
    public class UpdateInsuranceProviderValidator : AbstractValidator<UpdateInsuranceProviderDto>
    {
        public UpdateInsuranceProviderValidator(IStringLocalizer<adminpanelResource> localizer)
        {
            RuleFor(x => x.Name).NotNull().NotEmpty();
            // A null Code fails both rules; an empty or whitespace-only string fails NotEmpty
            // only.
            RuleFor(x => x.Code).NotNull().NotEmpty();

            // Both bounds are included: 0 and 100 pass, while 101 fails.
            RuleFor(x => x.VisitMinimumPaidPercentage).InclusiveBetween(0, 100);
            RuleFor(x => x.MaximumCoverageLimitPatientPerMonth).GreaterThanOrEqualTo(0);
            RuleFor(x => x.MaximumCoverageLimitPatientPerYear).GreaterThanOrEqualTo(0);
            RuleFor(x => x.MaximumCoverageLimitPerRequest).GreaterThanOrEqualTo(0);
            RuleFor(x => x.MaximumRequestLimitPerPatient).GreaterThanOrEqualTo(0);
        }
    }
}
