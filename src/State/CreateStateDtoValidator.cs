/*
 * Checks the create-state input: country id, state name and country name must each be non-empty.
 * Every failure uses the same localized error code, filled in with the field name and the entity
 * label.
 */
using FluentValidation;
using gardenor.lims.adminpanel.Localization;
using Microsoft.Extensions.Localization;

namespace gardenor.lims.adminpanel.State
{
    public sealed class CreateStateDtoValidator : AbstractValidator<CreateStateDto>
    {
        public CreateStateDtoValidator(IStringLocalizer<adminpanelResource> localizer)
        {
            // For a non-string property, NotEmpty also fails on that type's default value, not
            // only on null.
            RuleFor(c => c.CountryId).NotEmpty().WithMessage(localizer["ErrorCode:Adminpanel:412", "CountryId", "State"])
            .WithName("CountryId");

            RuleFor(c => c.StateName).NotEmpty().WithMessage(localizer["ErrorCode:Adminpanel:412", "StateName", "State"])
            .WithName("StateName");

            RuleFor(c => c.CountryName).NotEmpty().WithMessage(localizer["ErrorCode:Adminpanel:412", "CountryName", "State"])
            .WithName("CountryName");
        }
    }
}
