/*
 * Requires a non-empty Name on provider category create and update requests, and reports a failure
 * through the localized 412 message filled with "Name" and "Provider Category".
 */
using FluentValidation;
using Microsoft.Extensions.Localization;
using gardenor.lims.adminpanel.Localization;

namespace gardenor.lims.adminpanel.ProviderCategory;

public sealed class CreateUpdateProviderCategoryDtoValidator : AbstractValidator<CreateUpdateProviderCategoryDto>
{
    public CreateUpdateProviderCategoryDtoValidator(IStringLocalizer<adminpanelResource> localizer)
    {
        RuleFor(p => p.Name).NotEmpty()
            .WithMessage(localizer["ErrorCode:Adminpanel:412", new object[] { "Name", "Provider Category" }])
            .WithName("Name");
    }
}
