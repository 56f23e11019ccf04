/*
 * Rejects a refund reason whose Text is empty, using a localized message built from an error-code
 * key with the field name and entity label as arguments.
 */
using FluentValidation;
using Microsoft.Extensions.Localization;
using gardenor.lims.adminpanel.Localization;
using gardenor.lims.adminpanel.RefundReason;

namespace gardenor.lims.adminpanel.RefundReason
{
    public sealed class
        CreateUpdateRefundReasonDtoValidator : AbstractValidator<CreateUpdateRefundReasonDto>
    {

        public CreateUpdateRefundReasonDtoValidator(IStringLocalizer<adminpanelResource> localizer)
        {
            RuleFor(c => c.Text)
                .NotEmpty().WithMessage(localizer["ErrorCode:Adminpanel:412", "Text", "Refund Reason"]).WithName("Text");
        }
    }
}
