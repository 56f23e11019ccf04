/*
 * Rejects a title update request whose Name is empty, reporting a localized error from key 412
 * that is given the field name and "Title".
 */
using FluentValidation;
using gardenor.lims.adminpanel.Localization;
using Microsoft.Extensions.Localization;

namespace gardenor.lims.adminpanel.Title;

public sealed class UpdateTitleDtoValidator : AbstractValidator<UpdateTitleDto>
{
    public UpdateTitleDtoValidator(IStringLocalizer<adminpanelResource> localizer)
    {
        // NotEmpty fails on null, an empty string or whitespace only.
        RuleFor(c => c.Name)
            .NotEmpty().WithMessage(localizer["ErrorCode:Adminpanel:412", nameof(TitleDto.Name), "Title"])
            .WithName(nameof(TitleDto.Name));
    }
}
