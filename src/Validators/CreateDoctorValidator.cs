/*
 * Validates input for creating a doctor. User name, email and password are capped at the identity
 * module's lengths, and email must be well formed. Patient discount and financial disclosure value
 * must each lie between 0 and 100 inclusive.
 */
using FluentValidation;
using Microsoft.Extensions.Localization;
using Volo.Abp.Identity;
using gardenor.lims.adminpanel.Doctor;
using gardenor.lims.adminpanel.Localization;

namespace gardenor.lims.adminpanel.Validators
{
    public class CreateDoctorValidator : AbstractValidator<CreateDoctorDto>
    {
        public CreateDoctorValidator(IStringLocalizer<adminpanelResource> localizer)
        {
            // No NotEmpty or NotNull rule here, so a missing user name passes; length and email
            // checks only judge values that are present.
            RuleFor(x => x.UserName)
                .MaximumLength(IdentityUserConsts.MaxUserNameLength)
                .WithName(nameof(CreateDoctorDto.UserName));

            RuleFor(x => x.Email)
                .EmailAddress()
                .MaximumLength(IdentityUserConsts.MaxEmailLength)
                .WithName(nameof(CreateDoctorDto.Email));

            RuleFor(x => x.Password)
                .MaximumLength(IdentityUserConsts.MaxPasswordLength)
                .WithName(nameof(CreateDoctorDto.Password));

            // Both bounds are included: 0 and 100 pass, while -1 or 101 fail.
            RuleFor(x => x.PatientDiscount).InclusiveBetween(0, 100).WithName(nameof(CreateDoctorDto.PatientDiscount));

            RuleFor(x => x.FinancialDisclosureValue).InclusiveBetween(0, 100).WithName(nameof(CreateDoctorDto.FinancialDisclosureValue));
        }
    }
}
