/*
 * Checks the create-specialty input with FluentValidation: an empty Name fails, and the message
 * comes from a localized error code with the field name and entity label as arguments.
 */
using FluentValidation;
using gardenor.lims.adminpanel.Localization;
using Microsoft.Extensions.Localization;

namespace gardenor.lims.adminpanel.Specialty
{
    public sealed class CreateSpecialtyDtoValidator : AbstractValidator<CreateSpecialtyDto>
    {
        public CreateSpecialtyDtoValidator(IStringLocalizer<adminpanelResource> localizer)
        {

            // FluentValidation's NotEmpty fails on null, empty or whitespace-only strings.
            RuleFor(c => c.Name).NotEmpty().WithMessage(localizer["ErrorCode:Adminpanel:412", "Name", " Specialty"])
            .WithName("Name");


        }
    }
}
