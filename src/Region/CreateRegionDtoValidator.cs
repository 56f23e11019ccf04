/*
 * Validates a CreateRegionDto before a region is created: all seven of its fields must be
 * non-empty. The fields are the region name and the id and name of its city, state and country.
 * Every rule fails with the same localized error entry, formatted with the field's name and the
 * Create permission name for regions. WithName fixes the property name reported in the failure.
 */
using FluentValidation;
using gardenor.lims.adminpanel.Localization;
using gardenor.lims.adminpanel.Permissions;
using Microsoft.Extensions.Localization;

namespace gardenor.lims.adminpanel.Region
{
    public sealed class CreateRegionDtoValidator : AbstractValidator<CreateRegionDto>
    {
        public CreateRegionDtoValidator(IStringLocalizer<adminpanelResource> localizer)
        {
            // NotEmpty rejects null, empty and whitespace-only strings, and for a value-typed id
            // it rejects the type's default value, such as Guid.Empty.
            RuleFor(r => r.RegionName)
                .NotEmpty()
                .WithMessage(localizer["ErrorCode:Adminpanel:412",
                    nameof(CreateRegionDto.RegionName), adminpanelPermissions.Regions.Create])
                .WithName(nameof(CreateRegionDto.RegionName));

            // WithMessage binds to the rule just before it, so each field gets its own formatted
            // message; for example, a blank CityId yields the entry filled with "CityId" and the
            // Create permission name.
            RuleFor(r => r.CityId)
                .NotEmpty()
                .WithMessage(localizer["ErrorCode:Adminpanel:412",
                    nameof(CreateRegionDto.CityId), adminpanelPermissions.Regions.Create])
                .WithName(nameof(CreateRegionDto.CityId));

            RuleFor(r => r.CityName)
                .NotEmpty()
                .WithMessage(localizer["ErrorCode:Adminpanel:412",
                    nameof(CreateRegionDto.CityName), adminpanelPermissions.Regions.Create])
                .WithName(nameof(CreateRegionDto.CityName));

            RuleFor(r => r.StateId)
                .NotEmpty()
                .WithMessage(localizer["ErrorCode:Adminpanel:412",
                    nameof(CreateRegionDto.StateId), adminpanelPermissions.Regions.Create])
                .WithName(nameof(CreateRegionDto.StateId));

            RuleFor(r => r.StateName)
                .NotEmpty()
                .WithMessage(localizer["ErrorCode:Adminpanel:412",
                    nameof(CreateRegionDto.StateName), adminpanelPermissions.Regions.Create])
                .WithName(nameof(CreateRegionDto.StateName));

            RuleFor(r => r.CountryId)
                .NotEmpty()
                .WithMessage(localizer["ErrorCode:Adminpanel:412",
                    nameof(CreateRegionDto.CountryId), adminpanelPermissions.Regions.Create])
                .WithName(nameof(CreateRegionDto.CountryId));

            RuleFor(r => r.CountryName)
                .NotEmpty()
                .WithMessage(localizer["ErrorCode:Adminpanel:412",
                    nameof(CreateRegionDto.CountryName), adminpanelPermissions.Regions.Create])
                .WithName(nameof(CreateRegionDto.CountryName));
        }
    }
}
