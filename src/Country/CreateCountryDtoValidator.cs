/*
 * Fails a CreateCountryDto whose CountryName is null, empty or only whitespace. The message is the
 * localized error-code text, formatted with "CountryName" and "Country", and the property is
 * reported as CountryName.
 */
using gardenor.lims.adminpanel.Country;
using FluentValidation;
using Microsoft.Extensions.Localization;
using gardenor.lims.adminpanel.Localization;

namespace gardenor.lims.adminpanel.Country;

public sealed class CreateCountryDtoValidator: AbstractValidator<CreateCountryDto> 
{
    public CreateCountryDtoValidator(IStringLocalizer<adminpanelResource> localizer)
    {
        RuleFor(c => c.CountryName).NotEmpty()
            .WithMessage(localizer["ErrorCode:Adminpanel:412", "CountryName", "Country"])
            .WithName("CountryName");
    }
}
