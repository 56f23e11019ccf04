/*
 * Rejects a currency create/update request whose Name is empty, using a localized error-code
 * message formatted with "Name" and "Currency" as its arguments.
 */
using FluentValidation;
using gardenor.lims.adminpanel.Localization;
using Microsoft.Extensions.Localization;

namespace gardenor.lims.adminpanel.Currency;

public sealed class CreateUpdateCurrencyDtoValidator : AbstractValidator<CreateUpdateCurrencyDto>
{
    public CreateUpdateCurrencyDtoValidator(IStringLocalizer<adminpanelResource> localizer)
    {
        RuleFor(c => c.Name)
            .NotEmpty().WithMessage(localizer["ErrorCode:Adminpanel:412", "Name", "Currency"]).WithName("Name");
    }
}
