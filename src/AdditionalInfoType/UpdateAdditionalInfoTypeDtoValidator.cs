/*
 * Applies the same Name rule to update requests: Name must not be null, empty or whitespace, and
 * the same localized message is reported.
 */
using FluentValidation;
using gardenor.lims.adminpanel.Localization;
using Microsoft.Extensions.Localization;

namespace gardenor.lims.adminpanel.AdditionalInfoType;

public sealed class UpdateAdditionalInfoTypeDtoValidator : AbstractValidator<UpdateAdditionalInfoTypeDto>
{
    public UpdateAdditionalInfoTypeDtoValidator(IStringLocalizer<adminpanelResource> localizer)
    {
        RuleFor(c => c.Name)
            .NotEmpty().WithName("Name").WithMessage(localizer["ErrorCode:Adminpanel:412", "Name", "AdditionalInfoType"]);
        
    }
}
