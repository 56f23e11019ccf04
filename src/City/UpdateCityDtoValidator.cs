/*
 * Validates a city update by requiring only a non-empty city name, reported through the shared
 * localized error entry with the property and entity names.
 */
using FluentValidation;
using gardenor.lims.adminpanel.Localization;
using Microsoft.Extensions.Localization;

namespace gardenor.lims.adminpanel.City;

public sealed class UpdateCityDtoValidator : AbstractValidator<UpdateCityDto>
{
  public UpdateCityDtoValidator(IStringLocalizer<adminpanelResource> localizer)
  {
    RuleFor(c => c.CityName).NotEmpty().WithMessage(localizer["ErrorCode:Adminpanel:412", nameof(UpdateCityDto.CityName), nameof(CityEntity)]).WithName(nameof(UpdateCityDto.CityName));
  }
}
