/*
 * Applies the same two rules to phlebotomist update requests: Name and UserId must be non-empty,
 * and each failure uses the localized 412 message filled with the field and entity names.
 */
using FluentValidation;
using gardenor.lims.adminpanel.Localization;
using Microsoft.Extensions.Localization;

namespace gardenor.lims.adminpanel.Phlebotomist;

public sealed class UpdatePhlebotomistDtoValidator : AbstractValidator<UpdatePhlebotomistDto>
{
    public UpdatePhlebotomistDtoValidator(IStringLocalizer<adminpanelResource> localizer)
    {
        RuleFor(p => p.Name).NotEmpty()
            .WithMessage(localizer["ErrorCode:Adminpanel:412", new object[] { "Name", "Phlebotomist" }])
            .WithName("Name");
        RuleFor(p => p.UserId).NotEmpty()
            .WithMessage(localizer["ErrorCode:Adminpanel:412", new object[] { "UserId", "Phlebotomist" }])
            .WithName("UserId");
    }
}
