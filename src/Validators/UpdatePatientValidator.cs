/*
 * Requires a patient update request to carry a given name, a code and a date of birth.
 */
using FluentValidation;
using gardenor.lims.adminpanel.Patient;
using Microsoft.Extensions.Localization;
using System;
using gardenor.lims.adminpanel.Localization;

namespace gardenor.lims.adminpanel.Validators
{
    public class UpdatePatientValidator : AbstractValidator<UpdatePatientDto>
    {
        public UpdatePatientValidator(IStringLocalizer<adminpanelResource> localizer)
        {
            RuleFor(x => x.GivenName)
                .NotEmpty()
                .NotNull()
                .WithName(nameof(UpdatePatientDto.GivenName));

            RuleFor(x => x.Code)
                .NotEmpty()
                .NotNull()
                .WithName(nameof(UpdatePatientDto.Code));

            // For a date, NotEmpty fails on null and on the default DateTime value.
            RuleFor(x => x.DateOfBirth)
                .NotEmpty()
                .NotNull()
                .WithName(nameof(UpdatePatientDto.DateOfBirth));
        }

        /// <summary>
        /// Returns 0 when no date is given. Otherwise the year difference drops by one if this
        /// year's birthday is still ahead, so a June birthday seen in March thirty years later
        /// gives 29.
        /// </summary>
        int CalculateAge(DateTime? dateOfBirth)
        {
            if (!dateOfBirth.HasValue)
                return 0;

            int age = DateTime.Today.Year - dateOfBirth.Value.Year;

            if (DateTime.Today < dateOfBirth.Value.AddYears(age))
            {
                age--;
            }

            return age;
        }
    }
}
