/*
 * Rejects a city-creation request unless the state id, country id, city name, state name and
 * country name are all non-empty.
 */
using FluentValidation;
using gardenor.lims.adminpanel.Localization;
using Microsoft.Extensions.Localization;

namespace gardenor.lims.adminpanel.City;

public sealed class CreateCityDtoValidator :  AbstractValidator<CreateCityDto>
{
  public CreateCityDtoValidator(IStringLocalizer<adminpanelResource> localizer)
  {
    // Every rule here uses the same localized error entry, filled with the failing property's name
    // and the entity name. WithName sets the property name reported with the failure.
    RuleFor(c => c.StateId).NotEmpty().WithMessage(localizer["ErrorCode:Adminpanel:412", nameof(CreateCityDto.StateId), nameof(CityEntity)]).WithName(nameof(CreateCityDto.StateId));
    RuleFor(c => c.CountryId).NotEmpty().WithMessage(localizer["ErrorCode:Adminpanel:412", nameof(CreateCityDto.CountryId), nameof(CityEntity)]).WithName(nameof(CreateCityDto.CountryId));
    RuleFor(c => c.CityName).NotEmpty().WithMessage(localizer["ErrorCode:Adminpanel:412", nameof(CreateCityDto.CityName), nameof(CityEntity)]).WithName(nameof(CreateCityDto.CityName));
    RuleFor(c => c.StateName).NotEmpty().WithMessage(localizer["ErrorCode:Adminpanel:412", nameof(CreateCityDto.StateName), nameof(CityEntity)]).WithName(nameof(CreateCityDto.StateName));
    RuleFor(c => c.CountryName).NotEmpty().WithMessage(localizer["ErrorCode:Adminpanel:412", nameof(CreateCityDto.CountryName), nameof(CityEntity)]).WithName(nameof(CreateCityDto.CountryName));
  }
}
