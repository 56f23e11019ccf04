/*
 * Rejects a tag update request whose Name is empty, reporting a localized error from key 412 that
 * is given the field name and "Tag".
 */
using FluentValidation;
using gardenor.lims.adminpanel.Localization;
using Microsoft.Extensions.Localization;

namespace gardenor.lims.adminpanel.Tag;

public sealed class UpdateTagDtoValidator : AbstractValidator<UpdateTagDto>
{
    public UpdateTagDtoValidator(IStringLocalizer<adminpanelResource> localizer)
    {
        // NotEmpty fails on null, an empty string or whitespace only.
        RuleFor(c => c.Name)
            .NotEmpty().WithMessage(localizer["ErrorCode:Adminpanel:412", nameof(TagDto.Name), "Tag"])
            .WithName(nameof(TagDto.Name));
    }
}
