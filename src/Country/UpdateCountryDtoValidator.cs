/*
 * Applies the same CountryName rule to UpdateCountryDto: a null, empty or whitespace-only name
 * fails with the localized error-code message, formatted with "CountryName" and "Country".
 */
using gardenor.lims.adminpanel.Country;
using FluentValidation;
using Microsoft.Extensions.Localization;
using gardenor.lims.adminpanel.Localization;

namespace gardenor.lims.adminpanel.Country;

public sealed class UpdateCountryDtoValidator: AbstractValidator<UpdateCountryDto> 
{
    public UpdateCountryDtoValidator(IStringLocalizer<adminpanelResource> localizer)
    {
        RuleFor(c => c.CountryName).NotEmpty()
            .WithMessage(localizer["ErrorCode:Adminpanel:412", "CountryName", "Country"])
            .WithName("CountryName");
    }
}
