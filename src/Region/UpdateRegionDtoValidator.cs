/*
 * Requires UpdateRegionDto.RegionName to be non-empty. A failure uses the same localized entry as
 * region creation, formatted with the Update permission name instead of Create.
 */
using FluentValidation;
using gardenor.lims.adminpanel.Localization;
using gardenor.lims.adminpanel.Permissions;
using Microsoft.Extensions.Localization;

namespace gardenor.lims.adminpanel.Region
{
    public sealed class UpdateRegionDtoValidator : AbstractValidator<UpdateRegionDto>
    {
        public UpdateRegionDtoValidator(IStringLocalizer<adminpanelResource> localizer)
        {
            RuleFor(r => r.RegionName)
                .NotEmpty()
                .WithMessage(localizer["ErrorCode:Adminpanel:412",
                nameof(UpdateRegionDto.RegionName), adminpanelPermissions.Regions.Update])
                .WithName(nameof(UpdateRegionDto.RegionName));
        }
    }
}
