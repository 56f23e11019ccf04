/*
 * Checks a doctor-update request with FluentValidation: user name, email and password are required
 * and capped at the ABP identity length limits, email must also be well formed, and both
 * percentage fields must lie between 0 and 100.
 */
using Volo.Abp.Identity;
using FluentValidation;
using gardenor.lims.adminpanel.Doctor;
using gardenor.lims.adminpanel.Localization;
using Microsoft.Extensions.Localization;

namespace gardenor.lims.adminpanel.Validators
{
    public class UpdateDoctorValidator : AbstractValidator<UpdateDoctorDto>
    {
        /// <summary>
        /// Each rule takes its field name for error messages from the injected localizer, so
        /// messages show the admin panel's localized label.
        /// </summary>
        public UpdateDoctorValidator(IStringLocalizer<adminpanelResource> localizer)
        {
            RuleFor(x => x.UserName)
                   .NotEmpty()
                   .NotNull()
                   .MaximumLength(IdentityUserConsts.MaxUserNameLength)
                   .WithName(localizer["UserName"]);

            RuleFor(x => x.Email)
            .NotEmpty()
           .NotNull()
           .MaximumLength(IdentityUserConsts.MaxEmailLength)
            .WithName(localizer["Email"])
            .EmailAddress();

            // Password is required on every update, so a request that leaves it empty fails
            // validation.
            RuleFor(x => x.Password)
            .NotEmpty()
           .NotNull()
           .MaximumLength(IdentityUserConsts.MaxPasswordLength)
           .WithName(localizer["Password"]);

            // Both bounds are inclusive: 0 and 100 pass, while -1 or 101 fail.
            RuleFor(x => x.PatientDiscount)
             .InclusiveBetween(0, 100)
           .WithName(localizer["PatientDiscount"]);

            RuleFor(x => x.FinancialDisclosureValue)
            .InclusiveBetween(0, 100)
           .WithName(localizer["FinancialDisclosureValue"]);


        }
    }
}
