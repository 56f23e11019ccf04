/*
 * Validates input for creating a patient. Given name, date of birth and gender are required. User
 * name, email, password and phone number are optional but capped at identity module lengths, with
 * email checked for form. CalculateAge turns a birth date into whole years of age as of today's
 * local date.
 */
using FluentValidation;
using Microsoft.Extensions.Localization;
using Volo.Abp.Identity;
using gardenor.lims.adminpanel.Localization;
using gardenor.lims.adminpanel.Patient;

namespace gardenor.lims.adminpanel.Validators
{
    public class CreatePatientValidator : AbstractValidator<CreatePatientDto>
    {
        public CreatePatientValidator(IStringLocalizer<adminpanelResource> localizer)
        {
            RuleFor(x => x.UserName)
                .MaximumLength(IdentityUserConsts.MaxUserNameLength)
                .WithName(nameof(CreatePatientDto.UserName));

            RuleFor(x => x.GivenName)
                .NotEmpty()
                .NotNull()
                .WithName(nameof(CreatePatientDto.GivenName));

            // NotEmpty also rejects a default date value, not just null.
            RuleFor(x => x.DateOfBirth)
                .NotEmpty()
                .NotNull()
                .WithName(nameof(CreatePatientDto.DateOfBirth));

            // A missing email passes; only a supplied value is checked for form and length.
            RuleFor(x => x.Email)
                .EmailAddress()
                .MaximumLength(IdentityUserConsts.MaxEmailLength)
                .WithName(nameof(CreatePatientDto.Email));

            RuleFor(x => x.Password)
                .MaximumLength(IdentityUserConsts.MaxPasswordLength)
                .WithName(nameof(CreatePatientDto.Password));

            RuleFor(x => x.PhoneNumber)
                .MaximumLength(IdentityUserConsts.MaxPhoneNumberLength)
                .WithName(nameof(CreatePatientDto.PhoneNumber));

            RuleFor(x => x.Gender)
                .NotNull()
                .WithName(nameof(CreatePatientDto.Gender));
        }


        /// <summary>
        /// Counts only completed years, so the age goes up on the birthday itself and not before.
        /// </summary>
        private int CalculateAge(DateTime dateOfBirth)
        {
            // Starts from the plain year difference, which is one too high when this year's
            // birthday is still ahead.
            var age = DateTime.Today.Year - dateOfBirth.Year;
            // Someone born in June and checked in March 24 calendar years later gets 24 here, and
            // the birthday is still ahead, so the result drops to 23.
            if (DateTime.Today < dateOfBirth.AddYears(age))
            {
                age--;
            }
            return age;
        }
    }
}
