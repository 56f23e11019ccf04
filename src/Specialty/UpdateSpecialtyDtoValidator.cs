/*
 * Validates UpdateSpecialtyDto by requiring a Name and reports the localized
 * ErrorCode:Adminpanel:412 text, formatted with "Name" and " Specialty".
 */
using FluentValidation;
using gardenor.lims.adminpanel.Localization;
using Microsoft.Extensions.Localization;

namespace gardenor.lims.adminpanel.Specialty
{
    public sealed class UpdateSpecialtyDtoValidator: AbstractValidator<UpdateSpecialtyDto>  
    {
        public UpdateSpecialtyDtoValidator(IStringLocalizer<adminpanelResource> localizer)
        {
            // NotEmpty rejects null, empty and whitespace-only names.
            RuleFor(c => c.Name).NotEmpty()
                .WithMessage(localizer["ErrorCode:Adminpanel:412", "Name", " Specialty"])
                .WithName("Name");
        }
    }
}
