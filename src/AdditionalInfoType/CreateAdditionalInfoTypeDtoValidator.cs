/*
 * Rejects a create request whose Name is null, empty or whitespace, and reports a localized
 * message built from key 412 with the field and entity names as arguments.
 */
using FluentValidation;
using gardenor.lims.adminpanel.Localization;
using Microsoft.Extensions.Localization;

namespace gardenor.lims.adminpanel.AdditionalInfoType;

public sealed class CreateAdditionalInfoTypeDtoValidator : AbstractValidator<CreateAdditionalInfoTypeDto>
{
    public CreateAdditionalInfoTypeDtoValidator(IStringLocalizer<adminpanelResource> localizer)
    {
        RuleFor(c => c.Name)
            .NotEmpty().WithName("Name").WithMessage(localizer["ErrorCode:Adminpanel:412", "Name", "AdditionalInfoType"]);
        
    }
}
