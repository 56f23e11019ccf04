/*
 * Validates service create/update input with FluentValidation, requiring Name, HISCode and
 * ServiceType to be non-empty. Each failure uses the same localized 412 message, filled with the
 * field name and "Service", and WithName sets the property name reported with it.
 */
using FluentValidation;
using gardenor.lims.adminpanel.Enums;
using gardenor.lims.adminpanel.Localization;
using Microsoft.Extensions.Localization;

namespace gardenor.lims.adminpanel.Service {
    public sealed class CreateUpdateServiceDtoValidator : AbstractValidator<CreateUpdateServiceDto> {
        public CreateUpdateServiceDtoValidator(IStringLocalizer<adminpanelResource> localizer) {
            RuleFor(c => c.Name).NotEmpty().WithMessage(localizer["ErrorCode:Adminpanel:412", "Name", "Service"]).WithName("Name");
            RuleFor(c => c.HISCode).NotEmpty().WithMessage(localizer["ErrorCode:Adminpanel:412", "HISCode", "Service"]).WithName("HISCode");
            RuleFor(c => c.ServiceType).NotEmpty().WithMessage(localizer["ErrorCode:Adminpanel:412", "ServiceType", "Service"]).WithName("ServiceType");
        }
    }
}
