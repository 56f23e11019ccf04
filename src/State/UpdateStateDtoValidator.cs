/*
 * Checks the update-state input, which carries only a state name. An empty name fails with the
 * same localized error code the create validator uses.
 */
using FluentValidation;
using gardenor.lims.adminpanel.Localization;
using Microsoft.Extensions.Localization;

namespace gardenor.lims.adminpanel.State
{
    public sealed class UpdateStateDtoValidator : AbstractValidator<UpdateStateDto>
    {
        public UpdateStateDtoValidator(IStringLocalizer<adminpanelResource> localizer)
        {

            RuleFor(c => c.StateName).NotEmpty().WithMessage(localizer["ErrorCode:Adminpanel:412", "StateName", "State"])
            .WithName("StateName");
        }
    }
}
